using CoreJava;

/// <summary>
/// Drawing state shared by the text windows: the 2D and 3D graphics, the font and its ascent.
/// </summary>
class TUGrph
{
	public Graphics m_g;
	public Graphics3D m_g3;
	public DJFont m_f;
	public int m_iAscent;
	public void setColor(int rgb)
	{
		m_g.setColor(rgb);
	}
	public void setFont(DJFont f)
	{
		m_f = f;
		m_iAscent = f.m_iAscent;
		m_g.setFont(f.m_font);
	}
	/// <summary>
	/// Draws s from baseline y, starting a new line at each '\n' and where the next character
	/// would pass width w (half the line height per byte).
	/// </summary>
	public void drawStringML(J_String s, int x, int y, int w)
	{
		var a = s.getBytes();
		var h = m_f.getHeight();
		var st = 0;
		var i = 0;
		while (i <= a.Length)
		{
			// Shift_JIS lead bytes start a two-byte character.
			var b = i < a.Length ? a[i] & 255 : 0;
			var n = (b >= 0x81 && b <= 0x9f) || b >= 0xe0 ? 2 : 1;
			if (i == a.Length || b == '\n' || (i > st && (i + n - st) * h / 2 > w))
			{
				m_g.lj(new J_String(a, st, i - st), x, y);
				y += h;
				st = b == '\n' ? i + 1 : i;
				if (i == a.Length)
				{
					break;
				}
				i = st;
				continue;
			}
			i += n;
		}
	}
}
