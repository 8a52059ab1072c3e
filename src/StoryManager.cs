/*
 * Runs a tutorial story popup made of a narrator sprite, a text box chosen by how many rows the
 * text wraps into, wrapped narrative text, and a flashing "Tap to continue" label, and it also
 * animates the battle's tutorial arrows. ShowStory lays everything out once per visible period and
 * resets the appearance phases. Update is called every frame. It grows the narrator first, then
 * the text box and the arrows with an overshooting scale, and starts the wait phase only after the
 * show phase ends. A new click calls Skip on the battle's StoryManager and then HideStory.
 * PauseStory and UnpauseStory save and restore what was showing, so call them in pairs.
 */
using UnityEngine;

public class StoryManager
{
	protected bool			m_bSkipStory;
	/// <summary>
	/// Click state seen in the previous Update, so a held click triggers skipping only once, on its
	/// rising edge.
	/// </summary>
	protected bool 			m_bPreviousClick;
	protected bool			m_bPrevArrowVisible;
	protected bool			m_bPrevContinueVisible;
	protected bool			m_bPrevHandVisible;
	/// <summary>
	/// When false, HideStory and Skip do nothing, and the continue label flashes instead.
	/// </summary>
	protected bool			m_bHideable = true;
	protected bool			m_bClickAttack;
	protected bool			m_bClickDefend;
	protected bool			m_bClickTarget;			
	protected Battle		m_battle;
	protected World			m_world;
	protected RelatedButtons m_relatedButtons;
	protected string		m_text = null;
	/// <summary>
	/// Number of rows the text wraps into at the one-row box width. It picks the one-, two- or
	/// three-row box texture and offsets the box by 15 scaled pixels per row.
	/// </summary>
	protected int			m_nRowCount;
	/// <summary>
	/// Minus one means no overlay type has been saved yet. PauseStory stores the battle's current
	/// type here.
	/// </summary>
	protected int			m_nPrevOverlay = -1;
	protected AngelFont		m_font;
    protected Texture2D		m_texFont;
   	// narrator
	protected Texture2D		m_texNarrator;
	protected Sprite2D    	m_spriteNarrator;
	// text box
	protected Sprite2D    	m_spriteTextBox;
	protected NarrativeText m_TextNarrative;
	protected Text			m_textContinue;	
	// arrow animation parameters
	protected Vector2[]		m_vArrowPos = new Vector2[Global.Consts.Tutorial.Arrow.Count];
	protected Vector2		m_vTextBoxPos;
	protected Vector2		m_vNarratorPos;
	protected ESide			m_eSide;
	protected float			m_fTextRotation;
	/// <summary>
	/// Empty until a non-empty ShowStory sets it to the whole screen. Update hands it to the stylus
	/// every frame as its disabled click area.
	/// </summary>
	protected Rect			m_NarrativeArea = new Rect();
    	
    	/*
    	 * Parameters
    	 */
	protected bool				m_bVisible;
	protected float				m_fShowDuration;		// animation for showing the story controls
	protected float				m_fWaitDuration;		// show and wait for user's click
	protected bool				m_bHideNarrator = true;
		               
    	/*
    	 * Phases
    	 */
	protected Phase				m_ShowPhase		= new Phase(1);
	protected Phase				m_WaitPhase		= new Phase(1);
	protected Phase				m_NarratorAppearingPhase 	= new Phase();
	protected Phase				m_TextBoxAppearingPhase 	= new Phase();
	protected Phase				m_ArrowAppearingPhase 	= new Phase();
	protected Phase				m_flashPhase 			= new Phase();
	protected Phase				m_skipCooldownPhase	= new Phase();
	protected Phase				m_ArrowMovementPhase	= new Phase();
        
	/// <summary>
	/// Builds the continue label once, fully transparent, centred at 5/7 of the screen height. It
	/// takes its font from the battle, so that font must already be loaded.
	/// </summary>
	public StoryManager (World world, Battle match, RelatedButtons relatedButtons, ESide eSide)
	{
		m_world 			= world;
		m_battle			= match;
		m_relatedButtons	= relatedButtons;
		m_eSide				= eSide;
		
		m_font = m_battle.FontStory;
        m_texFont = m_battle.m_texFontStory;		
		
        m_textContinue = world.Texts.Create();
		m_textContinue.Font = m_font;
        m_textContinue.Texture = m_texFont;
        m_textContinue.Value = "Tap to continue";
		m_textContinue.Depth = (int) EDepth.D14_Top;
		m_textContinue.CenterPos = new Vector2(Screen.width / 2f, Screen.height * 5 / 7f);
		m_textContinue.ResizeToFitTextFixNoStretch();
		
		m_textContinue.Alpha = 0;
	}
        	
