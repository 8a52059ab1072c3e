/*
 * Drives a SmartCamera once per Update. In order, it runs any scripted pan, advances a slow zoom,
 * reads keys and the mouse, applies free movement and rotation, starts a mouse-wheel zoom, and
 * finally clamps the ground point under the screen centre inside borders that depend on zoom. The
 * MoveToLookAt methods start a pan by storing a goal and resetting m_movePhase, and a duration of
 * zero or less moves at once. A pan is either a straight eased offset or a spline bent by two
 * offsets. ZoomSlowly starts zooms, called from ToggleZoom or by the mouse wheel.
 */
using UnityEngine;

public class CameraSoul : Soul
{
	public CameraSoul():base()	{}

	public bool        CameraFPSMode  { get { return m_bCameraFPSMode; } set { m_bCameraFPSMode = value; } }
	public bool        IgnoreBorders  { get { return m_bIgnoreBorders; } set { m_bIgnoreBorders = value; } }
	public SmartCamera Camera         { get { return m_camera;         } set { m_camera = value; } }

	public Vector3	MoveRequiredToLookAt( Vector3 vPos )
	{
		Vector3 vMove = Vector3.zero;

		// The reference point is the horizontal centre at 44% of the screen height rather than the
		// exact centre; the returned move puts vPos where that point now hits the ground.
		Vector2 vScreenPoint = new Vector2( Screen.width / 2, Screen.height * 0.44f );
		Vector3? oldTarget = m_camera.FindPointOnGround( vScreenPoint );
		// If that screen point meets no ground, the move stays zero.
		if(oldTarget!=null)
		{
			Vector3 oldTargetPos = oldTarget.Value;
			Vector3 newTargetPos = vPos;
			vMove = newTargetPos - oldTargetPos;
		}

		return vMove;
	}

	public void    MoveToLookAtEntity( Entity3D entity, float fOverTime, Vector2 vBend1, Vector2 vBend2 )
	{
		if(fOverTime<=0.0f)
		{
			MoveToLookAtEntity( entity );
		}
		else
		{
			Vector2 vScreenPoint = new Vector2( Screen.width / 2, Screen.height * 0.44f );
			Vector3? oldTarget = m_camera.FindPointOnGround( vScreenPoint );
			// If no ground point is found, the start keeps whatever an earlier bent move left
			// there.
			if(oldTarget!=null)
			{
				m_vStartingMovePos = oldTarget.Value;
			}
			m_vFinalMovePos = entity.Position;
			m_fMoveOverTime = fOverTime;
			m_movePhase.Value = 0.0f;

			m_bBendMovement = true;
			m_vMoveBend1    = vBend1;
			m_vMoveBend2    = vBend2;
		}
	}

	public void    MoveToLookAtEntity( Entity3D entity, float fOverTime )
	{
		if(fOverTime<=0.0f)
		{
			MoveToLookAtEntity( entity );
		}
		else
		{
			m_bBendMovement = false;
			m_fMoveOverTime = fOverTime;
			// The whole offset is measured once here; MoveToLookAtSomething then applies it in
			// slices each frame.
			m_vMoveOverTime = MoveRequiredToLookAt( entity.Position );
			m_movePhase.Value = 0.0f;
		}
	}

	public void    MoveToLookAtEntity( Entity3D entity )
	{
		Vector3	vMove = MoveRequiredToLookAt( entity.Position );

		m_camera.Move(vMove);
	}

	public void    MoveToLookAtPos( Vector3 vPos, float fOverTime, Vector2 vBend1, Vector2 vBend2 )
	{
		if(fOverTime<=0.0f)
		{
			MoveToLookAtPos( vPos );
		}
		else
		{
			Vector2 vScreenPoint = new Vector2( Screen.width / 2, Screen.height * 0.44f );
			Vector3? oldTarget = m_camera.FindPointOnGround( vScreenPoint );
			if(oldTarget!=null)
			{
				m_vStartingMovePos = oldTarget.Value;
			}
			m_vFinalMovePos = vPos;
			m_fMoveOverTime = fOverTime;
			m_movePhase.Value = 0.0f;

			m_bBendMovement = true;
			m_vMoveBend1    = vBend1;
			m_vMoveBend2    = vBend2;
		}
	}

