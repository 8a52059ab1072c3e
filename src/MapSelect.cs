/*
 * Runs a stage where the player picks a quick map, or a random one, for the current side (Order or
 * Chaos), shows that map's picture and moves on to difficulty selection or back to the main menu.
 * AddGUITextures must run before SetupWorld, which hands the stored texture manager to the picture
 * blender and builds every sprite, button and the fade. Clicks reach OnButtonSelected through one
 * RelatedButtons group. Prev, Next and Random act at once and stay on the stage. Back and Forward
 * start a fade-out, and OnFadeFinished then calls the group's RaiseManualActionEvent. The chosen
 * map number and random flag live in Game.SharedState, kept apart per side and written back by
 * UpdateSharedData.
 */
using UnityEngine;

public class MapSelect : Stage
{
    /// <summary>
    /// Draw layers, cast to int for Depth; this stage uses D01 for the background, D12 and D13 for
    /// the two level pictures, D14 for buttons and D16 for the fade.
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

    /// <summary>
    /// Each of these textures is registered in AddGUITextures, and m_texPureWhite also becomes the
    /// manager's white texture.
    /// </summary>
    public Texture2D m_texPureWhite;
    public Texture2D m_texBackground;
    public Texture2D m_texHeader;
    public Texture2D m_texBtnBack, m_texBtnForward;
    public Texture2D m_texBtnPrevLevel, m_texBtnNextLevel, m_texBtnRandomLevel;
    public Texture2D m_texLoading;

    public AudioClip m_sndMenuClick;

    //
    // Private
    //

    // Controls
    protected RelatedButtons m_relatedButtons;
    protected Button m_btnPrevLevel, m_btnNextLevel, m_btnRandomLevel, m_btnBack;
    protected Fade m_fade;
    protected BlendingPictures m_blendingPictures;
    protected TitleSprite m_titleSprite;
    /// <summary>
    /// True while the random option is chosen; UpdateLevelPic shows the random picture, and
    /// ForwardButtonAction draws a map number only when it is set.
    /// </summary>
    protected bool m_bRandomLevel;

    protected TextureManager m_textureManager;

    // Used to store Sprite which content (texture) is changed when another level is selected
    protected Sprite2D m_spriteBackground;

    /// <summary>
    /// Points at the tenth entry of both name arrays, the random-level picture, and is also the
    /// index passed to MakeSureTextureIsLoaded and SwitchToPicture.
    /// </summary>
    protected int m_nRandomLevelPic = 9;
    /// <summary>
    /// Entry i holds the picture of map i + 1, so map 3 uses index 2; SetupWorld picks this array
    /// or the Order one by side.
    /// </summary>
    protected string[] m_chaosPicResNames = new string[] { 
        "MapSelect/QuickLevel1Chaos",
        "MapSelect/QuickLevel2Chaos",
        "MapSelect/QuickLevel3Chaos",
        "MapSelect/QuickLevel4Chaos",
        "MapSelect/QuickLevel5Chaos",
        "MapSelect/QuickLevel6Chaos",
        "MapSelect/QuickLevel7Chaos",
        "MapSelect/QuickLevel8Chaos",
        "MapSelect/QuickLevel9Chaos",
        "MapSelect/QuickLevelRandomChaos"
    };
    
    protected string[] m_orderPicResNames = new string[] { 
        "MapSelect/QuickLevel1Order",
        "MapSelect/QuickLevel2Order",
        "MapSelect/QuickLevel3Order",
        "MapSelect/QuickLevel4Order",
        "MapSelect/QuickLevel5Order",
        "MapSelect/QuickLevel6Order",
        "MapSelect/QuickLevel7Order",
        "MapSelect/QuickLevel8Order",
        "MapSelect/QuickLevel9Order",
        "MapSelect/QuickLevelRandomOrder"
    };

    /// <summary>
    /// Drifts m_spriteBackground a little each frame from UpdateWorld.
    /// </summary>
    protected SlowBackgroundMover m_slowBackgroundMover = new SlowBackgroundMover();


