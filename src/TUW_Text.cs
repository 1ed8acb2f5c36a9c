/// <summary>
/// Pool of up to 1024 text entries stored as parallel arrays indexed by slot; a slot is free while
/// it holds no string.
/// </summary>
class TUW_Text
{
  public int[] m_iaY;
  public int[] m_iaX;
  public int[] m_iaW;
  public int[] m_iaV;
  public int[] m_iaFC;
  public int[] m_iaBC;
  public J_String[] m_sa;
  public TUGrph m_tug;
  public TUW_Text()
  {
    m_iaY = new int[1024];
    m_iaX = new int[1024];
    m_iaW = new int[1024];
    m_iaV = new int[1024];
    m_iaFC = new int[1024];
    m_iaBC = new int[1024];
    m_sa = new J_String[1024];
    for (int i = 0; i < 1024; i += 1)
    {
      m_iaFC[i] = -1;
    }
  }
  public int add(int y, int x, int w, int v, int fc, int bc, J_String s)
  {
    int i;
    // Finds the first free slot; returns -1 when all 1024 are taken, so callers must check before
    // indexing.
    for (i = 0; i < 1024 && m_sa[i] != null; i += 1);
    int re;
    if (i == 1024)
    {
      re = -1;
    }
    else
    {
      m_iaY[i] = y;
      m_iaX[i] = x;
      m_iaW[i] = w;
      m_iaV[i] = v;
      m_iaFC[i] = fc;
      m_iaBC[i] = bc;
      m_sa[i] = s;
      re = i;
    }
    return re;
  }
  public void put(int n, int y, int x)
  {
    if (n >= 0)
    {
      y += m_iaY[n];
      x += m_iaX[n];
      // A background of 1 << 24 or more draws the text once, offset by one pixel, in the low 24
      // bits as colour; -1 draws no background.
      if (m_iaBC[n] >= 1 << 24)
      {
        m_tug.setColor(m_iaBC[n] & (1 << 24) - 1);
        m_tug.m_g.lj(m_sa[n], x + 1, y + m_tug.m_iAscent + 1);
      }
      else if (m_iaBC[n] != -1)
      {
        int h = m_tug.m_f.getHeight();
        m_tug.setColor(m_iaBC[n]);
        // Background width is half the line height per byte, e.g. height 16 and 10 bytes gives 80
        // pixels.
        m_tug.m_g.fillRect(x, y, h * m_sa[n].getBytes().Length / 2, h);
      }
      m_tug.setColor(m_iaFC[n]);
      m_tug.drawStringML(m_sa[n], x, y + m_tug.m_iAscent, m_iaV[n]);
    }
  }
  public void setBC(int n, int c)
  {
    m_iaBC[n] = c;
  }
  public void setFC(int n, int c)
  {
    m_iaFC[n] = c;
  }
  public void swapColor(int n)
  {
    // Swapping twice restores the colours; a background of -1 becomes the foreground.
    int i = m_iaFC[n];
    m_iaFC[n] = m_iaBC[n];
    m_iaBC[n] = i;
  }
}