	public void    MoveToLookAtPos( Vector3 vPos, float fOverTime )
	{
		if(fOverTime<=0.0f)
		{
			MoveToLookAtPos( vPos );
		}
		else
		{
			m_bBendMovement = false;
			m_fMoveOverTime = fOverTime;
			m_vMoveOverTime = MoveRequiredToLookAt( vPos );
			m_movePhase.Value = 0.0f;
		}
	}

	public void    MoveToLookAtPos( Vector3 vPos )
	{
		Vector3	vMove = MoveRequiredToLookAt( vPos );

		m_camera.Move(vMove);
	}

	protected Vector3 GetMoveAmountFromPhase( Phase phase )
	{
		// Half linear and half quadratic ease-out: a phase of 0.5 gives quad 0.75 and a final
		// fraction of 0.25 + 0.375 = 0.625, while 0 and 1 map to 0 and 1.
		float quad = 1.0f - (1.0f - phase.Value) * (1.0f - phase.Value);
		float quad_mix = 0.5f;
		float final_move = phase.Value * (1.0f - quad_mix) + quad * quad_mix;
		return (m_vMoveOverTime * final_move);
	}

	protected void    MoveToLookAtSomething( float fDeltaTime )
	{
		if(!m_movePhase.IsAtMax())
		{
			// Moving by the difference between the eased amounts before and after the step makes
			// the slices add up to the full offset, without undoing other camera moves made
			// between frames.
			Vector3 old_move = GetMoveAmountFromPhase( m_movePhase );
			m_movePhase.Increment( fDeltaTime, m_fMoveOverTime );
			Vector3 new_move = GetMoveAmountFromPhase( m_movePhase );
			Vector3 move = new_move - old_move;

			m_camera.Move(move);
		}
	}

	protected void	 ZoomOverTime( float fDeltaTime )
	{
		if (m_zoomPhase.IsAtMax())
			return;

		// The phase advances even when no ground point is found below, so that frame's share of
		// the zoom is skipped rather than delayed.
		m_zoomPhase.Increment( fDeltaTime, m_fZoomOverTime );

		Vector3? target = m_camera.FindPointOnGround( m_vZoomAtScreenPos );
		if (target == null)
			return;
		// Lerp from 1 to the goal, weighted by one minus InvValue raised to the 8th power.
		float value = 1-Mathf.Pow(m_zoomPhase.InvValue, 8.0f);
		float zoom = Mathf.Lerp( 1.0f, m_fZoomValueGoal, value );
		// Camera.Zoom gets the ratio to the factor already applied, so the steps multiply to the
		// goal: a goal of 2 reached via 1.5 applies 1.5 and then 1.333.
		float zoomChange = zoom / m_fZoomValueNow;
		m_camera.Zoom( zoomChange, target.Value );
		m_fZoomValueNow = zoom;
	}

	protected void ZoomSlowly( float fZoomGoal, float fOverTime, Vector2 vScreenPos )
	{
		m_zoomPhase.Value     = 0.0f;
		// The goal is relative to the camera distance when the zoom starts, so the applied factor
		// restarts at 1.
		m_fZoomValueNow       = 1.0f;
		m_fZoomValueGoal      = fZoomGoal;
		m_fZoomOverTime       = fOverTime;
		m_vZoomAtScreenPos    = vScreenPos;
	}