    	/*
    	 * Properties
    	 */
	public bool Hideable 
	{
		get { return m_bHideable; }
		set { m_bHideable = value; }
	}
	public bool ClickAttack 
	{
		get { return m_bClickAttack; }
		set { m_bClickAttack = value; }
	}
	public bool ClickDefend 
	{
		get { return m_bClickDefend; }
		set { m_bClickDefend = value; }
	}
	public bool ClickTarget 
	{
		get { return m_bClickTarget; }
		set { m_bClickTarget = value; }
	}
	public bool SkipStory 
	{
		get { return m_bSkipStory; }
		set { m_bSkipStory = value; }
	}
    public string Text 
    {
        get { return m_text; }
        set { m_text = value; }
    }
    public AngelFont Font 
    {
        get { return m_font; }
        set { m_font = value; }
    }
	public Vector2[] ArrowPos 
	{
		get { return m_vArrowPos; }
		set { m_vArrowPos = value; }
	}
	public bool Visible 
	{
		get { return m_bVisible; }
		set { m_bVisible = value; }
	}
	public bool HideNarrator 
	{
		get { return m_bHideNarrator; }
		set { m_bHideNarrator = value; }
	}
	public Phase WaitPhase 
	{
		get { return m_WaitPhase; }
	}
	
	public enum EDepth
	{
		D00_Default,
		D01_Background,
		D02_ProgressBarFrame,
		D03_ProgressBar,
		D04_LowestPanel,
		D05_LowestButtons,
		D06_LowestTextFrame,
		D07_LowestText,
		D08_Middle,
		D09_Tutorial,
		D10_BellowDialog,
		D11_Dialog,
		D12_Buttons,
		D13_AboveButtons,
		D14_Top,
		D15_AboveTop,

		D16_Fade,
		D17_AboveFade,		
		D18_Topmost,

		D18_Last,		// always leave this as the last
		MAX,
	}
	
