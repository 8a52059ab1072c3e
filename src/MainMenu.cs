/*
 * Builds and runs a main menu whose layout, stage names and saved campaign data depend on the
 * player's side. SetupWorld creates the background, the sliding menu panel, the main buttons, a
 * continue-or-restart campaign panel and a full-screen fade, and UpdateWorld advances their
 * animations every frame. A button click goes to a RelatedButtons group handler, which either
 * opens the campaign panel or starts a fade-out. When the fade ends, OnFadeFinished tells the
 * group whose panel is showing to raise its manual action, which reaches the per-button action
 * methods that change stage or load a level. The flag m_bShowContinueCampaignPanel and several
 * Phase values are shared by the click handlers, the per-frame updates and the panel position
 * helper.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainMenu : Stage
{
    /// <summary>
    /// Progress of the menu panel's slide-in, eased in MovePanel. SetupWorld replaces it and
    /// HideContinueCampaignPanel zeroes it, so the slide plays again in both cases.
    /// </summary>
    protected Phase m_panelMovementPhase = new Phase();
    
    /// <summary>
    /// Wait-then-fade pair for the locked quick duel overlay. The wait phase must reach its maximum
    /// before the fade-in phase advances, and the fade-in value is used directly as the overlay's
    /// alpha.
    /// </summary>
    protected Phase m_spriteLimitedQuickDuelWaitPhase = new Phase();
    protected Phase m_spriteLimitedQuickDuelFadeInPhase = new Phase();

    /// <summary>
    /// Raised by UpdateContinueCampaignPanel while the campaign panel is shown and lowered while it
    /// is hidden. GetContinueCampaignPanelPos maps it to a height, and UpdateLimitedContinueSprite
    /// stops its fade while this phase is at its minimum.
    /// </summary>
    protected Phase m_continueCampaignPanelPhase = new Phase();

    /// <summary>
    /// Same wait-then-fade pair as the quick duel one, used for the overlay on the Continue button.
    /// ShowContinueCampaignPanel zeroes both each time the panel opens.
    /// </summary>
    protected Phase m_spriteLimitedContinueWaitPhase = new Phase();
    protected Phase m_spriteLimitedContinueFadeInPhase = new Phase();

    /// <summary>
    /// Drifts m_spriteBackground a little on each frame, called from UpdateWorld.
    /// </summary>
    protected SlowBackgroundMover m_slowBackgroundMover = new SlowBackgroundMover();

    /// <summary>
    /// Layers for Depth, cast to int and counting up from 0 at D00_Default. The fade rectangle uses
    /// D16_Fade, and the loading text and image use D17_AboveFade, one step past it.
    /// </summary>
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
        D18_Last,
        MAX
    }

    /// <summary>
    /// Textures used by the menu. Each of them, plus m_texFont, is registered in AddGUITextures, so
    /// a new texture field would also need adding there to be registered.
    /// </summary>
    public Texture2D m_texPureWhite = null;
    public Texture2D m_texBackground = null;
    public Texture2D m_texMainMenuPanel = null;
    public Texture2D m_texBtnCampaign = null;
    public Texture2D m_texBtnQuickDuel = null;
    public Texture2D m_texBtnOptions = null;
    public Texture2D m_texBtnQuit = null;
    public Texture2D m_texBtnBack = null;
    public Texture2D m_texUnlockInCampaign = null;
    public Texture2D m_texLoading = null;
    public Texture2D m_texContinueCampaignPanel = null;
    public Texture2D m_texBtnContinue = null;
    public Texture2D m_texBtnStartNew = null;
    public Texture2D m_texBtnTwitter = null;
    public Texture2D m_texBtnFacebook = null;
    public AudioClip m_sndMenuClick = null;
    public AudioClip m_musicMainMenu = null;

    /// <summary>
    /// The font is built from m_fontAsset once in SetupWorld and kept across later setups.
    /// m_textLoading stays null until ShowLoadingScreen runs, and UpdateWorld checks for that.
    /// </summary>
    public Texture2D m_texFont = null;
    public TextAsset m_fontAsset = null;
    protected AngelFont m_font = null;
    protected Text m_textLoading = null;

    /// <summary>
    /// Two separate click groups, one per panel. Both are updated every frame, and
    /// m_bShowContinueCampaignPanel decides which one OnFadeFinished triggers.
    /// </summary>
    protected RelatedButtons m_mainMenuRelatedButtons;
    protected RelatedButtons m_continueCampaignRelatedButtons;

    /// <summary>
    /// Full-screen fade created in SetupWorld. Its finish event drives navigation, and its visual
    /// phase drives the loading text's alpha.
    /// </summary>
    protected Fade m_fade = null;

    protected Sprite2D m_mainMenuPanel;
    /// <summary>
    /// Created only when quick duel is locked and null otherwise, which
    /// UpdateLimitedQuickDuelSprite and HideContinueCampaignPanel both check.
    /// </summary>
    protected Sprite2D m_spriteLimitedQuickDuel = null;
    
    protected Button m_btnCampaign;
    protected Button m_btnQuickDuel;
    protected Button m_btnOptions;
    protected Button m_btnQuit;
    protected Button m_btnBackToChooseSide;
    protected Button m_btnTwitter;
    protected Button m_btnFacebook;

    /// <summary>
    /// True while the campaign panel is open or opening. In this class it is set only by
    /// ShowContinueCampaignPanel and cleared only by HideContinueCampaignPanel.
    /// </summary>
    protected bool m_bShowContinueCampaignPanel = false;
    protected Sprite2D m_continueCampaignPanel;
    protected Button m_btnContinue;
    protected Button m_btnStartNew;
    protected Button m_btnBackToMainMenu;
    /// <summary>
    /// Checked for null in ShowContinueCampaignPanel and UpdateLimitedContinueSprite; SetupWorld
    /// does not create it.
    /// </summary>
    protected Sprite2D m_spriteLimitedContinue = null;
    protected Sprite2D m_spriteBackground = null;

    /// <summary>
    /// Sets the manager's white texture before registering the rest. m_texPureWhite serves both as
    /// the white texture and as a registered GUI texture.
    /// </summary>
    public override void AddGUITextures(TextureManager manager)
    {
        manager.WhiteTexture = m_texPureWhite;
        manager.AddGUITexture(m_texBackground);
        manager.AddGUITexture(m_texFont);
        manager.AddGUITexture(m_texPureWhite);
        manager.AddGUITexture(m_texMainMenuPanel);
        manager.AddGUITexture(m_texBtnCampaign);
        manager.AddGUITexture(m_texBtnQuickDuel);
        manager.AddGUITexture(m_texBtnOptions);
        manager.AddGUITexture(m_texBtnQuit);
        manager.AddGUITexture(m_texBtnBack);
        manager.AddGUITexture(m_texBtnTwitter);
        manager.AddGUITexture(m_texBtnFacebook);
        manager.AddGUITexture(m_texUnlockInCampaign);
        manager.AddGUITexture(m_texLoading);
        manager.AddGUITexture(m_texContinueCampaignPanel);
        manager.AddGUITexture(m_texBtnContinue);
        manager.AddGUITexture(m_texBtnStartNew);
    }

    //Get the rotated initial pos and then set the value in the button
    protected void RotateInitialButtonPos(ref Button button)
    {
        // Offset from the Normal position, where the button rests, to the Initial position it
        // animates in from.
        Vector2 vInitial = new Vector2(
            button.State(Button.EStableState.Initial).PositionX - button.State(Button.EStableState.Normal).PositionX,
            button.State(Button.EStableState.Initial).PositionY - button.State(Button.EStableState.Normal).PositionY);
        float magnitude = vInitial.magnitude;
        
        // Only the offset's length is kept; it is re-aimed along the entity's rotation in radians.
        // With a length of 480 and rotation 0.08, the new offset is about (478.5, 38.4). At
        // rotation 0 the offset always ends up pointing along +x, whatever its direction was
        // before.
        vInitial.x = Mathf.Cos(button.Entity.Rotation) * magnitude;
        vInitial.y = Mathf.Sin(button.Entity.Rotation) * magnitude;

        // Only Initial is written and Normal is left unchanged. Callers must set the Initial
        // offset first, as SetupWorld does with += 480 * FixX.
        button.State(Button.EStableState.Initial).PositionX = button.State(Button.EStableState.Normal).PositionX + vInitial.x;
        button.State(Button.EStableState.Initial).PositionY = button.State(Button.EStableState.Normal).PositionY + vInitial.y;
    }

    /// <summary>
    /// Quick duel is available once the current side's campaign is finished, or in any debug build,
    /// where Debug.isDebugBuild is true (this includes the editor).
    /// </summary>
    protected bool CanPlayQuickDuel()
    {
        bool bFinishedCampaign = Game.SharedState.Side == ESide.Order ? Game.SharedState.FinishedOrderCampaign : Game.SharedState.FinishedChaosCampaign;
        bool bShowQuickDuelWithDebug = Debug.isDebugBuild;
        return bFinishedCampaign || bShowQuickDuelWithDebug;
    }

    public override void SetupWorld(World world)
    {
        // Base setup runs first, then every sprite, button and the fade are created in the world
        // passed in.
        base.SetupWorld(world);

        // A fresh phase on every setup makes the menu panel slide in again each time the stage is
        // entered.
        m_panelMovementPhase = new Phase();

        // Playback restarts only when a different clip is assigned, so music already playing this
        // clip carries on without restarting.
        if (Game.MusicSource.clip != m_musicMainMenu)
        {
            Game.MusicSource.clip = m_musicMainMenu;
            Game.MusicSource.Play();
        }

        // Load Assets:
        if (m_font == null)
        {
            // Loaded once; later setups reuse the same font.
            m_font = new AngelFont();
            m_font.Load(m_fontAsset);
        }

        // Background sized 900 by 480, scaled by FixX and FixY. UpdateWorld keeps moving it
        // through m_slowBackgroundMover.
        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        m_spriteBackground.Width = 900f * Stage.FixX;
        m_spriteBackground.Height = 480f * Stage.FixY;
        m_spriteBackground.Depth = (int)EDepth.D01_Background;

        //Setup Continue Campaign Panel
        m_continueCampaignPanel = world.Sprites.Create();
        m_continueCampaignPanel.Texture = m_texContinueCampaignPanel;
        m_continueCampaignPanel.ResizeToTextureFix();
        m_continueCampaignPanel.Depth = (int)EDepth.D04_LowestPanel;
        // The texture must be set before this call, because GetContinueCampaignPanelPos reads its
        // height. With the flag false, the position comes straight from the phase, so a zero phase
        // puts the panel at its hidden height.
        m_continueCampaignPanel.CenterPos = GetContinueCampaignPanelPos();

        m_mainMenuPanel = world.Sprites.Create();
        m_mainMenuPanel.Texture = m_texMainMenuPanel;
        m_mainMenuPanel.ResizeToTextureFix();
        m_mainMenuPanel.Depth = (int)EDepth.D04_LowestPanel;
        // Right-aligned and centred vertically. MovePanel overrides this position each frame until
        // the slide-in completes.
        m_mainMenuPanel.CenterPos = new Vector2(
            Screen.width - m_mainMenuPanel.Width / 2.0f,
            Screen.height / 2);

        Sprite2D twitterSprite = world.Sprites.Create();
        twitterSprite.Texture = m_texBtnTwitter;
        twitterSprite.ResizeToTextureFix();
        // The Chaos and Order layouts swap the Twitter and Facebook heights (125 and 50, scaled).
        if (Game.SharedState.Side == ESide.Chaos)
            twitterSprite.CenterPos = new Vector2(70f * FixX, 125f * FixY);
        else
            twitterSprite.CenterPos = new Vector2(70 * FixX, 50f * FixY);
        twitterSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnTwitter = ButtonFactory.CreateMainMenuButton(twitterSprite);
        m_btnTwitter.ManualActionEvent += TwitterButtonAction;

        Sprite2D facebookSprite = world.Sprites.Create();
        facebookSprite.Texture = m_texBtnFacebook;
        facebookSprite.ResizeToTextureFix();
        if (Game.SharedState.Side == ESide.Chaos)
            facebookSprite.CenterPos = new Vector2(70f * FixX, 50f * FixY);
        else
            facebookSprite.CenterPos = new Vector2(70 * FixX, 125f * FixY);
        facebookSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnFacebook = ButtonFactory.CreateMainMenuButton(facebookSprite);
        m_btnFacebook.ManualActionEvent += FacebookButtonAction;

        Sprite2D campaignSprite = world.Sprites.Create();
        campaignSprite.Texture = m_texBtnCampaign;
        campaignSprite.ResizeToTextureFix();
        campaignSprite.Depth = (int)EDepth.D12_Buttons;
        // On the Chaos side each main button sits slightly further right and gets a small tilt.
        // That tilt also sets the direction of its entry offset through RotateInitialButtonPos.
        if (Game.SharedState.Side == ESide.Chaos)
        {
            campaignSprite.CenterPos = new Vector2(595 * FixX, 90 * FixY);
            campaignSprite.Rotation = 0.08f;
        }
        else
        {
            campaignSprite.CenterPos = new Vector2(570 * FixX, 90 * FixY);
        }
        
        m_btnCampaign = ButtonFactory.CreateMainMenuButton(campaignSprite);
        m_btnCampaign.ManualActionEvent += CampaignButtonAction;
        // Initial starts 480 scaled units to the right of Normal, the point the button enters
        // from. RotateInitialButtonPos then turns that offset to match the tilt.
        m_btnCampaign.State(Button.EStableState.Initial).PositionX += 480 * FixX;
        RotateInitialButtonPos(ref m_btnCampaign);
        // The entry delays rise by 0.025 per button down the column (0.175, 0.2, 0.225, 0.25), so
        // the buttons arrive one after another.
        m_btnCampaign.DelayBeforeAppearing = 0.175f;

        Sprite2D quickDuelSprite = world.Sprites.Create();
        quickDuelSprite.Texture = m_texBtnQuickDuel;
        quickDuelSprite.ResizeToTextureFix();
        quickDuelSprite.Depth = (int)EDepth.D12_Buttons;
        if (Game.SharedState.Side == ESide.Chaos)
        {
            quickDuelSprite.CenterPos = new Vector2(620 * FixX, 190f * FixY);
            quickDuelSprite.Rotation = 0.01f;
        }
        else
        {
            quickDuelSprite.CenterPos = new Vector2(615f * FixX, 190 * FixY);
        }
        
        m_btnQuickDuel = ButtonFactory.CreateMainMenuButton(quickDuelSprite);
        m_btnQuickDuel.ManualActionEvent += QuickDuelButtonAction;
        m_btnQuickDuel.State(Button.EStableState.Initial).PositionX += 480 * FixX;
        RotateInitialButtonPos(ref m_btnQuickDuel);
        m_btnQuickDuel.DelayBeforeAppearing = 0.2f;

        // When quick duel is locked, the button is disabled and an unlock overlay is laid over it.
        // The overlay is tilted like the button, starts transparent, and fades in after a delay.
        if (!CanPlayQuickDuel())
        {
            ButtonFactory.DisableButton(m_btnQuickDuel);

            m_spriteLimitedQuickDuel = world.Sprites.Create();
            m_spriteLimitedQuickDuel.Texture = m_texUnlockInCampaign;
            m_spriteLimitedQuickDuel.ResizeToTextureFix();
            m_spriteLimitedQuickDuel.Rotation = quickDuelSprite.Rotation;
            m_spriteLimitedQuickDuel.Depth = (int)EDepth.D13_AboveButtons;
            m_spriteLimitedQuickDuel.Alpha = 0;
            // A zero-time update places the overlay on the button at once, instead of waiting for
            // the first frame.
            UpdateLimitedQuickDuelSprite(0);

            // Fresh phases, so the overlay's wait and fade start over on each setup.
            m_spriteLimitedQuickDuelWaitPhase = new Phase();
            m_spriteLimitedQuickDuelFadeInPhase = new Phase();
        }

        Sprite2D optionsSprite = world.Sprites.Create();
        optionsSprite.Texture = m_texBtnOptions;
        optionsSprite.ResizeToTextureFix();
        if (Game.SharedState.Side == ESide.Chaos)
        {
            optionsSprite.CenterPos = new Vector2(650 * FixX, 290 * FixY);
            optionsSprite.Rotation = -0.115f;
        }
        else
        {
            optionsSprite.CenterPos = new Vector2(645 * FixX, 290 * FixY);
        }
        optionsSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnOptions = ButtonFactory.CreateMainMenuButton(optionsSprite);
        m_btnOptions.ManualActionEvent += OptionsButtonAction;
        m_btnOptions.State(Button.EStableState.Initial).PositionX += 480 * FixX;
        RotateInitialButtonPos(ref m_btnOptions);
        m_btnOptions.DelayBeforeAppearing = 0.225f;

        Sprite2D quitSprite = world.Sprites.Create();
        quitSprite.Texture = m_texBtnQuit;
        quitSprite.ResizeToTextureFix();
        if (Game.SharedState.Side == ESide.Chaos)
        {
            quitSprite.CenterPos = new Vector2(670 * FixX, 390 * FixY);
            quitSprite.Rotation = -0.255f;
        }
        else
        {
            quitSprite.CenterPos = new Vector2(655 * FixX, 390 * FixY);
        }
        quitSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnQuit = ButtonFactory.CreateMainMenuButton(quitSprite);
        m_btnQuit.ManualActionEvent += QuitButtonAction;
        m_btnQuit.State(Button.EStableState.Initial).PositionX += 480 * FixX;
        RotateInitialButtonPos(ref m_btnQuit);
        m_btnQuit.DelayBeforeAppearing = 0.25f;

        Sprite2D backToChooseSideSprite = world.Sprites.Create();
        backToChooseSideSprite.Texture = m_texBtnBack;
        backToChooseSideSprite.ResizeToTextureFixNoStretch();
        if (Game.SharedState.Side == ESide.Chaos)
        {
            backToChooseSideSprite.CenterPos = new Vector2(70.5f * FixX, 413.5f * FixY);
        }
        else
        {
            backToChooseSideSprite.CenterPos = new Vector2(70.5f * FixX, 413.5f * FixY);
        }
        backToChooseSideSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnBackToChooseSide = ButtonFactory.CreateMainMenuButton(backToChooseSideSprite);
        m_btnBackToChooseSide.ManualActionEvent += BackButtonAction;
        // The back button enters from 240 scaled units to its left and, unlike the main column, is
        // not passed through RotateInitialButtonPos.
        m_btnBackToChooseSide.State(Button.EStableState.Initial).PositionX -= 240 * FixX;

        // The group order is campaign, quick duel, back, options, quit, Twitter, Facebook. Its
        // OnClickEvent goes to OnMainMenuButtonSelected, which is separate from each button's
        // ManualActionEvent handler.
        m_mainMenuRelatedButtons = new RelatedButtons(Game.Stylus);
        m_mainMenuRelatedButtons.Add(m_btnCampaign);
        m_mainMenuRelatedButtons.Add(m_btnQuickDuel);
        m_mainMenuRelatedButtons.Add(m_btnBackToChooseSide);
        m_mainMenuRelatedButtons.Add(m_btnOptions);
        m_mainMenuRelatedButtons.Add(m_btnQuit);
        m_mainMenuRelatedButtons.Add(m_btnTwitter);
        m_mainMenuRelatedButtons.Add(m_btnFacebook);

        m_mainMenuRelatedButtons.OnClickEvent += OnMainMenuButtonSelected;
        m_mainMenuRelatedButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;
        // Both groups are updated every frame through UpdateEvent, even while their panel is
        // hidden.
        UpdateEvent += m_mainMenuRelatedButtons.Update;

        // The campaign-panel buttons get no position here; UpdateContinueCampaignPanel places them
        // relative to the panel on every frame.
        Sprite2D continueSprite = world.Sprites.Create();
        continueSprite.Texture = m_texBtnContinue;
        continueSprite.ResizeToTextureFixNoStretch();
        continueSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnContinue = ButtonFactory.CreateMainMenuButton(continueSprite);
        m_btnContinue.ManualActionEvent += ContinueCampaignAction;

        Sprite2D startNewSprite = world.Sprites.Create();
        startNewSprite.Texture = m_texBtnStartNew;
        startNewSprite.ResizeToTextureFixNoStretch();
        startNewSprite.Depth = (int)EDepth.D12_Buttons;
        m_btnStartNew = ButtonFactory.CreateMainMenuButton(startNewSprite);
        m_btnStartNew.ManualActionEvent += StartNewCampaignAction;

        Sprite2D backToMainMenuSprite = world.Sprites.Create();
        backToMainMenuSprite.Texture = m_texBtnBack;
        backToMainMenuSprite.ResizeToTextureFixNoStretch();
        backToMainMenuSprite.Depth = (int)EDepth.D12_Buttons;
        // This back button has no ManualActionEvent handler. OnContinueCampaignButtonSelected
        // handles it directly by hiding the panel.
        m_btnBackToMainMenu = ButtonFactory.CreateMainMenuButton(backToMainMenuSprite);

        m_continueCampaignRelatedButtons = new RelatedButtons(Game.Stylus);
        m_continueCampaignRelatedButtons.Add(m_btnContinue);
        m_continueCampaignRelatedButtons.Add(m_btnStartNew);
        m_continueCampaignRelatedButtons.Add(m_btnBackToMainMenu);

        m_continueCampaignRelatedButtons.OnClickEvent += OnContinueCampaignButtonSelected;
        UpdateEvent += m_continueCampaignRelatedButtons.Update;

        // The fade rectangle covers the whole screen at alpha 0, and a fade-in starts as soon as
        // setup is done. OnFadeFinished is subscribed to its finish event.
        Rectangle2D fadeRectangle = world.Rectangles.Create();
        fadeRectangle.ResizeToFullScreen();
        fadeRectangle.Alpha = 0f;
        fadeRectangle.Depth = (int)EDepth.D16_Fade;
        m_fade = new Fade(fadeRectangle);
        m_fade.FinishedEvent += OnFadeFinished;
        UpdateEvent += m_fade.Update;
        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);

        // Bottom ads show only in the full version. The campaign, quit, continue and start-new
        // clicks hide them again under the same check before fading.
        if (Game.SharedState.GameVersionType == EGameVersionType.Full)
        {
            Game.ShowAdsAtTheBottom();
        }
    }

    /// <summary>
    /// Chooses the saved campaign map for the current side. GoToStoryStage then recomputes
    /// MapNumber from the completed-map list before loading.
    /// </summary>
    protected void ContinueCampaignAction(object sender, EventArgs e)
    {
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.SharedState.MapNumber = Game.SharedState.OrderCampaignMap;
        }
        else
        {
            Game.SharedState.MapNumber = Game.SharedState.ChaosCampaignMap;
        }
        GoToStoryStage();
    }

    /// <summary>
    /// Wipes the current side's campaign progress: map number, completed-map list, finished flag
    /// and saved campaign map. Only the Order branch also clears the tutorial and tile-click flags.
    /// </summary>
    protected void StartNewCampaignAction(object sender, EventArgs e)
    {
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.SharedState.MapNumber = 0;
            Game.SharedState.OrderCompletedMaps = null;            
            Game.SharedState.FinishedBasicTutorial = false;
            Game.SharedState.FinishedCombatTutorial = false;
            Game.SharedState.ClickedOnTile = false;

            Game.SharedState.FinishedOrderCampaign = false;
            Game.SharedState.ClickedOnTile = false;
            Game.SharedState.OrderCampaignMap = 0;
        }
        else
        {
            Game.SharedState.MapNumber = 0;
            Game.SharedState.ChaosCompletedMaps = null;
            Game.SharedState.FinishedChaosCampaign = false;
            Game.SharedState.ChaosCampaignMap = 0;
        }
        GoToStoryStage();
    }

    /// <summary>
    /// Handles clicks in the campaign panel. Back closes the panel at once with no fade. Continue
    /// and start new hide ads in the full version and fade out; OnFadeFinished then reaches their
    /// action because the panel flag is still set. The click sound plays in every case.
    /// </summary>
    protected void OnContinueCampaignButtonSelected(object sender, EventArgs e)
    {
        RelatedButtons.ButtonSelectedEventArgs _e = e as RelatedButtons.ButtonSelectedEventArgs;
        Button selectedButton = _e.GetSelectedButton();
        if (selectedButton == m_btnBackToMainMenu)
        {
            HideContinueCampaignPanel();
        }
        else
        {
            if (Game.SharedState.GameVersionType == EGameVersionType.Full)
            {
                Game.HideAds();
            }
            m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
        }

        Game.SoundSource.PlayOneShot(m_sndMenuClick);
    }

    /// <summary>
    /// Opens the panel by setting the flag and resetting its buttons. The panel phase is not reset,
    /// so UpdateContinueCampaignPanel carries on from its current value, while the continue
    /// overlay's wait and fade start over from zero.
    /// </summary>
    protected void ShowContinueCampaignPanel()
    {
        m_bShowContinueCampaignPanel = true;
        m_continueCampaignRelatedButtons.Reset();

        m_spriteLimitedContinueWaitPhase.Value = 0f;
        m_spriteLimitedContinueFadeInPhase.Value = 0f;
        if (m_spriteLimitedContinue != null)
        {
            m_spriteLimitedContinue.Alpha = 0f;
        }
    }

    /// <summary>
    /// Closes the panel and sends the main column back to its entry animation. Each main button
    /// returns to the Initial transition state with a zero phase, and the locked quick duel overlay
    /// and the menu panel slide also restart from zero. The campaign panel itself slides out
    /// through the falling phase in UpdateContinueCampaignPanel.
    /// </summary>
    protected void HideContinueCampaignPanel()
    {
        m_bShowContinueCampaignPanel = false;

        m_mainMenuRelatedButtons.Reset();
        m_mainMenuRelatedButtons.Reset();

        m_btnCampaign.TransitionState = Button.ETransitionState.Initial;
        m_btnCampaign.Phase.Value = 0f;
        m_btnQuickDuel.TransitionState = Button.ETransitionState.Initial;
        m_btnQuickDuel.Phase.Value = 0f;
        m_btnOptions.TransitionState = Button.ETransitionState.Initial;
        m_btnOptions.Phase.Value = 0f;
        m_btnQuit.TransitionState = Button.ETransitionState.Initial;
        m_btnQuit.Phase.Value = 0f;
        m_btnTwitter.TransitionState = Button.ETransitionState.Initial;
        m_btnTwitter.Phase.Value = 0f;
        m_btnFacebook.TransitionState = Button.ETransitionState.Initial;
        m_btnFacebook.Phase.Value = 0f;
        m_btnBackToChooseSide.TransitionState = Button.ETransitionState.Initial;
        m_btnBackToChooseSide.Phase.Value = 0f;

        // Called with a null sender and zero delta, so the group processes the reset buttons in
        // this frame rather than waiting for the next UpdateEvent.
        m_mainMenuRelatedButtons.Update(null, new UpdateEventArgs(0f));

        if (m_spriteLimitedQuickDuel != null)
        {
            m_spriteLimitedQuickDuel.Alpha = 0f;
            m_spriteLimitedQuickDuelWaitPhase.Value = 0f;
            m_spriteLimitedQuickDuelFadeInPhase.Value = 0f;
        }

        m_panelMovementPhase.Value = 0f;
    }

    /// <summary>
    /// Dispatch for main-menu clicks. A locked quick duel in a release build is dropped by
    /// resetting the group, with no sound and no fade. A campaign click opens the campaign panel if
    /// any map is completed or the basic tutorial is finished. Every other click fades out, with
    /// ads hidden first for campaign and quit in the full version, and the chosen action runs later
    /// from OnFadeFinished.
    /// </summary>
    protected void OnMainMenuButtonSelected(object sender, EventArgs e)
    {
        RelatedButtons.ButtonSelectedEventArgs _e = e as RelatedButtons.ButtonSelectedEventArgs;
        Button selectedButton = _e.GetSelectedButton();

        if (!CanPlayQuickDuel() && !Debug.isDebugBuild && selectedButton == m_btnQuickDuel)
        {
            m_mainMenuRelatedButtons.Reset();
            return;
        }

        if (selectedButton == m_btnCampaign)
        {
            Game.LogCohortEvent(ECohortEvent.ClickCampaignBtn, " ClickCampaignBtn");
            // Counts the current side's completed maps, leaving zero when the list is null. For
            // example, Order with maps {0, 1} gives 2, which opens the panel.
            int iCompletedMaps = 0;
            if ((Game.SharedState.Side == ESide.Order && Game.SharedState.OrderCompletedMaps != null))
            {
                iCompletedMaps = Game.SharedState.OrderCompletedMaps.Count;
            }
            else if ((Game.SharedState.Side == ESide.Chaos && Game.SharedState.ChaosCompletedMaps != null))
            {
                iCompletedMaps = Game.SharedState.ChaosCompletedMaps.Count;
            }

            if (iCompletedMaps > 0 || Game.SharedState.FinishedBasicTutorial)
            {
                ShowContinueCampaignPanel();
                Game.SoundSource.PlayOneShot(m_sndMenuClick);
                return;
            }
        }
        
        if (selectedButton == m_btnCampaign || selectedButton == m_btnQuit)
        {
            if (Game.SharedState.GameVersionType == EGameVersionType.Full)
            {
                Game.HideAds();
            }
        }

        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
        Game.SoundSource.PlayOneShot(m_sndMenuClick);
    }

    /// <summary>
    /// Adds the time since this scene loaded to the running main-menu total before quitting.
    /// </summary>
    protected void QuitButtonAction(object sender, EventArgs e)
    {
        Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
        Game.Quit();
    }

    protected void OptionsButtonAction(object sender, EventArgs e)
    {
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.FindAndSwitchToStage("OptionsOrder");
        }
        else
        {
            Game.FindAndSwitchToStage("OptionsChaos");
        }
    }

    protected void MultiplayerButtonAction(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Raises the group's click event for the back button, so it follows the same path as a real
    /// click through OnMainMenuButtonSelected.
    /// </summary>
    public void ClickBackButton()
    {
        m_mainMenuRelatedButtons.SafeRaiseOnClickEvent(m_btnBackToChooseSide);
    }

    /// <summary>
    /// Shows the loading visuals, records the menu time, names the next stage, and loads the
    /// ChooseSide scene directly.
    /// </summary>
    protected void BackButtonAction(object sender, EventArgs e)
    {
        ShowLoadingScreen();

        Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
        Game.SharedState.NextStageName = "ChooseSide";
        Application.LoadLevel("ChooseSide");
    }

    /// <summary>
    /// Opens the Twitter page, then switches to the current side's main menu stage by name.
    /// </summary>
    public void TwitterButtonAction(object sender, EventArgs e)
    {
        Game.OpenMilaZoTwitterPage();
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.FindAndSwitchToStage("MainMenuOrder");
        }
        else
        {
            Game.FindAndSwitchToStage("MainMenuChaos");
        }
    }

    /// <summary>
    /// Same pattern as the Twitter action, for the Facebook page.
    /// </summary>
    public void FacebookButtonAction(object sender, EventArgs e)
    {
        Game.OpenMilaZoFacebookPage();
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.FindAndSwitchToStage("MainMenuOrder");
        }
        else
        {
            Game.FindAndSwitchToStage("MainMenuChaos");
        }
    }

    /// <summary>
    /// Creates the loading text and image in the world when needed. The text starts transparent,
    /// and UpdateWorld sets its alpha from the fade's visual phase, so it appears along with the
    /// fade. The image is opaque at once.
    /// </summary>
    protected void ShowLoadingScreen()
    {
        m_textLoading = Game.World.Texts.Create();
        m_textLoading.Font = m_font;
        m_textLoading.Texture = m_texFont;
        m_textLoading.Value = "Loading...";
        m_textLoading.ResizeToFitTextFix();
        // The text's centre is three quarters of its width in from Screen.width, and one text
        // height short of Screen.height.
        m_textLoading.CenterPos = new Vector2(Screen.width - (m_textLoading.Width * 0.75f), Screen.height - (m_textLoading.Height * 1f));
        m_textLoading.Colour = Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DarkerOrder : Global.Consts.UI.FontColour.DefaultChaos;
        m_textLoading.Depth = (int)EDepth.D17_AboveFade;
        m_textLoading.Scale = 1.0f;
        m_textLoading.Alpha = 0f;

        Sprite2D loadingSprite = Game.World.Sprites.Create();
        loadingSprite.Texture = m_texLoading;
        loadingSprite.ResizeToTextureFixNoStretch();
        loadingSprite.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
        loadingSprite.Depth = (int)EDepth.D17_AboveFade;
        loadingSprite.Alpha = 1f;
    }

    /// <summary>
    /// Loads the story scene for the next campaign map, which is one past the highest completed
    /// index. When the highest index equals the last campaign map index, the list is first replaced
    /// by an empty one. Example: Order with completed maps {0, 1, 2} gives MapNumber 3 and loads
    /// StoryOrderMap3.
    /// </summary>
    protected void GoToStoryStage()
    {
        ShowLoadingScreen();

        // LastGame is set to Victory and the state is written before the map number is worked out.
        Game.SharedState.GameType = EGameType.Campaign;
        Game.SharedState.LastGame = ELastGame.Victory;
        Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
        Game.WriteSharedState();
        // Side is turned into text by its enum name, giving GameplayOrder or GameplayChaos.
        Game.SharedState.NextStageName = "Gameplay" + Game.SharedState.Side;
        if (Game.SharedState.Side == ESide.Order)
        {
            if (Global.Math.Max(Game.SharedState.OrderCompletedMaps) == Global.Consts.Maps.LastCampaignMapIndex)
            {
                Game.SharedState.OrderCompletedMaps = new List<int>();
            }
            Game.SharedState.MapNumber = Global.Math.Max(Game.SharedState.OrderCompletedMaps) + 1;
        }
        else
        {
            if (Global.Math.Max(Game.SharedState.ChaosCompletedMaps) == Global.Consts.Maps.LastCampaignMapIndex)
            {
                Game.SharedState.ChaosCompletedMaps = new List<int>();
            }
            Game.SharedState.MapNumber = Global.Math.Max(Game.SharedState.ChaosCompletedMaps) + 1;
        }
        Application.LoadLevel("Story" + Game.SharedState.Side + "Map" + Game.SharedState.MapNumber);
    }

    protected void CampaignButtonAction(object sender, EventArgs e)
    {
        GoToStoryStage();
    }

    /// <summary>
    /// Uses the side's saved quick map, a fixed difficulty of 0.5 and the quick game type. It
    /// passes null music to the fade, then switches to the side's map select stage.
    /// </summary>
    protected void QuickDuelButtonAction(object sender, EventArgs e)
    {
        Game.SharedState.MapNumber =
            Game.SharedState.Side == ESide.Order
            ? Game.SharedState.OrderQuickMap
            : Game.SharedState.ChaosQuickMap;
        Game.SharedState.Difficulty = 0.5f;
        Game.SharedState.GameType = EGameType.QuickGame;
        m_fade.SetMusic(null);

        if (Game.SharedState.Side == ESide.Order)
        {
            Game.FindAndSwitchToStage("MapSelectOrder");
        }
        else
        {
            Game.FindAndSwitchToStage("MapSelectChaos");
        }
    }

    /// <summary>
    /// The panel flag picks which group raises its manual action. A fade started from the campaign
    /// panel therefore reaches Continue or Start New rather than the main buttons.
    /// </summary>
    protected void OnFadeFinished(object sender, EventArgs e)
    {
        if (m_bShowContinueCampaignPanel)
        {
            m_continueCampaignRelatedButtons.RaiseManualActionEvent();
        }
        else
        {
            m_mainMenuRelatedButtons.RaiseManualActionEvent();
        }
    }

    /// <summary>
    /// Slides the menu panel in once, over the main group's initialization animation time, with
    /// ease-out smoothing 1 - (1 - p)^2; at p = 0.5 the panel is already 0.75 of the way. Once the
    /// phase is at its maximum this does nothing, leaving placement to UpdateContinueCampaignPanel.
    /// </summary>
    protected void MovePanel(float fDeltaTime)
    {
        if (m_panelMovementPhase.IsAtMax())
        {
            return;
        }

        float max = m_mainMenuRelatedButtons.InitializationAnimTime;
        m_panelMovementPhase.Increment(fDeltaTime, max);
        float smoothPhase = 1 - (1 - m_panelMovementPhase.Value) * (1 - m_panelMovementPhase.Value);

        AnimateMainMenuPanel(smoothPhase);
    }

    protected void AnimateMainMenuPanel(float fPhase)
    {
        // At phase 0 the panel's centre is half a width plus 100 scaled units past the right edge,
        // so the panel is fully off screen; at phase 1 it is right-aligned. For example,
        // Screen.width 800, width 300 and FixX 1 run from 1050 to 650.
        float fromX = Screen.width + m_mainMenuPanel.Width / 2.0f + 100.0f * FixX;
        float toX = Screen.width - m_mainMenuPanel.Width / 2f;
        float dX = Global.Math.Blend(fromX, toX, fPhase);

        m_mainMenuPanel.CenterPos = new Vector2(dX, Screen.height / 2);
    }

    /// <summary>
    /// Keeps the continue overlay on the Continue button every frame. Its wait-then-fade runs only
    /// while the panel phase is above its minimum and the fade is not complete. Repositioning comes
    /// before the early return, so the overlay still follows the button after it has faded in.
    /// </summary>
    protected void UpdateLimitedContinueSprite(float fDeltaTime)
    {
        if (m_spriteLimitedContinue == null)
        {
            return;
        }

        if (Game.SharedState.Side == ESide.Order)
        {
            m_spriteLimitedContinue.CenterPos = m_btnContinue.Entity.CenterPos + new Vector2(0 * FixX, 5 * FixY);
        }
        else
        {
            m_spriteLimitedContinue.CenterPos = m_btnContinue.Entity.CenterPos + new Vector2(0 * FixX, 12 * FixY);
        }

        //The regular stuff
        if (m_spriteLimitedContinueFadeInPhase.IsAtMax() || m_continueCampaignPanelPhase.IsAtMin())
        {
            return;
        }

        m_spriteLimitedContinueWaitPhase.Increment(fDeltaTime, Global.Consts.UI.MainMenu.LimitedContinueDelayBeforeFadeIn);

        if (m_spriteLimitedContinueWaitPhase.IsAtMax())
        {
            m_spriteLimitedContinueFadeInPhase.Increment(fDeltaTime, Global.Consts.UI.MainMenu.LimitedContinueFadeInDuration);
            m_spriteLimitedContinue.Alpha = m_spriteLimitedContinueFadeInPhase.Value;
        }
    }

    /// <summary>
    /// Same pattern for the quick duel overlay, but with no panel condition, so it keeps fading
    /// even while the campaign panel is open.
    /// </summary>
    protected void UpdateLimitedQuickDuelSprite(float fDeltaTime)
    {
        if (m_spriteLimitedQuickDuel == null)
        {
            return;
        }

        if (Game.SharedState.Side == ESide.Order)
        {
            m_spriteLimitedQuickDuel.CenterPos = m_btnQuickDuel.Entity.CenterPos + new Vector2(0, 8 * FixY);
        }
        else
        {
            m_spriteLimitedQuickDuel.CenterPos = m_btnQuickDuel.Entity.CenterPos + new Vector2(0, 20 * FixY);
        }

        //The regular stuff
        if (m_spriteLimitedQuickDuelFadeInPhase.IsAtMax())
        {
            return;
        }

        m_spriteLimitedQuickDuelWaitPhase.Increment(fDeltaTime, Global.Consts.UI.MainMenu.LimitedQuickDuelDelayBeforeFadeIn);

        if (m_spriteLimitedQuickDuelWaitPhase.IsAtMax())
        {
            m_spriteLimitedQuickDuelFadeInPhase.Increment(fDeltaTime, Global.Consts.UI.MainMenu.LimitedQuickDuelFadeInDuration);
            m_spriteLimitedQuickDuel.Alpha = m_spriteLimitedQuickDuelFadeInPhase.Value;
        }
    }

    /// <summary>
    /// Maps the panel phase to a centre point at mid-width. The hidden y is -0.7 texture heights
    /// and the shown y is +0.5, both scaled by FixY. While showing, the first delay / (delay +
    /// duration) share of the phase holds at the hidden height, and the rest is stretched to 0..1
    /// and eased with 1 - (1 - p)^2. Example with delay 0.2 and duration 0.6: the hold lasts to
    /// 0.25, and phase 0.625 maps to 0.5, which eases to 0.75.
    /// </summary>
    protected Vector2 GetContinueCampaignPanelPos()
    {
        float hideYPos = -((Texture2D)m_continueCampaignPanel.Texture).height * 0.7f * FixY;
        float showYPos = ((Texture2D)m_continueCampaignPanel.Texture).height * 0.50f * FixY;

        float yPhase = 0;

        //Fix linear to smooth movement
        if (m_bShowContinueCampaignPanel)
        {
            float fullDur = Global.Consts.UI.MainMenu.ContinueCampaignPanelShowDuration +
                Global.Consts.UI.MainMenu.ContinueCampaignPanelShowDelay;
            float fPhase = Global.Consts.UI.MainMenu.ContinueCampaignPanelShowDelay / fullDur;

            yPhase = m_continueCampaignPanelPhase.Value <= fPhase
                ? 0
                : (m_continueCampaignPanelPhase.Value - fPhase) / (1 - fPhase);
        }
        else
        {
            // While hiding there is no hold; the phase is eased directly.
            yPhase = m_continueCampaignPanelPhase.Value;
        }

        yPhase = 1 - (1 - yPhase) * (1 - yPhase);

        return new Vector2(Screen.width / 2, Mathf.Lerp(hideYPos, showYPos, yPhase));
    }

    /// <summary>
    /// Per-frame campaign panel animation. While shown, the phase rises over the delay plus the
    /// show duration, the main buttons move from Normal toward Initial, and the menu panel slides
    /// back out. While hidden, the phase only falls over the hide duration and the panel heads to
    /// its hidden height; HideContinueCampaignPanel returns the main buttons instead. The three
    /// panel buttons are placed every frame at side-specific offsets from the panel centre.
    /// </summary>
    protected void UpdateContinueCampaignPanel(float fDeltaTime)
    {
        if (m_bShowContinueCampaignPanel)
        {
            float fullDur = Global.Consts.UI.MainMenu.ContinueCampaignPanelShowDuration + 
                Global.Consts.UI.MainMenu.ContinueCampaignPanelShowDelay;

            m_continueCampaignPanelPhase.Increment(fDeltaTime, fullDur);
            m_continueCampaignPanel.CenterPos = GetContinueCampaignPanelPos();

            // The buttons use the whole phase without the delay hold, so they move off before the
            // panel itself starts to move.
            float smoothPhase = 1 - (1 - m_continueCampaignPanelPhase.Value) * (1 - m_continueCampaignPanelPhase.Value);

            m_btnCampaign.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnCampaign.State(Button.EStableState.Normal).PositionX,
                    m_btnCampaign.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnCampaign.State(Button.EStableState.Normal).PositionY,
                    m_btnCampaign.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));
            m_btnQuickDuel.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnQuickDuel.State(Button.EStableState.Normal).PositionX,
                    m_btnQuickDuel.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnQuickDuel.State(Button.EStableState.Normal).PositionY,
                    m_btnQuickDuel.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));
            m_btnOptions.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnOptions.State(Button.EStableState.Normal).PositionX,
                    m_btnOptions.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnOptions.State(Button.EStableState.Normal).PositionY,
                    m_btnOptions.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));
            m_btnQuit.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnQuit.State(Button.EStableState.Normal).PositionX,
                    m_btnQuit.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnQuit.State(Button.EStableState.Normal).PositionY,
                    m_btnQuit.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));
            m_btnTwitter.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnTwitter.State(Button.EStableState.Normal).PositionX,
                    m_btnTwitter.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnTwitter.State(Button.EStableState.Normal).PositionY,
                    m_btnTwitter.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));
            m_btnFacebook.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnFacebook.State(Button.EStableState.Normal).PositionX,
                    m_btnFacebook.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnFacebook.State(Button.EStableState.Normal).PositionY,
                    m_btnFacebook.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));
            m_btnBackToChooseSide.Entity.CenterPos = new Vector2(
                Mathf.Lerp(
                    m_btnBackToChooseSide.State(Button.EStableState.Normal).PositionX,
                    m_btnBackToChooseSide.State(Button.EStableState.Initial).PositionX,
                    smoothPhase),
                Mathf.Lerp(
                    m_btnBackToChooseSide.State(Button.EStableState.Normal).PositionY,
                    m_btnBackToChooseSide.State(Button.EStableState.Initial).PositionY,
                    smoothPhase));

            // The inverse phase pushes the menu panel off screen as the buttons leave. This runs
            // after MovePanel in UpdateWorld, so it takes precedence even if the slide-in has not
            // finished.
            AnimateMainMenuPanel(1 - smoothPhase);
        }
        else
        {
            m_continueCampaignPanelPhase.Decrement(fDeltaTime, Global.Consts.UI.MainMenu.ContinueCampaignPanelHideDuration);
            m_continueCampaignPanel.CenterPos = GetContinueCampaignPanelPos();
        }

        // Offsets differ by side, and on the Order side the back button also sits 175 scaled units
        // left of centre.
        if (Game.SharedState.Side == ESide.Chaos)
        {
            m_btnContinue.Entity.CenterPos = GetContinueCampaignPanelPos() + new Vector2(0 * FixX, -27 * FixY);
            m_btnStartNew.Entity.CenterPos = GetContinueCampaignPanelPos() + new Vector2(0 * FixX, 72 * FixY);
            m_btnBackToMainMenu.Entity.CenterPos = GetContinueCampaignPanelPos() + new Vector2(0 * FixX, 185 * FixY);
        }
        else
        {
            m_btnContinue.Entity.CenterPos = GetContinueCampaignPanelPos() + new Vector2(0 * FixX, -25 * FixY);
            m_btnStartNew.Entity.CenterPos = GetContinueCampaignPanelPos() + new Vector2(0 * FixX, 60 * FixY);
            m_btnBackToMainMenu.Entity.CenterPos = GetContinueCampaignPanelPos() + new Vector2(-175 * FixX, 183 * FixY);
        }
    }

    /// <summary>
    /// The order of the per-frame steps matters. MovePanel runs before UpdateContinueCampaignPanel,
    /// so the campaign panel's placement of the menu panel takes precedence. The overlays are
    /// updated after the buttons they follow have been moved.
    /// </summary>
    public override void UpdateWorld(World world, float fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);

        // This is logged on every frame in which the campaign button is in its Normal transition
        // state.
        if (m_btnCampaign.TransitionState == Button.ETransitionState.Normal)
        {
            Game.LogCohortEvent(ECohortEvent.OrderMainMenu, " OrderMainMenu");
        }
        
        m_slowBackgroundMover.SlowlyMoveBackground(m_spriteBackground, fDeltaTime);
        MovePanel(fDeltaTime);
        UpdateContinueCampaignPanel(fDeltaTime);
        UpdateLimitedQuickDuelSprite(fDeltaTime);
        UpdateLimitedContinueSprite(fDeltaTime);

        // The loading text exists only after ShowLoadingScreen, and its alpha tracks the fade's
        // visual phase.
        if (m_textLoading != null)
        {
            m_textLoading.Alpha = m_fade.VisualPhase.Value;
        }
    }
}