	public void ToggleZoom( Vector2 vScreenPos )
	{
		float fPosDist   = (m_camera.Position - m_camera.LookAt).magnitude;
		// The goal is the preset distance farther from the current one: near ZoomDistance1 it aims
		// for ZoomDistance2, otherwise for ZoomDistance1, and each direction has its own duration.
		float fMinZoomDist = Mathf.Abs( fPosDist - Global.Consts.Battle.Camera.ZoomDistance1 );
		float fMaxZoomDist = Mathf.Abs( fPosDist - Global.Consts.Battle.Camera.ZoomDistance2 );
		float fGoalZoomDist  = fMinZoomDist < fMaxZoomDist ? Global.Consts.Battle.Camera.ZoomDistance2 : Global.Consts.Battle.Camera.ZoomDistance1;
		float fGoalOverTime  = fMinZoomDist < fMaxZoomDist ? Global.Consts.Battle.Camera.SlowZoomOutTime : Global.Consts.Battle.Camera.SlowZoomInTime;
		// The zoom ratio is the current distance over the goal distance; for example, 20 over 40
		// gives 0.5.
		float fGoalZoom      = fPosDist / fGoalZoomDist;
		ZoomSlowly( fGoalZoom, fGoalOverTime, vScreenPos );
	}

	protected void		BentMoveToLookAtSomething( float fDeltaTime )
	{
		if (!m_movePhase.IsAtMax())
		{
			m_movePhase.Increment( fDeltaTime, m_fMoveOverTime );

			Vector3 vGoalPos = Vector3.zero;
			// Each axis follows a spline whose inner control points are the start and end pushed
			// by the two bend offsets; the goal's z stays 0, and the look is moved there at once
			// on every frame.
			vGoalPos.x = Global.Math.GetSpline( m_vStartingMovePos.x, m_vStartingMovePos.x + m_vMoveBend1.x, m_vFinalMovePos.x + m_vMoveBend2.x, m_vFinalMovePos.x, m_movePhase.Value );
			vGoalPos.y = Global.Math.GetSpline( m_vStartingMovePos.y, m_vStartingMovePos.y + m_vMoveBend1.y, m_vFinalMovePos.y + m_vMoveBend2.y, m_vFinalMovePos.y, m_movePhase.Value );

			MoveToLookAtPos( vGoalPos );
		}
		else
		{
			// Clearing the flag returns Update to the straight pan path, whose phase is also at
			// max, so nothing further moves.
			m_bBendMovement = false;
		}
	}

	protected void      ControlCamera( float fDeltaTime )
	{
		if (Input.GetKeyDown( KeyCode.C ))
			m_bCameraFPSMode = !m_bCameraFPSMode;

		m_bMoveCameraLeft  	    = Input.GetKey( KeyCode.A );
		m_bMoveCameraRight      = Input.GetKey( KeyCode.D );
		m_bMoveCameraForward    = Input.GetKey( KeyCode.W );
		m_bMoveCameraBackwards  = Input.GetKey( KeyCode.S );

		// Offsets of the mouse from the screen centre in pixels, positive when the cursor is right
		// of or below the centre; the rotation step consumes them.
		m_fCameraRotMouseX       = -( Screen.width  / 2 - Input.mousePosition.x );
		m_fCameraRotMouseY       =    Screen.height / 2 - Input.mousePosition.y;
	}