	/// <summary>
	/// The phases reset on every call, but the layout block runs only while the story is hidden. A
	/// call made while the story is visible replays the grow animation with the old text. The
	/// narrator phase is left alone when HideNarrator is false, so a narrator that stays on screen
	/// does not grow again.
	/// </summary>
	public void ShowStory (string text)
	{
		m_ShowPhase.Value 				= 0 ;
		
		if ( m_bHideNarrator ) m_NarratorAppearingPhase.Value 	= 0 ;

		m_TextBoxAppearingPhase.Value 	= 0 ;
		m_ArrowAppearingPhase.Value 	= 0 ;
		
		// Longer text is shown longer. For example, 40 characters give 2 + 40 × 0.05 = 4. A null
		// text throws here, before any state changes.
		m_fShowDuration	= 2 + text.Length * 0.05f;
		
		if ( !m_bVisible )
		{		
			m_bVisible = true;
	
			m_text = text;
			
			if ( m_eSide == ESide.Order )
			{
				m_vTextBoxPos 		= new Vector2( 135 * Stage.FixNoStretch, 215 * Stage.FixNoStretch);
				m_vNarratorPos 		= new Vector2( 120 * Stage.FixNoStretch, 150 * Stage.FixNoStretch);
				m_texNarrator 		= m_battle.m_texOrderNarrator;
				m_fTextRotation		= 0.08f;
			}
			else
			{
				m_vTextBoxPos 		= new Vector2( 665 * Stage.FixNoStretch, 265 * Stage.FixNoStretch);
				m_vNarratorPos		= new Vector2( 670 * Stage.FixNoStretch, 200 * Stage.FixNoStretch);
				m_texNarrator 		= m_battle.m_texChaosNarrator;			
				m_fTextRotation		= 6.25f; 
		
			}
		
			// The narrative text and both sprites are created lazily on first use and then reused
			// by later stories.
			if (m_TextNarrative == null)
				m_TextNarrative = new NarrativeText(m_world, m_font, m_texFont);
			
			// Rows are measured against the one-row box texture width scaled by FixNoStretch,
			// whichever box ends up being used.
			m_nRowCount = NarrativeText.GetRowCount(m_text, m_font, m_battle.m_texTextBox1.width * Stage.FixNoStretch );
			
			// narrator
			if ( m_spriteNarrator == null )
				m_spriteNarrator = m_world.Sprites.Create();
			
			m_spriteNarrator.Texture = m_texNarrator;
			m_spriteNarrator.ResizeToTextureFixNoStretch();
			
			m_spriteNarrator.Depth		= (int) EDepth.D13_AboveButtons;
			m_spriteNarrator.Scale 		= 0.85f;
			m_spriteNarrator.CenterPos 	= m_vNarratorPos;
			
			// text box
			Vector2 vExtraRow = new Vector2(0, m_nRowCount * 15 * Stage.FixNoStretch); 
			
			// The box is moved by 15 scaled pixels per row. For example, 2 rows at FixNoStretch 1
			// add 30 to y.
			m_vTextBoxPos	+= vExtraRow;
			
			// The box sprite is created even for empty text and stays hidden until a non-empty
			// call sets it up, so the scale lines below always have a sprite.
			if ( m_spriteTextBox == null )
			{
				m_spriteTextBox = m_world.Sprites.Create();
				m_spriteTextBox.Alpha = 0;
			}
			
			if (m_text != string.Empty)
			{			
				// A row count other than 1, 2 or 3 leaves whatever texture the sprite already had.
				switch (m_nRowCount)
				{
					case 1 : m_spriteTextBox.Texture = m_battle.m_texTextBox1;
						break;
					case 2 : m_spriteTextBox.Texture = m_battle.m_texTextBox2;
						break;
					case 3 : m_spriteTextBox.Texture = m_battle.m_texTextBox3;
						break;						
				}

				m_spriteTextBox.ResizeToTextureFixNoStretch();						
				
				m_spriteTextBox.Depth 		= (int) EDepth.D14_Top;
				m_spriteTextBox.Scale 		= 0.7f;
				m_spriteTextBox.CenterPos 	= m_vTextBoxPos;
				m_spriteTextBox.Rotation 	= m_fTextRotation;				

				Vector2 vArea = new Vector2(m_spriteTextBox.Width, m_spriteTextBox.Height); 
				
				m_TextNarrative.SetText( m_vTextBoxPos, vArea, m_text );	
				m_TextNarrative.SetDepth( (int) EDepth.D15_AboveTop );
				m_TextNarrative.SetRotation( m_fTextRotation );
				m_TextNarrative.SetScale( 0.65625f );
			
				m_spriteNarrator.Alpha 	 = 1;
				m_spriteTextBox.Alpha	 = 1;
				m_TextNarrative.SetAlpha( 1 );
				
				m_NarrativeArea = Rect.MinMaxRect( 0, 0, Screen.width, Screen.height );
			}
		

			// These lines override the scales set above with the phase-0 start values. GetScale(0)
			// is 0.85, so the narrator and box start at 0.68 and the text at 0.68 × 0.9375 =
			// 0.6375.
			m_spriteNarrator.Scale 	 = GetScale( m_NarratorAppearingPhase.Value ) * 0.8f;
			m_spriteTextBox.Scale 	 = GetScale( m_TextBoxAppearingPhase.Value ) * 0.8f;
			m_TextNarrative.SetScale( m_spriteTextBox.Scale * 0.9375f );
			
		}
	}
	
	/// <summary>
	/// Restarts the wait phase. Update advances it only after the show phase has reached its
	/// maximum.
	/// </summary>
	public void Wait (float fDuration)
	{
		m_fWaitDuration = fDuration;
		m_WaitPhase.Value = 0;
	}
	
	public void Wait ()
	{
		m_fWaitDuration = 0.25f;
		m_WaitPhase.Value = 0;
	}
	
	/// <summary>
	/// Grows from 0.85 to 1.0 with a bump added on top. Phase 0 gives 0.85, phase 0.5 gives about
	/// 0.925 + 0.023 = 0.948, and phase 1 gives 1.0 + sin(π) × 0.06 = 1.0. The peak, about 1.03,
	/// comes near phase 0.79, so the sprite overshoots and then settles.
	/// </summary>
	protected float GetScale (float phaseValue)
	{
		float fRegularScale = Mathf.Lerp(0.85f, 1.0f, phaseValue);
		float fOscillation = Mathf.Sin(phaseValue * phaseValue * phaseValue * Mathf.PI) * 0.06f; 

		return fRegularScale + fOscillation;
	}
	
