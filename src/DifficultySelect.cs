/*
 * Runs a difficulty-selection menu stage: it registers its textures, builds a drifting background,
 * a title, back and play buttons and ten difficulty buttons, then fades in.
 * Game.SharedState.Difficulty is -1 until a difficulty button is clicked, which stores that
 * button's FloatValue and turns on the dimmed play button. Play (once a difficulty is set) or back
 * starts a fade-out, and OnFadeFinished then asks the stage-control group to raise its manual
 * action, where ButtonPlayAction and BackButtonAction are wired. UpdateWorld drives the
 * background, title, optional limited sprite and loading text every frame.
 */
using System;
using UnityEngine;

public class DifficultySelect : Stage
{
	/// <summary>
	/// Draw depths used by this stage: background at D01, buttons at D14, the fade rectangle at D16
	/// and the loading overlay and text at D17.
	/// </summary>
	public enum EDepth
	{
		D00_Default           = 0,
		D01_Background        = 1,
		D02_ProgressBarFrame  = 2,
		D03_ProgressBar       = 3,
		D04_LowestPanel       = 4,
		D05_LowestButtons     = 5,
		D06_LowestTextFrame   = 6,
		D07_LowestText        = 7,
		D08_Middle            = 8,
		D09_Tutorial          = 9,
		D10_BellowDialog      = 10,
		D11_Dialog            = 11,
		D12_Buttons           = 12,
		D13_AboveButtons      = 13,
		D14_Top               = 14,
		D15_AboveTop          = 15,
		D16_Fade              = 16,
		D17_AboveFade         = 17,
		D18_Topmost           = 18,
		D18_Last              = 19,
		MAX
	}

	// Assets
	public Texture2D m_texPureWhite;
	public Texture2D m_texBackground; // this one is for difficulty menu
	public Texture2D m_texHeader;
	public Texture2D m_texBtnBack;
	public Texture2D m_texBtnPlay;
	public Texture2D[] m_texAllDifficultyPics;
	public Texture2D m_texLimited;
	public TextAsset m_fontAsset;
	public Texture2D m_texFont;
	public Texture2D m_texLoading;
	public AudioClip m_sndMenuClick;
	public AudioClip m_sndPlayGame;
	public AudioClip m_musicPause;

	// General Variables.
	protected RelatedButtons m_stageControlButtons;
	protected RelatedButtons m_difficultyControlButtons;
	protected RelatedButtons m_disabledDifficultyButtons;
	protected Button m_btnBack;
	protected Button m_btnPlay;
	
	protected Fade		m_fade;
	protected TitleSprite m_titleSprite;	
	protected Sprite2D m_spriteLimited;
	protected Phase m_spriteLimitedWaitPhase = new Phase();
	protected Phase m_spriteLimitedFadeInPhase = new Phase();

	// Members
	protected TextureManager m_textureManager;
	protected Sprite2D m_spriteBackground;  // Get hold of the background sprite so we can slowly move it.
	protected AngelFont m_font;
	protected World m_world;
	protected Text m_textLoading;
	
	protected SlowBackgroundMover m_slowBackgroundMover = new SlowBackgroundMover();
	
	/// <summary>
	/// Registers every texture the stage draws with the manager and keeps the manager; m_texLimited
	/// is optional and skipped when null, while m_texAllDifficultyPics must be a non-null array.
	/// </summary>
	public override void AddGUITextures(TextureManager manager)
	{
		m_textureManager = manager;
		manager.WhiteTexture = m_texPureWhite;
		manager.AddGUITexture(m_texPureWhite);
		manager.AddGUITexture(m_texBackground);
		manager.AddGUITexture(m_texHeader);
		manager.AddGUITexture(m_texBtnBack);
		manager.AddGUITexture(m_texBtnPlay);
		foreach(var aTex in m_texAllDifficultyPics)
			manager.AddGUITexture(aTex);
		if (m_texLimited != null)
			manager.AddGUITexture(m_texLimited);
		manager.AddGUITexture(m_texFont);
		manager.AddGUITexture(m_texLoading);
	}
	
