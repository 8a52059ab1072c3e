using System;
using UnityEngine;

//
// Defines a stylus item
//
public class Stylus {

	bool m_bDown = false;

	int m_nPosX = 0;
	int m_nPosY = 0;


	// We want to stop clicking the terminal count as clicking in some of the buttons,
	// so this runs over the terminal button and returns true when we press and false when we release
	protected bool m_bClickAttempt = false;


	// Stylus can be enabled or disabled
	protected bool m_bEnabled = true;
	public bool Enabled {
		get { return m_bEnabled; }
		set { m_bEnabled = value; }
	}

	// If we are down
	public bool IsDown {
		get { return m_bDown; }
		set { m_bDown = value; }
	}
	// Our stylus position X
	public int PosX {
		get { return m_nPosX; }
		set { m_nPosX = Global.Math.ClampI(value, 0, Screen.width - 1); }
	}
	// Our stylus position Y
	public int PosY {
		get { return m_nPosY; }
		set { m_nPosY = Global.Math.ClampI(value, 0, Screen.height - 1); }
	}
	// Click attempt (to silence the clicks on the terminal button
	public bool ClickAttempt {
		get { return m_bClickAttempt; }
		// The setter ignores the assigned value and always clears the flag, so callers can only
		// reset it, never raise it.
		set { m_bClickAttempt = false; }
	}
	// Ignore Area.  We will not do click attempts in this area
	protected Rect m_DisabledClickArea = new Rect();

	public Rect DisabledClickArea {
		get { return m_DisabledClickArea; }
		set { m_DisabledClickArea = value; }
	}
	
	// All the Java derived devices set the position whenever they can, so it's crucial to implement
	// the stylus so that the clamps above (for X and Y) work well.
	public void SetStylusPositionChecked( int nPosX, int nPosY ) {
		PosX = nPosX;
		PosY = nPosY;
	}

	/// <summary>
	/// Once per frame: reads touch or mouse, moves the stylus only while enabled, and keeps
	/// m_bClickAttempt true only while the press is inside DisabledClickArea.
	/// </summary>
	public void Update() {

		// Look for touches
		Vector2 touchPosition = new Vector2();
		bool bClickAttempt = false;

		// for Android
		if( Application.platform == RuntimePlatform.Android ) {
			foreach( Touch touch in Input.touches ) {
				bool touchPhaseEnded = true;

				if( touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled ) {
					// Touch Y is flipped so the origin is the top-left corner, matching the mouse
					// path below and the clamp in PosY.
					touchPosition = new Vector2( (int)touch.position.x, ( Screen.height - (int)touch.position.y ) );
					touchPhaseEnded = false;
					if( m_bEnabled ) {
						SetStylusPositionChecked( (int)touchPosition.x, (int)touchPosition.y );
					}
				}

				if( m_bEnabled ) {
					// A touch that ended or was cancelled releases the stylus; with several
					// touches, the last one in the list decides.
					IsDown = ( !touchPhaseEnded );
				}
				bClickAttempt = ( !touchPhaseEnded );
			}
		}
		else {
			// for Web Player/PC

			touchPosition = new Vector2( (int)Input.mousePosition.x, ( Screen.height - (int)Input.mousePosition.y ) );

			bClickAttempt = Input.GetMouseButton(0);

			if( m_bEnabled ) {
				SetStylusPositionChecked( (int)touchPosition.x, (int)touchPosition.y );

				IsDown = Input.GetMouseButton(0);
			}
		}

		if( bClickAttempt ) {

			// Ignore Area

			if( touchPosition.x > DisabledClickArea.xMin ) {
				if( touchPosition.x < DisabledClickArea.xMax ) {
					if( touchPosition.y > DisabledClickArea.yMin ) {
						if( touchPosition.y < DisabledClickArea.yMax ) {
							if( !m_bClickAttempt ) {
								m_bClickAttempt = true;
							}
							// Returning here skips the reset below, so the flag stays raised for
							// as long as the press remains inside the area.
							return;
						}
					}
				}
			}
		}

		// Any release or press outside the area clears the flag.
		if( m_bClickAttempt ) {
			m_bClickAttempt = false;
		}
		
	}
}
