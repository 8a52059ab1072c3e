/*
 * Sphere placed at a ground x,y and raised to Height. It is picked by the ray from the camera
 * through a ground point, and its IsCollision always returns false.
 */
using UnityEngine;

public class BoundingSphere : BoundingShape
{
	public BoundingSphere( Vector2 fPosition, float fHeight, float fRadius )
	{
		m_fPosition = fPosition;
		m_fHeight = fHeight;
		m_fRadius = fRadius;
		m_eBoundType = EBoundsType.BoundingSphere;
	}

	/// <summary>
	///	Radius of the bounding sphere
	/// </summary>
	public float Radius
	{
		get { return m_fRadius;  }
		set {  m_fRadius = value; }
	}

	/// <summary>
	///	Height of the sphere above ground level
	/// </summary>
	public float Height
	{
		get { return m_fHeight;   }
		set {  m_fHeight = value; }
	}

	public override bool    IsCollision( BoundingShape CheckObject )
	{
		return false;
	}

	public override bool    IsInContact( Vector3 vCameraPos, Vector3 vGroundPos, float fCamVectorLen )
	{
		Vector3 vXYZpos = new Vector3( Position.x, Position.y, Height );
		// The cross product's length is twice the area of the triangle formed by the centre and
		// the two points. Dividing by the base length gives the centre's perpendicular distance
		// from the camera-to-ground line, so fCamVectorLen must be the length of that line.
		float   fDist   = Vector3.Cross( vXYZpos - vCameraPos, vXYZpos - vGroundPos ).magnitude / fCamVectorLen;
		float   fArea   = Radius + Global.Consts.UI.Map.SphereSensitiveAreaAdd;
		bool    ret     = fDist <= fArea;
		return ret;
	}

	protected float      m_fRadius;
	protected float      m_fHeight;
}
