/*
 * A 2D entity type that adds no members of its own to Entity2D.
 */
using UnityEngine;


public class Rectangle2D : Entity2D
{
  public Rectangle2D()
  {
  }
}
