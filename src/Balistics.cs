/*
 * Moves a projectile along an arc from a launch point to a target. SetTargetPos turns the
 * horizontal distance and the fixed horizontal speed into a flight time. It then works out the
 * starting vertical speed that brings z, the height axis, back to the target's height at that
 * time. Each Update advances the clock, maps it to a clamped 0..1 phase, samples the arc at that
 * phase and turns the rotation toward a point a little further along. The total time runs past
 * landing by the tail's length, and IsOver compares the clock against that total.
 */
using UnityEngine;

public class Balistics
{
	protected Phase     m_phase                 = new Phase();
	protected float     m_fTime;                // Time between when the projectile is launched          and now.
	protected float     m_fProjectileFlyTime;   // Time between when the projectile is launched          and when it reaches the target.
	protected float     m_fTotalTime;           // Time between when the projectile is launched          and when it turns to void.
	protected float     m_fHorizontalSpeed;
	protected float     m_fVerticalSpeed;
	/// <summary>
	/// Target minus launch with z dropped; GetPositionAtValue scales it by the phase, so a phase of
	/// 1 lands exactly on the target's x,y.
	/// </summary>
	protected Vector3   m_vHorizontalVector;
	protected Vector3   m_vLaunchPos;
	protected Vector3   m_vTargetPos;
	protected Vector3   m_vPosition             = Vector3.zero;
	protected Vector3   m_rotation;

	public Balistics( Vector3 vLaunchPos, Vector3 vTargetPos, float fHolizontalSpeed )
	{
		m_vLaunchPos = vLaunchPos;
		m_fHorizontalSpeed = fHolizontalSpeed;
		SetTargetPos( vTargetPos );
	}

	public Phase    Phase                 { get { return m_phase; } }
	public float    Time                  { get { return m_fTime; } }
	public float    ProjectileFlyTime     { get { return m_fProjectileFlyTime; } }
	public float    TotalTime             { get { return m_fTotalTime; } }
	public float    HorizontalSpeed       { get { return m_fHorizontalSpeed; } }
	public float    VerticalSpeed         { get { return m_fVerticalSpeed; } set { m_fVerticalSpeed = value;  } }
	public Vector3  HorizontalVector      { get { return m_vHorizontalVector; } }
	public Vector3  LaunchPos             { get { return m_vLaunchPos; } }
	public Vector3  TargetPos             { get { return m_vTargetPos; } }
	public Vector3  Position              { get { return m_vPosition; } set { m_vPosition = value;  } }
	public Vector3  Rotation              { get { return m_rotation; } set { m_rotation = value;  } }

	public Vector3  GetPositionAtValue( float fValue )
	{
		// The horizontal part moves linearly with the phase, but gravity needs real seconds, so
		// the phase is turned back into time: with a fly time of 2 s, a phase of 0.5 gives half
		// the horizontal vector and t = 1 s for the height.
		float fDeltaTime = fValue * m_fProjectileFlyTime;
		Vector3 vCalculatedPos = m_vLaunchPos            + m_vHorizontalVector * fValue
                           + new Vector3( 0, 0,            m_fVerticalSpeed              * fDeltaTime
                                                          - Global.Consts.Battle.Physics.GravityForProjectiles * fDeltaTime * fDeltaTime * 0.5f );

		return vCalculatedPos;
	}

	public bool     IsOver()
	{
		return m_fTime >= m_fTotalTime;
	}

	public void      SetTargetPos( Vector3 vTargetPos )
	{
		m_vTargetPos = vTargetPos;

		m_vHorizontalVector = new Vector3( vTargetPos.x, vTargetPos.y, 0 ) - new Vector3( m_vLaunchPos.x, m_vLaunchPos.y, 0 );
		// The vertical speed below is solved from zLaunch + v*T - g*T*T/2 = zTarget; for example g
		// = 10, T = 2, launch z 5 and target z 1 give v = 10 - 4/2 = 8, and then z(2) = 5 + 16 -
		// 20 = 1.
		float fHorizontalDistance = m_vHorizontalVector.magnitude;
		// A zero speed gives a fly time of infinity, and the vertical speed and phase below become
		// NaN or infinite. Launch and target at the same x,y give a fly time of zero.
		m_fProjectileFlyTime = fHorizontalDistance / m_fHorizontalSpeed;

		// https://en.wikipedia.org/wiki/Projectile_motion#Angle_.CE.B8_required_to_hit_coordinate_.28x.2Cy.29
		m_fVerticalSpeed = m_fProjectileFlyTime > 0f
						 ? Global.Consts.Battle.Physics.GravityForProjectiles * m_fProjectileFlyTime * 0.5f
						   - (m_vLaunchPos.z - vTargetPos.z) / m_fProjectileFlyTime
						 : 0f;

		// The extra time is how long the tail (second distance plus quad length times quad count)
		// takes to cover its length at the same horizontal speed, so IsOver stays false until the
		// tail has caught up with the landing point.
		m_fTotalTime = m_fProjectileFlyTime
				+ (Global.Consts.Battle.Particles.ProjectilesTail.TailSecondDist + Global.Consts.Battle.Particles.ProjectilesTail.TailNextQuadsLen * Global.Consts.Battle.Particles.ProjectilesTail.Quads) / m_fHorizontalSpeed;
	}

	public void		Update( float fDeltaTime )
	{
		m_fTime += fDeltaTime;

		// Clamped at 1 so the position rests on the target during the extra tail time; with a zero
		// fly time the phase jumps straight to 1.
		m_phase.Value = m_fProjectileFlyTime > 0f ? Mathf.Clamp01( m_fTime / m_fProjectileFlyTime ) : 1f;
		m_vPosition = GetPositionAtValue( m_phase.Value );

		// Once the phase is at max, the rotation from the last flying frame is kept.
		if (!m_phase.IsAtMax())
		{
			Phase nextPhase = new Phase( m_phase.Value );
			// A point a short step further along the same arc gives the heading; the yaw around z
			// is offset by 90 degrees, and the pitch comes from the height difference.
			nextPhase.Increment( 0.010f, m_fProjectileFlyTime );
			Vector3 vNextPos = GetPositionAtValue( nextPhase.Value );
			m_rotation = new Vector3( 0,
			                          Global.Math.FindRotationAroundZ( m_vPosition, vNextPos ) + 90,
									  Global.Math.FindRotationVertical( m_vPosition, vNextPos ) );
		}
	}
}