	/// <summary>
	/// A bump that peaks in the middle of the cycle. Phases 0 and 1 give 0, 0.25 and 0.75 give
	/// 0.25, and 0.5 gives 1.
	/// </summary>
	protected float ArrowDelta (float fPhase)
	{
		float fArrowDelta;
		
		if ( fPhase < 0.5f ) fArrowDelta =  4* fPhase * fPhase;
		else fArrowDelta = 4 * (1 - fPhase) * (1 - fPhase);
		
		return fArrowDelta;
	}
		
	public void Update (float fDeltaTime, Stylus stylus)
	{
		// The disabled area is set before the click is read, so it applies on this same frame.
		stylus.DisabledClickArea = m_NarrativeArea;
		
		if (stylus.ClickAttempt && m_bPreviousClick != stylus.ClickAttempt)
		{
			m_battle.StoryManager.Skip();
			HideStory();
		}

		m_bPreviousClick = stylus.ClickAttempt;				
		
		// arrows
		foreach ( Sprite2D arrow in m_battle.SpriteArrows )
		{
			// UpdateArrow moves every arrow, so it runs once as soon as any arrow is visible, and
			// the break stops it running again for the others.
			if ( arrow.Alpha != 0 )
			{
				UpdateArrow( fDeltaTime );
				break;
			}
		}	

		// The flashing continue label is only for non-hideable stories, and only after the text
		// box and the show phase have both finished.
		if ( m_TextBoxAppearingPhase.IsAtMax() && m_ShowPhase.IsAtMax() && m_bVisible && !m_bHideable)
		{
			UpdateTextContinue( fDeltaTime );
		}
		
		// phases
		if (m_ShowPhase.IsAtMax())
		{
			m_WaitPhase.Increment(fDeltaTime, m_fWaitDuration);
		}
		else
		{	
			m_ShowPhase.Increment(fDeltaTime, m_fShowDuration);

			// narrator
			m_spriteNarrator.Scale		= GetScale(m_NarratorAppearingPhase.Value) * 0.8f;
			m_NarratorAppearingPhase.Increment(fDeltaTime, 0.2f);

			// text box
			if ( m_NarratorAppearingPhase.Value >= 0.25f )
			{
				m_spriteTextBox.Scale		= GetScale(m_TextBoxAppearingPhase.Value) * 0.8f;
				m_TextNarrative.SetScale( m_spriteTextBox.Scale * 0.9375f ); 
				m_TextBoxAppearingPhase.Increment(fDeltaTime, 0.2f);				
			}

			// arrows
			if ( m_NarratorAppearingPhase.Value >= 0.5f )
			{
				foreach ( Sprite2D arrow in m_battle.SpriteArrows )
				{
					if ( arrow.Alpha != 0 )
					{
						arrow.Scale = GetScale( m_ArrowAppearingPhase.Value ) * 1.0f;
					}
				}			
				m_ArrowAppearingPhase.Increment(fDeltaTime, 0.2f);				
			}
			
		}
	}

	/// <summary>
	/// When HideNarrator is false, the narrator keeps its alpha and stays on screen between
	/// stories.
	/// </summary>
	public void HideStory ()
	{
		if (m_bVisible && m_bHideable)
		{
			m_bVisible = false;
			
			if ( m_bHideNarrator ) m_spriteNarrator.Alpha = 0;
			
			m_spriteTextBox.Alpha 	 = 0;
			m_TextNarrative.SetAlpha( 0 );
			m_textContinue.Alpha	 = 0;
		}
	}
	
