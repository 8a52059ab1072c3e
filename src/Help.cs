/*
 * Shows a full-screen series of help pages, or a loading screen, over a battle, then fades it away
 * again, one frame at a time through Update. Init stores the battle, world and page count.
 * ShowHelpPage, ShowHelpPageNow or ShowLoadingPageNow then builds two stacked surfaces and enters
 * FadeIn. When the fade-in finishes, the Back or Play button is built, plus previous/next buttons
 * for multi-page help, and the state becomes Active. Page buttons call SwitchToPage, which
 * cross-fades the upper surface over the lower one. The Back button starts FadeOut, which ends by
 * going Idle, raising DoneShowingHelpEvent and destroying the buttons and surfaces.
 */
using System;
using UnityEngine;
using System.IO;

public class Help
{
	//========
	// Enums
	//========
	
	public enum EDepth
	{
		D00_Default				= 0,
		
		// Common
		D01_Background			= 1,
		D02_ProgressBarFrame	= 2,
		D03_ProgressBar			= 3,
		
		D04_LowestPanel			= 4,
		D05_LowestButtons		= 5,
		D06_LowestTextFrame		= 6,
		D07_LowestText			= 7,
		
		// Game
		D08_Middle				= 8,
		D09_Tutorial			= 9,
		D10_BellowDialog		= 10,
		D11_Dialog				= 11,
		D12_Buttons				= 12,
		D13_AboveButtons		= 13,
		D14_Top					= 14,
				
		// Common
		D15_AboveTop			= 15,
		D16_Fade				= 16,
		D17_AboveFade			= 17,
		D18_Topmost				= 18,
		D18_Last				= 19,
		
		MAX
	}
	
	/// <summary>
	/// Update switches on this value. Idle does nothing beyond advancing the title sprite.
	/// </summary>
	public enum EState
	{
		Idle,
		FadeIn,
		SwitchPages,
		Active,
		FadeOut
	}
	
	/// <summary>
	/// HelpScreens shows a Back button on the left. The other two types swap in the Play button on
	/// the right, and clicking it also resumes the battle.
	/// </summary>
	public enum EHelpType
	{
		HelpScreens,
		HelpLoading,
		GenericLoading
	}
	
	//===================
	// Protected fields
	//===================
	
	protected EState 			m_eState = EState.Idle;
	
	protected TextureManager	m_textureManager;
	protected Battle			m_battle;
	protected World				m_world;	
	
	/// <summary>
	/// The lower surface, whose alpha the fade-in and fade-out animate. It is a Rectangle2D for
	/// GenericLoading and a Sprite2D otherwise, which is why each access casts it.
	/// </summary>
	protected Entity2D			m_currentPage;
	/// <summary>
	/// The upper surface. During a page switch it holds the incoming page and fades in over
	/// m_currentPage; for GenericLoading it holds the centred loading image.
	/// </summary>
	protected Entity2D			m_nextPage;
	
	protected RelatedButtons	m_relatedButtons;
	
	/// <summary>
	/// Built as "Help/" plus the side's enum name, with the page number appended later, so side
	/// Order and page 3 load "Help/Order3".
	/// </summary>
	protected string			m_strHelpPagePrefix;
	/// <summary>
	/// Progress of whichever transition is running. Each entry into FadeIn, FadeOut or SwitchPages
	/// resets it, and IsAtMax ends that transition.
	/// </summary>
	protected Phase				m_helpPhase;
	/// <summary>
	/// Pages run from 1 to m_nPageMax. Previous is enabled above 1 and next below m_nPageMax.
	/// </summary>
	protected int				m_nPageNow;
	protected int				m_nPageMax;
	
	protected TitleSprite		m_titleSprite;
	
	protected Sprite2D			m_spriteBack;
	protected Button			m_btnBack;
	protected Sprite2D			m_spritePrev;
	protected Button			m_btnPrev;
	protected Sprite2D			m_spriteNext;
	protected Button			m_btnNext;
	
