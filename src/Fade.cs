using System;

//##############################################################################
// Class:			Fade
// File name:		Fade.cs
// Date Created:	04/02/08
// Purpose:			Fade between scenes.
// Description:		Fades visually and with the music between scenes.
//##############################################################################
public class Fade
{
	/// <summary>
	/// Unknown must stay first: it is the default value of m_eType, and IsValidFade relies on it to
	/// block updates until a fade is started.
	/// </summary>
	public enum Type
	{
		Unknown,
		FadeIn,
		FadeOut
	}
	
	
	// Private variables.
	private Rectangle2D m_rectangle;
	private MusicSource m_music;
	private Type m_eType;
	private ESide m_eRace;
	private float m_fVisualFadeTime;
	private float m_fMusicFadeTime;
	/// <summary>
	/// Seconds still to wait before the faster of the two fades starts. During that time only the
	/// slower fade advances.
	/// </summary>
	private float m_fFadeTimeDifference;
	private bool m_bFadeMusicSlower;
	
	
	private Phase	m_musicPhase = new Phase();		// Controls fade in and out of music.
	private Phase	m_visualPhase = new Phase();	// Controls Fade in and out of visuals.
	
	
	// Loading screen sprite, shown above the shaded rectangle at the end of a fade in.
	protected Sprite2D	m_spriteLoading = null;
	
	// If true, the loading sprite is shown when fading in.
	protected bool		m_bShowOnFadeIn;
	
	// If true, the loading sprite is shown when fading out.
	protected bool		m_bShowOnFadeOut;
	
	// If true, the finished event is raised once the fade is done.
	protected bool		m_bRaiseFadeFinishedEvent;
	
	// Receivers of the finished event.
	private System.EventHandler m_finishedEvent;
	

	// Private Methods.
	
	private void RaiseOnFinishedEvent()
	{
		if ( m_finishedEvent != null )
		{
		    m_finishedEvent(this, null);
		}
	}
	
	//##############################################################################
	// Function:		IsValidFade
	// Date Created:	07/31/08
	// Description:		Returns true if the some valid fade parameters are used.
	//##############################################################################
	private bool IsValidFade()
	{
		// A fade runs only once a side other than Neutral and a known type are set. A fresh
		// instance has Type.Unknown, because it is the first enum member, so Update does nothing
		// before StartFading.
		return ( ( m_eRace != ESide.Neutral ) && ( m_eType != Type.Unknown ) );
	}
	
	
	// Public Methods.
	
	//##############################################################################
	// Function:		Fade() constructor
	// Date Created:	07/30/08
	// Description:		Empty fade constructor.
	//##############################################################################
	public Fade()
	{
	
	}
	
	
	//##############################################################################
	// Function:		Fade() constructor
	// Date Created:	04/4/08
	// Description:		Fade constructor.
	//##############################################################################
	public Fade(Rectangle2D rectangle)
	{
        m_rectangle = rectangle;
	}
	
	//##############################################################################
	// Function:		Fade() constructor
	// Date Created:	03/24/08
	// Description:		Fade constructor.
	//##############################################################################
	public Fade(Rectangle2D rectangle, MusicSource music)
	{
        m_rectangle = rectangle;
        m_music = music;
	}

	
	//##############################################################################
	// Function:		FinishedEvent
	// Date Created:	07/30/08
	// Description:		Adds and removes receivers of the finshed event.
	//##############################################################################
	public event System.EventHandler FinishedEvent
	{
		add
		{
            m_finishedEvent += value;
		}
		
		remove
		{
            m_finishedEvent -= value;
		}
	}
	
	//##############################################################################
	// Function:		MusicPhase
	// Date Created:	05/09/08
	// Description:		Gets and returns the value of the Music phase.
	//##############################################################################
	public Phase MusicPhase
	{	
		get { return m_musicPhase; }
	
		// Copies only the value into the existing phase, so the instance returned by the getter
		// stays the one this fade updates.
		set { m_musicPhase.Value = value.Value; }
	}
	
