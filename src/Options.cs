/*
 * Runs the options screen as a Stage, with sliders for music volume, sound volume and brightness
 * that write straight into Game.SharedState and apply each change at once. AddGUITextures must run
 * before SetupWorld, because it builds the composited background texture that SetupWorld puts on
 * the full-screen sprite. SetupWorld lays out the sprites, three sliders, a back button and a fade
 * rectangle, and subscribes their Update methods to UpdateEvent. Leaving is two steps: a click
 * starts a fade-out, and when the fade finishes, OnFadeFinished asks the button group to raise its
 * manual action event; BackButtonAction, subscribed to the button's ManualActionEvent, saves state
 * and switches stage.
 */
using UnityEngine;

public class Options : Stage {
	#region ResourceRefs
	public Texture2D m_texPureWhite;
	public Texture2D m_texHeader;
	public Texture2D m_texBackground;
	/// <summary>
	/// Built at runtime by CreateBackgroundWithHole; it stays null until AddGUITextures has run.
	/// </summary>
	protected Texture2D m_texBackgroundWithHole;
	public Texture2D m_texBtnBack;
	public Texture2D m_texBar;
	public Texture2D m_texFrameBorder;
	public Texture2D m_texBrightness;
	public Texture2D m_texMusic;
	public Texture2D m_texSounds;
	public Texture2D m_texSlider;
	public TextAsset m_resourceFontAsset;
	public Texture2D m_texResourceFont;
	public TextAsset m_mainFontAsset;
	public Texture2D m_texMainFont;
	
	public AudioClip m_sndMenuClick;
	public AudioClip[] m_sndTestSamples;
	#endregion
	
	#region ComponentRefs
	protected RelatedButtons m_relatedButtons;
	protected Button m_btnBack;
	protected Fade m_fade;
	
	protected TitleSprite m_titleSprite;
	#endregion
	
	#region Fonts
	protected AngelFont m_resourceFont;
	protected AngelFont m_mainFont;
	#endregion
	
	protected Sprite2D m_spriteBackground;
	
	/// <summary>
	/// Layer values cast to int for the Depth of sprites and rectangles; this screen uses D01, D04,
	/// D12 and D16. Note that D18_Last is 19 and MAX is 20.
	/// </summary>
	public enum EDepth {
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
	/// Copies every background pixel and then overwrites one rectangle with the frame border's
	/// pixels, with no blending (alpha is copied too). The rectangle is centred vertically and
	/// centred horizontally at 79.2% of the width. Example: a 1024x512 background and a 200x100
	/// border give startX = floor(811.008 - 100) = 711 and startY = 256 - 50 = 206. Nothing checks
	/// bounds, so the border's width may be at most about 41.6% of the background's width, or
	/// writes run past the row or the array.
	/// </summary>
	protected Texture2D CreateBackgroundWithHole()
	{
		m_texBackgroundWithHole = new Texture2D(
			m_texBackground.width,
			m_texBackground.height,
			TextureFormat.ARGB32, 
			false);
		
		// Both textures must be CPU-readable for GetPixels32; the arrays are row-major with
		// width-long rows.
		Color32[] data = m_texBackground.GetPixels32();
		Color32[] border = m_texFrameBorder.GetPixels32();

        int startX = Mathf.FloorToInt(m_texBackground.width * 0.792f - m_texFrameBorder.width * 0.5f);
        int startY = Mathf.FloorToInt(m_texBackground.height * 0.5f - m_texFrameBorder.height * 0.5f);

        for (int y = 0; y < m_texFrameBorder.height; ++y)
	    {
            for (int x = 0; x < m_texFrameBorder.width; ++x)
			{
                // The destination index shifts each border pixel by (startX, startY) inside the
                // background's row stride, while the source uses the border's own width as its
                // stride.
                data[((y + startY) * m_texBackground.width) + (x + startX)] = border[(y * m_texFrameBorder.width) + x];
			}
	    }
		
		m_texBackgroundWithHole.SetPixels32(data);
		// Apply uploads the edited pixel array; without it the new texture would not show the
		// pasted border.
		m_texBackgroundWithHole.Apply();
		
		return m_texBackgroundWithHole;
	}
	