    // GUI
    public override void AddGUITextures(TextureManager manager)
    {
        // Stored here because SetupWorld later assigns it to m_blendingPictures.TextureManager.
        m_textureManager = manager;

        manager.WhiteTexture = m_texPureWhite;

        manager.AddGUITexture(m_texPureWhite);
        manager.AddGUITexture(m_texBackground);
        manager.AddGUITexture(m_texHeader);

        manager.AddGUITexture(m_texBtnBack);
        manager.AddGUITexture(m_texBtnForward);
        manager.AddGUITexture(m_texBtnPrevLevel);
        manager.AddGUITexture(m_texBtnNextLevel);
        manager.AddGUITexture(m_texBtnRandomLevel);

        manager.AddGUITexture(m_texLoading);
    }

    // Assign sprites and all textures that should be there first time.
    public override void SetupWorld(World world)
    {
        // Base setup runs before any sprite is created.
        base.SetupWorld(world);

        //
        // Background
        //

        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        // Design size 900 by 480, scaled by FixX and FixY to the screen.
        m_spriteBackground.Width = 900 * FixX;     // SPRITE_BACKGROUND_WIDTH: 900
        m_spriteBackground.Height = 480 * FixY;     // SPRITE_BACKGROUND_HEIGHT: 480
        m_spriteBackground.Depth = (int)EDepth.D01_Background;

        //
        // Title sprite
        //

        m_titleSprite = new TitleSprite();
        m_titleSprite.Create(world, m_texHeader);


        //
        // Level
        //

        Sprite2D levelPictureOld = world.Sprites.Create();
        // Both pictures share one centre; the new one is one layer above the old (D13 over D12),
        // so the incoming picture draws over the outgoing one.
        levelPictureOld.CenterPos = new Vector2(Screen.width / 2, 260 * FixY);
        levelPictureOld.Depth = (int)EDepth.D12_Buttons;

        Sprite2D levelPictureNew = world.Sprites.Create();
        levelPictureNew.CenterPos = new Vector2(Screen.width / 2, 260 * FixY);
        levelPictureNew.Depth = (int)EDepth.D13_AboveButtons;


        // Create textures with it

        if (m_blendingPictures == null)
        {
            // Blending pictures is needed just to assign different textures such as QuickMap1 to what is displayed

            m_blendingPictures = new BlendingPictures();

            // This list is built only once, while m_blendingPictures is null; later SetupWorld
            // calls reuse it and only rewire sprites, manager and update handler.
            string[] nameList = Game.SharedState.Side == ESide.Order ? m_orderPicResNames : m_chaosPicResNames;

            // Adds pictures 0 to Count.Quick - 1 in map order, so picture index = map number - 1;
            // nameList has ten entries, so this needs Count.Quick of at most ten.
            for (int i = 0; i < Global.Consts.Maps.Count.Quick; ++i)
                m_blendingPictures.AddPicture(nameList[i]);

            // The random picture is appended after the quick-map pictures.
            m_blendingPictures.AddPicture(nameList[m_nRandomLevelPic]);

            m_blendingPictures.MakeSureTextureIsLoaded(m_nRandomLevelPic);
        }

        // Subscribed on every SetupWorld call, so the blender is advanced by the stage's
        // UpdateEvent.
        UpdateEvent += new System.EventHandler(m_blendingPictures.Update);

        // Reassigned on each setup, so the blender uses the manager from the latest
        // AddGUITextures.
        m_blendingPictures.TextureManager = m_textureManager;

        m_blendingPictures.OldPicture = levelPictureOld;
        m_blendingPictures.NewPicture = levelPictureNew;

        // Restores the side's saved random flag and map number, so the stage reopens on the last
        // choice for that side.
        m_bRandomLevel = Game.SharedState.Side == ESide.Order ? Game.SharedState.OrderRandomMap : Game.SharedState.ChaosRandomMap;
        Game.SharedState.MapNumber = Game.SharedState.Side == ESide.Order ? Game.SharedState.OrderQuickMap : Game.SharedState.ChaosQuickMap;

        // Picks the restored picture, then ForceShowNewPicture is called before SwitchTime is set.
        UpdateLevelPic();
        m_blendingPictures.ForceShowNewPicture();


        m_blendingPictures.SwitchTime = Global.Consts.UI.Pictures.SwitchTime.LevelSelect;

        // Make sure textures around current map are preloaded

        m_blendingPictures.MakeSureTextureIsLoaded(Game.SharedState.MapNumber - 2);
        // Preloads the neighbours of the current picture: for map 5 the current picture is 4, and
        // indices 3 and 5 are loaded.
        m_blendingPictures.MakeSureTextureIsLoaded(Game.SharedState.MapNumber);


        //
        // Back button
        //
        Sprite2D btnBack = world.Sprites.Create();
        btnBack.Texture = m_texBtnBack;
        btnBack.ResizeToTextureFixNoStretch();

        if (Game.SharedState.Side == ESide.Chaos)
            btnBack.CenterPos = new Vector2(
                70.5f * FixX,
                413.5f * FixY);
        else
            btnBack.CenterPos = new Vector2(
                70.5f * FixX,
                413.5f * FixY);
        btnBack.Depth = (int)EDepth.D14_Top;

        m_btnBack = ButtonFactory.CreateMainMenuButton(btnBack);
        m_btnBack.ManualActionEvent += new System.EventHandler(BackButtonAction);
        // The Initial state sits 240 * FixX left of the placed position; the button appears after
        // a 0.5 s delay.
        m_btnBack.State(Button.EStableState.Initial).PositionX -= 240 * FixX;
        m_btnBack.DelayBeforeAppearing = 0.5f;

        //
        // Forward button
        //

        Sprite2D btnForward = world.Sprites.Create();
        btnForward.Texture = m_texBtnForward;
        btnForward.ResizeToTextureFixNoStretch();

        if (Game.SharedState.Side == ESide.Chaos)
            btnForward.CenterPos = new Vector2(
                729.5f * FixX,
                413.5f * FixY);
        else
            btnForward.CenterPos = new Vector2(
                729.5f * FixX,
                413.5f * FixY);
        btnForward.Depth = (int)EDepth.D14_Top;

        Button btnForwardButton = ButtonFactory.CreateMainMenuButton(btnForward);
        btnForwardButton.ManualActionEvent += new System.EventHandler(ForwardButtonAction);
        // Mirrors Back: starts 240 * FixX to the right.
        btnForwardButton.State(Button.EStableState.Initial).PositionX += 240 * FixX;
        btnForwardButton.DelayBeforeAppearing = 0.5f;


        //
        // Previous level button
        //

        Sprite2D btnPrev = world.Sprites.Create();
        btnPrev.Texture = m_texBtnPrevLevel;
        btnPrev.ResizeToTextureFixNoStretch();

        // Prev and Next sit at mirrored x values about 400.5 (203 and 598 for Chaos, 183 and 618
        // for Order).
        if (Game.SharedState.Side == ESide.Chaos)
            btnPrev.CenterPos = new Vector2(
                203f * FixX,
                258 * FixY);
        else
            btnPrev.CenterPos = new Vector2(
                    183 * FixX,
                    258 * FixY);
        btnPrev.Depth = (int)EDepth.D14_Top;

        m_btnPrevLevel = ButtonFactory.CreateMainMenuButton(btnPrev);
        m_btnPrevLevel.ManualActionEvent += new System.EventHandler(ButtonPrevLevelAction);
        m_btnPrevLevel.State(Button.EStableState.Initial).PositionX -= 240;
        // Delays of 0.3 s for Prev and Next, 0.35 s for Random and 0.5 s for Back and Forward set
        // the order in which buttons appear.
        m_btnPrevLevel.DelayBeforeAppearing = 0.3f;

        //
        // Next level button
        //

        Sprite2D btnNext = world.Sprites.Create();
        btnNext.Texture = m_texBtnNextLevel;
        btnNext.ResizeToTextureFixNoStretch();

        if (Game.SharedState.Side == ESide.Chaos)
            btnNext.CenterPos = new Vector2(
                598f * FixX,
                258 * FixY);
        else
            btnNext.CenterPos = new Vector2(
                618 * FixX,
                258 * FixY);
        btnNext.Depth = (int)EDepth.D14_Top;

        m_btnNextLevel = ButtonFactory.CreateMainMenuButton(btnNext);
        m_btnNextLevel.ManualActionEvent += new System.EventHandler(ButtonNextLevelAction);
        m_btnNextLevel.State(Button.EStableState.Initial).PositionX += 240 * FixX;
        m_btnNextLevel.DelayBeforeAppearing = 0.3f;

        //
        // Random level button
        //

        Sprite2D btnRandom = world.Sprites.Create();
        btnRandom.Texture = m_texBtnRandomLevel;
        btnRandom.ResizeToTextureFixNoStretch();
        // Centred horizontally; its Initial state starts 240 * FixY lower.
        btnRandom.CenterPos = new Vector2(Screen.width / 2, 388 * FixY);
        btnRandom.Depth = (int)EDepth.D14_Top;

        m_btnRandomLevel = ButtonFactory.CreateMainMenuButton(btnRandom);
        m_btnRandomLevel.ManualActionEvent += new System.EventHandler(ButtonRandomLevelAction);
        m_btnRandomLevel.State(Button.EStableState.Initial).PositionY += 240 * FixY;
        m_btnRandomLevel.DelayBeforeAppearing = 0.35f;


        //
        // Controls
        //

        m_relatedButtons = new RelatedButtons(Game.Stylus);
        m_relatedButtons.Add(m_btnBack);
        m_relatedButtons.Add(btnForwardButton);
        m_relatedButtons.Add(m_btnPrevLevel);
        m_relatedButtons.Add(m_btnNextLevel);
        m_relatedButtons.Add(m_btnRandomLevel);

        m_relatedButtons.OnClickEvent += new System.EventHandler(OnButtonSelected);

        m_relatedButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;

        UpdateEvent += new System.EventHandler(m_relatedButtons.Update);

        
        // Fade
        Rectangle2D fadingRectangle = world.Rectangles.Create();

        // A full-screen rectangle, transparent at first and layered above every button, used for
        // both fade-in and fade-out.
        fadingRectangle.ResizeToFullScreen();
        fadingRectangle.Alpha = 0.0f;
        fadingRectangle.Depth = (int)EDepth.D16_Fade;

        m_fade = new Fade(fadingRectangle);
        m_fade.FinishedEvent += new System.EventHandler(OnFadeFinished);
        UpdateEvent += new System.EventHandler(m_fade.Update);   // m_fade object itself handles enabled/disabled state

        // Fades in when the stage opens.
        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);

    }

    /// <summary>
    /// Copies MapNumber and m_bRandomLevel into the current side's fields and writes the shared
    /// state, so SetupWorld restores them next time.
    /// </summary>
    protected void UpdateSharedData()
    {
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.SharedState.OrderQuickMap = Game.SharedState.MapNumber;
            Game.SharedState.OrderRandomMap = m_bRandomLevel;
        }
        else
        {
            Game.SharedState.ChaosQuickMap = Game.SharedState.MapNumber;
            Game.SharedState.ChaosRandomMap = m_bRandomLevel;
        }

        Game.WriteSharedState();
    }

    /// <summary>
    /// Chooses the random picture when the flag is set, otherwise picture MapNumber - 1 (map 1
    /// shows picture 0).
    /// </summary>
    protected void UpdateLevelPic()
    {
        if (m_bRandomLevel)
            m_blendingPictures.SwitchToPicture(m_nRandomLevelPic);
        else
            m_blendingPictures.SwitchToPicture(Game.SharedState.MapNumber - 1);
    }

    /// <summary>
    /// Steps back with wrap-around: from map 1 it goes to 0 and then to Count.Quick; any pick by
    /// arrow clears the random flag.
    /// </summary>
    protected void ButtonPrevLevelAction(object sender, System.EventArgs e)
    {
        --Game.SharedState.MapNumber;
        if (Game.SharedState.MapNumber < 1)
            Game.SharedState.MapNumber = Global.Consts.Maps.Count.Quick;

        m_bRandomLevel = false;

        UpdateSharedData();
        UpdateLevelPic();

        // This action stays on the stage, so the group is reset here; Back and Forward switch
        // stage instead.
        m_relatedButtons.Reset();
    }

    /// <summary>
    /// Steps forward with wrap-around: from Count.Quick it goes to 1.
    /// </summary>
    protected void ButtonNextLevelAction(object sender, System.EventArgs e)
    {
        ++Game.SharedState.MapNumber;
        if (Game.SharedState.MapNumber > Global.Consts.Maps.Count.Quick)
            Game.SharedState.MapNumber = 1;

        m_bRandomLevel = false;

        UpdateSharedData();
        UpdateLevelPic();

        m_relatedButtons.Reset();
    }

    /// <summary>
    /// Only flips the flag; MapNumber is kept, so turning random off shows the last chosen map
    /// again.
    /// </summary>
    protected void ButtonRandomLevelAction(object sender, System.EventArgs e)
    {
        m_bRandomLevel = !m_bRandomLevel;

        UpdateSharedData();
        UpdateLevelPic();

        m_relatedButtons.Reset();
    }

    /// <summary>
    /// In random mode a concrete map number is drawn and stored as the side's quick map, then the
    /// side's difficulty stage opens; this path does not call WriteSharedState.
    /// </summary>
    protected void ForwardButtonAction(object sender, System.EventArgs e)
    {
        if (m_bRandomLevel)
        {
            Game.SharedState.MapNumber = Global.Random.Range(1, Global.Consts.Maps.Count.Quick + 1);

            if (Game.SharedState.Side == ESide.Order)
                Game.SharedState.OrderQuickMap = Game.SharedState.MapNumber;
            else
                Game.SharedState.ChaosQuickMap = Game.SharedState.MapNumber;
        }

        if (Game.SharedState.Side == ESide.Order)
            Game.FindAndSwitchToStage("DifficultySelectOrder");
        else
            Game.FindAndSwitchToStage("DifficultySelectChaos");
    }


    /// <summary>
    /// Prev, Next and Random run their actions at once; any other button starts a fade-out first;
    /// the click sound plays in both cases.
    /// </summary>
    protected void OnButtonSelected(object sender, System.EventArgs e)
    {
        // Expects ButtonSelectedEventArgs; any other type yields null here and the next line
        // throws.
        RelatedButtons.ButtonSelectedEventArgs senderInfo = e as RelatedButtons.ButtonSelectedEventArgs;
        Button selectedButton = senderInfo.GetSelectedButton();

        if (selectedButton != m_btnPrevLevel && selectedButton != m_btnNextLevel && selectedButton != m_btnRandomLevel)
            m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
        else
            selectedButton.RaiseManualActionEvent();

        Game.SoundSource.PlayOneShot(m_sndMenuClick);
    }
    
    /// <summary>
    /// Routes Back through the group's SafeRaiseOnClickEvent instead of calling BackButtonAction
    /// directly.
    /// </summary>
    public void ClickBackButton()
    {
        m_relatedButtons.SafeRaiseOnClickEvent(m_btnBack);
    }

    /// <summary>
    /// Returns to the main menu stage that matches the side.
    /// </summary>
    protected void BackButtonAction(object sender, System.EventArgs e)
    {
        if (Game.SharedState.Side == ESide.Order)
            Game.FindAndSwitchToStage("MainMenuOrder");
        else
            Game.FindAndSwitchToStage("MainMenuChaos");
    }

    /// <summary>
    /// Reached when the fade ends; the group's RaiseManualActionEvent is the route by which Back
    /// and Forward, which only started the fade, reach their handlers.
    /// </summary>
    protected void OnFadeFinished(object sender, System.EventArgs e)
    {
        m_relatedButtons.RaiseManualActionEvent();
    }

    /// <summary>
    /// Base update first, then the background drift and the title animation, both timed by
    /// fDeltaTime.
    /// </summary>
    public override void UpdateWorld(World world, float fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);

        m_slowBackgroundMover.SlowlyMoveBackground(m_spriteBackground, fDeltaTime);

        m_titleSprite.Update(fDeltaTime);
    }
}
