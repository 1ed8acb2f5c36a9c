using CoreJava;

internal partial class MainCanvas
{
	public void run()
	{
		m_scanKey();
		paint(getGraphics());
	}

	/// <summary>
	/// Readies the Yes/No window with "Yes" highlighted.
	/// </summary>
	public void readyYesNo()
	{
		m_iYesNoPos = 0;
		m_iYesNoY = 0;
		m_tuw.swapTextColor(m_iWndYesNo, 0);
	}
}
