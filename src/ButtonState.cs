/*
 * Holds one visual snapshot of a button (a position, scale and alpha) that can be blended toward
 * another snapshot and written onto an Entity2D.
 */
using UnityEngine;
using System;


public class ButtonState
{
	public ButtonState()
	{
	}
	
	public ButtonState( Vector2 vPosition, float fScale, float fAlpha )
	{
		m_vPosition = vPosition;
		m_fScale = fScale;
		m_fAlpha = fAlpha;
	}


	public Vector2 Position
	{
		get { return m_vPosition; }
		set { m_vPosition = value; }
	}
	
	public float PositionX
	{
		get { return m_vPosition.x; }
		set { m_vPosition.x = value; }
	}
	
	public float PositionY
	{
		get { return m_vPosition.y; }
		set { m_vPosition.y = value; }
	}
	
	public float Scale
	{
		get { return m_fScale; }
		set { m_fScale = value; }
	}
	
	public float Alpha
	{
		get { return m_fAlpha; }
		set { m_fAlpha = value; }
	}
	
	/// <summary>
	/// Phases are compared exactly. A phase of precisely 0 or 1 returns the given instance itself,
	/// so changes to the result change that state. Any other phase, including values outside 0..1,
	/// builds a new state blended per component.
	/// </summary>
	public static ButtonState Blend( ButtonState fromState, ButtonState toState, float fPhase )
	{
		if ( fPhase == 0 )
			return fromState;
		else if ( fPhase == 1 )
			return toState;
		else
		{
			ButtonState state =	new ButtonState()
													{
														Scale		= Global.Math.Blend( fromState.Scale, toState.Scale, fPhase ),
														Alpha		= Global.Math.Blend( fromState.Alpha, toState.Alpha, fPhase ),
														PositionX	= Global.Math.Blend( fromState.PositionX, toState.PositionX, fPhase ),
														PositionY	= Global.Math.Blend( fromState.PositionY, toState.PositionY, fPhase ),
													};
			return state;
		}
	}
	
	public void ApplyToEntity( Entity2D entity )
	{
		entity.Scale = m_fScale;
		entity.Alpha = m_fAlpha;
		entity.CenterPos = m_vPosition;
	}
	

	/// <summary>
	/// These defaults give the parameterless constructor position zero, scale 1 and alpha 1.
	/// </summary>
	protected Vector2	m_vPosition	= Vector2.zero;
	protected float		m_fScale	= 1;
	protected float		m_fAlpha	= 1;
}