	public override void  Update( float fDeltaTime )
	{
		if (m_bBendMovement)
			BentMoveToLookAtSomething( fDeltaTime );
		else
			MoveToLookAtSomething( fDeltaTime );

		ZoomOverTime( fDeltaTime );

		ControlCamera( fDeltaTime );
		Vector3 vCamMove = Vector3.zero;
		Vector3 vCamHoriz = m_camera.LookAt - m_camera.Position;
		// Outside FPS mode forward is flattened so that W and S keep the camera's height, while in
		// FPS mode it follows the view.
		if (!m_bCameraFPSMode)
			vCamHoriz.z = 0;
		vCamHoriz.Normalize();
		// Crossing forward with up gives the sideways axis; A subtracts it and D adds it.
		Vector3 vCamLeft = Vector3.Cross( vCamHoriz, m_camera.Up );

		if (m_bMoveCameraLeft)
			vCamMove -= vCamLeft;
		if (m_bMoveCameraRight)
			vCamMove += vCamLeft;
		if (m_bMoveCameraForward)
			vCamMove += vCamHoriz;
		if (m_bMoveCameraBackwards)
			vCamMove -= vCamHoriz;

		if (vCamMove.sqrMagnitude > 0)
		{
			// Normalising keeps diagonal moves from being faster; the speed is 5 units per second,
			// and the camera position and look-at shift together.
			vCamMove.Normalize();
			vCamMove *= 5 * fDeltaTime;
			m_camera.Position += vCamMove;
			m_camera.LookAt += vCamMove;
		}

		// The XOR means holding both rotate keys cancels out.
		if (m_bRotateCameraLeft ^ m_bRotateCameraRight || (m_bCameraFPSMode && (m_fCameraRotMouseX != 0 || m_fCameraRotMouseY != 0)))
		{
			// Quaternion.AngleAxis takes degrees, so this value is used as degrees per second.
			float fCameraRotSpeed = Mathf.PI / 2;
			Vector3 vCamLookAtHoriz = m_camera.LookAt - m_camera.Position;

			float fAngle = 0;
			float fAngleVertical = 0;
			if (m_bRotateCameraLeft)
				fAngle -= fCameraRotSpeed * fDeltaTime;
			if (m_bRotateCameraRight)
				fAngle += fCameraRotSpeed * fDeltaTime;
			if (m_bCameraFPSMode)
			{
				// In FPS mode the key direction flips, and each pixel of mouse offset adds 0.14
				// times the speed to the yaw and the pitch.
				fAngle *= -1;
				fAngle -= m_fCameraRotMouseX * 0.14f * fCameraRotSpeed * fDeltaTime;
				fAngleVertical -= m_fCameraRotMouseY  * 0.14f * fCameraRotSpeed * fDeltaTime;

				// The offsets are zeroed once used, and ControlCamera rebuilds them on the next
				// frame.
				m_fCameraRotMouseX = 0;
				m_fCameraRotMouseY = 0;
			}
			Quaternion q = Quaternion.AngleAxis( fAngle, m_camera.Up  ) * Quaternion.AngleAxis( fAngleVertical, vCamLeft );
			Matrix4x4 m = Matrix4x4.TRS( Vector3.zero, q, Vector3.one );

			vCamLookAtHoriz = m.MultiplyVector( vCamLookAtHoriz );

			// FPS mode turns the look-at around the camera; otherwise the camera orbits around the
			// look-at.
			if (m_bCameraFPSMode)
				m_camera.LookAt = m_camera.Position + vCamLookAtHoriz;
			else
				m_camera.Position = m_camera.LookAt - vCamLookAtHoriz;
		}

		float fMouseWheel = Input.GetAxis("Mouse ScrollWheel")*Global.Consts.Battle.Camera.MouseWheelMoveMult;
		if (fMouseWheel != 0)
		{
			float fPosDist   = (m_camera.Position - m_camera.LookAt).magnitude;
			// The wheel scales the distance by one minus its value, within the min and max
			// distances: a distance of 30 and a wheel value of 0.1 give 27 and a goal zoom of
			// 30/27, about 1.11, centred on the stylus position.
			float fNewPosDist = Mathf.Clamp( fPosDist*(1-fMouseWheel),
			                                Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax );
			float fGoalZoomOverTime = Global.Consts.Battle.Camera.MouseWheelZoomTime;
			float fGoalZoom = fPosDist / fNewPosDist;
			Vector2 vScreenPoint = new Vector2((float)m_game.Stylus.PosX,(float)m_game.Stylus.PosY);
			ZoomSlowly(fGoalZoom, fGoalZoomOverTime, vScreenPoint);
		}

		if (!m_bCameraFPSMode && !m_bIgnoreBorders)
		{
			Vector2 vScreenPoint = new Vector2( Screen.width / 2, Screen.height / 2 );
			Vector3? posOnGround = m_camera.FindPointOnGround( vScreenPoint );
			if (posOnGround != null)
			{
				Vector3 vGroundPos = posOnGround.Value;

				float fPosDist = (m_camera.Position - m_camera.LookAt).magnitude;
				// 0 at the minimum distance and 1 at the maximum, used to blend between the close
				// and far border rectangles; for example, a level of 0.5 between xMin values of
				// -10 and -20 gives -15.
				float fZoomLevel01 = Mathf.InverseLerp( Global.Consts.Battle.Camera.DistanceToLookAtMin, Global.Consts.Battle.Camera.DistanceToLookAtMax, fPosDist );

				float fBorderMinX = Mathf.Lerp( Global.Consts.Battle.Camera.CameraBordersLowZoom.xMin, Global.Consts.Battle.Camera.CameraBordersHighZoom.xMin, fZoomLevel01 );
				float fBorderMaxX= Mathf.Lerp( Global.Consts.Battle.Camera.CameraBordersLowZoom.xMax, Global.Consts.Battle.Camera.CameraBordersHighZoom.xMax, fZoomLevel01 );
				float fBorderMinY = Mathf.Lerp( Global.Consts.Battle.Camera.CameraBordersLowZoom.yMin, Global.Consts.Battle.Camera.CameraBordersHighZoom.yMin, fZoomLevel01 );
				float fBorderMaxY= Mathf.Lerp( Global.Consts.Battle.Camera.CameraBordersLowZoom.yMax, Global.Consts.Battle.Camera.CameraBordersHighZoom.yMax, fZoomLevel01 );

				float fPosX = Global.Math.ClampF( vGroundPos.x, fBorderMinX, fBorderMaxX );
				float fPosY = Global.Math.ClampF( vGroundPos.y, fBorderMinY, fBorderMaxY );
				Vector3 vNewPos = new Vector3( fPosX,
				                               fPosY,
				                               vGroundPos.z );
				// Moving by the clamp correction pulls the centre ground point back inside the
				// borders and leaves it unchanged when it is already inside.
				m_camera.Move( vNewPos - vGroundPos );
			}
		}
	}