	//##############################################################################
	// Function:		VisualPhase
	// Date Created:	04/1/08
	// Description:		Gets and returns the value of the Visual phase.
	//##############################################################################
	public Phase VisualPhase
	{	
		get { return m_visualPhase; }
	
		set { m_visualPhase.Value = value.Value; }
	}
	
	//##############################################################################
	// Function:		IsDone
	// Date Created:	07/30/08
	// Description:		Returns true if the fade is done.
	//##############################################################################
	public bool IsDone()
	{
	    // Both phases must reach their end. When there is no music source, Update forces the music
	    // phase to 1, so only the visual fade decides.
	    return ( ( m_visualPhase.IsAtMax() && m_musicPhase.IsAtMax() ));
	}
	
	//##############################################################################
	// Function:		IsVisualFadeEnabled
	// Date Created:	11/03/08
	// Description:		Returns true if the visual fade is enabled.
	//##############################################################################
	public bool IsVisualFadeEnabled()
	{
		return ( IsValidFade() && m_fVisualFadeTime > 0 );
	}
	
	//##############################################################################
	// Function:		IsMusicFadeEnabled
	// Date Created:	11/03/08
	// Description:		Returns true if the music fade is enabled.
	//##############################################################################
	public bool IsMusicFadeEnabled()
	{
		return ( IsValidFade() && m_fMusicFadeTime > 0 );
	}
	
	//##############################################################################
	// Function:		SetRectangle
	// Date Created:	07/31/08
	// Description:		Sets the faded rectangle.
	//##############################################################################
	public void SetRectangle(Rectangle2D rectangle)
	{
	    m_rectangle = rectangle;
	}
	
	//##############################################################################
	// Function:		SetMusic
	// Date Created:	04/10/08
	// Description:		Sets the music source.
	//##############################################################################
	public void SetMusic(MusicSource music)
	{
	    m_music = music;
	}
	
	//##############################################################################
	// Function:		SetFadeTexture
	// Date Created:	04/10/08
	// Description:		Sets a fade texture to a sprite.
	//##############################################################################
	public void SetFadeTexture(World world, UnityEngine.Texture2D texFadeInLoading, bool bShowOnFadeIn, 
										bool bShowOnFadeOut, int nDepth)
	{
		// The sprite is created once and reused on later calls.
		if ( m_spriteLoading == null )
		{
			m_spriteLoading = world.Sprites.Create();
		}
		
		// A null texture keeps the previous texture and layout, but the show flags below are still
		// replaced.
		if ( texFadeInLoading != null )
		{
			m_spriteLoading.Texture = texFadeInLoading;
			m_spriteLoading.ResizeToTextureFixNoStretch();
			m_spriteLoading.CenterPos = new UnityEngine.Vector2( UnityEngine.Screen.width/2, UnityEngine.Screen.height/2 );
			m_spriteLoading.Depth = nDepth;
			// The sprite starts hidden. UpdateVisuals raises its alpha only near the end of a fade
			// that shows it.
			m_spriteLoading.Alpha = 0;
		}
		
		m_bShowOnFadeIn = bShowOnFadeIn;
		m_bShowOnFadeOut = bShowOnFadeOut;
	}
	
	//==========================================================================
	
	// Transition functions.
	
	//##############################################################################
	// Function:		StartFading.
	// Date Created:	04/2/08
	// Description:		Starts a fade with the specified values.
	//##############################################################################	
	public void StartFading(ESide eRace, Type eType)
	{
		float fDefaultVisualFadeTime;
		float fDefaultMusicFadeTime;
		
		if ( eType == Type.FadeIn )
		{
			fDefaultVisualFadeTime = Global.Consts.Fade.FadeInTime.Default;
			fDefaultMusicFadeTime = Global.Consts.Fade.MusicFadeInTime.Default;
		}
		else
		{
			fDefaultVisualFadeTime = Global.Consts.Fade.FadeOutTime.Default;
			fDefaultMusicFadeTime = Global.Consts.Fade.MusicFadeOutTime.Default;
		}
		
		StartFading(eRace, eType, fDefaultVisualFadeTime, fDefaultMusicFadeTime);
	}
	