	/// <summary>
	/// Creates the composited background first so it can be registered with the other GUI textures.
	/// m_texBar is the only texture checked for null, and only the Order layout draws bars.
	/// </summary>
	public override void AddGUITextures(TextureManager manager)
	{
		m_texBackgroundWithHole = CreateBackgroundWithHole();
		
		manager.WhiteTexture = m_texPureWhite;
		manager.AddGUITexture(m_texPureWhite);
		
		manager.AddGUITexture(m_texHeader);
		manager.AddGUITexture(m_texBackgroundWithHole);
		manager.AddGUITexture(m_texBtnBack);
		
		if (m_texBar != null)
			manager.AddGUITexture(m_texBar);
		
		manager.AddGUITexture(m_texResourceFont);
		manager.AddGUITexture(m_texMainFont);
		manager.AddGUITexture(m_texBrightness);
		manager.AddGUITexture(m_texMusic);
		manager.AddGUITexture(m_texSounds);
		manager.AddGUITexture(m_texSlider);
	}
	
	/// <summary>
	/// Finds both cameras by object name, so renaming either object makes this throw. With the main
	/// camera on, the GUI camera clears nothing and draws over the 3D view; with it off, the GUI
	/// camera clears depth only.
	/// </summary>
	protected void SetMainCameraEnabled(bool bMainCameraEnabled)
	{
		GameObject goMainCamera = GameObject.Find("Main Camera");
		Camera mainCamera = goMainCamera.GetComponent<Camera>();
		mainCamera.enabled = bMainCameraEnabled;	
		GameObject goGUICamera = GameObject.Find("GUI Camera");
		Camera guiCamera = goGUICamera.GetComponent<Camera>();
		guiCamera.clearFlags = bMainCameraEnabled ? CameraClearFlags.Nothing : CameraClearFlags.Depth;
	}
	
	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);
				
		// The fonts are cached in fields, so re-entering this stage does not reload them.
		if (m_resourceFont == null)
		{
			m_resourceFont = new AngelFont();
			m_resourceFont.Load(m_resourceFontAsset);
		}
		if (m_mainFont == null)
		{
			m_mainFont = new AngelFont();
			m_mainFont.Load(m_mainFontAsset);
		}

		SetMainCameraEnabled(true);

		m_spriteBackground = world.Sprites.Create();
		m_spriteBackground.Texture = m_texBackgroundWithHole;
		// ResizeToFullScreen is followed by an explicit 900x480 size scaled by FixX/FixY, which
		// overrides the full-screen size.
		m_spriteBackground.ResizeToFullScreen();
		m_spriteBackground.Width = 900f * Stage.FixX;
		m_spriteBackground.Height = 480f * Stage.FixY;
		
		m_spriteBackground.Depth = (int)EDepth.D01_Background;
				
		m_titleSprite = new TitleSprite();
		m_titleSprite.Create(world, m_texHeader);
		
