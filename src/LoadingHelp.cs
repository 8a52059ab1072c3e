/*
 * A loading screen stage. It registers its white and font textures with the texture manager, then
 * in SetupWorld starts the loading music, shows a side-specific help picture across the full
 * screen, places a "Loading..." label near the lower right, and fades in a full-screen rectangle.
 * AddGUITextures must run before SetupWorld, because the help picture is loaded through the
 * manager it stores. When the fade reports it has finished, the handler picks the next gameplay
 * stage and story map from the shared side and map number, then loads that level.
 */
using System;
using UnityEngine;

public class LoadingHelp : Stage
{
    /// <summary>
    /// Named draw layers, cast to int for Depth; only Background, AboveTop and Fade are used here.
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
        MAX,
    }

	public Texture2D m_texPureWhite;
	public TextAsset m_fontAsset;
	public Texture2D m_texFont;
	public AudioClip m_musicLoading;

	/// <summary>
	/// Stored by AddGUITextures so that SetupWorld can load the help texture through it.
	/// </summary>
	protected TextureManager m_textureManager;

	//************************************
	//以下給 tip
	protected Sprite2D m_background;
	/// <summary>
	/// Created and loaded once, then reused if SetupWorld runs again on this instance.
	/// </summary>
	protected AngelFont m_font;
	protected Text m_textLoading;

    protected Fade m_fade;

	public override void AddGUITextures( TextureManager manager )
	{
		m_textureManager = manager;
		manager.WhiteTexture = m_texPureWhite;
		manager.AddGUITexture( m_texPureWhite );
        manager.AddGUITexture(m_texFont);
	}

	public override void SetupWorld( World world )
	{
		base.SetupWorld( world );

        //***********************************************
        if( Game.MusicSource.clip != m_musicLoading)
        {
            // The clip is replaced and played only when it differs, so a loading track that is
            // already playing isn't restarted.
            Game.MusicSource.clip = m_musicLoading;
            Game.MusicSource.Play();
        }

        //***********************************************
        //loading background
        Sprite2D help = world.Sprites.Create();
        // The path is the side's enum name followed by "1"; a side named Chaos gives
        // "Help/Chaos1".
        string strSprite = "Help/" + Game.SharedState.Side.ToString() + "1";
        help.Texture = Global.Helper.LoadRGBTextureFromResources(m_textureManager, strSprite);
        help.ResizeToFullScreen();
        help.Depth = (int)EDepth.D01_Background;
        
		//***********************************************
		//loading text
        if (m_font == null)
        {
            m_font = new AngelFont();
            m_font.Load(m_fontAsset);
        }
        m_textLoading = world.Texts.Create();
        m_textLoading.Font = m_font;
        m_textLoading.Texture = m_texFont;
        m_textLoading.Value = "Loading...";
        m_textLoading.ResizeToFitTextFix();
        // The center sits three quarters of a label width in from the right edge and one label
        // height up from the bottom. A 200x40 label on a 1280x720 screen is centered at (1130,
        // 680).
        m_textLoading.CenterPos = new Vector2(Screen.width - m_textLoading.Width * 0.75f, Screen.height - m_textLoading.Height * 1.0f);
        m_textLoading.Colour = Global.Consts.UI.FontColour.FaithResForOrder;
        m_textLoading.Depth = (int)EDepth.D15_AboveTop;
        m_textLoading.Scale = 1.0f;

        //***********************************************
        //fade
        {
            Rectangle2D rect = world.Rectangles.Create();
            rect.ResizeToFullScreen();
            // Starts fully transparent; the fade changes its alpha over time.
            rect.Alpha = 0.0f;
            rect.Depth = (int)EDepth.D16_Fade;

            m_fade = new Fade(rect);
            m_fade.FinishedEvent += OnFadeFinished;

            //更新
            UpdateEvent += m_fade.Update;

            m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
        }
	}

    private void OnFadeFinished(object sender, EventArgs e)
    {
        ////需等待前一個 Level 被毀，才能載入新的 Level
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXDashboardPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.OSXWebPlayer || 
            Application.platform == RuntimePlatform.WindowsWebPlayer)
        {
            // On these desktop and web platforms, the main thread is blocked for 2000 ms before
            // the next level loads.
            System.Threading.Thread.Sleep(2000);
        }

        // Any side other than Chaos takes the Order branch. For example, map number 3 on Chaos
        // loads "StoryChaosMap3" with next stage "GameplayChaos".
        if (Game.SharedState.Side == ESide.Chaos)
        {
            Game.SharedState.NextStageName = "GameplayChaos";
            Application.LoadLevel("StoryChaosMap" + Game.SharedState.MapNumber.ToString());
        }
        else
        {
            Game.SharedState.NextStageName = "GameplayOrder";
            Application.LoadLevel("StoryOrderMap" + Game.SharedState.MapNumber.ToString());
        }
    }
}
