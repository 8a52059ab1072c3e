/*
 * Shows an integer as a Text entity that can zoom when the value rises and can pulse its alpha
 * while the value equals FlashValue. Setting Value rewrites and resizes the text, and Update must
 * run each frame to advance the flash and zoom phases.
 */
using UnityEngine;


public class CountText
{
	public CountText( Battle match, int nDepth )
	{
		m_text = match.Game.World.Texts.Create();
		m_text.Font = match.FontResources;
		m_text.Texture = match.m_texFontResources;
		m_text.Colour = match.Game.SharedState.Side == ESide.Order ?
											Global.Consts.UI.FontColour.DefaultOrder :
											Global.Consts.UI.FontColour.DefaultChaos;
		m_text.Depth = nDepth;
		Update( 0 );
	}


	public Text Text
	{
		get { return m_text; }
	}

	public float MaxZoom
	{
		get { return m_fMaxZoom; }
		set { m_fMaxZoom = value; }
	}
	
	public float Scale
	{
		get { return m_fScale; }
		set
		{
			m_fScale = value;
			UpdateScale( 0 );
		}
	}

	public bool ZoomOnGreaterValue
	{
		get { return m_bZoomOnGreaterValue; }
		set { m_bZoomOnGreaterValue = value; }
	}

	public int FlashValue
	{
		get { return m_nFlashValue; }
		set { m_nFlashValue = value; }
	}

	public int Value
	{
		get { return m_nValue; }
		set
		{
            if ( m_nValue != value )
            {
        		// The first assignment always differs from the int.MinValue start, so it fills the
        		// text and, with zoom enabled, also zooms.
        		if ( value > m_nValue && m_bZoomOnGreaterValue )
        		{
        			PlayZoomAnimation();
        		}

				m_nValue = value;
				m_text.Value = value.ToString();
				ResizeToFitValue();
			}
		}
	}
	
	public void ResizeToFitValue()
	{
		m_text.ResizeToFitTextFixNoStretch();
		m_text.AllignPositionToPixels();
	}
	
	public void PlayZoomAnimation()
	{
		m_zoomPhase.Value = 0;
	}

	public Vector2 CenterPos
	{
		set
		{
			m_text.CenterPos = value;
			m_text.AllignPositionToPixels();
		}
	}
	
	protected void UpdateAlpha( float fDeltaTime )
	{
		// Both values start at int.MinValue, so until one of them is set the text counts as
		// flashing.
		bool bFlashing = m_nFlashValue == m_nValue;
		
		if ( bFlashing )
		{
			m_flashPhase.IncrementCycled( fDeltaTime,
				Global.Consts.Battle.Resources.MaxLimit.FlashDuration	);
			
			float fSin = Mathf.Sin( Mathf.PI * m_flashPhase.Value );
			
			// sin(PI * phase) runs from 0 up to 1 and back over each cycle, so alpha sits at
			// FlashMinAlpha at the cycle ends and reaches 1 at phase 0.5.
			m_text.Alpha = Mathf.Lerp( Global.Consts.Battle.Resources.MaxLimit.FlashMinAlpha, 1, fSin );
		}
		else
		{
			m_text.Alpha = 1;
		}
	}
	
	protected void UpdateScale( float fDeltaTime )
	{
		m_zoomPhase.Increment( fDeltaTime, Global.Consts.UI.CountText.ZoomAnimationDuration );
		// The zoom phase starts at 1, where the sine is about zero and the clamped Lerp gives
		// factor 1. After PlayZoomAnimation resets it to 0, the factor peaks at MaxZoom at phase
		// 0.5.
		m_text.Scale = m_fScale * Mathf.Lerp( 1, m_fMaxZoom, Mathf.Sin( Mathf.PI * m_zoomPhase.Value ) );
	}
	
	public void Update( float fDeltaTime )
	{
		UpdateAlpha( fDeltaTime );
		UpdateScale( fDeltaTime );
	}


	protected Text	m_text;
	
	protected bool	m_bZoomOnGreaterValue;
	
	protected int	m_nValue		= int.MinValue;
	protected Phase	m_flashPhase	= new Phase( 0 );
	protected Phase	m_zoomPhase		= new Phase( 1 );
	
	protected float	m_fMaxZoom		= Global.Consts.UI.CountText.MaxZoom.Default;
	protected float	m_fScale		= 1;
	
	protected int	m_nFlashValue	= int.MinValue;
}
