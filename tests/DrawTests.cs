/*
 * Checks drawing, month bookkeeping and the ranking window on a canvas set up by init and
 * startGame(0) in a new, empty temporary directory. xUnit builds a new instance for each test, so
 * each test starts with no ranking file. Each test sets fields directly, calls one method, then
 * reads fields or back-buffer pixels.
 */
using Xunit;

public class DrawTests
{
	readonly MainCanvas c = RunTests.newCanvas();

	public DrawTests()
	{
		var d = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
		System.IO.Directory.CreateDirectory(d);
		System.IO.Directory.SetCurrentDirectory(d);
		c.init();
		c.startGame(0);
	}

	int pixel(int x, int y)
	{
		// Masks off alpha so the pixel compares with the 24-bit colour ints that setColor takes,
		// such as 16777215.
		return c.getGraphics().m_bmp.GetPixel(x, y).ToArgb() & 16777215;
	}

	[Fact]
	public void highlightedTextWithNoBackgroundKeepsItsSlot()
	{
		var w = new TUWnd2();
		var n = w.add(0, 0, 32, 64);
		w.addText(n, 0, 0, 16777215, new J_String("A"));
		w.startCmd(n);
		w.addText(n, 16, 0, 16777215, new J_String("B"));
		Assert.NotEqual(w.getText(n, 0), w.getText(n, 1));
	}

	[Fact]
	public void monthChangeMovesPassengersToLastMonth()
	{
		c.StationPTM[0] = 5;
		// m_la[0] is the game clock in ms, and 30 * 86400000 is 30 days, so putDT must carry this
		// month's count of 5 into last month.
		c.m_la[0] += 30 * 86400000L;
		c.putDT();
		Assert.Equal(5, c.StationPLM[0]);
		Assert.Equal(0, c.StationPTM[0]);
	}

	[Fact]
	public void putMapDrawsLandRailAndTrain()
	{
		// The view starts at map row and column -1, so map cell (y, x) is screen cell (y + 1, x + 1).
		c.m_sbaMapTyp[2 * 64 + 2] = 4;
		c.m_sbaMapPrm[2 * 64 + 2] = 68;
		c.m_sbaMapTyp[2 * 64 + 4] = 4;
		c.m_sbaMapPrm[2 * 64 + 4] = 68;
		c.m_sbaMapTyp[5 * 64 + 5] = 3;
		c.TrainY[0] = 2;
		c.TrainX[0] = 4;
		c.TrainClr[0] = 16711935;
		c.putMap(c.getGraphics());
		var bs = c.m_iBlockSize;
		var h = c.getHeight();
		// Screen y is counted up from the bottom, so cell row r has its centre at h - r * bs - bs
		// / 2; the rail at map (2, 2) is sampled 2 px right of its centre.
		Assert.Equal(16777215, pixel(3 * bs + bs / 2 + 2, h - 3 * bs - bs / 2));
		Assert.Equal(16711935, pixel(5 * bs + bs / 2, h - 3 * bs - bs / 2));
		Assert.Equal(MainCanvas.m_iaMapClr[4], pixel(6 * bs + 1, h - 6 * bs - 2));
		Assert.Equal(MainCanvas.m_iaMapClr[0], pixel(1, h - 2));
	}

	int yesFC()
	{
		return c.m_tuw.m_t.m_iaFC[c.m_tuw.getText(c.m_iWndYesNo, 0)];
	}

	[Fact]
	public void drawRankLimitIsZeroWithFewerThanTen()
	{
		GameServer.entry(new J_String("a"), 500);
		c.drawRank();
		Assert.Equal(0, c.m_la[4]);
		Assert.NotEqual(16777215, yesFC());
	}

	[Fact]
	public void drawRankLimitIsTenthTotal()
	{
		// Of the eleven totals 100000..1100000, GameServer keeps ten, so the tenth-best total,
		// 200000, becomes the limit in m_la[4].
		for (var i = 1; i <= 11; i++)
		{
			GameServer.entry(new J_String("p" + i), i * 100000);
		}
		c.drawRank();
		Assert.Equal(200000, c.m_la[4]);
		Assert.Equal(16777215, yesFC());
		// With m_la[3] at 100001, below that limit, the Yes text must lose the 16777215 colour.
		c.m_la[3] = 100001;
		c.drawRank();
		Assert.NotEqual(16777215, yesFC());
	}
}