	//##############################################################################
	// Function:		StartFading()
	// Date Created:	04/2/08
	// Description:		Starts a fade with the specified values.
	//##############################################################################
	public void StartFading(ESide eRace, Type eType, float fFadeTime)
	{		
		// Fade songs and visuals at same time.
		StartFading(eRace, eType, fFadeTime, fFadeTime);
	}
	
	//##############################################################################
	// Function:		StartFading()
	// Date Created:	04/2/08
	// Description:		Starts the fade with the specified values.
	//##############################################################################
	public void StartFading(ESide eRace, Type eType, float fFadeTime, float fMusicFadeTime)
	{
		m_eRace = eRace;
		// A Neutral side would make IsValidFade false and stop the fade, so the stored side is
		// changed to Order.
		if ( m_eRace == ESide.Neutral )
		{
			// HACK: Cannot fade neutral-colored.  Change to Order.
			m_eRace = ESide.Order;
		}
		
		// Store the type of fade in and the amount of time it will take.
		m_eType = eType;
		m_fVisualFadeTime = fFadeTime;
		m_fMusicFadeTime = fMusicFadeTime;
		
		// Turn the fading on and reset.
		m_visualPhase.Value = 0.0f;
		m_musicPhase.Value = 0.0f;
		
		// Calculate the Fade time difference and which is slower.
		m_fFadeTimeDifference = UnityEngine.Mathf.Abs( m_fMusicFadeTime - m_fVisualFadeTime );
		// Example: visual 2s and music 3s give a difference of 1s with music slower. For the first
		// second only music advances, then both advance, so the visual fade starts 1s late.
		m_bFadeMusicSlower = ( fMusicFadeTime > fFadeTime );

		// Set the color of the faded rectangle.
		switch( eRace )
		{
			default:
				m_rectangle.Colour = Global.Consts.Fade.Colours.Neutral;
				break;
			case ESide.Chaos:
				m_rectangle.Colour = Global.Consts.Fade.Colours.Chaos;
				break;
			case ESide.Order:
				m_rectangle.Colour = Global.Consts.Fade.Colours.Order;
				break;
		}
		
		// Set the alpha.
		m_rectangle.Alpha = ( m_eType == Type.FadeIn ) ? 1f : 0f;
		
		// Arms a single finished event for this fade. Update clears it after raising it.
		m_bRaiseFadeFinishedEvent = true;
	}
	
	//##############################################################################
	// Function:		Reset
	// Date Created:	03/09/08
	// Description:		Resets to default values.
	//##############################################################################
	public void Reset()
	{
		m_rectangle.Alpha = 0;
		m_visualPhase.Value = 0.0f;
		m_musicPhase.Value = 0.0f;
		m_fVisualFadeTime = 0;
		m_fMusicFadeTime = 0;
		m_fFadeTimeDifference = 0;
		// Only the times, phases and event flag are cleared. The side and type are kept, so
		// IsValidFade can still be true after a reset.
		m_bRaiseFadeFinishedEvent = false;
	}
	
