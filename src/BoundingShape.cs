/*
 * Base for hit shapes placed by a 2D position. Each subclass sets BoundType in its constructor,
 * and IsCollision implementations read that value to choose how to cast the other shape.
 */
using UnityEngine;

public abstract class BoundingShape
{
	public BoundingShape()  { m_eBoundType = EBoundsType.Unknown; }
	public EBoundsType BoundType  { get { return m_eBoundType; } }
	public Vector2 Position
	{
		get { return m_fPosition; }
		set { m_fPosition = value; }
	}

	public abstract bool    IsCollision( BoundingShape CheckObject );
	public abstract bool    IsInContact(  Vector3 vCameraPos, Vector3 vGroundPos, float fCamVectorLen );

	protected EBoundsType    m_eBoundType;
	protected Vector2        m_fPosition;
}