	/// <summary>
	/// Decides whether the previous/next buttons exist. HideButtons reads it again, so it must not
	/// change between ShowButtons and HideButtons, or the wrong set would be removed.
	/// </summary>
	protected bool				m_bShowNextPrev = true;
	
	protected EHelpType			m_eHelpType;
	
	//===================
	// Public properties
	//===================
	
	public event EventHandler DoneShowingHelpEvent;
	
	public EState State
	{
		get { return m_eState; }
		set { m_eState = value; }
	}
	
	public EHelpType HelpType
	{
		get { return m_eHelpType; }
		set { m_eHelpType = value;}
	}
	
	//=================
	// Public methods
	//=================
	
	public void RaiseDoneShowingHelpEvent()
	{
		if (DoneShowingHelpEvent != null)
		{
			DoneShowingHelpEvent(this, null);
		}
	}
	
	/// <summary>
	/// Must run before any Show method, because it creates the phase and button group they use. The
	/// page count and starting page are stored as given, without checks.
	/// </summary>
	public void Init(ESide eSide, Battle match, World world, TextureManager textureManager, int nPageMax, int nPageCurrent)
	{
		m_strHelpPagePrefix = "Help/" + eSide.ToString();

		m_battle = match;
		m_world = world;
		m_textureManager = textureManager;
		
		m_helpPhase = new Phase();
		
		m_nPageMax = nPageMax;
		m_nPageNow = nPageCurrent;
		
		m_eState = EState.Idle;
		
		m_relatedButtons = new RelatedButtons(m_battle.Game.Stylus);
	}
	
	//=================
	// Private methods
	//=================
	
	protected void SwitchToPage(int nPage)
	{
		// m_nextPage holds the page on top, so copying it down first lets the new page fade in
		// over it. If a click arrives mid-switch, the lower surface snaps to the half-faded page
		// and the fade restarts from zero.
		m_nPageNow = nPage;
		
		// 1. Set current = next
		(m_currentPage as Sprite2D).Texture = (m_nextPage as Sprite2D).Texture;
		
		// 2. Set next to desired page
		string strHelpPageName = m_strHelpPagePrefix + nPage.ToString();
		(m_nextPage as Sprite2D).Texture = Global.Helper.LoadRGBTextureFromResources(m_textureManager, strHelpPageName);
		
		// 3. Transition current => next
		m_eState = EState.SwitchPages;
		m_helpPhase.Value = 0.0f;
	}
	
	/// <summary>
	/// Both surfaces start with the same texture at zero alpha. Only the lower one fades in; the
	/// upper stays transparent until a page switch.
	/// </summary>
	public void ShowHelpPage(bool bCreateHeader)
	{
		m_currentPage = m_world.Sprites.Create();
		string strHelpPageName = m_strHelpPagePrefix + m_nPageNow.ToString();
		(m_currentPage as Sprite2D).Texture = Global.Helper.LoadRGBTextureFromResources(m_textureManager, strHelpPageName);
		m_currentPage.ResizeToFullScreen();
		m_currentPage.Depth = (int) EDepth.D16_Fade;
		m_currentPage.Alpha = 0.0f;
		
		m_nextPage = m_world.Sprites.Create();
		(m_nextPage as Sprite2D).Texture = (m_currentPage as Sprite2D).Texture;
		m_nextPage.ResizeToFullScreen();
		m_nextPage.Depth = (int) EDepth.D17_AboveFade;
		m_nextPage.Alpha = 0.0f;
		
		// The title sprite is created once and reused on later calls, but it is reset and made
		// fully opaque each time.
		if(bCreateHeader)
		{
			if(m_titleSprite == null)
			{
				m_titleSprite = new TitleSprite();
				m_titleSprite.Create(m_world, m_battle.m_texHelpHeader);
				m_titleSprite.Sprite.Depth = (int) EDepth.D18_Topmost;
			}
			m_titleSprite.Reset();
			m_titleSprite.Sprite.Alpha = 1f;
		}
		
		m_eState = EState.FadeIn;
		m_helpPhase.Value = 0.0f;
		
		// A single-page help gets no previous/next buttons.
		m_bShowNextPrev = (m_nPageMax == 1)?false:true;
		
		// Set last so that callers such as ShowHelpPageNow can override it afterwards.
		m_eHelpType = EHelpType.HelpScreens;
	}
		
