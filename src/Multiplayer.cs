using UnityEngine;

/// <summary>
/// Stage that asks the player about interest in multiplayer.
/// </summary>
public class Multiplayer : Stage
{
    /// <summary>
    /// Draw order for sprites of this stage. A higher value is drawn above a lower one.
    /// </summary>
    public enum EDepth
    {
        D00_Default = 0,                 // Used for objects with not predefined depth

        D01_Background = 1,        // Pre-rendered background
        D02_ProgressBarFrame = 2,           // Frame for progress bar
        D03_ProgressBar = 3,                // Progress bar
        D04_LowestPanel = 4,                // E.g. background with logo
        D05_LowestButtons = 5,              // For buttons that are always visible
        D06_LowestTextFrame = 6,            // Window with text that has below windows with buttons
        D07_LowestText = 7,                 // Text of windows that has below windows with buttons
        D08_Middle = 8,            // Particles
        D09_Tutorial = 9,                  // Objects in tutorial
        D10_BellowDialog = 10,              // Something that should be rendered above but not with dialog
        D11_Dialog = 11,                    // Dialog, e.g. for setting level in free level selection
        D12_Buttons = 12,                   // For all the buttons of several menus and dialogs
        D13_AboveButtons = 13,      // For debug values, display that are always above buttons.
        D14_Top = 14,                      // e.g. Level name, Clock in game
        D15_AboveTop = 15,                  // E.g. Textures loader that should be shown above everything and nothing else
        D16_Fade = 16,                      // Fade
        D17_AboveFade = 17,         // Textures loaders that should be rendered above fade too
        D18_Topmost = 18,                   // Things that should be rendered above textures loaders

        D18_Last = 19,

        MAX = 20,
    }

    public Texture2D m_texPureWhite;
    public Texture2D m_texBackground;
    public Texture2D m_texHeader;
    public Texture2D m_texBtnBack;
    public Texture2D m_texLoading;
    public Texture2D m_texBtnDefinitely;
    public Texture2D m_texBtnMaybe;
    public Texture2D m_texBtnNah;

	public AudioClip m_sndMenuClick;

    //
    // Private
    //

    // Controls
    protected RelatedButtons m_relatedButtons;
    protected Button m_btnBack, m_btnDefinitely, m_btnMaybe, m_btnNah;
    protected Fade m_fade;
    protected TitleSprite m_titleSprite;
    
    protected TextureManager m_textureManager;

    protected Sprite2D m_spriteBackground;

    protected SlowBackgroundMover m_slowBackgroundMover = new SlowBackgroundMover();

    // GUI
    public override void AddGUITextures(TextureManager manager)
    {
        m_textureManager = manager;

        manager.WhiteTexture = m_texPureWhite;

        manager.AddGUITexture(m_texPureWhite);
        manager.AddGUITexture(m_texBackground);
        manager.AddGUITexture(m_texHeader);
        manager.AddGUITexture(m_texBtnBack);
        manager.AddGUITexture(m_texBtnDefinitely);
        manager.AddGUITexture(m_texBtnMaybe);
        manager.AddGUITexture(m_texBtnNah);

        manager.AddGUITexture(m_texLoading);
    }

