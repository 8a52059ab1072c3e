using System;
using System.Collections.Generic;
using UnityEngine;

public class BuyPremium : Stage
{
	public	Texture2D	m_texPureWhite;
	public	Texture2D	m_texBackground;
	public	Texture2D	m_texTitle;				// image with the text "Orderians"
	public	Texture2D	m_texPanelForButtons;	// texture behind the [Main Menu] and [Play] buttons
	public	Texture2D	m_texBtnLater;			// "Later" button image
	public	Texture2D	m_texBtnPayPal;			// "Buy via PayPal" button image
	public	Texture2D[]	m_texAllFeatures;		// features of the premium version

	public	AudioClip	m_sndMenuClick;

	protected	RelatedButtons			m_relatedButtons;
	
	protected	Fade					m_fade;
	protected	Button					m_btnLater;
	protected	Button					m_btnPayPal;
	protected	TitleSprite				m_titleSprite;	// "Orderians" text next to temple
	protected	AvailableFeatureImages	m_availableFeatureImages;
	protected	List<FeatureImage>		m_allFeatureImages;
	protected	float					m_fAutoScrollSpeed;	// is calculated automatically until the user scrolls manually
	protected	bool					m_bManualScroll;
	protected	float					m_fLastManualScrollPosX;
	protected	float					m_fManualHorisontalScroll;	// also updated, rather than calculated on each Update()
	protected	bool					m_bReturnToChooseSide;

	#region Init
	
	public BuyPremium()
	{
		
	}

