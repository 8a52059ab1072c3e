/*
 * Builds a battle description panel out of sprites, a map-name text and a play button, then slides
 * it vertically into place when shown and back out when hidden. The constructor creates and places
 * every piece once. Update must then be called each frame to move the shared Phase toward its
 * maximum or minimum, depending on Visible. GetPanelPos turns that phase into an eased background
 * position, and UpdatePanelPos lays out every other piece as a fixed offset from the background
 * centre, scaled by Stage.FixX and Stage.FixY.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleDescriptionPanel
{
	// -------- public ----------
		
	public BattleDescriptionPanel( World world, Game game, RelatedButtons stageControlButtons, Texture2D[] texDescriptionPics,
	                               AngelFont font, Texture2D texFont)
	{
		m_game = game;
		m_stageControlButtons = stageControlButtons;
		
		// The background panel.
		m_spritePanelBackground = world.Sprites.Create();
		// The description texture array is read at indices 0, 1, 2, 3, 6, 10, 11 and 15, so it
		// must hold at least sixteen entries. Each sprite is sized to its texture and given a
		// Depth, from 6 for the background up to 9 for the button and text.
		m_spritePanelBackground.Texture = texDescriptionPics[ 3];
		m_spritePanelBackground.ResizeToTextureFix();
		m_spritePanelBackground.Depth = 6;
		
		// The header parts.
		m_spritePanelHeaderTop = world.Sprites.Create();
		m_spritePanelHeaderTop.Texture = texDescriptionPics[ 1];
		m_spritePanelHeaderTop.ResizeToTextureFix();
		m_spritePanelHeaderTop.Depth = 7;
		
		m_spritePanelHeaderLeft = world.Sprites.Create();
		m_spritePanelHeaderLeft.Texture = texDescriptionPics[ 0];
		m_spritePanelHeaderLeft.ResizeToTextureFix();
		m_spritePanelHeaderLeft.Depth = 7;
		
		m_spritePanelHeaderRight = world.Sprites.Create();
		m_spritePanelHeaderRight.Texture = texDescriptionPics[ 2];
		m_spritePanelHeaderRight.ResizeToTextureFix();
		m_spritePanelHeaderRight.Depth = 7;
		
		m_spriteStars = new List<Sprite2D>();
		// One star sprite is made per possible star, all sharing texture 15. UpdatePanelPos gives
		// offsets only to indices 0 to 4, so any further star keeps a zero offset at the panel
		// centre.
		for( int i = 0; i < Global.Consts.CampaignMaps.MaxStars; ++i)
		{
			Sprite2D starSprite = world.Sprites.Create();
			starSprite.Texture = texDescriptionPics[ 15];
			starSprite.ResizeToTextureFix();
			starSprite.Depth = 8;
			m_spriteStars.Add( starSprite);
		}
		
		m_spriteMissionBox = world.Sprites.Create();
		m_spriteMissionBox.Texture = texDescriptionPics[ 11];
		m_spriteMissionBox.ResizeToTextureFix();
		m_spriteMissionBox.Depth = 8;
		
		m_spriteMapBox = world.Sprites.Create();
		m_spriteMapBox.Texture = texDescriptionPics[ 10];
		m_spriteMapBox.ResizeToTextureFix();
		m_spriteMapBox.Depth = 8;
		
		Sprite2D spritePlayButton = world.Sprites.Create();
		spritePlayButton.Texture = texDescriptionPics[ 6];
		spritePlayButton.ResizeToTextureFix();
		spritePlayButton.Depth = 9;
		m_btnPlay = ButtonFactory.CreateMainMenuButton( spritePlayButton);
		
		m_textMapName = world.Texts.Create();
		m_textMapName.Texture = texFont;
		m_textMapName.Font = font;
		m_textMapName.Value = "VERY LONG MAP NAME";
		m_textMapName.Scale = 0.9f;
		m_textMapName.Colour = Global.Consts.CampaignMaps.OrderTextColour;
		m_textMapName.ResizeToFitTextFix();
		m_textMapName.Depth = 9;
		
		// Placing everything here means the panel starts at the position for the current phase,
		// before the first Update runs.
		UpdatePanelPos( true);
	}
		
	public Button BtnPlay
	{
		get
		{
			return m_btnPlay;
		}
		set
		{
			m_btnPlay = value;
		}
	}
	
	public Phase PanelPhase
	{
		get
		{
			return m_panelPhase;
		}
		set
		{
			m_panelPhase = value;
		}
	}
	
	public bool Visible
	{
		get
		{
			return m_bVisible;
		}
		set
		{
			m_bVisible = value;
		}
	}
		
	// --------- protected -------------
	
	protected Vector2 GetPanelPos()
	{
		// The background's Y runs from 800 to the configured final Y, both scaled by Stage.FixY,
		// while X stays at 400. The phase spans delay plus show time, so the panel stays still for
		// the first fDelayPart of it, and the rest is stretched back to 0 to 1. Example with
		// ShowDelay 0.2 and ShowDuration 0.6: fDelayPart is 0.25, a phase of 0.625 maps to 0.5,
		// easing makes that 0.75, and Y sits three quarters of the way to its final value.
		float fStartY = 800 * Stage.FixY;
		float fFinalY = Global.Consts.CampaignMaps.DescriptionPanel.FinalPosY * Stage.FixY;
		
		float panelAnimPhase = 0;
		
		float fShowDuration = Global.Consts.CampaignMaps.DescriptionPanel.ShowDuration + Global.Consts.CampaignMaps.DescriptionPanel.ShowDelay;
		float fDelayPart = Global.Consts.CampaignMaps.DescriptionPanel.ShowDelay / fShowDuration;
		
		if( m_panelPhase.Value <= fDelayPart)
			panelAnimPhase = 0;
		else
			panelAnimPhase = ( m_panelPhase.Value - fDelayPart) / ( 1f - fDelayPart);
		
		panelAnimPhase = GetPhaseIncrement( panelAnimPhase);
		
		return new Vector2( 400 * Stage.FixX, Mathf.Lerp( fStartY, fFinalY, panelAnimPhase));
	}
	
	protected float GetPhaseIncrement( float phaseVal)
	{
		// Quadratic ease-out: 0 gives 0, 0.5 gives 0.75 and 1 gives 1, so the panel moves fast at
		// first and settles gently.
		return 1f - (1f - phaseVal) * (1f - phaseVal);
	}
	
	protected void UpdatePanelPos( bool bUpdateAll)
	{
		// With bUpdateAll false only the play button is repositioned, using the background centre
		// as it stands; the other pieces keep their last positions.
		if( bUpdateAll)
		{
			m_spritePanelBackground.CenterPos = GetPanelPos();
			
			m_spritePanelHeaderTop.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( 0f, -162 * Stage.FixY);
			m_spritePanelHeaderLeft.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( -302 * Stage.FixX, -105 * Stage.FixY);
			m_spritePanelHeaderRight.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( 302 * Stage.FixX, -105 * Stage.FixY);
			
			m_spriteMissionBox.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( -130 * Stage.FixX, 30 * Stage.FixY);
			m_spriteMapBox.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( 130 * Stage.FixX, -40 * Stage.FixY);
			
			m_textMapName.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( 0, ( -162) * Stage.FixY);
			
			for( int i = 0; i < Global.Consts.CampaignMaps.MaxStars; ++i)
			{
				Vector2 vPositionOffset = Vector2.zero;
				switch( i)
				{
					case 0 :
						vPositionOffset = new Vector2( -60 * Stage.FixX, -142 * Stage.FixY);
						break;
					case 1 :
						vPositionOffset = new Vector2( -30 * Stage.FixX, -138 * Stage.FixY);
						break;
					case 2 :
						vPositionOffset = new Vector2( 0 * Stage.FixX, -135 * Stage.FixY);
						break;
					case 3 :
						vPositionOffset = new Vector2( 30 * Stage.FixX, -138 * Stage.FixY);
						break;
					case 4 :
						vPositionOffset = new Vector2( 60 * Stage.FixX, -142 * Stage.FixY);
						break;
				}
				
				m_spriteStars[ i].CenterPos = m_spritePanelBackground.CenterPos + vPositionOffset;
			}
		}
		
		m_btnPlay.Entity.CenterPos = m_spritePanelBackground.CenterPos + new Vector2( 240 * Stage.FixX, 160 * Stage.FixY);
	}
	
	public void Update( float fDeltaTime)
	{
		bool bForceUpdate = false;

		if( m_bVisible)
		{
			if( !m_panelPhase.IsAtMax())
			{
				float fShowDuration = Global.Consts.CampaignMaps.DescriptionPanel.ShowDuration + Global.Consts.CampaignMaps.DescriptionPanel.ShowDelay;
				// Showing advances the phase and hiding rewinds it, each over the full
				// delay-plus-show duration. On hide the panel therefore slides back first, and the
				// delay portion passes at the end with the panel already at its start.
				m_panelPhase.Increment( fDeltaTime, fShowDuration);
				bForceUpdate = true;
			}
		}
		else
		{
			if( !m_panelPhase.IsAtMin())
			{
				float fShowDuration = Global.Consts.CampaignMaps.DescriptionPanel.ShowDuration + Global.Consts.CampaignMaps.DescriptionPanel.ShowDelay;
				m_panelPhase.Decrement( fDeltaTime, fShowDuration);
				bForceUpdate = true;
			}
		}
		
		UpdatePanelPos( bForceUpdate);
	}
	
	protected Game									m_game;
	protected RelatedButtons						m_stageControlButtons;
	
	protected Sprite2D				 				m_spritePanelBackground;
	
	protected Sprite2D				 				m_spritePanelHeaderTop;
	protected Sprite2D				 				m_spritePanelHeaderLeft;
	protected Sprite2D				 				m_spritePanelHeaderRight;
	
	protected Sprite2D				 				m_spriteMissionBox;
	
	protected Sprite2D				 				m_spriteMapBox;
	
	protected List<Sprite2D>						m_spriteStars;
	
	protected Text				 					m_textMapName;
	
	protected Button				 				m_btnArrowLeft;
	protected Button				 				m_btnArrowRight;
	
	protected Button				 				m_btnPlay;
	
	protected bool					 				m_bVisible;
	
	/// <summary>
	/// Read by GetPanelPos and Update; PanelPhase lets callers set the slide position directly.
	/// </summary>
	protected Phase									m_panelPhase = new Phase();
}
