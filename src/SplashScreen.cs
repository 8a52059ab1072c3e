/*
 * Splash stage that shows a full-screen picture under a black fade rectangle and moves on when the
 * fade finishes. In fade-in mode the rectangle starts opaque and fades in; when that ends it logs
 * a cohort event, stores the stage name in shared state and loads the named level. In fade-out
 * mode it waits until real time since startup passes m_minTimeBeforeFadeOut seconds, checked at
 * setup or each frame in UpdateWorld, then fades out and switches to the named stage. With
 * m_initAdMobAndPayPal set, setup also notifies a server, updates the game version, and sets up
 * ads for the Full version.
 */
using System;
using UnityEngine;

public class SplashScreen : Stage {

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

	public enum EType
	{
		OnlyFadeIn,
		OnlyFadeOut
	}

	public EType m_type;		
	public Texture2D m_texPureWhite;	
	public string m_strSplashScreenTexName;
	public string m_strStageName;
	public string m_strLevelName;
	public int m_minTimeBeforeFadeOut;
	public bool m_initAdMobAndPayPal = false;

	protected Texture2D m_texSplashScreen;
	protected Fade m_fade;
	/// <summary>
	/// Set when setup ran before the minimum time had passed; UpdateWorld then starts the fade-out
	/// once and clears it.
	/// </summary>
	protected bool m_fadeOutLater = false;

	public override void AddGUITextures(TextureManager manager)
	{
		manager.WhiteTexture = m_texPureWhite;

		manager.AddGUITexture(m_texPureWhite);
	}

	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);

		TextureManager manager = Game.FindTextureManager(this);

		m_texSplashScreen = Global.Helper.LoadRGBTextureFromResources(manager,m_strSplashScreenTexName);

		Sprite2D sprWorld = Game.World.Sprites.Create();
		sprWorld.Texture = m_texSplashScreen;
		sprWorld.ResizeToFullScreen();
		sprWorld.Depth = (int)EDepth.D08_Middle;

		Rectangle2D rectFade = world.Rectangles.Create();
		rectFade.ResizeToFullScreen();
		rectFade.Colour = Color.black;
		rectFade.Depth = (int)EDepth.D16_Fade;
		m_fade = new Fade(rectFade);
		m_fade.FinishedEvent += OnFadeFinished;
		// The fade only advances while subscribed here, since the base SetupWorld has just removed
		// all earlier update handlers.
		UpdateEvent += m_fade.Update;
		if (m_type == EType.OnlyFadeIn)
		{
			rectFade.Alpha = 1.0f;
			m_fade.StartFading(ESide.Neutral,Fade.Type.FadeIn,Global.Consts.Fade.FadeInTime.SplashScreen);
		}
		else if(Time.realtimeSinceStartup > m_minTimeBeforeFadeOut)
		{
			rectFade.Alpha = 0.0f;
			m_fade.StartFading(ESide.Neutral,Fade.Type.FadeOut,Global.Consts.Fade.FadeOutTime.SplashScreen);
		}
		else
		{
			rectFade.Alpha = 0.0f;
			m_fadeOutLater = true;
		}

		if(true == m_initAdMobAndPayPal)
		{
			Game.NotifyEvvorixServer();

			Game.UpdateGameVersion();
			if(EGameVersionType.Full == Game.SharedState.GameVersionType)
			{
				Game.SetupAds();
			}
		}
	}

	private void OnFadeFinished(object sender,System.EventArgs e)
	{
		if (m_type == EType.OnlyFadeIn)
		{
			if (string.Equals(m_strLevelName,"EQLogo",StringComparison.OrdinalIgnoreCase))
				Game.LogCohortEvent(ECohortEvent.MilaZoLogo, " OSLogo");
			else
				Game.LogCohortEvent(ECohortEvent.EquilibriumLogo, " EQLogo");

			Game.SharedState.NextStageName = m_strStageName;
			Application.LoadLevel(m_strLevelName);
		}
		else
		{
   			Game.FindAndSwitchToStage(m_strStageName);
		}
	}

	public override void UpdateWorld(World world,float fDeltaTime)
	{
		base.UpdateWorld(world,fDeltaTime);

		if(m_fadeOutLater)
		{
			if(Time.realtimeSinceStartup > m_minTimeBeforeFadeOut)
			{
				m_fade.StartFading(ESide.Neutral,Fade.Type.FadeOut,Global.Consts.Fade.FadeOutTime.SplashScreen);
				m_fadeOutLater = false;
			}
		}
	}
}
