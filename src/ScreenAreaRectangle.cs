/*
 * Axis-aligned rectangle hit test in integer screen coordinates. Top is expected to be the smaller
 * y value and Bottom the larger.
 */
using UnityEngine;


public class ScreenAreaRectangle : ScreenArea
{
  private int m_nLeft;
  private int m_nTop;
  private int m_nRight;
  private int m_nBottom;

  public ScreenAreaRectangle()
  {
  }

  public ScreenAreaRectangle(int nLeft, int nTop, int nRight, int nBottom)
  {
    m_nLeft = nLeft;
    m_nTop = nTop;
    m_nRight = nRight;
    m_nBottom = nBottom;
  }

  public int Left
  {
    get { return m_nLeft; }
    set { m_nLeft = value; }
  }

  public int Top
  {
    get { return m_nTop; }
    set { m_nTop = value; }
  }

  public int Right
  {
    get { return m_nRight; }
    set { m_nRight = value; }
  }

  public int Bottom
  {
    get { return m_nBottom; }
    set { m_nBottom = value; }
  }

  /// <summary>
  /// Edges are inclusive, so Left 0 and Right 9 cover 10 pixels. The default constructor leaves all
  /// edges 0, so only (0,0) matches. If Left &gt; Right or Top &gt; Bottom, nothing matches.
  /// </summary>
  public override bool IsWithinArea(int nPosX, int nPosY)
  {
    bool b = (nPosX >= m_nLeft) && (nPosX <= m_nRight) && (nPosY >= m_nTop) && (nPosY <= m_nBottom);
    return b;
  }
}