    // Assign sprites and all textures that should be there first time.
    public override void SetupWorld(World world)
    {
        base.SetupWorld(world);

        //
        // Background
        //

        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        m_spriteBackground.Width = 900 * FixX;     // SPRITE_BACKGROUND_WIDTH: 900
        m_spriteBackground.Height = 480 * FixY;     // SPRITE_BACKGROUND_HEIGHT: 480
        m_spriteBackground.Depth = (int)EDepth.D01_Background;

        //
        // Title sprite
        //

        m_titleSprite = new TitleSprite();
        m_titleSprite.Create(world, m_texHeader);

        //
        // Definitely button
        //

        Sprite2D btnDef = world.Sprites.Create();
        btnDef.Texture = m_texBtnDefinitely;
        btnDef.ResizeToTextureFix();
        btnDef.CenterPos = new Vector2(400 * FixX, 255 * FixY);
        btnDef.Depth = (int)EDepth.D14_Top;

        m_btnDefinitely = ButtonFactory.CreateMainMenuButton(btnDef);
        // Chaos slides the button in from the side, while Order grows it from 1/16 scale. In both
        // cases it fades in from alpha 0.
        if (Game.SharedState.Side == ESide.Chaos)
            m_btnDefinitely.State(Button.EStableState.Initial).PositionX += 300 * FixX;
        else
            m_btnDefinitely.State(Button.EStableState.Initial).Scale = 0.0625f;

        m_btnDefinitely.State(Button.EStableState.Initial).Alpha = 0.0f;

        m_btnDefinitely.DelayBeforeAppearing = 0.2f;
        m_btnDefinitely.ManualActionEvent += delegate { GoToFacebookLinkStage(); };


        //
        // Maybe button
        //

        Sprite2D btnMaybe = world.Sprites.Create();
        btnMaybe.Texture = m_texBtnMaybe;
        btnMaybe.ResizeToTextureFix();
        btnMaybe.CenterPos = new Vector2(400 * FixX, 340 * FixY);
        btnMaybe.Depth = (int)EDepth.D14_Top;

        m_btnMaybe = ButtonFactory.CreateMainMenuButton(btnMaybe);
        if (Game.SharedState.Side == ESide.Chaos)
            m_btnMaybe.State(Button.EStableState.Initial).PositionX -= 300 * FixX;
        else
            m_btnMaybe.State(Button.EStableState.Initial).Scale = 0.0625f;

        m_btnMaybe.State(Button.EStableState.Initial).Alpha = 0.0f;

        m_btnMaybe.DelayBeforeAppearing = 0.25f;
        m_btnMaybe.ManualActionEvent += delegate { GoToFacebookLinkStage(); };

        //
        // Nah button
        //

        Sprite2D btnNah = world.Sprites.Create();
        btnNah.Texture = m_texBtnNah;
        btnNah.ResizeToTextureFix();
        btnNah.CenterPos = new Vector2(400 * FixX, 425 * FixY);
        btnNah.Depth = (int)EDepth.D14_Top;

        m_btnNah = ButtonFactory.CreateMainMenuButton(btnNah);
        m_btnNah.State(Button.EStableState.Initial).Scale = 0.0625f;
        m_btnNah.State(Button.EStableState.Initial).Alpha = 0.0f;
        m_btnNah.ManualActionEvent += delegate { GoToFacebookLinkStage(); };

        // On the Chaos side the last button appears much later than the other two.
        if (Game.SharedState.Side == ESide.Chaos)
            m_btnNah.DelayBeforeAppearing = 1f;
        else
            m_btnNah.DelayBeforeAppearing = 0.3f;

        //
        // Back button
        //

        Sprite2D btnBack = world.Sprites.Create();
        btnBack.Texture = m_texBtnBack;
        btnBack.ResizeToTextureFix();
        btnBack.CenterPos = new Vector2(70.5f * FixX, 413.5f * FixY);
        btnBack.Depth = (int)EDepth.D14_Top;

        m_btnBack = ButtonFactory.CreateMainMenuButton(btnBack);
        // Back returns to the main menu; the three answer buttons open the Facebook stage.
        m_btnBack.ManualActionEvent += new System.EventHandler(BackButtonAction);
        m_btnBack.State(Button.EStableState.Initial).PositionX -= 240 * FixX;
        m_btnBack.DelayBeforeAppearing = 0.5f;

        //
        // Controls
        //

        m_relatedButtons = new RelatedButtons(Game.Stylus);
        m_relatedButtons.Add(m_btnBack);
        m_relatedButtons.Add(m_btnDefinitely);
        m_relatedButtons.Add(m_btnMaybe);
        m_relatedButtons.Add(m_btnNah);

        m_relatedButtons.OnClickEvent += new System.EventHandler(OnButtonSelected);

        m_relatedButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;

        UpdateEvent += new System.EventHandler(m_relatedButtons.Update);

        

        // Fade
        Rectangle2D fadingRectangle = world.Rectangles.Create();

        fadingRectangle.ResizeToFullScreen();
        fadingRectangle.Alpha = 0.0f;
        fadingRectangle.Depth = (int)EDepth.D16_Fade;

        m_fade = new Fade(fadingRectangle);
        m_fade.FinishedEvent += new System.EventHandler(OnFadeFinished);
        UpdateEvent += new System.EventHandler(m_fade.Update);  // m_fade object itself handles enabled/disabled state


        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
    }

    protected void OnButtonSelected(object sender, System.EventArgs e)
    {
        RelatedButtons.ButtonSelectedEventArgs senderInfo = e as RelatedButtons.ButtonSelectedEventArgs;
        Button selectedButton = senderInfo.GetSelectedButton();

        // Every button fades out. The stage change itself happens in the button's action after the
        // fade has finished.
        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);

		Game.SoundSource.PlayOneShot(m_sndMenuClick);
    }

    public void ClickBackButton()
    {
        m_relatedButtons.SafeRaiseOnClickEvent(m_btnBack);
    }

    protected void BackButtonAction(object sender, System.EventArgs e)
    {
        if (Game.SharedState.Side == ESide.Order)
            Game.FindAndSwitchToStage("MainMenuOrder");
        else
            Game.FindAndSwitchToStage("MainMenuChaos");
    }

    /// <summary>
    /// Opens the side's Facebook stage. Called by the three answer buttons.
    /// </summary>
    protected void GoToFacebookLinkStage()
    {
        if (Game.SharedState.Side == ESide.Order)
            Game.FindAndSwitchToStage("FacebookOrder");
        else
            Game.FindAndSwitchToStage("FacebookChaos");
    }

    protected void OnFadeFinished(object sender, System.EventArgs e)
    {
        m_relatedButtons.RaiseManualActionEvent();
    }

    public override void UpdateWorld(World world, float fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);

        // Keeps the background centred every frame, unlike MapSelect, which slowly moves its
        // background.
        m_spriteBackground.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);

        m_titleSprite.Update(fDeltaTime);
    }


}
