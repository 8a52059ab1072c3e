/*
 * Ground circle in the x,y plane. It overlaps another ground circle or a bounding sphere when the
 * centres are no farther apart than the sum of the radii, and the sphere's height is ignored. It
 * is picked when the ground point under the cursor lies within its radius plus a sensitivity
 * margin.
 */
using UnityEngine;

public class BoundingCircle : BoundingShape
{
	public BoundingCircle( Vector2 Position, float Radius )
	{
		m_fPosition = Position;
		m_Radius = Radius;
		m_eBoundType = EBoundsType.GroundCircle;
	}

	/// <summary>
	///	Radius of the bounding circle
	/// </summary>
	public float Radius
	{
		get { return m_Radius;  }
		set {  m_Radius = value; }
	}

	/// <summary>
	/// Check collision with bounding circles and spheres
	/// </summary>
	public override bool    IsCollision( BoundingShape CheckObject )
	{
		if (CheckObject.BoundType == EBoundsType.GroundCircle)
		{
			BoundingCircle SphereToCheck = (BoundingCircle) CheckObject;
			float fTotalRadius = SphereToCheck.m_Radius + m_Radius;
			// Squared distances are compared, so no square root is needed: radii 1 and 2 give 9,
			// and centres 2,2 apart give 8, which counts as a collision.
			fTotalRadius *= fTotalRadius;
			float fDistance = (SphereToCheck.Position - m_fPosition).sqrMagnitude;

			if (fDistance > fTotalRadius)
				return false;

			return true;
		}
		else if (CheckObject.BoundType == EBoundsType.BoundingSphere)
		{
			BoundingSphere SphereToCheck = (BoundingSphere) CheckObject;
			float fTotalRadius = SphereToCheck.Radius + m_Radius;
			fTotalRadius *= fTotalRadius;
			float fDistance = (SphereToCheck.Position - m_fPosition).sqrMagnitude;

			if (fDistance > fTotalRadius)
				return false;

			return true;
		}

		// Every other bound type reports no collision.
		return false;
	}

	public override bool    IsInContact( Vector3 vCameraPos, Vector3 vGroundPos, float fCamVectorLen )
	{
		// Only the ground point's x,y are used; the camera position and the ray length play no
		// part.
		Vector2 vTwoPos = Position - new Vector2( vGroundPos.x, vGroundPos.y );
		float   fGroundLen = vTwoPos.sqrMagnitude;
		float   fArea = Radius + Global.Consts.UI.Map.CircleSensitiveAreaAdd;
		bool    ret = fGroundLen <= fArea*fArea;
		return ret;
	}

	protected float      m_Radius;
}
