/// <summary>
/// Manages up to 256 windows, each an optional filled rectangle with up to 256 text lines stored in
/// the shared TUW_Text pool. A 256-by-256 table maps window and line number to pool slot, where -1
/// marks an empty line. Because lines fill from the front, the first -1 also ends the list. put
/// draws the fill, then each line offset by the window origin.
/// </summary>
class TUWnd
{
  public readonly TUW_Text m_t = new TUW_Text();
  public int[] m_iaY;
  public int[] m_iaX;
  public int[] m_iaW;
  public int[] m_iaV;
  public int[] m_iaC;
  public int[] m_iaT;
  public TUGrph m_tug;
  public TUWnd()
  {
    m_iaY = new int[256];
    m_iaX = new int[256];
    m_iaW = new int[256];
    m_iaV = new int[256];
    m_iaC = new int[256];
    m_iaT = new int[256 * 256];
    for (int i = 0; i < 256; i += 1)
    {
      // -2 marks a free window slot, while -1 means in use with no background fill.
      m_iaC[i] = -2;
      for (int j = 0; j < 256; j += 1)
      {
        m_iaT[i * 256 + j] = -1;
      }
    }
  }
  public int add(int y, int x, int w, int v)
  {
    return add(y, x, w, v, -1);
  }
  public int add(int y, int x, int w, int v, int c)
  {
    int i;
    for (i = 0; i < 256 && m_iaC[i] != -2; i += 1);
    int re;
    if (i == 256)
    {
      re = -1;
    }
    else
    {
      m_iaY[i] = y;
      m_iaX[i] = x;
      m_iaW[i] = w;
      m_iaV[i] = v;
      m_iaC[i] = c;
      re = i;
    }
    return re;
  }
  public unsafe void addText(int n, int y, int x, int c, sbyte* cp)
  {
    addText(n, y, x, c, -1, cp);
  }
  public void addText(int n, int y, int x, int c, J_String s)
  {
    addText(n, y, x, c, -1, s);
  }
  public unsafe void addText(int n, int y, int x, int fc, int bc, sbyte* cp)
  {
    var s = new J_String(cp);
    addText(n, y, x, fc, bc, s);
  }
  public void addText(int n, int y, int x, int fc, int bc, J_String s)
  {
    // When all 256 lines are taken, the text is dropped without notice.
    for (int i = 0; i < 256; i += 1)
    {
      int j = n * 256 + i;
      if (m_iaT[j] == -1)
      {
        // The width and height passed are the window's W and V minus y and x, so W 100 and y 20
        // give 80; a full pool returns -1, leaving the line empty.
        m_iaT[j] = m_t.add(y, x, m_iaW[n] - y, m_iaV[n] - x, fc, bc, s);
        return;
      }
    }
  }
  public int getText(int n, int i)
  {
    return m_iaT[n * 256 + i];
  }
  public int getTextCount(int n)
  {
    int i;
    // Stops at the first -1 or at the end of the window's 256 lines.
    for (i = 0; i < 256 && getText(n, i) != -1; i += 1);
    return i;
  }
  public void put(int n)
  {
    if (m_iaC[n] >= 0)
    {
      m_tug.setColor(m_iaC[n]);
      // V is passed as the width and W as the height.
      m_tug.m_g.fillRect(m_iaX[n], m_iaY[n], m_iaV[n], m_iaW[n]);
    }
    for (int i = 0; i < 256; i += 1)
    {
      int j = getText(n, i);
      if (j == -1)
      {
        break;
      }
      m_t.put(j, m_iaY[n], m_iaX[n]);
    }
  }
  public void setY(int n, int y)
  {
    m_iaY[n] = y;
  }
  public unsafe void setString(int n, int i, sbyte* cp)
  {
    m_t.m_sa[getText(n, i)] = new J_String(cp);
  }
  public void setString(int n, int i, J_String s)
  {
    m_t.m_sa[getText(n, i)] = s;
  }
  public void setTextBC(int n, int i, int c)
  {
    m_t.setBC(getText(n, i), c);
  }
  public void setTextFC(int n, int i, int c)
  {
    m_t.setFC(getText(n, i), c);
  }
  public void swapTextColor(int n, int i)
  {
    m_t.swapColor(getText(n, i));
  }
}