		// The Order layout puts bars at 27.5%, 47.5% and 67.5% of screen height, each with an icon
		// to its left. Each slider runs 15.5% of the screen width either side of its bar's centre.
		if (Game.SharedState.Side == ESide.Order)
		{
			float barYDistance = 7.50f * Stage.FixY;
			
			Sprite2D barMusic = world.Sprites.Create();
			barMusic.Texture = m_texBar;
			barMusic.ResizeToTextureFix();
			barMusic.CenterPos = new Vector2(Screen.width * 0.5f, Screen.height * 0.275f);
			barMusic.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D spriteMusic = world.Sprites.Create();
			spriteMusic.Texture = m_texMusic;
			spriteMusic.ResizeToTextureFix();
			// The offset -(barWidth + iconWidth)/2 makes the icon's right edge touch the bar's
			// left edge. It is also lowered or raised by barYDistance.
			spriteMusic.CenterPos = barMusic.CenterPos + new Vector2(-(barMusic.Width + spriteMusic.Width) * 0.5f, barYDistance);
			spriteMusic.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D barSound = world.Sprites.Create();
			barSound.Texture = m_texBar;
			barSound.ResizeToTextureFix();
			barSound.CenterPos = new Vector2(Screen.width * 0.5f, Screen.height * 0.475f);
			barSound.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D spriteSound = world.Sprites.Create();
			spriteSound.Texture = m_texSounds;
			spriteSound.ResizeToTextureFix();
			spriteSound.CenterPos = barSound.CenterPos + new Vector2(-(barSound.Width + spriteSound.Width) * 0.5f, barYDistance);
			spriteSound.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D barBrightness = world.Sprites.Create();
			barBrightness.Texture = m_texBar;
			barBrightness.ResizeToTextureFix();
			barBrightness.CenterPos = new Vector2(Screen.width * 0.5f, Screen.height * 0.675f);
			barBrightness.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D spriteBrightness = world.Sprites.Create();
			spriteBrightness.Texture = m_texBrightness;
			spriteBrightness.ResizeToTextureFix();
			spriteBrightness.CenterPos = barBrightness.CenterPos + new Vector2(-(barBrightness.Width + spriteBrightness.Width) * 0.5f, barYDistance);
			spriteBrightness.Depth = (int)EDepth.D04_LowestPanel;
			
			Slider sliderMusic = new Slider();
			sliderMusic.Init(
				Game.Stylus, world,
				m_texSlider, m_resourceFont, m_texResourceFont,
				barMusic.CenterPos + new Vector2(-Screen.width * 0.155f, Screen.height * 0.025f),
				barMusic.CenterPos + new Vector2(Screen.width * 0.155f, Screen.height * 0.025f));
			// Sliders are held in no field; the UpdateEvent and OnValueChangedEvent subscriptions
			// are what tie them to this stage.
			UpdateEvent += sliderMusic.Update;
			// Stored volumes in 0..1 map to slider steps: 0.75 floors to 7, and the handler writes
			// 7 back as 0.7.
			sliderMusic.CurrentValue = Mathf.FloorToInt(Game.SharedState.MusicVolume * 10);
			sliderMusic.OnValueChangedEvent += sliderMusic_OnValueChangedEvent;
			
			Slider sliderSound = new Slider();
			sliderSound.Init(
				Game.Stylus, world,
				m_texSlider, m_resourceFont, m_texResourceFont,
				barSound.CenterPos + new Vector2(-Screen.width * 0.155f, Screen.height * 0.025f),
				barSound.CenterPos + new Vector2(Screen.width * 0.155f, Screen.height * 0.025f));
			UpdateEvent += sliderSound.Update;
			sliderSound.CurrentValue = Mathf.FloorToInt(Game.SharedState.SoundVolume * 10);
			sliderSound.OnValueChangedEvent += sliderSound_OnValueChangedEvent;
			
			Slider sliderBrightness = new Slider();
			sliderBrightness.Init(
				Game.Stylus, world,
				m_texSlider, m_resourceFont, m_texResourceFont,
				barBrightness.CenterPos + new Vector2(-Screen.width * 0.155f, Screen.height * 0.025f),
				barBrightness.CenterPos + new Vector2(Screen.width * 0.155f, Screen.height * 0.025f));
			UpdateEvent += sliderBrightness.Update;
			sliderBrightness.CurrentValue = Mathf.FloorToInt(Game.SharedState.Brightness * 10);
			sliderBrightness.OnValueChangedEvent += sliderBrightness_OnValueChangedEvent;
		}
		else
		{			
			// Without bars, the icons sit at 35% of the screen width, and each slider runs from
			// just beside its icon to the right using per-row tuned offsets.
			Sprite2D spriteMusic = world.Sprites.Create();
			spriteMusic.Texture = m_texMusic;
			spriteMusic.ResizeToTextureFix();
			spriteMusic.CenterPos = new Vector2(Screen.width * 0.35f, Screen.height * 0.275f);
			spriteMusic.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D spriteSound = world.Sprites.Create();
			spriteSound.Texture = m_texSounds;
			spriteSound.ResizeToTextureFix();
			spriteSound.CenterPos = new Vector2(Screen.width * 0.35f, Screen.height * 0.475f);
			spriteSound.Depth = (int)EDepth.D04_LowestPanel;
			
			Sprite2D spriteBrightness = world.Sprites.Create();
			spriteBrightness.Texture = m_texBrightness;
			spriteBrightness.ResizeToTextureFix();
			spriteBrightness.CenterPos = new Vector2(Screen.width * 0.35f, Screen.height * 0.675f);
			spriteBrightness.Depth = (int)EDepth.D04_LowestPanel;
			
			Slider sliderMusic = new Slider();
			sliderMusic.Init(
				Game.Stylus, world,
				m_texSlider, m_resourceFont, m_texResourceFont,
				spriteMusic.CenterPos + new Vector2(-Screen.width * 0.04f, Screen.height * 0.015f),
				spriteMusic.CenterPos + new Vector2(Screen.width * 0.27f, Screen.height * 0.015f));
			UpdateEvent += sliderMusic.Update;
			sliderMusic.CurrentValue = Mathf.FloorToInt(Game.SharedState.MusicVolume * 10);
			sliderMusic.OnValueChangedEvent += sliderMusic_OnValueChangedEvent;
			
			Slider sliderSound = new Slider();
			sliderSound.Init(
				Game.Stylus, world,
				m_texSlider, m_resourceFont, m_texResourceFont,
				spriteSound.CenterPos + new Vector2(-Screen.width * 0.038f, Screen.height * 0.015f),
				spriteSound.CenterPos + new Vector2(Screen.width * 0.28f, Screen.height * 0.015f));
			UpdateEvent += sliderSound.Update;
			sliderSound.CurrentValue = Mathf.FloorToInt(Game.SharedState.SoundVolume * 10);
			sliderSound.OnValueChangedEvent += sliderSound_OnValueChangedEvent;
			
			Slider sliderBrightness = new Slider();
			sliderBrightness.Init(
				Game.Stylus, world,
				m_texSlider, m_resourceFont, m_texResourceFont,
				spriteBrightness.CenterPos + new Vector2(-Screen.width * 0.005f, Screen.height * 0.015f),
				spriteBrightness.CenterPos + new Vector2(Screen.width * 0.3f, Screen.height * 0.015f));
			UpdateEvent += sliderBrightness.Update;
			// On this side the brightness slider is inverted, to match
			// sliderBrightness_OnValueChangedEvent. Example: a brightness of 0.3 shows as 7, and
			// moving to 7 writes 1 - 0.7 = 0.3.
			sliderBrightness.CurrentValue = Mathf.FloorToInt((1 - Game.SharedState.Brightness) * 10);
			sliderBrightness.OnValueChangedEvent += sliderBrightness_OnValueChangedEvent;
		}
		
