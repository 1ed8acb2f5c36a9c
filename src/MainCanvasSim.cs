using CoreJava;

internal partial class MainCanvas
{
	public GLContext m_gl;

	public int advanceTrain(int ms, uint t)
	{
		return ms;
	}

	public int takeTrain_main(int y, int x, int l, int sms, int pt)
	{
		return 0;
	}

	public void extendRail(int d, int bBuild)
	{
	}

	public void setMapTyp3D(int y, int x)
	{
	}

	public void checkFunctionKey()
	{
	}

	public void saveGame(int n, int bNet)
	{
	}

	public int loadGame(int n, int bNet)
	{
		return 0;
	}
}