	/// <summary>
	/// Skips the fade. With the phase already at 1, Update(0) in FadeIn sets alpha 1, finds the
	/// phase at its maximum and calls OnFinishedFadeIn at once. The type and button flag are
	/// changed before that call because ShowButtons reads them, so only the Play button appears.
	/// </summary>
	public void ShowHelpPageNow()
	{
		ShowHelpPage(false) ;
		m_helpPhase.Value = 1.0f;
		m_eHelpType = EHelpType.HelpLoading;
		m_bShowNextPrev = false;
		Update(0);
	}
	
	/// <summary>
	/// Puts a side-coloured full-screen rectangle under the centred loading image, both opaque. It
	/// then uses the same Update(0) shortcut as ShowHelpPageNow to reach Active with the Play
	/// button at once.
	/// </summary>
	public void ShowLoadingPageNow()
	{
		m_currentPage = m_world.Rectangles.Create();
		m_currentPage.ResizeToFullScreen();
		m_currentPage.Depth = (int) EDepth.D16_Fade;
		(m_currentPage as Rectangle2D).Colour = m_battle.Game.SharedState.Side == ESide.Order ? 
			Global.Consts.Fade.Colours.Order : 
			Global.Consts.Fade.Colours.Chaos;
		m_currentPage.Alpha = 1.0f;
		
		m_nextPage = m_world.Sprites.Create();
		(m_nextPage as Sprite2D).Texture = m_battle.m_texLoading;
		(m_nextPage as Sprite2D).ResizeToTextureFixNoStretch();
		m_nextPage.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
		m_nextPage.Depth = (int) EDepth.D17_AboveFade;
		m_nextPage.Alpha = 1.0f;		
		
		m_eState = EState.FadeIn;
		m_helpPhase.Value = 1.0f;
		
		m_eHelpType = EHelpType.GenericLoading;
		
		m_bShowNextPrev = false;
		
		Update(0);
	}
	