	protected bool      m_bCameraFPSMode       = false;
	protected bool      m_bIgnoreBorders       = false;

	protected bool      m_bMoveCameraLeft      = false;
	protected bool      m_bMoveCameraRight     = false;
	protected bool      m_bMoveCameraForward   = false;
	protected bool      m_bMoveCameraBackwards = false;
	protected bool      m_bRotateCameraLeft    = false;
	protected bool      m_bRotateCameraRight   = false;

	/// <summary>
	/// Whole offset of a straight pan; the eased slices are fractions of it.
	/// </summary>
	protected Vector3   m_vMoveOverTime        = Vector3.zero;
	protected Vector3   m_vStartingMovePos     = Vector3.zero;
	protected Vector3   m_vFinalMovePos        = Vector3.zero;

	protected bool      m_bBendMovement        = false;
	/// <summary>
	/// Offsets added to the start and final positions to form the spline's inner control points.
	/// </summary>
	protected Vector2   m_vMoveBend1           = Vector2.zero;
	protected Vector2   m_vMoveBend2           = Vector2.zero;

	protected float     m_fCameraRotMouseX     = 0;
	protected float     m_fCameraRotMouseY     = 0;

	/// <summary>
	/// Both phases start at 1, so no pan or zoom runs until one is started.
	/// </summary>
	protected Phase     m_movePhase            = new Phase(1);
	protected Phase     m_zoomPhase            = new Phase(1);
	protected float     m_fMoveOverTime        = 0;
	protected float     m_fZoomOverTime        = 0;
	/// <summary>
	/// Zoom factor applied so far in the current slow zoom, relative to the distance when it
	/// started.
	/// </summary>
	protected float     m_fZoomValueNow;
	protected float     m_fZoomValueGoal;
	protected Vector2   m_vZoomAtScreenPos;

	protected SmartCamera   m_camera;
}