	public override void AddGUITextures(TextureManager manager)
	{
		// WhiteTexture is set as well as registered, so the plain white texture has to be assigned
		// here along with the others.
		manager.WhiteTexture = m_texPureWhite;
		manager.AddGUITexture(m_texPureWhite);			
		manager.AddGUITexture(m_texBackground);
		manager.AddGUITexture(m_texTitle);
		manager.AddGUITexture(m_texPanelForButtons);
		manager.AddGUITexture(m_texBtnLater);
		manager.AddGUITexture(m_texBtnPayPal);
		// Every feature texture is registered, because any of them may be shown by a scrolling
		// feature image.
		foreach(Texture2D tex in m_texAllFeatures)

			manager.AddGUITexture(tex);
	}

	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);

		// background
		Sprite2D spr = world.Sprites.Create();
		spr.Texture = m_texBackground;
		spr.ResizeToFullScreen();
		spr.Depth = (int)ChooseSide.EDepth.D01_Background;
	
		
		
		// title "Orderians"
		m_titleSprite = new TitleSprite();
		m_titleSprite.Create(world, m_texTitle);
		
		// panel behind the buttons
		Sprite2D sprPanel = world.Sprites.Create();
		sprPanel.Texture = m_texPanelForButtons;
		sprPanel.ResizeToTextureFix();
		// The centre sits half the panel's height above the bottom edge, so the panel lies flush
		// with the bottom of the screen.
		sprPanel.CenterPos = new Vector2(Screen.width/2, Screen.height-sprPanel.Height/2);
		sprPanel.Depth = (int)ChooseSide.EDepth.D11_Dialog;
		
		// "later" button
		Sprite2D	sprBtnLater = world.Sprites.Create();
		sprBtnLater.Texture = m_texBtnLater;
		sprBtnLater.ResizeToTextureFix();
		sprBtnLater.Depth = (int)ChooseSide.EDepth.D12_Buttons;
		// Positions are reference-layout coordinates scaled by FixX and FixY to the real screen.
		sprBtnLater.CenterPos = new Vector2(533*FixX,442*FixY);

		m_btnLater = ButtonFactory.CreateMainMenuButton(sprBtnLater);
		m_btnLater.OnClickEvent += OnLaterSelected;


		// "paypal" button - appears with delay
		Sprite2D	sprBtnPayPal = world.Sprites.Create();
		sprBtnPayPal.Texture = m_texBtnPayPal;
		sprBtnPayPal.ResizeToTextureFix();
		sprBtnPayPal.Depth = (int)ChooseSide.EDepth.D12_Buttons;
		sprBtnPayPal.CenterPos = new Vector2(318*FixX,442*FixY);
		sprBtnPayPal.Alpha = 0f;	// initially invisible

		m_btnPayPal = ButtonFactory.CreateMainMenuButton(sprBtnPayPal);
		m_btnPayPal.OnClickEvent += OnPayPalSelected;

		m_btnPayPal.DelayBeforeAppearing = Global.Consts.UI.Button.DelayBeforeAppearing.PayPalButton;
		// The initial state also has alpha 0, so the button stays invisible until
		// DelayBeforeAppearing has passed.
		m_btnPayPal.State(Button.EStableState.Initial).Alpha = 0.0f;

		
		m_relatedButtons = new RelatedButtons(this.Game.Stylus);
		m_relatedButtons.Add(m_btnLater);
		m_relatedButtons.Add(m_btnPayPal);
		this.UpdateEvent += m_relatedButtons.Update;







		m_availableFeatureImages = new AvailableFeatureImages(m_texAllFeatures);
		int nImageCount = Global.Consts.UI.BuyPremium.FeatureImagesOnScreenCount;
		m_allFeatureImages = new List<FeatureImage>(nImageCount);
		for(int i=0; i<nImageCount; i++)
		{
			// phase!=0 so no two images begin from the same position
			float fPhase = (1.0f + i*2.0f) / (nImageCount*2);
			FeatureImage img = new FeatureImage(world, new Phase(fPhase), m_availableFeatureImages);
			m_allFeatureImages.Add(img);
		}


		
		Rectangle2D	rect = world.Rectangles.Create();
		rect.ResizeToFullScreen();
		rect.Alpha = 0f;
		rect.Depth = (int)ChooseSide.EDepth.D16_Fade;
		m_fade = new Fade(rect);
		m_fade.FinishedEvent += OnFadeFinished;
		this.UpdateEvent += m_fade.Update;


		
		
		// autoscroll speed is initially the default speed, in a random direction
		m_fAutoScrollSpeed = (UnityEngine.Random.value<0.5f) ?	-Global.Consts.UI.BuyPremium.DefaultImageScrollSpeed :
			 													Global.Consts.UI.BuyPremium.DefaultImageScrollSpeed;
		
		// This fade-in also raises FinishedEvent, but OnFadeFinished ignores it while
		// m_bReturnToChooseSide is false.
		m_fade.StartFading(this.Game.SharedState.Side, Fade.Type.FadeIn);
	}
	
	#endregion
	#region OnFade
	
	protected void OnFadeFinished(object sender, EventArgs e)
	{
		// Only a fade-out started by Later or ConfirmPurchase sets this flag, so the level changes
		// only once that fade-out ends.
		if(m_bReturnToChooseSide)
		{
			Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad; 
			Game.SharedState.NextStageName="ChooseSide";
			Application.LoadLevel("ChooseSide");

		}		
	}

	
	#endregion
	#region Actions
	
	public void ClickLaterButton()
	{
		// The click goes through m_relatedButtons rather than calling OnLaterSelected directly.
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnLater);
	}

	#endregion
	#region Handling входящих events
	
	protected void OnLaterSelected(object sender, EventArgs e)
	{
		this.Game.SoundSource.PlayOneShot(m_sndMenuClick);
		m_bReturnToChooseSide=true;
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
	}
	
	
	protected void OnPayPalSelected(object sender, EventArgs e)
	{
		this.Game.SoundSource.PlayOneShot(m_sndMenuClick);
		this.Game.PayViaPayPal();
		// The stage stays open after PayPal, and the buttons are reset so they can be pressed
		// again.
		m_relatedButtons.Reset();
	}
	
	public void ConfirmPurchase(string strMessage)
	{
		m_bReturnToChooseSide=true;
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		this.Game.SetGameVersionPremium();
	}
	
	#endregion
		
 
	#region Images
	
	protected void UpdateAutoScrollSpeed(float fDeltaTime)
	{
		// A drag can only start inside the 120–380 reference band. Once it has started, it
		// continues anywhere while the stylus is down.
		if(		this.Game.Stylus.IsDown
			&&	(	m_bManualScroll 
				||	(this.Game.Stylus.PosY < 380*FixY && this.Game.Stylus.PosY > 120*FixY)	// on the images area
				))// start or continue manual scroll
		{
			if(m_bManualScroll)
			{	// manual scroll is active - remember how much it scrolled since previous Update();
				// The distance is in reference units, so it matches the auto-scroll units.
				m_fManualHorisontalScroll = (this.Game.Stylus.PosX-m_fLastManualScrollPosX)/FixX;
			}
			else
			{	// start new manual scroll
				// The first frame of a drag has no previous position, so it scrolls nothing.
				m_fManualHorisontalScroll = 0;
				m_bManualScroll = true;					
			}
			m_fLastManualScrollPosX = this.Game.Stylus.PosX;
			
			// This guard avoids dividing by a zero frame time.
			if(fDeltaTime>0)
			{	// ManualScroll - но всё равно AutoSpeed обновляется, на случай если manual scroll закончился
				// This is 60/40 smoothing. For example, speed 100 and 5 units dragged in 0.02 s
				// (250/s) gives 60 + 100 = 160.
				m_fAutoScrollSpeed = m_fAutoScrollSpeed*0.6f + m_fManualHorisontalScroll/fDeltaTime*0.4f;	// remember speed for AutoScroll in future
			}
		}
		else
		{	// no manual scroll
			m_bManualScroll = false;
			m_fManualHorisontalScroll = 0f;
			
			
			
			
			// <-- MOVES AUTO
			float	fAbsSpeed;
			// Mathf.Sign of 0 is 1, so a stopped scroll resumes in the positive direction.
			float	fSign = Mathf.Sign(m_fAutoScrollSpeed);
			float	fAbs = Mathf.Abs(m_fAutoScrollSpeed);	// images are being slowed down
			if(fAbs > Global.Consts.UI.BuyPremium.DefaultImageScrollSpeed)
			{
				// A fast fling decays each frame but is clamped so it never drops below the
				// default. For example, 2000 becomes 2000*0.99/1.1 = 1800.
				fAbsSpeed = Mathf.Max(fAbs*0.99f/(1.0f+fAbs/20000.0f), Global.Consts.UI.BuyPremium.DefaultImageScrollSpeed);
			}
			else
			{	// speed up to default speed
				// Each call closes 5% of the gap to the default per frame, not per second.
				fAbsSpeed = fAbs*0.95f + Global.Consts.UI.BuyPremium.DefaultImageScrollSpeed*0.05f;					
			}

			
			m_fAutoScrollSpeed = fSign * fAbsSpeed;
			// ->
		}

	}
	
	
	public override void UpdateWorld(World world, float fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);
		m_titleSprite.Update(fDeltaTime);
		
		
		
		// images scrolling
		UpdateAutoScrollSpeed(fDeltaTime);
		// A manual drag is already a distance; the auto speed is per second, so it is multiplied
		// by the frame time.
		float	fScrollDistance = m_bManualScroll  ?  m_fManualHorisontalScroll  :  m_fAutoScrollSpeed*fDeltaTime;
		foreach(FeatureImage feature in m_allFeatureImages)
		{
			feature.Update(fScrollDistance, fDeltaTime);
		}
	}
	
	#endregion
	
}