	protected void ShowButtons()
	{
		m_spriteBack = m_world.Sprites.Create();
		m_spriteBack.Texture = m_battle.m_texBtnBack;
		// Show is where the button rests; hide is 240 units further off, to the left, or to the
		// right once the Play variant moves it to x 710. The Initial state is placed at hide, so
		// the button slides in from there.
		float fPosXShow = 70.5f * Stage.FixX;
		float fPosXHide = fPosXShow - 240.0f * Stage.FixX;
		m_spriteBack.ResizeToTextureFixNoStretch();
		if(m_eHelpType!=EHelpType.HelpScreens)
		{
			m_spriteBack.Texture = m_battle.m_texBtnPlay;
			fPosXShow = 710.0f * Stage.FixX;
			fPosXHide = fPosXShow + 240.0f * Stage.FixX;
		}
		
		if(m_battle.Game.SharedState.Side == ESide.Order) // Order
		{
			m_spriteBack.CenterPos = new Vector2(fPosXShow, 407.5f * Stage.FixY);
		}
		else // Chaos
		{
			m_spriteBack.CenterPos = new Vector2(fPosXShow, 420.5f * Stage.FixY);
		}
		m_spriteBack.Depth = (int) EDepth.D18_Last;
		
		m_btnBack = ButtonFactory.CreateMainMenuButton(m_spriteBack);
		m_btnBack.OnClickEvent += OnButtonBackClick;
		m_btnBack.State(Button.EStableState.Initial).PositionX = fPosXHide;
		// A single page gets the fast appearance delay; multi-page help waits longer.
		m_btnBack.DelayBeforeAppearing = 
			(m_nPageMax == 1)?
			Global.Consts.UI.Button.DelayBeforeAppearing.HelpBackPlayFast:
			Global.Consts.UI.Button.DelayBeforeAppearing.HelpBackPlaySlow;
		
		if(m_bShowNextPrev)
		{
			m_spritePrev = m_world.Sprites.Create();
			m_spritePrev.Texture = m_battle.m_texBtnPrev;
			m_spritePrev.ResizeToTextureFixNoStretch();
			if(m_battle.Game.SharedState.Side == ESide.Order) // Order
			{
				m_spritePrev.CenterPos = new Vector2(600.5f * Stage.FixX, 413.5f * Stage.FixY);
			}
			else // Chaos
			{
				m_spritePrev.CenterPos = new Vector2(640.5f * Stage.FixX, 428.5f * Stage.FixY);
			}
			m_spritePrev.Depth = (int) EDepth.D18_Last;
			// The clickable area is the sprite's bounding box around its centre, truncated to int.
			// A 60-wide sprite centred at x 600.5 spans 570 to 630.
			m_spritePrev.ScreenArea = new ScreenAreaRectangle(
				(int)(m_spritePrev.CenterPos.x-m_spritePrev.Width/2.0f),
				(int)(m_spritePrev.CenterPos.y-m_spritePrev.Height/2.0f),
				(int)(m_spritePrev.CenterPos.x+m_spritePrev.Width/2.0f),
				(int)(m_spritePrev.CenterPos.y+m_spritePrev.Height/2.0f));			
			
			m_btnPrev = ButtonFactory.CreateMainMenuButton(m_spritePrev);
			m_btnPrev.OnClickEvent += OnButtonPrevClick;
			// The Initial state starts 100 units lower, so the button rises into place.
			m_btnPrev.State(Button.EStableState.Initial).PositionY += 100.0f * Stage.FixY;
			m_btnPrev.DelayBeforeAppearing = Global.Consts.UI.Button.DelayBeforeAppearing.HelpNextPrev;
		
			m_spriteNext = m_world.Sprites.Create();
			m_spriteNext.Texture = m_battle.m_texBtnNext;
			m_spriteNext.ResizeToTextureFixNoStretch();
			if(m_battle.Game.SharedState.Side == ESide.Order) // Order
			{
				m_spriteNext.CenterPos = new Vector2(730.5f * Stage.FixX, 413.5f * Stage.FixY);
			}
			else // Chaos
			{
				m_spriteNext.CenterPos = new Vector2(745.5f * Stage.FixX, 418.5f * Stage.FixY);
			}
			m_spriteNext.Depth = (int) EDepth.D18_Last;
			m_spriteNext.ScreenArea = new ScreenAreaRectangle(
				(int)(m_spriteNext.CenterPos.x-m_spriteNext.Width/2.0f),
				(int)(m_spriteNext.CenterPos.y-m_spriteNext.Height/2.0f),
				(int)(m_spriteNext.CenterPos.x+m_spriteNext.Width/2.0f),
				(int)(m_spriteNext.CenterPos.y+m_spriteNext.Height/2.0f));
			
			m_btnNext = ButtonFactory.CreateMainMenuButton(m_spriteNext);
			m_btnNext.OnClickEvent += OnButtonNextClick;
			m_btnNext.State(Button.EStableState.Initial).PositionY += 100.0f * Stage.FixY;
			m_btnNext.DelayBeforeAppearing = Global.Consts.UI.Button.DelayBeforeAppearing.HelpNextPrev;
		}
		
		// The group is rebuilt from scratch with Back first, then Prev and Next. Their enabled
		// look is set before the zero-time update, so the first frame already shows it.
		m_relatedButtons.Reset();
		m_relatedButtons.Add(m_btnBack);
		
		if(m_bShowNextPrev)
		{
			m_relatedButtons.Add(m_btnPrev);
			m_relatedButtons.Add(m_btnNext);
			
			UpdateNextPrevButtons();
		}
		
		m_relatedButtons.Update(this, new Stage.UpdateEventArgs(0.0f));
	}
	
