/*
 * Shows a full-screen loading overlay in the player's side colour, with a loading image and a Play
 * button. Init must be called before ShowNow, and Update must then run every frame. States move
 * from FadeIn to Active, when the button is created, and the click switches to FadeOut. At the end
 * of FadeOut the widgets are destroyed, the state returns to Idle and DoneShowingLoadingEvent
 * fires. A single Phase drives both fades, and the click handler also resumes the battle and
 * closes the pause menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoadingToPlay
{
    public enum EState
    {
        Idle,
        FadeIn,
        SwitchPages,
        Active,
        FadeOut
    };

    //Data
    protected EState m_eState;

    //Auxiliary
    protected TextureManager m_textureManager;
    
    //Object references
    protected Battle m_battle;
    protected World m_world;
    protected RelatedButtons m_relatedButtons;

    //Phases handle visibility of all groups
    protected Phase m_helpPhase;

    //GO active widgets
    protected Sprite2D m_spritePlay;
    protected Button m_btnPlay;

    //GO Decorations & others	
    protected Entity2D m_background;
    protected Entity2D m_loadingImage;	//This is the writting describing how to play the game

    //Rendering
    protected int m_nDepth;

    // Event
    private event EventHandler m_DoneShowingHelpEvent;
    /// <summary>
    /// Public name for the private event; handlers are called with this object as sender and null
    /// arguments.
    /// </summary>
    public event EventHandler DoneShowingLoadingEvent
    {
        add { m_DoneShowingHelpEvent += value; }
        remove { m_DoneShowingHelpEvent -= value; }
    }

	// Properties
	public EState State
	{
		get { return m_eState; }
		set { m_eState = value; }
	}

	public void RaiseDoneShowingLoadingEvent()
	{
		if (m_DoneShowingHelpEvent != null)
		{
			m_DoneShowingHelpEvent(this, null);
		}
	}

    public void Init(Battle match, World world, TextureManager textureManager, int nDepth)
    {
        m_nDepth = nDepth;

        m_battle = match;
        m_world = world;
        m_textureManager = textureManager;

        m_eState = EState.Idle;

        m_helpPhase = new Phase();

        m_relatedButtons = new RelatedButtons(m_battle.Game.Stylus);
    }

    /// <summary>
    /// The phase is set to 1 before Update(0), so the FadeIn branch runs once straight away and can
    /// show the button without waiting for a frame.
    /// </summary>
    public void ShowNow()
    {
        //Does not take a percentage, has its own pace
        m_background = m_world.Rectangles.Create();
		m_background.ResizeToFullScreen();
		m_background.Depth = m_nDepth;

		(m_background as Rectangle2D).Colour = m_battle.Game.SharedState.Side == ESide.Order ? Global.Consts.Fade.Colours.Order : Global.Consts.Fade.Colours.Chaos;
		m_background.Alpha = 1f; //Dark overlay

        m_loadingImage = m_world.Sprites.Create();
        (m_loadingImage as Sprite2D).Texture = m_battle.m_texLoading;
        (m_loadingImage as Sprite2D).ResizeToTextureFixNoStretch();
        m_loadingImage.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
        m_loadingImage.Depth = m_nDepth + 1;
		m_loadingImage.Alpha = 1f;
        m_eState = EState.FadeIn;
        m_helpPhase.Value = 1;
                
        Update(0);
    }

    protected void ShowButtons()
    {
        // The button is placed at x1, and its Initial state is set 240 scaled units further right
        // at x2.
        float offsetX = 710f*Stage.FixX;
        float x1 = offsetX;
        float x2 = x1 + 240f*Stage.FixX;

        m_spritePlay = m_world.Sprites.Create();
        m_spritePlay.Texture = m_battle.m_texBtnPlay;
        m_spritePlay.ResizeToTextureFixNoStretch();
        if (m_battle.Game.SharedState.Side == ESide.Order)
        {
            m_spritePlay.CenterPos = new Vector2(x1, 407.5f*Stage.FixY);
        } else {
            m_spritePlay.CenterPos = new Vector2(x1, 420.5f*Stage.FixY);
        }
        m_spritePlay.Depth = m_nDepth + 2;
        m_btnPlay = ButtonFactory.CreateMainMenuButton(m_spritePlay);
        m_btnPlay.OnClickEvent += OnButtonPlayClick;
        m_btnPlay.State(Button.EStableState.Initial).PositionX = x2;
        m_btnPlay.DelayBeforeAppearing = Global.Consts.UI.Button.DelayBeforeAppearing.LoadingToPlay;

        m_relatedButtons.Reset();
        m_relatedButtons.Add(m_btnPlay);

        //Update to set position
        m_relatedButtons.Update(this, new Stage.UpdateEventArgs(0f));
    }

    protected void HideButtons()
    {
        // The button is taken out of the related group before its sprite is destroyed, so later
        // group updates do not touch a destroyed sprite.
        m_relatedButtons.Remove(m_btnPlay);
        m_btnPlay = null;
        m_world.Sprites.Destroy(m_spritePlay);
        m_spritePlay = null;
    }

    /// <summary>
    /// Lets code trigger the same click path a user would, through the related-button group.
    /// </summary>
    public void ClickPlayButton()
    {
        m_relatedButtons.SafeRaiseOnClickEvent(m_btnPlay);
    }

    protected void OnButtonPlayClick(object sender, EventArgs e)
    {
        m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndMenuClick);

        // Setting the phase back to 0 makes the FadeOut branch count up from the start over
        // FadeOutTime.
        m_eState = EState.FadeOut;

        m_helpPhase.Value = 0;

        m_battle.ResumeGame();

        m_battle.BattleGUI.PauseMenuPhase.Value = 0f;
		m_battle.Game.LogCohortEvent(ECohortEvent.ClickPlayBasicTutorial, " ClickPlayBasicTutorial");
    }

    protected void OnFinishedFadeIn()
    {
        m_eState = EState.Active;

        ShowButtons();
    }

    public void Update(float fDeltaTime)
    {
        // Idle and SwitchPages have no branch, so Update does nothing in those states.
        switch (m_eState)
        {
        case EState.FadeIn:

            m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Help.FadeInTime);
            m_background.Alpha = m_helpPhase.Value;

            if ( m_helpPhase.IsAtMax() )
            {
                OnFinishedFadeIn();
            }
            break;

		case EState.FadeOut:

            m_helpPhase.Increment(fDeltaTime, Global.Consts.Battle.Help.FadeOutTime);
			m_background.Alpha = m_helpPhase.InvValue;

			float fCurrentTime = m_helpPhase.InvValue, fPercentageLoadingImageFade = Global.Consts.Fade.LoadingScreen.ImageFadePercentage, fTimePercentage = 1f - fPercentageLoadingImageFade;

			// ImageFadePercentage splits InvValue into two bands. With 0.25 the threshold is 0.75:
			// at InvValue 0.9 the background stays opaque and the image alpha is 0.15 / 0.25 =
			// 0.6. At 0.3 the image is hidden and the background alpha is 0.3 / 0.75 = 0.4. The
			// image fades in the top band and the background in the rest.
			if (fCurrentTime > fTimePercentage)
			{
				m_background.Alpha = 1f;
				m_loadingImage.Alpha = (fCurrentTime - fTimePercentage) / fPercentageLoadingImageFade;
			}
			else
			{
				m_background.Alpha = fCurrentTime / fTimePercentage;
				m_loadingImage.Alpha = 0f;
			}

			m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
			// The group update sets the button's alpha first, and multiplying by InvValue then
			// fades it with the overlay.
			m_spritePlay.Alpha *= m_helpPhase.InvValue;

            if ( m_helpPhase.IsAtMax() )
            {
                // Goes back to Idle and destroys the widgets first, so handlers of the event see a
                // finished state and may show the overlay again.
                m_eState = EState.Idle;

                HideButtons();
                m_world.Rectangles.Destroy(m_background as Rectangle2D);
                m_background = null;
                m_world.Sprites.Destroy(m_loadingImage as Sprite2D);
                m_loadingImage = null;
                //Raise event when done fading out
                RaiseDoneShowingLoadingEvent();
            }
            break;

        case EState.Active:
            m_relatedButtons.Update(this, new Stage.UpdateEventArgs(fDeltaTime));
            break;
        }

    }

}