	//##############################################################################
	// Function:		UpdateVisuals
	// Date Created:	11/01/08
	// Description:		Update visuals of fader.
	//##############################################################################
	protected void UpdateVisuals()
	{
		// Determine the alpha for the screen fade.
		float fAlpha = ( m_eType == Type.FadeIn ) ? m_visualPhase.InvValue : m_visualPhase.Value;
		
		// Handle showing of loading screen sprite.
		bool bShouldShowLoadingSprite = ( ( m_bShowOnFadeIn && ( m_eType == Type.FadeIn ) ) || 
										( m_bShowOnFadeOut && ( m_eType == Type.FadeOut ) ) );
		// When the loading sprite is shown, m_spriteLoading must already have been created by
		// SetFadeTexture. ImageFadePercentage must lie strictly between 0 and 1, or one of the
		// divisions below divides by zero.
		if ( bShouldShowLoadingSprite )
		{
			float fImageFadePercentage = Global.Consts.Fade.LoadingScreen.ImageFadePercentage;
			float fLevelFadeInPhase = 1.0f - fImageFadePercentage;
			// Example with ImageFadePercentage 0.2: the threshold is 0.8. An alpha of 0.4 gives a
			// rectangle alpha of 0.5 and no sprite. An alpha of 0.9 gives a fully covered
			// rectangle and a sprite alpha of 0.5.
			if ( fAlpha > fLevelFadeInPhase )
			{
				m_rectangle.Alpha = 1.0f;
				m_spriteLoading.Alpha = ( fAlpha - fLevelFadeInPhase ) / fImageFadePercentage;
			}
			else
			{
				m_rectangle.Alpha = fAlpha / fLevelFadeInPhase;
				m_spriteLoading.Alpha = 0f;
			}
		}
		else
		{
			m_rectangle.Alpha = fAlpha;
		}
	}
	
	//##############################################################################
	// Function:		Update
	// Date Created:	05/09/08
	// Description:		Update the phases for the Fade.
	//##############################################################################
	public void Update(object sender, System.EventArgs e)
	{
		if ( IsValidFade() == false )
		{
			return;
		}
		
        // e must be a Stage.UpdateEventArgs; any other type leaves args null and the next line
        // throws.
        Stage.UpdateEventArgs args = e as Stage.UpdateEventArgs;
		float fDeltaTime = args.GetDeltaTime();
		
		// This is checked before the phases advance, so the event fires on the update after the
		// fade completes, and only once per StartFading.
		if ( ( m_bRaiseFadeFinishedEvent == true ) && IsDone() )
		{
			RaiseOnFinishedEvent();
			m_bRaiseFadeFinishedEvent = false;
		}
		
		if( IsDone() == false )
		{
			m_fFadeTimeDifference -= fDeltaTime;
			// Once the lead time is used up, both phases advance every update. Clamping to zero
			// keeps it there for the rest of the fade.
			if ( m_fFadeTimeDifference <= 0 )
			{
				// Differential has gone to zero now.
				
				m_fFadeTimeDifference = 0;
			
				// If there is music to fade.
				if ( m_music != null )
				{
					// Update music phase.
					m_musicPhase.Increment( fDeltaTime, m_fMusicFadeTime );
					
					// Update music.
					if ( m_eType == Type.FadeIn )
					{
						// A fade in raises the volume from 0 to DefaultMusic, and a fade out
						// lowers it from DefaultMusic to 0. Example: phase 0.25 with DefaultMusic
						// 0.8 gives 0.2 in and 0.6 out.
						m_music.Volume = Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value;
					}
					else
					{
						m_music.Volume = Global.Consts.Audio.Volume.DefaultMusic - ( Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value );
					}
				}
				else
				{
					// Don't fade sound.
					m_musicPhase.Value = 1.0f;
				}
				
				// Update visual phase.
				m_visualPhase.Increment( fDeltaTime, m_fVisualFadeTime );
			}
			else	// Differential has not gone to zero now.
			{
				// Only the slower fade advances during the lead time. The music phase still
				// advances when there is no source; only the volume write is skipped.
				if ( m_bFadeMusicSlower == true )
				{
					// Update music phase.
					m_musicPhase.Increment( fDeltaTime, m_fMusicFadeTime );
					
					// Update music.
					if ( m_music != null )
					{
						if ( m_eType == Type.FadeIn )
						{
							m_music.Volume = Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value;
						}
						else
						{
							m_music.Volume = Global.Consts.Audio.Volume.DefaultMusic - ( Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value );
						}
					}
				}
				else
				{
					// Update visual phase.
					m_visualPhase.Increment( fDeltaTime, m_fVisualFadeTime );
				}
			}
			
			// Update visuals.
			UpdateVisuals();
		}
	}
}
