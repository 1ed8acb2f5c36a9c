/// <summary>
/// Keeps a cursor line per window and marks it by swapping that line's colours. startCmd shows the
/// mark, endCmd hides it, and cmdDown and cmdUp move it with wraparound.
/// </summary>
class TUWnd2 : TUWnd
{
  public int[] m_ia2Pos;
  public TUWnd2()
  {
    m_ia2Pos = new int[256];
  }
  public void cmdDown(int n)
  {
    swapTextColor(n);
    m_ia2Pos[n] += 1;
    if (m_ia2Pos[n] == getTextCount(n))
    {
      m_ia2Pos[n] = 0;
    }
    swapTextColor(n);
  }
  public void cmdUp(int n)
  {
    swapTextColor(n);
    if (m_ia2Pos[n]-- == 0)
    {
      m_ia2Pos[n] = getTextCount(n) - 1;
    }
    swapTextColor(n);
  }
  public void endCmd(int n)
  {
    swapTextColor(n);
  }
  public void startCmd(int n)
  {
    swapTextColor(n);
  }
  public void swapTextColor(int n)
  {
    swapTextColor(n, m_ia2Pos[n]);
  }
}