		Sprite2D spriteBtnBack = world.Sprites.Create();
		spriteBtnBack.Texture = m_texBtnBack;
		spriteBtnBack.ResizeToTextureFixNoStretch();
		
		if (Game.SharedState.Side == ESide.Chaos)
		{
			spriteBtnBack.CenterPos = new Vector2(70.5f * Stage.FixX, 413.5f * Stage.FixY);
		}
		else
		{
			spriteBtnBack.CenterPos = new Vector2(70.5f * Stage.FixX, 413.5f * Stage.FixY);
		}
		spriteBtnBack.Depth = (int)EDepth.D12_Buttons;

		m_btnBack = ButtonFactory.CreateMainMenuButton(spriteBtnBack);
		m_btnBack.ManualActionEvent += BackButtonAction;
		// Shifts only the button's Initial-state X by 240 scaled units to the left of where the
		// sprite was placed.
		m_btnBack.State(Button.EStableState.Initial).PositionX -= 240f * Stage.FixX;
			
		// The group takes stylus input for its buttons; a click goes to OnButtonSelected rather
		// than straight to BackButtonAction.
		m_relatedButtons = new RelatedButtons(Game.Stylus);
		m_relatedButtons.Add(m_btnBack);
		m_relatedButtons.OnClickEvent += OnButtonSelected;
		m_relatedButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;		
		UpdateEvent += m_relatedButtons.Update;

		// A full-screen rectangle at D16, starting transparent, is drawn above every button layer;
		// Fade animates its alpha.
		Rectangle2D rectFader = world.Rectangles.Create();
		rectFader.ResizeToFullScreen();
		rectFader.Alpha = 0;
		rectFader.Depth = (int)EDepth.D16_Fade;
		m_fade = new Fade(rectFader);
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;
		
