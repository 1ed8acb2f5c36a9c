/// <summary>
/// Fonts sized from the short side of the screen m_iScr: 1 small, 2 medium, 3 main.
/// </summary>
class DJFont
{
	public static int m_iScr;
	public readonly System.Drawing.Font m_font;
	public readonly int m_iHeight;
	public readonly int m_iAscent;
	DJFont(int h)
	{
		var ff = System.Drawing.FontFamily.GenericMonospace;
		var st = System.Drawing.FontStyle.Regular;
		// Em size so that one line is h pixels high.
		var em = (float)h * ff.GetEmHeight(st) / ff.GetLineSpacing(st);
		m_font = new System.Drawing.Font(ff, em, st, System.Drawing.GraphicsUnit.Pixel);
		m_iHeight = h;
		m_iAscent = (int)(em * ff.GetCellAscent(st) / ff.GetEmHeight(st));
	}
	// Main is m_iScr / 16, e.g. 30 pixels on a 480 screen.
	public static DJFont getFont(int n)
	{
		return new DJFont(m_iScr * (n + 3) / 96);
	}
	public int getHeight()
	{
		return m_iHeight;
	}
}