	/// <summary>
	/// The narrator, box, text and overlay are handled only while the story is visible. The first
	/// arrow, the hand and the continue label are saved and hidden in every case. Only an alpha of
	/// exactly 1 counts as visible, so a continue label caught mid-flash is restored as hidden.
	/// </summary>
	public void PauseStory ()
	{
		if ( m_bVisible )
		{
			m_spriteNarrator.Alpha 	 = 0;
			m_spriteTextBox.Alpha	 = 0;
			m_TextNarrative.SetAlpha( 0 );
			
			// Overlay
			m_nPrevOverlay = m_battle.TutorialOverlayType;
			m_battle.ShowTutorialOverlay();	
			
			// Continue Text & Hand Clicking Visibility
			m_bPrevContinueVisible	= m_textContinue.Alpha == 1 ?  true : false;
			m_bPrevHandVisible		= m_battle.SpriteHand.Alpha == 1 ?  true : false;
		}
		
		// Arrow Visibility
		m_bPrevArrowVisible					= m_battle.SpriteArrows[0].Alpha == 1 ?  true : false;
		
		// Hide Stuff
		m_battle.SpriteArrows[0].Alpha 		= 0;
		m_battle.SpriteHand.Alpha			= 0;			
		m_textContinue.Alpha				= 0;	
	}
	
	/// <summary>
	/// A saved overlay type of minus one falls back to the battle's default ShowTutorialOverlay.
	/// </summary>
	public void UnpauseStory ()
	{
		if ( m_bVisible )
		{
			m_spriteNarrator.Alpha 	 = 1;
			m_spriteTextBox.Alpha	 = 1;
			m_TextNarrative.SetAlpha( 1 );						
		
		
			// Overlay
			if (m_nPrevOverlay == -1)
				m_battle.ShowTutorialOverlay();
			else
				m_battle.ShowTutorialOverlay(m_nPrevOverlay);			
			
			// Continue Text
			m_textContinue.Alpha= m_bPrevContinueVisible ? 1 : 0;
		}
		
		// arrow
		m_battle.SpriteArrows[0].Alpha 		= m_bPrevArrowVisible ? 1 : 0;
		
		// hand
		m_battle.SpriteHand.Alpha			= m_bPrevHandVisible ? 1 : 0;
	}
	
   	/// <summary>
   	/// Forces the show and wait phases to 1 so Update treats the story as finished. It has no
   	/// effect on non-hideable stories.
   	/// </summary>
   	public void Skip ()
   	{
    		if (m_bHideable)
    		{
			m_ShowPhase.Value = 1;
			m_WaitPhase.Value = 1;
		}
    	}
	
	/// <summary>
	/// The midpoint of vArrowCenter and vArrowTail equals m_vArrowPos[i], so each arrow sits at its
	/// base position plus fArrowDelta × Movement × (cos, sin) of its own rotation. That makes it
	/// bob along its direction once per cycle.
	/// </summary>
	protected void UpdateArrow (float fDeltaTime)
	{
		// update arrows
		m_ArrowMovementPhase.IncrementCycled(fDeltaTime, Global.Consts.Tutorial.Arrow.AnimationDuration);
		float fArrowDelta = ArrowDelta(m_ArrowMovementPhase.Value);
		
		for (int i=0; i<m_battle.SpriteArrows.Length; ++i)
		{
			float fSin = Mathf.Sin(m_battle.SpriteArrows[i].Rotation);
			float fCos = Mathf.Cos(m_battle.SpriteArrows[i].Rotation);
			
			Vector2 vMovementOffset 	= new Vector2(fCos, fCos) * Global.Consts.Tutorial.Arrow.MovementMultiplier;
			Vector2 vArrowCenter 		= m_vArrowPos[i] + vMovementOffset; 
			Vector2 vArrowTail 			= m_vArrowPos[i] - vMovementOffset; 
			
			float fOffsetPerpendicular 	= fArrowDelta * Global.Consts.Tutorial.Arrow.Movement * fCos;
			float fOffsetParallel 		= fArrowDelta * Global.Consts.Tutorial.Arrow.Movement * fSin;
			
			m_battle.SpriteArrows[i].CenterPos = new Vector2((vArrowCenter.x + vArrowTail.x) / 2 + fOffsetPerpendicular, (vArrowCenter.y + vArrowTail.y) / 2 + fOffsetParallel); 
		}
	}
	
	protected void UpdateTextContinue (float fDeltaTime)
	{
		// The phase wraps every 0.5, so the sine rises from 0 to 1 and back within each flash. The
		// alpha is kept between 0.25 and 1, so the label never disappears while flashing.
		m_flashPhase.IncrementCycled(fDeltaTime, 0.5f);
		
		float opacity = Mathf.Sin( m_flashPhase.Value * Mathf.PI );
		
		m_textContinue.Alpha = Mathf.Lerp(0.25f, 1.0f, opacity);		
	}
	
}
