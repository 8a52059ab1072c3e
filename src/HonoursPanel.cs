/*
 * Builds an honours panel of achievement rows that slides vertically into or out of view. The
 * constructor creates the background and three header sprites, then one Achievement per slot up to
 * MaxAchievements. Each Achievement owns its box, texts, reward icons and optional completed mark.
 * Each frame, Update moves the shared phase toward 1 while Visible is set, or toward 0 otherwise.
 * The panel and every row are repositioned only when the phase or the offset passed in has
 * changed. Row positions are relative to the background's centre plus that vertical offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class HonoursPanel
{
	protected Game			m_game;
	protected World			m_world;
	protected AngelFont		m_font;
	protected Texture2D		m_texFont;
	/// <summary>
	/// Indexed by position: 0 to 3 are the header and background pieces, 4 to 7 the crown icon,
	/// diamond icon, row box and completed mark. At least eight entries are needed.
	/// </summary>
	protected Texture2D[]	m_texHonoursPics;
	
	protected Sprite2D		m_spritePanelBackground;
	protected Sprite2D		m_spritePanelHeaderTop;
	protected Sprite2D		m_spritePanelHeaderLeft;
	protected Sprite2D		m_spritePanelHeaderRight;
	
	protected List<Achievement> m_achievements;
	
	/// <summary>
	/// Runs from 0 (hidden) to 1 (shown) over ShowDelay plus ShowDuration seconds.
	/// </summary>
	protected Phase		m_panelPhase = new Phase();

	protected bool		m_bVisible = false;
	protected int		m_nBattleNum = 0;
	/// <summary>
	/// The last vertical offset passed to Update, added to every row's position. Any change forces
	/// a reposition.
	/// </summary>
	protected float		m_fOffset = 0.0f;
	
	/// <summary>
	/// One row of the panel. It creates its display objects in the world once, and UpdatePos places
	/// them relative to a point the panel supplies. The row index fixes its vertical slot.
	/// </summary>
	public class Achievement
	{
		protected Text		m_textTitle;
		protected Text		m_textDescription;
		protected Text		m_textReward;
		protected Text		m_textDiamonds;
		protected Text		m_textCrowns;
		protected Sprite2D	m_spriteCrowns;
		protected Sprite2D	m_spriteDiamonds;
		
		protected Sprite2D	m_spriteBox;		
		protected Sprite2D	m_spriteCompleted;
		
		private int			m_nAchievementNum;
		
		public Achievement(	HonoursPanel honoursPanel, string sTitle, string sDescription, 
							int nAchievementNum, int nCrowns, int nDiamonds, bool bCompleted)
		{
			m_nAchievementNum = nAchievementNum;
			
			
			m_spriteBox = honoursPanel.m_world.Sprites.Create();
			m_spriteBox.Texture = honoursPanel.m_texHonoursPics[6];
			m_spriteBox.ResizeToTextureFix();
			// Even and odd rows get different depths, so neighbouring boxes never share one.
			if(nAchievementNum%2==0)
				m_spriteBox.Depth = (int) Help.EDepth.D08_Middle;
			else
				m_spriteBox.Depth = (int) Help.EDepth.D09_Tutorial;
			
			
			m_textTitle = honoursPanel.m_world.Texts.Create();
			m_textTitle.Texture = honoursPanel.m_texFont;
			m_textTitle.Font = honoursPanel.m_font;
			m_textTitle.Value = sTitle;
			m_textTitle.Scale = 0.65f;
			m_textTitle.Colour = Global.Consts.CampaignMaps.OrderTextColour;
			m_textTitle.ResizeToFitTextFix();
			m_textTitle.Depth = (int) Help.EDepth.D10_BellowDialog;
			
			m_textDescription = honoursPanel.m_world.Texts.Create();
			m_textDescription.Texture = honoursPanel.m_texFont;
			m_textDescription.Font = honoursPanel.m_font;
			m_textDescription.Value = sDescription;
			m_textDescription.Scale = 0.5f;
			m_textDescription.Colour = Global.Consts.CampaignMaps.OrderTextColour;
			m_textDescription.ResizeToFitTextFix();
			m_textDescription.Depth = (int) Help.EDepth.D10_BellowDialog;			
			
			m_textReward = honoursPanel.m_world.Texts.Create();
			m_textReward.Texture = honoursPanel.m_texFont;
			m_textReward.Font = honoursPanel.m_font;
			m_textReward.Value = "Reward:";
			m_textReward.Scale = 0.55f;
			m_textReward.Colour = Global.Consts.CampaignMaps.OrderTextColour;
			m_textReward.ResizeToFitTextFix();
			m_textReward.Depth = (int) Help.EDepth.D10_BellowDialog;
			
			m_spriteCrowns = honoursPanel.m_world.Sprites.Create();
			m_spriteCrowns.Texture = honoursPanel.m_texHonoursPics[4];
			m_spriteCrowns.ResizeToTextureFix();
			m_spriteCrowns.Depth = (int) Help.EDepth.D10_BellowDialog;
			
			m_textCrowns = honoursPanel.m_world.Texts.Create();
			m_textCrowns.Texture = honoursPanel.m_texFont;
			m_textCrowns.Font = honoursPanel.m_font;
			m_textCrowns.Value = nCrowns.ToString();
			m_textCrowns.Scale = 0.55f;
			m_textCrowns.Colour = Global.Consts.CampaignMaps.OrderTextColour;
			m_textCrowns.ResizeToFitTextFix();
			m_textCrowns.Depth = (int) Help.EDepth.D10_BellowDialog;			
			
			// The diamond icon and count exist only for a non-zero reward. UpdatePos checks the
			// sprite for null to choose the layout.
			if(nDiamonds!=0)
			{
				m_spriteDiamonds = honoursPanel.m_world.Sprites.Create();
				m_spriteDiamonds.Texture = honoursPanel.m_texHonoursPics[5];
				m_spriteDiamonds.ResizeToTextureFix();
				m_spriteDiamonds.Depth = (int) Help.EDepth.D10_BellowDialog;
				
				m_textDiamonds = honoursPanel.m_world.Texts.Create();
				m_textDiamonds.Texture = honoursPanel.m_texFont;
				m_textDiamonds.Font = honoursPanel.m_font;
				m_textDiamonds.Value = nDiamonds.ToString();
				m_textDiamonds.Scale = 0.55f;
				m_textDiamonds.Colour = Global.Consts.CampaignMaps.OrderTextColour;
				m_textDiamonds.ResizeToFitTextFix();
				m_textDiamonds.Depth = (int) Help.EDepth.D10_BellowDialog;	
			}
			
			// The completed mark is created only for finished achievements; UpdatePos skips it
			// when it is null.
			if(bCompleted)
			{
				m_spriteCompleted = honoursPanel.m_world.Sprites.Create();
				m_spriteCompleted.Texture = honoursPanel.m_texHonoursPics[7];
				m_spriteCompleted.ResizeToTextureFix();
				m_spriteCompleted.Depth = (int) Help.EDepth.D10_BellowDialog;
			}
		}
		
		public void UpdatePos(Vector2 vPanelPos)
		{
			// Rows are 75 units apart, scaled by FixY. Row 0's box sits 75 above the given point
			// and row 2's sits 75 below it.
			m_spriteBox.CenterPos = vPanelPos + new Vector2(0.0f*Stage.FixX, (-75+75*m_nAchievementNum)*Stage.FixY);
			
			// Adding half the scaled text width to a fixed x keeps the left edge at -250. A text
			// 200 wide at scale 0.65 gets its centre at -250*FixX + 65.
			m_textTitle.CenterPos = vPanelPos + new Vector2
			( 
				(-250.0f)*Stage.FixX + m_textTitle.Width/2.0f*m_textTitle.Scale, 
			 	(-85+75*m_nAchievementNum)*Stage.FixY
			);
			
			m_textDescription.CenterPos = vPanelPos + new Vector2
			( 
				(-250.0f)*Stage.FixX + m_textDescription.Width/2.0f*m_textDescription.Scale, 
			 	(-60+75*m_nAchievementNum)*Stage.FixY
			);
			
			m_textReward.CenterPos = vPanelPos + new Vector2
			( 
				(220.0f)*Stage.FixX, 
			 	(-85+75*m_nAchievementNum)*Stage.FixY
			);
			
			// With diamonds, the crowns start at x 160, and the crown count, diamond icon and
			// diamond count are chained to the right, each relative to the previous one. Without
			// diamonds, the crowns move to x 200.
			if(m_spriteDiamonds!=null)
			{
				m_spriteCrowns.CenterPos = vPanelPos + new Vector2
				( 
					(160.0f)*Stage.FixX, 
				 	(-65+75*m_nAchievementNum)*Stage.FixY
				);	
			
				m_textCrowns.CenterPos = m_spriteCrowns.CenterPos + new Vector2
				(
					(15.0f)*Stage.FixX + m_textCrowns.Width/2.0f*m_textCrowns.Scale,
					(3.0f)*Stage.FixY
				);
				
				m_spriteDiamonds.CenterPos = m_textCrowns.CenterPos + new Vector2
				(
					(34.0f)*Stage.FixX,
					(-3.0f)*Stage.FixY
				);
				
				m_textDiamonds.CenterPos = m_spriteDiamonds.CenterPos + new Vector2
				(
					(15.0f)*Stage.FixX + m_textDiamonds.Width/2.0f*m_textCrowns.Scale,
					(3.0f)*Stage.FixY
				);
			}
			else
			{
				m_spriteCrowns.CenterPos = vPanelPos + new Vector2
				( 
					(200.0f)*Stage.FixX, 
				 	(-65+75*m_nAchievementNum)*Stage.FixY
				);	
			
				m_textCrowns.CenterPos = m_spriteCrowns.CenterPos + new Vector2
				(
					(15.0f)*Stage.FixX + m_textCrowns.Width/2.0f*m_textCrowns.Scale,
					(3.0f)*Stage.FixY
				);
			}
				
			
			if(m_spriteCompleted!=null)
			{
				m_spriteCompleted.CenterPos = vPanelPos + new Vector2
				(
					(-290.0f)*Stage.FixX, 
					(-77+75*m_nAchievementNum)*Stage.FixY
				);
			}
		}
	}
	
	/// <summary>
	/// Keeps references to the given textures and font for the rows. Everything is positioned once
	/// at the end so it has a place before the first Update.
	/// </summary>
	public HonoursPanel(World world, Game game, Texture2D[] texHonoursPics, AngelFont font, Texture2D texFont)
	{
		m_game			= game;
		m_world			= world;
		m_texHonoursPics = texHonoursPics;
		m_font			= font;
		m_texFont		= texFont;
		
		// Sprites
		m_spritePanelBackground = world.Sprites.Create();		
		m_spritePanelBackground.Texture = texHonoursPics[3];
		m_spritePanelBackground.ResizeToTextureFix();
		m_spritePanelBackground.Depth = (int) Help.EDepth.D06_LowestTextFrame;
		
		m_spritePanelHeaderTop = world.Sprites.Create();		
		m_spritePanelHeaderTop.Texture = texHonoursPics[1];
		m_spritePanelHeaderTop.ResizeToTextureFix();
		m_spritePanelHeaderTop.Depth = (int) Help.EDepth.D07_LowestText;
		
		m_spritePanelHeaderLeft = world.Sprites.Create();		
		m_spritePanelHeaderLeft.Texture = texHonoursPics[0];
		m_spritePanelHeaderLeft.ResizeToTextureFix();
		m_spritePanelHeaderLeft.Depth = (int) Help.EDepth.D07_LowestText;
		
		m_spritePanelHeaderRight = world.Sprites.Create();		
		m_spritePanelHeaderRight.Texture = texHonoursPics[2];
		m_spritePanelHeaderRight.ResizeToTextureFix();
		m_spritePanelHeaderRight.Depth = (int) Help.EDepth.D07_LowestText;
		
		m_achievements = new List<Achievement>();
		
		// Every row shares the same title and description. Row 0 is completed with 900 crowns and
		// 5 diamonds; rows 1 to 9 are incomplete with 900 crowns and no diamonds.
		for(int i=0; i<Global.Consts.CampaignMaps.MaxAchievements; i++)
		{
			string sTitle = "Death to Infidels";
			string sDescription = "Kill 20 enemy warriors in a single match";
			Achievement ach = null;
			switch(i)
			{
			case 0:
				ach = new Achievement(this, sTitle, sDescription, i, 900, 5, true);
				break;
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				ach = new Achievement(this, sTitle, sDescription, i, 900, 0, false);
				break;
			}
			m_achievements.Add(ach);
		}
		
		UpdatePanelPos(true);
	}
	
	public Phase PanelPhase
	{
		get { return m_panelPhase; }
		set { m_panelPhase = value; }			
	}
	
	public bool Visible
	{
		get { return m_bVisible; }
		set { m_bVisible = value; }			
	}
	
	/// <summary>
	/// The first ShowDelay share of the phase keeps the panel at y 800. The rest is rescaled to
	/// 0..1 and eased. If ShowDelay were 0.25 and ShowDuration 0.5, the delay share is 1/3. Phase
	/// 0.5 then gives (0.5-0.333)/0.667 = 0.25, which eases to 0.4375 of the way toward FinalPosY.
	/// The x position is fixed at 400.
	/// </summary>
	protected Vector2 GetPanelPos()
	{
		float fPanelUnlockedY = 800.0f * Stage.FixY;
		float fPanelFinalY = Global.Consts.CampaignMaps.HonoursPanel.FinalPosY * Stage.FixY; 
		
		float fPhaseVal = 0.0f;
		float fPhaseDuration = Global.Consts.CampaignMaps.HonoursPanel.ShowDuration 
									+ Global.Consts.CampaignMaps.HonoursPanel.ShowDelay;
		float fPhaseDelayPercentage = Global.Consts.CampaignMaps.HonoursPanel.ShowDelay / fPhaseDuration;
		if(m_panelPhase.Value <= fPhaseDelayPercentage)
		{
			fPhaseVal = 0.0f;
		}
		else
		{
			fPhaseVal = (m_panelPhase.Value - fPhaseDelayPercentage) / (1.0f -fPhaseDelayPercentage);			
		}
		
		fPhaseVal = GetPhaseIncrement(fPhaseVal);
		
		return new Vector2(400.0f*Stage.FixX,
							Mathf.Lerp(fPanelUnlockedY, fPanelFinalY, fPhaseVal));
	}
	
	/// <summary>
	/// Quadratic ease-out: 0 stays 0, 0.5 becomes 0.75 and 1 stays 1, so the motion is fast at
	/// first and slows near the end.
	/// </summary>
	protected float GetPhaseIncrement( float phaseVal)
	{
		return 1.0f - (1.0f-phaseVal)*(1.0f-phaseVal);
	}
	
	/// <summary>
	/// Does nothing unless bUpdateAll is set. The headers keep fixed offsets from the background,
	/// while rows also get the raw, unscaled m_fOffset, so only the rows move with it.
	/// </summary>
	protected void UpdatePanelPos(bool bUpdateAll)
	{
		if(bUpdateAll)
		{
			m_spritePanelBackground.CenterPos = GetPanelPos();
			m_spritePanelHeaderTop.CenterPos = m_spritePanelBackground.CenterPos 
										+ new Vector2(0.0f*Stage.FixX, -205.0f*Stage.FixY);
			m_spritePanelHeaderLeft.CenterPos = m_spritePanelBackground.CenterPos 
										+ new Vector2(-378.0f*Stage.FixX, -135.0f*Stage.FixY);
			m_spritePanelHeaderRight.CenterPos = m_spritePanelBackground.CenterPos 
										+ new Vector2(378.0f*Stage.FixX, -135.0f*Stage.FixY);

			// Indexes by the same MaxAchievements count the constructor used to fill the list.
			for(int i=0; i<Global.Consts.CampaignMaps.MaxAchievements; i++)
			{
				m_achievements[i].UpdatePos(m_spritePanelBackground.CenterPos + new Vector2(0, m_fOffset));
			}

		}
	}
	
	/// <summary>
	/// Both directions use the same total duration, so hiding retraces the show motion, including
	/// the delay, in reverse.
	/// </summary>
	public void Update(float fDeltaTime, float fOffset)
	{
		bool bUpdateAll = false;
		if(m_bVisible)
		{
			if(!m_panelPhase.IsAtMax())
			{
				float fPhaseDuration = Global.Consts.CampaignMaps.HonoursPanel.ShowDuration 
									+ Global.Consts.CampaignMaps.HonoursPanel.ShowDelay;
				m_panelPhase.Increment(fDeltaTime, fPhaseDuration);
				bUpdateAll = true;
			}
		}
		else
		{
			if(!m_panelPhase.IsAtMin())
			{
				float fPhaseDuration = Global.Consts.CampaignMaps.HonoursPanel.ShowDuration 
									+ Global.Consts.CampaignMaps.HonoursPanel.ShowDelay;
				m_panelPhase.Decrement(fDeltaTime, fPhaseDuration);
				bUpdateAll = true;
			}

		}
		
		// An offset change alone also triggers a full reposition, even when the phase is at rest.
		if(fOffset != m_fOffset)
		{
			bUpdateAll = true;
		}
		
		m_fOffset = fOffset;
		
		UpdatePanelPos(bUpdateAll);
	}
}