	protected void HideButtons()
	{
		// Each button leaves the group before its sprite is destroyed, and both fields are
		// cleared.
		m_relatedButtons.Remove(m_btnBack);
		m_btnBack = null;
		m_world.Sprites.Destroy(m_spriteBack);
		m_spriteBack = null;
		
		if(m_bShowNextPrev)
		{
			m_relatedButtons.Remove(m_btnPrev);
			m_btnPrev = null;
			m_world.Sprites.Destroy(m_spritePrev);
			m_spritePrev = null;
			
			m_relatedButtons.Remove(m_btnNext);
			m_btnNext = null;
			m_world.Sprites.Destroy(m_spriteNext);
			m_spriteNext = null;
		}
	}
	
	public void ClickBackButton()
	{
		// Lets outside code trigger the Back/Play action through the button group, as if the
		// button had been clicked.
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnBack);
	}
	
	protected void OnButtonBackClick(object sender, EventArgs e)
	{
		m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndMenuClick);
		// Starts FadeOut from phase 0; Update completes the teardown.
		m_eState = EState.FadeOut;
		m_helpPhase.Value = 0.0f;
		
		// For the loading types the button acts as Play: the battle resumes, the pause menu phase
		// resets and the click is logged.
		if(m_eHelpType!=EHelpType.HelpScreens)
		{
			m_battle.ResumeGame();
			m_battle.BattleGUI.PauseMenuPhase.Value = 0.0f;
			m_battle.Game.LogCohortEvent(ECohortEvent.ClickPlayBasicTutorial, " ClickPlayBasicTutorial");
		}
	}
	
	/// <summary>
	/// Disabled buttons are drawn at half alpha in every listed state and do not shrink when
	/// selected. Enabled ones are opaque and shrink to 0.8649 when selected. Clicks still arrive
	/// either way, so the page handlers check the bounds themselves.
	/// </summary>
	protected void UpdateButton(Button button, bool bEnabled)
	{
		if(bEnabled)
		{
			button.State(Button.EStableState.Normal).Alpha = 1.0f;
			button.State(Button.EStableState.Selected).Alpha = 1.0f;
			button.State(Button.EStableState.Selected).Scale = 0.8649f;

			button.State(Button.EStableState.FadedOut).Alpha = 1.0f;
			button.State(Button.EStableState.FadedOut).Scale = 1.0f;
			button.State(Button.EStableState.Vanished).Alpha = 1.0f;
			button.State(Button.EStableState.Vanished).Scale = 1.0f;
			
		}
		else
		{
			button.State(Button.EStableState.Normal).Alpha = 0.5f;
			button.State(Button.EStableState.Selected).Alpha = 0.5f;
			button.State(Button.EStableState.Selected).Scale = 1.0f;
			
			button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
			button.State(Button.EStableState.FadedOut).Scale = 1.0f;
			button.State(Button.EStableState.Vanished).Alpha = 0.5f;
			button.State(Button.EStableState.Vanished).Scale = 1.0f;
		}
	}
	
	protected void UpdateNextPrevButtons()
	{
		if(!m_bShowNextPrev)
			return;
		
		// With 3 pages and page 1 showing, previous is disabled and next enabled; on page 3 it is
		// the reverse.
		bool bEnablePrev = m_nPageNow > 1;
		bool bEnableNext = m_nPageNow < m_nPageMax;
		
		UpdateButton(m_btnPrev, bEnablePrev);
		UpdateButton(m_btnNext, bEnableNext);
	}
	
	protected void OnButtonPrevClick(object sender, EventArgs e)
	{
		// The bounds check keeps the page within 1..m_nPageMax. The group is reset whether or not
		// the page changed.
		if(m_nPageNow > 1)
		{
			m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndMenuClick);
			SwitchToPage(m_nPageNow - 1);
			UpdateNextPrevButtons();
		}
		m_relatedButtons.Reset();
	}
	
	protected void OnButtonNextClick(object sender, EventArgs e)
	{
		if(m_nPageNow < m_nPageMax)
		{
			m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndMenuClick);
			SwitchToPage(m_nPageNow + 1);
			UpdateNextPrevButtons();
		}
		m_relatedButtons.Reset();
	}
	
	protected void OnFinishedFadeIn()
	{
		// Active is set before the buttons are built.
		m_eState = EState.Active;
		ShowButtons();
	}
	
	public void Update(float fDeltaTime)
	{
		// The title sprite is advanced every frame, whatever the state.
		if(m_titleSprite!=null)
		{
			m_titleSprite.Update(fDeltaTime);
		}
		
		switch (m_eState)
		{
			case EState.FadeIn:
			{
				// The phase climbs over FadeInTime and is used directly as the lower surface's
				// alpha.
				m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Help.FadeInTime);
				
				m_currentPage.Alpha = m_helpPhase.Value;
		
				if(m_helpPhase.IsAtMax())
				{
					OnFinishedFadeIn();
				}
			}
			break;
			
			case EState.FadeOut:
			{
				m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Help.FadeOutTime);
				
				// Page and title take InvValue, the mirror of the fade-in.
				m_currentPage.Alpha = m_helpPhase.InvValue;
				if(m_titleSprite!=null)
				{
					m_titleSprite.Sprite.Alpha = m_helpPhase.InvValue;
				}
				

				// The loading screen fades in two parts. If ImageFadePercentage were 0.25, the cut
				// is 0.75. As fOut drops from 1 to 0.75, the image alpha goes (1-0.75)/0.25 = 1
				// down to 0 while the background stays opaque. From 0.75 to 0 the background goes
				// from 1 down to 0.
				if (m_eHelpType == EHelpType.GenericLoading)
				{
					float fOut = m_helpPhase.InvValue;
					float fFadePercentage = Global.Consts.Fade.LoadingScreen.ImageFadePercentage;
					float fFadeToImageIncrement = 1.0f - fFadePercentage;
					if(fOut > fFadeToImageIncrement)
					{
						m_currentPage.Alpha = 1.0f;
						m_nextPage.Alpha = (fOut - fFadeToImageIncrement)/fFadePercentage;
					}
					else
					{
						m_currentPage.Alpha = fOut/fFadeToImageIncrement;
						m_nextPage.Alpha = 0.0f;
					}
				}

				// Button alpha is scaled after the group's own update, so the fade applies on top
				// of whatever that update set.
				m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
				m_spriteBack.Alpha *= m_helpPhase.InvValue;
				
				if(m_bShowNextPrev)
				{
					m_spritePrev.Alpha *= m_helpPhase.InvValue;
					m_spriteNext.Alpha *= m_helpPhase.InvValue;
				}
				
				// State goes Idle first. Subscribers are told next, while the buttons still exist.
				// Then the buttons and both surfaces are destroyed, so a later Show call starts
				// from new objects.
				if(m_helpPhase.IsAtMax())
				{
					m_eState = EState.Idle;
					RaiseDoneShowingHelpEvent();
					HideButtons();
					
					if (m_eHelpType == EHelpType.GenericLoading )
					{
						// The lower surface was made from the Rectangles pool for loading, so it
						// must go back there.
						m_world.Rectangles.Destroy(m_currentPage as Rectangle2D);
						m_currentPage = null;
						m_world.Sprites.Destroy(m_nextPage as Sprite2D);						
						m_nextPage = null;
					}
					else
					{
						// For help pages both the current page and the next-page sprite are
						// destroyed here.
						m_world.Sprites.Destroy(m_currentPage as Sprite2D);
						m_currentPage = null;
						m_world.Sprites.Destroy(m_nextPage as Sprite2D);
						m_nextPage = null;
					}
				}
			}
			break;
			
			case EState.SwitchPages:
			{
				m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
				
				m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Help.SwitchPagesTime);
				
				// Only the upper surface fades, over SwitchPagesTime, while the lower one stays
				// opaque underneath.
				m_nextPage.Alpha = m_helpPhase.Value;
		
				if(m_helpPhase.IsAtMax())
				{
					(m_currentPage as Sprite2D).Texture = (m_nextPage as Sprite2D).Texture;
					m_nextPage.Alpha = 0.0f;
					
					m_eState = EState.Active;
				}
			}
			break;
			
			
			case EState.Active:
			{
				// Active only processes button input and animation.
				m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
			}
			break;
			
		}	
	}
	
}
