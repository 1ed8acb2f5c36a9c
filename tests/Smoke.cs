using Xunit;

public class Smoke
{
	[Fact]
	public void newGame()
	{
		var c = new MainCanvas();
		c.init();
		c.startGame(0);
		Assert.Equal(10, c.m_iState);
		Assert.Equal(100000, c.m_la[1]);
	}
}