	/// <summary>
	/// Builds all sprites, buttons and the fade, and hooks their Update methods onto UpdateEvent so
	/// they advance with the stage; it ends by resetting the difficulty and starting the fade-in.
	/// </summary>
	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);
		m_world = world;

		m_spriteBackground = world.Sprites.Create();
		m_spriteBackground.Texture = m_texBackground;
		m_spriteBackground.Width = 900f * Stage.FixX;
		m_spriteBackground.Height = 480f * Stage.FixY;
		
		m_spriteBackground.Depth = (int)EDepth.D01_Background;
		
		m_titleSprite = new TitleSprite();
		m_titleSprite.Create(world, m_texHeader);
		
		// The font is loaded only once, so calling SetupWorld again reuses it.
		if (m_font == null) {
			m_font = new AngelFont();
			m_font.Load( m_fontAsset );
		}
		
		//////////////////////////////////////////////////////////////////////////////////////////////////////
		// Add Buttons
		//////////////////////////////////////////////////////////////////////////////////////////////////////
		
		// Create it.
		Sprite2D backSprite = world.Sprites.Create();
		backSprite.Texture = m_texBtnBack;
		backSprite.ResizeToTextureFixNoStretch();
		if( Game.SharedState.Side == ESide.Chaos ) {
			backSprite.CenterPos = new Vector2( 70.5f * Stage.FixX,  413.5f * Stage.FixY );
		} else {
			// Position again with FixX and FixY
			backSprite.CenterPos = new Vector2( 70.5f * Stage.FixX,  413.5f * Stage.FixY );
		}
		backSprite.Depth = (int)EDepth.D14_Top;

		m_btnBack = ButtonFactory.CreateMainMenuButton(backSprite);
		m_btnBack.ManualActionEvent += BackButtonAction;
		// The Initial state starts 240*FixX to the left of the resting position.
		m_btnBack.State(Button.EStableState.Initial).PositionX -= 240f * Stage.FixX;
		m_btnBack.DelayBeforeAppearing = Global.Consts.UI.Button.InitializationAnimTime.MainMenu * 1.5f;
		
		// Create it.
		Sprite2D startSprite = world.Sprites.Create();
		startSprite.Texture = m_texBtnPlay;
		startSprite.ResizeToTextureFixNoStretch();
		if( Game.SharedState.Side == ESide.Chaos ) {
			startSprite.CenterPos = new Vector2( 710f * Stage.FixX,  414.0f * Stage.FixY );
		} else {
			// Position again with FixX and FixY
			startSprite.CenterPos = new Vector2( 710f * Stage.FixX,  414.0f * Stage.FixY );
		}
		startSprite.Depth = (int)EDepth.D14_Top;
		
		m_btnPlay = ButtonFactory.CreateMainMenuButton(startSprite);
		m_btnPlay.ManualActionEvent += ButtonPlayAction;
		// The play button starts 240*FixX to the right; OnDifficultyClick subtracts the same
		// amount on the first pick.
		m_btnPlay.State(Button.EStableState.Initial).PositionX += 240f * Stage.FixX;
		// Every state is held at alpha 0.5 so play looks inactive until a difficulty is chosen;
		// OnDifficultyClick raises these to 1.
		m_btnPlay.State(Button.EStableState.Initial).Alpha = 0.5f;
		m_btnPlay.State(Button.EStableState.Initial).Scale = 1f;
		m_btnPlay.State(Button.EStableState.Normal).Alpha = 0.5f;
		m_btnPlay.State(Button.EStableState.Selected).Alpha = 0.5f;
		m_btnPlay.State(Button.EStableState.Selected).Scale = 1f;
		m_btnPlay.State(Button.EStableState.FadedOut).Alpha = 0.5f;
		m_btnPlay.State(Button.EStableState.FadedOut).Scale = 1f;
		m_btnPlay.State(Button.EStableState.Vanished).Alpha = 0.5f;
		m_btnPlay.State(Button.EStableState.Vanished).Scale = 1f;
		m_btnPlay.DelayBeforeAppearing = Global.Consts.UI.Button.InitializationAnimTime.MainMenu * 2f;

		// Assign them to stage control related buttons.
		m_stageControlButtons = new RelatedButtons(Game.Stylus);
		m_stageControlButtons.Add(m_btnPlay);
		m_stageControlButtons.Add(m_btnBack);
		m_stageControlButtons.OnClickEvent += OnStageControlClick;
		m_stageControlButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;
		UpdateEvent += m_stageControlButtons.Update;

		////////////////////////////
		// Create Difficulty Buttons
		////////////////////////////
		m_difficultyControlButtons = new RelatedButtons(Game.Stylus);
		m_disabledDifficultyButtons = new RelatedButtons(Game.Stylus);
		// Cell size comes from the real screen: with Screen.width 720, difficultyWidth is 100, so
		// x for j = 0..4 is (720-400)/2 + j*100 = 160, 260, 360, 460, 560, centred on 360.
		float difficultyWidth = Screen.width/7.2f;
		float difficultyHeight = Screen.height/3.8f;
		// Two rows of five buttons, indices 0 to 9; row i sits at y = (i+1.5)*difficultyHeight, so
		// about 189.5 and 315.8 on a 480-high screen.
		for (int i = 0; i <= 1; i++) {
			for (int j = 0; j <= 4; j++) {
				int btnIndex = i*5+j;
				Vector2 buttonPosition = new Vector2((Screen.width-4*difficultyWidth)/2+j*difficultyWidth, (i+1.5f)*difficultyHeight);
				Button dButton = CreateDifficultyButton(world, btnIndex, buttonPosition);
				dButton.DelayBeforeAppearing = Global.Consts.UI.Button.InitializationAnimTime.MainMenu * 0.75f;
				// 0.8*0.8 = 0.64, so each button grows from 64% size as it appears.
				dButton.State(Button.EStableState.Initial).Scale = 0.8f * 0.8f;
				dButton.State(Button.EStableState.Initial).Alpha = 0f;
				// Maps the ten indices to 0..1 in steps of 1/9; index 7 (i = 1, j = 2) gives about
				// 0.778, and this value becomes the shared difficulty.
				dButton.FloatValue = btnIndex / 9f;
				m_difficultyControlButtons.Add(dButton);
			}
		}
		m_difficultyControlButtons.OnClickEvent += OnDifficultyClick;
		m_difficultyControlButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;
		UpdateEvent += m_difficultyControlButtons.Update;
		m_disabledDifficultyButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;
		UpdateEvent += m_disabledDifficultyButtons.Update;
		
		// Fade object.
		Rectangle2D fadeRectangle = world.Rectangles.Create();
		fadeRectangle.ResizeToFullScreen();
		fadeRectangle.Alpha = 0;
		fadeRectangle.Depth = (int)EDepth.D16_Fade;
		
		m_fade = new Fade(fadeRectangle);
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;
		
		// QUICK Duel menu all about Fading.
		Game.SharedState.Difficulty = -1;
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn); // Start by faiding in.
	}

	/// <summary>
	/// Creates one difficulty button from the picture at index nDifficultyPic, so the array needs
	/// at least ten entries for the loop in SetupWorld.
	/// </summary>
	protected Button CreateDifficultyButton(World world, int nDifficultyPic, Vector2 position)
	{
		Sprite2D levelSprite = world.Sprites.Create();
		levelSprite.Texture = m_texAllDifficultyPics[nDifficultyPic];

		levelSprite.ResizeToTextureFix();
		levelSprite.CenterPos = position;
		levelSprite.Depth = (int)EDepth.D14_Top;
		float ReduceScreenSpcace = 0.9f; // Reducing screen area to avoid bad detect problem.
		float w = levelSprite.Width * ReduceScreenSpcace;
		float h = levelSprite.Height * ReduceScreenSpcace;
		// The hit area is 90% of the sprite, centred on position, with +0.5 rounding the corner; a
		// 100x80 sprite at (160,190) gives w=90, h=72 and the area (115,154)-(205,226).
		int _x1 = (int)(position.x-(w/2) + 0.5f);
		int _y1 = (int)(position.y-(h/2) + 0.5f);
		int _x2 = _x1 + (int)w;
		int _y2 = _y1 + (int)h;
		levelSprite.ScreenArea = new ScreenAreaRectangle(_x1, _y1, _x2, _y2);
		
		
		Button button = ButtonFactory.CreateMainMenuButton(levelSprite);
		
		button.State(Button.EStableState.Normal).Alpha = 1f;
		button.State(Button.EStableState.Normal).Scale = 1f;
		button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
		button.State(Button.EStableState.FadedOut).Scale = 1f;
		button.State(Button.EStableState.Selected).Alpha = 1f;
		// 0.9*0.9 = 0.81 scale while selected.
		button.State(Button.EStableState.Selected).Scale = 0.9f * 0.9f;
		
		return button;
	}
	
	/// <summary>
	/// Handles a difficulty pick: it resets the group so it can take the next click, turns on play
	/// on the first pick, stores the difficulty and dims every other button.
	/// </summary>
	protected void OnDifficultyClick(object sender, EventArgs e)
	{
		RelatedButtons.ButtonSelectedEventArgs args = e as RelatedButtons.ButtonSelectedEventArgs;
		Button selectedButton = args.GetSelectedButton();
		m_difficultyControlButtons.Reset();
		
		// Must run before Difficulty is overwritten below, since only the first pick (-1) should
		// move play back to its resting X, set full alpha and replay its appearing animation from
		// phase 0.
		if (Game.SharedState.Difficulty == -1) {
			m_btnPlay.State(Button.EStableState.Initial).PositionX -= 240f * Stage.FixX;
			m_btnPlay.State(Button.EStableState.Initial).Alpha = 0.5f;
			m_btnPlay.State(Button.EStableState.Normal).Alpha = 1f;
			m_btnPlay.State(Button.EStableState.Selected).Alpha = 1f;
			m_btnPlay.State(Button.EStableState.Selected).Scale = 0.8649f;
			m_btnPlay.State(Button.EStableState.FadedOut).Alpha = 1f;
			m_btnPlay.State(Button.EStableState.Vanished).Alpha = 1f;
			m_btnPlay.Phase.Value = 0;
			m_btnPlay.TransitionState = Button.ETransitionState.Appearing;
		}
		
		Game.SharedState.Difficulty = selectedButton.FloatValue;
		Game.SoundSource.PlayOneShot(m_sndMenuClick);
		
		// The chosen button keeps Normal alpha 1 and the rest drop to 0.5.
		foreach (var button in m_difficultyControlButtons.AllButtonsList) {
			if (button == selectedButton) {
				button.State(Button.EStableState.Normal).Alpha = 1f;
				button.State(Button.EStableState.Normal).Scale = 1f;
				button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
				button.State(Button.EStableState.FadedOut).Scale = 1f;
				button.State(Button.EStableState.Selected).Alpha = 1f;
				button.State(Button.EStableState.Selected).Scale = 0.9f * 0.9f;				
			}
			else {
				button.State(Button.EStableState.Normal).Alpha = 0.5f;
				button.State(Button.EStableState.Normal).Scale = 1f;
				button.State(Button.EStableState.FadedOut).Alpha = 0.5f;
				button.State(Button.EStableState.FadedOut).Scale = 1f;
				button.State(Button.EStableState.Selected).Alpha = 1f;
				button.State(Button.EStableState.Selected).Scale = 0.9f * 0.9f;
			}
		}
	}

	/// <summary>
	/// Runs once the play fade-out finishes: it switches music, adds the time spent in the menu to
	/// the shared total, and loads the quick duel scene named from the side and MapNumber,
	/// recording the gameplay stage name in NextStageName.
	/// </summary>
	protected void ButtonPlayAction(object sender, EventArgs e)
	{
		Game.MusicSource.clip = m_musicPause;
		Game.MusicSource.Play();
		Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
		if (Game.SharedState.Side == ESide.Order) {
			Game.SharedState.NextStageName = "GameplayOrder";
			Application.LoadLevel("QuickDuelOrderMap" + Game.SharedState.MapNumber);
		}
		else {
			Game.SharedState.NextStageName = "GameplayChaos";
			Application.LoadLevel("QuickDuelChaosMap" + Game.SharedState.MapNumber);
		}
	}
	
	/// <summary>
	/// Handles a click on play or back; the actual stage change happens later, in OnFadeFinished.
	/// </summary>
	protected void OnStageControlClick(object sender, EventArgs e)
	{
		RelatedButtons.ButtonSelectedEventArgs args = e as RelatedButtons.ButtonSelectedEventArgs;
		Button selectedButton = args.GetSelectedButton();
		
		if (selectedButton == m_btnPlay) {
			// With no difficulty chosen, play does nothing but reset the group so it can be
			// clicked again.
			if (Game.SharedState.Difficulty == -1) {
				m_stageControlButtons.Reset();
			}
			else {
				// Set the fade overlay to the full size loading texture.
				m_fade.SetFadeTexture(Game.World, m_texLoading, false, true, (int)EDepth.D17_AboveFade);
				m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut); // Start last fade.
				
				// Show the loading text please.
				// first we add a text item.
				m_textLoading = m_world.Texts.Create();
				m_textLoading.Font = m_font;
				m_textLoading.Texture = m_texFont;
				m_textLoading.Value = "Loading...";
				m_textLoading.ResizeToFitTextFix();
				// Centre x at width - 0.75*textWidth puts the right edge a quarter of the text
				// width from the screen edge; centre y one text height above the bottom.
				m_textLoading.CenterPos = new Vector2(Screen.width - m_textLoading.Width * 0.75f, Screen.height - m_textLoading.Height * 1f);
				if (Game.SharedState.Side == ESide.Order) {
					m_textLoading.Colour = Global.Consts.UI.FontColour.DarkerOrder;
				}
				else {
					m_textLoading.Colour = Global.Consts.UI.FontColour.DefaultChaos;
				}
				
				m_textLoading.Depth = (int)EDepth.D17_AboveFade;
				m_textLoading.Scale = 1f;
				// Starts hidden; UpdateWorld then ties its alpha to the fade's visual phase so it
				// appears with the overlay.
				m_textLoading.Alpha = 0f;
				
				
				Game.SoundSource.PlayOneShot(m_sndPlayGame);
				if( Game.SharedState.GameVersionType == EGameVersionType.Full ) {
					Game.HideAds ();
				}
			}
		}
		else {
			// Any other button is back, which just fades out; BackButtonAction runs after the
			// fade.
			m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut); // Start last fade.
			Game.SoundSource.PlayOneShot(m_sndMenuClick);
		}
	}
	
	// Call this when the hardware back maps to a click on the screen's back.
	public void ClickBackButton()
	{
		// Goes through the same click path as a touch, so back still fades before leaving.
		m_stageControlButtons.SafeRaiseOnClickEvent(m_btnBack);
	}
	
	/// <summary>
	/// Returns to the map selection stage for the current side.
	/// </summary>
	protected void BackButtonAction(object sender, EventArgs e)
	{
		if (Game.SharedState.Side == ESide.Order) {
			Game.FindAndSwitchToStage("MapSelectOrder");
		} else {
			Game.FindAndSwitchToStage("MapSelectChaos");
		}
	}
	
	/// <summary>
	/// Reached at the end of the opening fade-in as well as at the end of a fade-out.
	/// </summary>
	protected void OnFadeFinished(object sender, EventArgs e)
	{
		m_stageControlButtons.RaiseManualActionEvent();
	}
	
	/// <summary>
	/// Two phases: a wait of LimitedQuickDuelDelayBeforeFadeIn, then a fade-in whose value becomes
	/// the sprite alpha; nothing happens without a sprite or once the fade-in is at its maximum.
	/// </summary>
	protected void UpdateLimitedSprite(float fDeltaTime)
	{
		if (m_spriteLimited == null || m_spriteLimitedFadeInPhase.IsAtMax()) {
			return;
		}
		
		m_spriteLimitedWaitPhase.Increment(fDeltaTime, Global.Consts.UI.MainMenu.LimitedQuickDuelDelayBeforeFadeIn);
		if (m_spriteLimitedWaitPhase.IsAtMax() == true) {
			m_spriteLimitedFadeInPhase.Increment(fDeltaTime, Global.Consts.UI.MainMenu.LimitedQuickDuelFadeInDuration);
			
			m_spriteLimited.Alpha = m_spriteLimitedFadeInPhase.Value;
		}
	}
	
	/// <summary>
	/// Per-frame work after the base update: background drift, title, limited sprite, and loading
	/// text alpha once it exists.
	/// </summary>
	public override void UpdateWorld(World world, float fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);
		m_slowBackgroundMover.SlowlyMoveBackground(m_spriteBackground, fDeltaTime);
		m_titleSprite.Update(fDeltaTime);
		UpdateLimitedSprite(fDeltaTime);
		if (m_textLoading != null)
			m_textLoading.Alpha = m_fade.VisualPhase.Value;
	}
}
