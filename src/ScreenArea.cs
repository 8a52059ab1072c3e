/*
 * Abstract screen region that answers whether an integer pixel position lies inside it.
 */
using UnityEngine;


public abstract class ScreenArea
{
  public abstract bool IsWithinArea(int nPosX, int nPosY);
}