		// Lighting is set from the stored brightness before the fade-in, so the first visible
		// frame already matches the slider.
		UpdateLights();
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
	}
	
	protected void sliderMusic_OnValueChangedEvent(object sender, System.EventArgs e)
	{
		Slider slider = sender as Slider;
		
		Game.SharedState.MusicVolume = slider.CurrentValue / 10.0f;
		Game.MusicSource.volume = Game.SharedState.MusicVolume;
	}
	
	/// <summary>
	/// Besides storing the volume, plays a random test sample at the new level as audible feedback.
	/// </summary>
	protected void sliderSound_OnValueChangedEvent(object sender, System.EventArgs e)
	{
		Slider slider = sender as Slider;
		
		Game.SharedState.SoundVolume = slider.CurrentValue / 10.0f;
		Game.SoundSource.volume = Game.SharedState.SoundVolume;
		
		AudioClip clip = m_sndTestSamples[Global.Random.Range(0, m_sndTestSamples.Length)];
		Game.SoundSource.PlayOneShot(clip);
	}
	
	/// <summary>
	/// Blends the directional light and the ambient light from bluish colours towards white and
	/// mid-grey by Brightness. Color.Lerp clamps t to 0..1. Example: at 0.5 the light's red becomes
	/// 0.329 + 0.5 × 0.671 ≈ 0.665, and the ambient red becomes 0.133 + 0.5 × 0.367 ≈ 0.317.
	/// </summary>
	protected void UpdateLights()
	{
		GameObject goDirectionalLight = GameObject.Find("Directional Light");
		Light directionalLight = goDirectionalLight.GetComponent<Light>();
		bool chaos = (Game.SharedState.Side == ESide.Chaos);
		Color colorLightFrom = chaos ?
			new Color(0.32941177f, 0.56078434f, 0.7607843f) :
			new Color(0.32941177f, 0.56078434f, 0.7607843f);
		Color colorAmbientFrom = chaos ?
			new Color(0.13333334f, 0.16078432f, 0.5882353f) :
			new Color(0.13333334f, 0.16078432f, 0.5882353f);
		Color colorLightTo = new Color(1f, 1f, 1f);
		Color colorAmbientTo = new Color(0.5f, 0.5f, 0.5f);
		directionalLight.color = Color.Lerp(colorLightFrom, colorLightTo, Game.SharedState.Brightness);
		RenderSettings.ambientLight = Color.Lerp(colorAmbientFrom, colorAmbientTo, Game.SharedState.Brightness);
	}
	
	/// <summary>
	/// Keeps the side-dependent mapping that SetupWorld used for the initial slider value; the two
	/// must change together.
	/// </summary>
	protected void sliderBrightness_OnValueChangedEvent(object sender, System.EventArgs e)
	{
		Slider slider = sender as Slider;
		
		if (Game.SharedState.Side == ESide.Order)
		{
			Game.SharedState.Brightness = slider.CurrentValue / 10.0f;
		}
		else
		{
			Game.SharedState.Brightness = 1.0f - slider.CurrentValue / 10.0f;
		}

		UpdateLights();
	}
	
	/// <summary>
	/// Only starts the fade-out and the click sound; the stage switch waits for the fade to finish.
	/// </summary>
	protected void OnButtonSelected(object sender, System.EventArgs e)
	{
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		Game.SoundSource.PlayOneShot(m_sndMenuClick);
	}
	
	/// <summary>
	/// Goes through the button group rather than calling BackButtonAction, so an external trigger
	/// gets the same fade-out and click sound.
	/// </summary>
	public void ClickBackButton()
	{
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnBack);
	}
	
	/// <summary>
	/// Writes the shared state before switching, so the slider changes made here are persisted. It
	/// then turns off the main camera, which SetupWorld turned on.
	/// </summary>
	protected void BackButtonAction(object sender, System.EventArgs e)
	{
		Game.WriteSharedState();
		
		if (Game.SharedState.Side == ESide.Order)
		{
			Game.FindAndSwitchToStage("MainMenuOrder");
		}
		else
		{
			Game.FindAndSwitchToStage("MainMenuChaos");
		}
		
		SetMainCameraEnabled(false);
	}
	
	/// <summary>
	/// Fires after whichever fade just finished; the group decides which manual action runs.
	/// </summary>
	protected void OnFadeFinished(object sender, System.EventArgs e)
	{
		m_relatedButtons.RaiseManualActionEvent();
	}
	
	/// <summary>
	/// The title sprite is created outside UpdateEvent, so it is animated here after the base
	/// update.
	/// </summary>
	override public void UpdateWorld(World world, float fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);
		
		m_titleSprite.Update(fDeltaTime);
	}
}
