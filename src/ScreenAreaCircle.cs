/*
 * Circular hit test for screen positions, optionally limited to the half below and/or right of the
 * centre. Centre, radius and both limits can be changed through properties between tests.
 */
using UnityEngine;


public class ScreenAreaCircle : ScreenArea
{
  protected float m_fX;
  protected float m_fY;
  protected float m_fRadius;

  protected bool m_bUseOnlyBottom;
  protected bool m_bUseOnlyRight;

  public ScreenAreaCircle(float fX, float fY, float fRadius)
  {
    m_fX = fX;
    m_fY = fY;
    m_fRadius = fRadius;
  }

  public float X
  {
    get { return m_fX; }
    set { m_fX = value; }
  }

  public float Y
  {
    get { return m_fY; }
    set { m_fY = value; }
  }

  public float Radius
  {
    get { return m_fRadius; }
    set { m_fRadius = value; }
  }

  public bool UseOnlyBottom
  {
    get { return m_bUseOnlyBottom; }
    set { m_bUseOnlyBottom = value; }
  }

  public bool UseOnlyRight
  {
    get { return m_bUseOnlyRight; }
    set { m_bUseOnlyRight = value; }
  }

  /// <summary>
  /// Squared distance is compared with the squared radius, so no square root is needed and the rim
  /// counts as inside. For example, centre (10,10), radius 5 and point (13,14) give 9+16=25, which
  /// is inside.
  /// </summary>
  public override bool IsWithinArea(int nPosX, int nPosY)
  {
    float f = (nPosX - m_fX) * (nPosX - m_fX) + (nPosY - m_fY) * (nPosY - m_fY);
    bool bAreaTest = f <= m_fRadius * m_fRadius;
    bool bUseOnlyBottom = m_bUseOnlyBottom ? nPosY >= m_fY : true;
    bool bUseOnlyRight = m_bUseOnlyRight ? nPosX >= m_fX : true;

    bool bRes = bAreaTest && bUseOnlyBottom && bUseOnlyRight;
    return bRes;
  }
}
