using System;
using System.Collections.Generic;
using UnityEngine;
using Global;

public class ChooseSide : Stage
{
	/// <summary>
	/// The depths used in this page.
	/// </summary>
	public enum EDepth
	{
	    /// <summary>
	    /// Each depth is one above the previous, so declaration order is stacking order and higher
	    /// values draw on top. Inserting an entry shifts every later value.
	    /// </summary>
	    D00_Default = 0,            // Default depth

	    D01_Background = D00_Default + 1, // Depth used for the different backgrounds

	    D02_ProgressBarFrame = D01_Background + 1, // Depth used for the progress bar frame (the frame is displayed just
	                                              // in full version)
	    D03_ProgressBar = D02_ProgressBarFrame + 1, // Depth used for the progress bar

	    D04_LowestPanel = D03_ProgressBar + 1,      // Depth used a panel that will be mostly the lowest button.
	    D05_LowestButtons = D04_LowestPanel + 1,    // Depth used for the lower selecting buttons (episodes, statistics, etc.)
	    D06_LowestTextFrame = D05_LowestButtons + 1,// Depth used for the frame of texts in the lowest buttons.
	    D07_LowestText = D06_LowestTextFrame + 1,   // Depth used for the text in the lowest buttons

	    D08_Middle = D07_LowestText + 1,   // Depth used for upper side of the page, bellow dialogs.

	    D09_Tutorial = D08_Middle + 1,       // Depth used for the tutorial
	    D10_BellowDialog = D09_Tutorial + 1, // Depth used for the upper side of the page (just bellow dialogs)
	    D11_Dialog = D10_BellowDialog + 1,   // Depth for dialogs.
	    D12_Buttons = D11_Dialog + 1,        // Depth for far lower buttons (demon or order side selection,
	                                        // buy premium, etc.)
	    D13_AboveButtons = D12_Buttons + 1, // Depth used for objects which are bellow the upper panel, but above the
	                                        // buttons.                          
	    D14_Top = D13_AboveButtons + 1,      // Depth used for the upper panel (it indicates the episodes).
	    D15_AboveTop = D14_Top + 1,          // Depth used for stuffs which must be above the top panel.

	    D16_Fade = D15_AboveTop + 1,         // Depth used for the fade texture
	    D17_AboveFade = D16_Fade + 1,        // Depth used for everything that must be above fade texture
	    D18_Topmost = D17_AboveFade + 1,     // Depth used for mouse and anything which must be shown above everything 
	    D18_Last = D18_Topmost + 1,
	    MAX = D18_Last + 1,
	}

	/// <summary>
	/// The state to which this school should go when the fade has finished.
	/// </summary>
	protected enum ENextState
	{
		Unknown = 0,
	    MainMenu,
	    BuyPremium
	}

	/// <summary>
	/// Amplitude phase used in to move the buttons up and down.
	/// </summary>
	protected Phase			            m_AmplitudePhase = new Phase();
	/// <summary>
	/// The next state when the fade finishes.
	/// </summary>
	protected ENextState m_eNextState;
	// Buttons' cycle movement.
	protected Phase m_ChaosButtonAminPhase = new Phase();
	/// <summary>
	/// This is the only cycle phase built with an argument, which sets it apart from
	/// m_ChaosButtonAminPhase.
	/// </summary>
	protected Phase m_OrderButtonAminPhase = new Phase( 0.25f );

		// Public attributes
		public Texture2D   m_texPureWhite;
		public Texture2D   m_texBackground;
		public Texture2D   m_texBtnChaos;// The Chaos button towards a DEMON Character.
		public Texture2D   m_texBtnOrder;// The Order button towards a ANGEL Character.
		public Texture2D   m_texBtnChaosLocked;// The Chaos button towards a DEMON Character.
		public Texture2D   m_texBtnX;
		public Texture2D   m_texBtnPayPal;
		public Texture2D   m_texPremiumPage;
		
		public Texture2D	m_texLoadingOrder;// Text shown at the end, describing to choose Demon Character to fight with.
		public Texture2D   m_texLoadingChaos;// Text shown at the end, describing to choose Demon Character to fight with.
		public Texture2D	m_texFree; // Free tag
		public Texture2D	m_texPaid; // Paid tag

		public AudioClip				m_sndChooseSide; // When the stage starts.
		public AudioClip				m_sndChoosenChaos; // When the users select a Chaos side.
		public AudioClip				m_sndChoosenOrder; // When the users select an Order side.
		public AudioClip				m_sndMenuClick; // When the user click a button in the menu.
		public AudioClip				m_sndConfirmPurchase;// When the user confirms his purchase
		public AudioClip				m_musicChooseSide;// Background music.

		public Texture2D m_texFontChaos;	// Font file texture.
		public TextAsset m_fontAssetChaos;	// FMT file.

		public Texture2D m_texFontOrder;	// Font file texture.
		public TextAsset m_fontAssetOrder;	// FMT file.

		// Protected Attributes
		protected AngelFont				m_fontChaos = null;
		protected AngelFont				m_fontOrder = null;
		protected Text					m_textLoading = null;
		/// <summary>
		/// The related buttons manager for the faction buttons.
		/// </summary>
		protected RelatedButtons		m_relatedFactionButtons = null;
		/// <summary>
		/// Units in charge of controlling the other buttons which are interrelated (Like X and Accept buttons in the buy premium page).
		/// </summary>
		protected RelatedButtons m_relatedOtherButtons = null;
		protected Fade                  m_fade = null;
		protected Button				m_btnChaos = null;// Button for Demon.
		protected Button				m_btnOrder = null;// Button for Angel.
		protected Button				m_btnX = null; // Button in the buy premium page.
		protected Button				m_btnPayPal = null; // Buy button in the buy premium page.
		protected Sprite2D				m_spriteBackground = null;
		protected Sprite2D              m_spriteBuyPremiumPage = null;
		protected Sprite2D				m_spriteLoading = null;
		protected Sprite2D				m_spriteFree = null;
		protected Sprite2D				m_spritePaid = null;
		// True if the buy premium version page must appear.
		protected bool m_bShowBuyPremiumPage = false;
		

		/// <summary>
		/// The locked entities manager will control the buttons, and backgrounds so that all of them get locked when clicking on a button.
		/// </summary>
		protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();
		/// <summary>
		/// Phase controlling the appearance and disappearance of buy premium page.
		/// </summary>
		protected Phase m_buyPremiumPagePhase = new Phase();

		// Public properties
		public bool ShowBuyPremiumPage { get { return m_bShowBuyPremiumPage; } set { m_bShowBuyPremiumPage = value; } }

		/// <summary>
		/// The white texture is assigned to the manager and also registered with the other GUI
		/// textures.
		/// </summary>
		public override void AddGUITextures( TextureManager manager )
		{
			manager.WhiteTexture = m_texPureWhite;
			manager.AddGUITexture( m_texFontChaos );
			manager.AddGUITexture( m_texFontOrder );
			manager.AddGUITexture( m_texLoadingChaos );
			manager.AddGUITexture( m_texLoadingOrder );
			manager.AddGUITexture( m_texPureWhite );
			manager.AddGUITexture( m_texBackground );
			manager.AddGUITexture( m_texBtnChaos );
			manager.AddGUITexture( m_texBtnOrder );
			manager.AddGUITexture( m_texBtnChaosLocked );
			manager.AddGUITexture( m_texBtnX );
			manager.AddGUITexture( m_texBtnPayPal );
			manager.AddGUITexture( m_texPremiumPage );
			manager.AddGUITexture( m_texLoadingChaos );
			manager.AddGUITexture( m_texFree );
			manager.AddGUITexture( m_texPaid );
		}

		public override void SetupWorld( World world )
		{
            // The version is refreshed before it is read, so the premium checks below see the
            // current state.
            Game.UpdateGameVersion();
            bool bVersionIsPremium = Game.SharedState.GameVersionType == EGameVersionType.Premium;
	
			// Just updating saving the game seconds as expected in statistics
			base.SetupWorld( world );

			Game.MusicSource.clip = m_musicChooseSide;
			Game.MusicSource.Play();

			// Fonts are loaded only once. A later SetupWorld reuses them.
			if( m_fontChaos == null )
			{
				m_fontChaos = new AngelFont();
				m_fontChaos.Load( m_fontAssetChaos );
			}

			if( m_fontOrder == null )
			{
				m_fontOrder = new AngelFont();
				m_fontOrder.Load( m_fontAssetOrder );
			}

			m_spriteBackground = world.Sprites.Create();
			m_spriteBackground.Texture = m_texBackground;
			m_spriteBackground.ResizeToFullScreen();
			m_spriteBackground.Depth = (int)EDepth.D01_Background;

			m_spriteFree = world.Sprites.Create();
			m_spriteFree.Texture = m_texFree;
			m_spriteFree.ResizeToTextureFix();
			// The free and paid tags sit at the progress-bar-frame depth, just above the
			// background.
			m_spriteFree.Depth = (int)EDepth.D02_ProgressBarFrame;
			m_spriteFree.CenterPos = new Vector2( 199 * FixX, 86 * FixY );			

			m_spritePaid = world.Sprites.Create();
			m_spritePaid.Texture = m_texPaid;
			m_spritePaid.ResizeToTextureFix();
			m_spritePaid.Depth = (int)EDepth.D02_ProgressBarFrame;
			m_spritePaid.CenterPos = new Vector2( 605 * FixX, 90 * FixY );

			UpdateFreePaidSprites();

			// Buttons
			Sprite2D chaos = world.Sprites.Create();
			chaos.Texture = m_texBtnOrder;
			chaos.ResizeToTextureFix();
			chaos.Depth = (int)EDepth.D12_Buttons;
			chaos.CenterPos = new Vector2( Consts.UI.ChooseSide.OffsetFromSide * FixX, Consts.UI.ChooseSide.OffsetFromTop * FixY );
			// Hit areas are 300 by 310 base units each, mirrored left and right: 50-350 and
			// 450-750 wide, 120-430 high, scaled by FixX and FixY.
			chaos.ScreenArea = new ScreenAreaRectangle( (int)( 50 * FixX ), (int)( 120 * FixY ), (int)( 350 * FixX ), (int)( 430 * FixY ) );
			m_btnOrder = ButtonFactory.CreateSimpleButton( chaos );
			if ( bVersionIsPremium )
				ButtonFactory.SetupPremiumChooseSideButton( m_btnOrder );			
			else
				ButtonFactory.SetupOrderChooseSideButton( m_btnOrder );
			// In the Done state the button moves to the horizontal centre, 200 base units down.
			m_btnOrder.State( Button.EStableState.Done ).PositionX = Screen.width / 2;
			m_btnOrder.State( Button.EStableState.Done ).PositionY = 200 * FixY;
			m_btnOrder.OnClickEvent += new EventHandler( OnOrderSideSelected );

			Sprite2D order = world.Sprites.Create();
			// Until the game is premium, the Chaos button shows its locked texture.
			order.Texture = bVersionIsPremium ? m_texBtnChaos : m_texBtnChaosLocked;
			order.ResizeToTextureFix();
			order.CenterPos = new Vector2( Screen.width - Consts.UI.ChooseSide.OffsetFromSide * FixX, Consts.UI.ChooseSide.OffsetFromTop * FixY );
			order.Depth = (int)EDepth.D12_Buttons;
			order.ScreenArea = new ScreenAreaRectangle( (int)( 450 * FixX ), (int)( 120 * FixY ), (int)( 750 * FixX ), (int)( 430 * FixY ) );
			m_btnChaos = ButtonFactory.CreateSimpleButton( order );
			
			// Only premium gives the Chaos button the centred Done position. Otherwise it keeps
			// the Chaos-specific setup.
			if ( bVersionIsPremium )
			{
				ButtonFactory.SetupPremiumChooseSideButton( m_btnChaos );
				m_btnChaos.State( Button.EStableState.Done ).PositionX = Screen.width / 2;
				m_btnChaos.State( Button.EStableState.Done ).PositionY = 200 * FixY;
			}
			else
				ButtonFactory.SetupChaosChooseSideButton( m_btnChaos );

			m_btnChaos.OnClickEvent += new EventHandler( OnChaosSideSelected );

			m_relatedFactionButtons = new RelatedButtons( Game.Stylus );
			m_relatedFactionButtons.Add( m_btnChaos );
			m_relatedFactionButtons.Add( m_btnOrder );
			m_relatedFactionButtons.HoldDownToSelectTime = Consts.UI.Button.HoldDownToSelectTime.ChooseSide;
			m_relatedFactionButtons.InitializationAnimTime = Consts.UI.Button.InitializationAnimTime.ChooseSide;
			m_relatedFactionButtons.GoingDownAnimTime = Consts.UI.Button.GoingDownAnimTime.ChooseSide;
			m_relatedFactionButtons.NormalizationTime = Consts.UI.Button.NormalizationAnimTime.ChooseSide;
			m_relatedFactionButtons.FinalizationAnimTime = Consts.UI.Button.FinalizationAnimTime.ChooseSide;
			UpdateEvent += m_relatedFactionButtons.Update;


			m_relatedOtherButtons = new RelatedButtons( Game.Stylus );
			// The X and PayPal buttons are added to this group only when the premium page first
			// fully appears.
			m_relatedOtherButtons.NormalizationTime = Consts.UI.BuyPremium.ButtonXNormalizationTime;
			m_relatedOtherButtons.FinalizationAnimTime = Consts.UI.BuyPremium.ButtonXFinalizationTime;
			UpdateEvent += m_relatedOtherButtons.Update;

			Rectangle2D fade = world.Rectangles.Create();
			fade.ResizeToFullScreen();
			// The fade rectangle starts fully transparent. Its end triggers OnFadeFinished, which
			// loads the chosen stage.
			fade.Alpha = 0;
			fade.Depth = (int)EDepth.D16_Fade;

			m_fade = new Fade( fade );
			m_fade.FinishedEvent += new EventHandler( OnFadeFinished );
			UpdateEvent += m_fade.Update;
			
			// With Unknown, GoToNextStage matches no case, so a fade that ends before a side is
			// chosen loads nothing.
			m_eNextState = ENextState.Unknown;

			Game.SoundSource.PlayOneShot( m_sndChooseSide );
		}

		protected void UpdateFreePaidSprites()
		{
            // The tags are only ever hidden here. Outside premium they keep the alpha they were
            // created with.
            if (Game.SharedState.GameVersionType == EGameVersionType.Premium)
            {
                m_spriteFree.Alpha = 0;
                m_spritePaid.Alpha = 0;
            }
        }

		protected void GoToNextStage()
		{
			switch ( m_eNextState )
			{
				case ENextState.MainMenu:
                    // Time.timeSinceLevelLoad restarts once the next level loads, so this stage's
                    // time has to be added before the load call.
                    Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
					if( Game.SharedState.Side == ESide.Order )
					{
                        // NextStageName is kept equal to the level name passed to
                        // Application.LoadLevel.
                        Game.SharedState.NextStageName = "MainMenuOrder";
                        Application.LoadLevel("MainMenuOrder");
                    }
					else
					{
                        Game.SharedState.NextStageName = "MainMenuChaos";
                        Application.LoadLevel("MainMenuChaos");
                    }
					break;

				case ENextState.BuyPremium:
					Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;
					Game.SharedState.NextStageName = "BuyPremium";
					Application.LoadLevel( "BuyPremium" );   
					break;
			}
		}

		#region Methods' callbacks
		protected void OnFadeFinished( object sender, EventArgs e )
		{
			GoToNextStage();
		}

		/// <summary>
		/// Closes the page where player can buy a premium version.
		/// </summary>
		public void CloseBuyPremiumPage()
		{
			// m_btnPayPal and m_btnX are created only when the premium page first reaches full
			// phase, so this expects that to have happened before it runs.
			Game.LogCohortEvent(ECohortEvent.ReturnedToChooseSide, " Returned to ChooseSide");
			m_bShowBuyPremiumPage = false;
			// The faction buttons are reset and set back to Normal so both sides can be chosen
			// again, and the page buttons finalize.
			m_relatedFactionButtons.Reset();
			m_btnChaos.TransitionState = Button.ETransitionState.Normal;
			m_btnOrder.TransitionState = Button.ETransitionState.Normal;
			m_btnPayPal.TransitionState = Button.ETransitionState.Finalizing;
			m_btnX.TransitionState = Button.ETransitionState.Finalizing;
		}

		/// <summary>
		/// Called when player clicks on button X in the page where he can buy premium version.
		/// </summary>
		/// <param name="sender">The object that issues the event.</param>
		/// <param name="e">Event details.</param>
		protected void OnXButtonSelected( object sender, EventArgs e )
		{
			CloseBuyPremiumPage();
			Game.SoundSource.PlayOneShot( m_sndMenuClick );
		}

		/// <summary>
		/// Called when user clicks on Chaos side (Demon).
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Details of the event.</param>
		protected void OnChaosSideSelected( object sender, EventArgs e )
		{
			Game.LogCohortEvent(ECohortEvent.ClickedChaosSideFirst, " Click Chaos side first");
			if ( Game.SharedState.GameVersionType == EGameVersionType.Premium )
			{
                Game.SharedState.Side = ESide.Chaos;
                m_eNextState = ENextState.MainMenu;
				m_fade.StartFading( Game.SharedState.Side, Fade.Type.FadeOut );
				// The loading text and image are created at alpha 0. UpdateWorld shows them once
				// the fade's visual phase is at its maximum.
				m_textLoading = Game.World.Texts.Create();
				m_textLoading.Font = m_fontChaos;
				m_textLoading.Texture = m_texFontChaos;
				m_textLoading.Value = "Loading...";
				m_textLoading.ResizeToFitTextFix();
				// The centre sits 0.75 of the text width in from the right and one text height up.
				// This puts the right edge 0.25 widths from the screen edge and the bottom half a
				// height above the screen bottom.
				m_textLoading.CenterPos = new Vector2( Screen.width - m_textLoading.Width * 0.75f, Screen.height - m_textLoading.Height * 1f );
                m_textLoading.Colour = Game.SharedState.Side == ESide.Order ? Consts.UI.FontColour.DarkerOrder : Consts.UI.FontColour.DefaultChaos;
				m_textLoading.Depth = (int)EDepth.D17_AboveFade;
				m_textLoading.Scale = 1f;
				m_textLoading.Alpha = 0;

				m_spriteLoading = Game.World.Sprites.Create();
				m_spriteLoading.Texture = m_texLoadingChaos;				
				m_spriteLoading.ResizeToTextureFixNoStretch();
				m_spriteLoading.CenterPos = new Vector2( Screen.width / 2, Screen.height / 2 );
				m_spriteLoading.Depth = (int)EDepth.D17_AboveFade;
				m_spriteLoading.Alpha = 0;

				( m_btnOrder.Entity as Sprite2D ).Depth = (int)EDepth.D13_AboveButtons;
				// The button not chosen is lifted above the other buttons and removed from the
				// related group, so it no longer takes part in its selection handling.
				m_relatedFactionButtons.Remove( m_btnOrder );
				m_btnChaos.Entity.Scale = m_btnChaos.State( Button.EStableState.Selected ).Scale;				
				// The other button, the background and both tags are tied to the chosen button
				// through the locked entities manager, which UpdateWorld updates each frame.
				m_lockedEntitiesManager.Lock( m_btnOrder.Entity, m_btnChaos.Entity );
				m_lockedEntitiesManager.Lock( m_spriteBackground, m_btnChaos.Entity );
				m_lockedEntitiesManager.Lock( m_spriteFree, m_btnChaos.Entity );
				m_lockedEntitiesManager.Lock( m_spritePaid, m_btnChaos.Entity );
			}
			else
			{
				// Without premium, clicking Chaos does not pick a side. It builds the premium page
				// hidden and sets the flag that lets UpdateBuyPremiumPage bring it in.
				m_spriteBuyPremiumPage = Game.World.Sprites.Create();
				m_spriteBuyPremiumPage.Texture = m_texPremiumPage;
				m_spriteBuyPremiumPage.ResizeToTextureFix();
				m_spriteBuyPremiumPage.CenterPos = new Vector2( Screen.width / 2, Screen.height / 2 );
				m_spriteBuyPremiumPage.Depth = (int)EDepth.D13_AboveButtons;
				m_spriteBuyPremiumPage.Alpha = 0;

				m_bShowBuyPremiumPage = true;
			}
			Game.SoundSource.PlayOneShot( m_sndChoosenChaos );
		}

		/// <summary>
		/// Called when user clicks on Order side (Angel).
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Details of the event.</param>
		protected void OnOrderSideSelected( object sender, EventArgs e )
		{
			// The Order side can be chosen in any version, so there is no premium check here.
			Game.LogCohortEvent(ECohortEvent.ClickedOrderSideFirst, " Click Order side first");
			Game.SharedState.Side = ESide.Order;
			m_eNextState = ENextState.MainMenu;
			m_fade.StartFading( Game.SharedState.Side, Fade.Type.FadeOut );
			m_textLoading = Game.World.Texts.Create();
			m_textLoading.Font = m_fontOrder;
			m_textLoading.Texture = m_texFontOrder;
			m_textLoading.Value = "Loading...";
			m_textLoading.ResizeToFitTextFix();
			m_textLoading.CenterPos = new Vector2( Screen.width - m_textLoading.Width * 0.75f, Screen.height - m_textLoading.Height * 1f );
            m_textLoading.Colour = Game.SharedState.Side == ESide.Order ? Consts.UI.FontColour.DarkerOrder : Consts.UI.FontColour.DefaultChaos;
			m_textLoading.Depth = (int)EDepth.D17_AboveFade;
			m_textLoading.Scale = 1f;
			m_textLoading.Alpha = 0;

			m_spriteLoading = Game.World.Sprites.Create();			
			m_spriteLoading.Texture = m_texLoadingOrder;			
			m_spriteLoading.ResizeToTextureFixNoStretch();
			m_spriteLoading.CenterPos = new Vector2( Screen.width / 2, Screen.height / 2 );
			m_spriteLoading.Depth = (int)EDepth.D17_AboveFade;
			m_spriteLoading.Alpha = 0;			

			( m_btnChaos.Entity as Sprite2D ).Depth = (int)EDepth.D13_AboveButtons;
			m_relatedFactionButtons.Remove( m_btnChaos );
			m_btnOrder.Entity.Scale = m_btnOrder.State( Button.EStableState.Selected ).Scale;		
			m_lockedEntitiesManager.Lock( m_btnChaos.Entity, m_btnOrder.Entity );
			m_lockedEntitiesManager.Lock( m_spriteBackground, m_btnOrder.Entity );
			m_lockedEntitiesManager.Lock( m_spriteFree, m_btnOrder.Entity );
			m_lockedEntitiesManager.Lock( m_spritePaid, m_btnOrder.Entity );
			Game.SoundSource.PlayOneShot( m_sndChoosenOrder );
		}

		/// <summary>
		/// Callback of the pay pal process.
		/// </summary>
		/// <param name="strMessage">Message indicating the purchase process has ended.</param>
		public void ConfirmPurchase( string strMessage )
		{
			// The version is set to premium first, so UpdateFreePaidSprites reads premium and
			// hides the tags.
			Game.SetGameVersionPremium();
			UpdateFreePaidSprites();
			Sprite2D order = m_btnOrder.Entity as Sprite2D;
			order.Texture = m_texBtnOrder;
			order.ResizeToTextureFix();

			// Both faction buttons switch to the premium setup before the page closes and resets
			// them.
			ButtonFactory.SetupPremiumChooseSideButton( m_btnChaos );
			ButtonFactory.SetupPremiumChooseSideButton( m_btnOrder );

			CloseBuyPremiumPage();

			Game.SoundSource.PlayOneShot( m_sndConfirmPurchase );
		}

		/// <summary>
		/// Updates the buy premium page.
		/// </summary>
		/// <param name="fDeltaTime">Time passed (in seconds) since the last time this method was called.</param>
		protected void UpdateBuyPremiumPage( float fDeltaTime )
		{
			// Do not update when it must stay hidden.
			if ( !m_bShowBuyPremiumPage && m_buyPremiumPagePhase.IsAtMin() )
				return;

			if ( m_bShowBuyPremiumPage )
			{
				// Only check filling-up of the phase towards its maximum value when it is being incremented.
				bool bWasAtMax = m_buyPremiumPagePhase.IsAtMax();

				// Its state makes the buy premium page appear.
				m_buyPremiumPagePhase.Increment( fDeltaTime, Consts.UI.BuyPremium.ShowBuyPremiumPageTime );

				// If the phase has just filled up its value, then display and active the X button and
				// the PayPal button.
				if ( ( !bWasAtMax && m_buyPremiumPagePhase.IsAtMax() ) )
				{
					// Activate and display the X button as default state.
					if ( m_btnX != null )
						m_relatedOtherButtons.Reset();
					else
					{
						Sprite2D spriteX = Game.World.Sprites.Create();
						spriteX.Texture = m_texBtnX;
						spriteX.ResizeToTextureFix();
						spriteX.CenterPos = new Vector2( 725 * FixX, 77 * FixY );
						spriteX.Depth = (int)EDepth.D14_Top;

						m_btnX = ButtonFactory.CreateMainMenuButton( spriteX );

						// Adjust position of the normal state.
						m_btnX.State( Button.EStableState.Done ).Alpha = 0;
						// The X button's Done state is shifted 10 base units up and left of its
						// centre.
						m_btnX.State( Button.EStableState.Done ).PositionX -= 10 * FixX;
						m_btnX.State( Button.EStableState.Done ).PositionY -= 10 * FixY;

						m_btnX.OnClickEvent += new EventHandler( OnXButtonSelected );


						m_relatedOtherButtons.Add( m_btnX );

						// Display and activate the PayPal button.

						Sprite2D spritePayPal = Game.World.Sprites.Create();
						spritePayPal.Texture = m_texBtnPayPal;
						spritePayPal.ResizeToTextureFix();
						spritePayPal.Depth = (int)EDepth.D14_Top;
						spritePayPal.CenterPos = new Vector2( Screen.width / 2, 406 * FixY );
						spritePayPal.Alpha = 0;

						m_btnPayPal = ButtonFactory.CreateMainMenuButton( spritePayPal );

						// Set delay time.
						m_btnPayPal.OnClickEvent += new EventHandler( OnPayPalSelected );
						// The PayPal button waits this delay before appearing, and it is invisible
						// in its Done, Initial and Vanished states.
						m_btnPayPal.DelayBeforeAppearing = Consts.UI.Button.DelayBeforeAppearing.PayPalButton;

						// Set standard positions.
						m_btnPayPal.State( Button.EStableState.Done ).Alpha = 0;
						m_btnPayPal.State( Button.EStableState.Initial ).Alpha = 0;
						m_btnPayPal.State( Button.EStableState.Vanished ).Alpha = 0;
						

						m_relatedOtherButtons.Add( m_btnPayPal );

					}
				}
			}
			else
			{
				// Its state makes the buy premium page disappear.
				m_buyPremiumPagePhase.Decrement( fDeltaTime, Consts.UI.BuyPremium.HideBuyPremiumPageTime );
			}		

			// Animate the premium page.
			if ( m_spriteBuyPremiumPage != null )
			{
				// Alpha is the phase to the fifth power and scale eases from 0.85 to 1 on its
				// cube, so the page stays faint until late. At phase 0.5, alpha is 0.03125 and
				// scale is 0.85 + 0.125 * 0.15 = 0.86875; at 1, both reach 1.
				float value = m_buyPremiumPagePhase.Value * m_buyPremiumPagePhase.Value * m_buyPremiumPagePhase.Value * m_buyPremiumPagePhase.Value * m_buyPremiumPagePhase.Value;
				m_spriteBuyPremiumPage.Alpha = value;
				m_spriteBuyPremiumPage.Scale = 0.85f + m_buyPremiumPagePhase.Value * m_buyPremiumPagePhase.Value * m_buyPremiumPagePhase.Value * 0.15f;

				// Change colours of everything bellow (background and buttons)
				float colorValue = 1f - m_buyPremiumPagePhase.Value * 0.5f;
				m_spriteBackground.Colour = new Color( colorValue, colorValue, colorValue, m_spriteBackground.Alpha );
				m_btnOrder.Entity.Colour = new Color( colorValue, colorValue, colorValue, m_btnOrder.Entity.Alpha );
				m_btnChaos.Entity.Colour = new Color( colorValue, colorValue, colorValue, m_btnChaos.Entity.Alpha );
			}
		}

		public void OnPayPalSelected( object sender, EventArgs e )
		{
			Game.SoundSource.PlayOneShot( m_sndMenuClick );			

			Game.PayViaPayPal();
			// The page buttons are reset after the payment call so they can be pressed again.
			m_relatedOtherButtons.Reset();
		}
		#endregion

		/// <summary>
		/// Update the world (reciving coords and depth)
		/// </summary>
		/// <param name="fDeltaTime">Time passed (in seconds) since the last time this method was called.</param>
		public override void UpdateWorld( World world, float fDeltaTime )
		{
			base.UpdateWorld( world, fDeltaTime );
		
		    // This check runs on every update, so the event is logged each frame the Chaos button
		    // stays in its Normal transition state.
		    if (m_btnChaos.TransitionState == Button.ETransitionState.Normal)
	        {
                Game.LogCohortEvent(ECohortEvent.ChooseSideScreen, " ChooseSide");
            }
			// Updating self logic.
			// Increment amplitude phase.
			m_AmplitudePhase.Increment( fDeltaTime, Consts.UI.Button.CycledMovement.AmplitudeIncrementTime.Default );
			//Increment cycle positions.
			m_ChaosButtonAminPhase.IncrementCycled( fDeltaTime, Consts.UI.Button.CycledMovement.CycleTime.Default );
			m_OrderButtonAminPhase.IncrementCycled( fDeltaTime, Consts.UI.Button.CycledMovement.CycleTime.Default );
			// The commands the buttons to animate.
			float chaosCyclePhase = (float)System.Math.PI * 2f * m_ChaosButtonAminPhase.Value;
			float orderCyclePhase = (float)System.Math.PI * 2f * m_OrderButtonAminPhase.Value;
			// The Chaos button is driven by the Order cycle phase and the Order button by the
			// Chaos one. The 0.25f given to the Order phase is the only difference between the
			// two.
			m_btnChaos.State( Button.EStableState.Normal ).PositionX = Screen.width - (Consts.UI.ChooseSide.OffsetFromSide + Mathf.Cos( orderCyclePhase ) * 3f * m_AmplitudePhase.Value) * FixX;
			m_btnChaos.State( Button.EStableState.Normal ).PositionY = (Consts.UI.ChooseSide.OffsetFromTop + Mathf.Sin( orderCyclePhase * 2f ) * 11f * m_AmplitudePhase.Value) * FixY;
			m_btnOrder.State( Button.EStableState.Normal ).PositionX = (Consts.UI.ChooseSide.OffsetFromSide + Mathf.Cos( chaosCyclePhase ) * 3f * m_AmplitudePhase.Value) * FixX;
			m_btnOrder.State( Button.EStableState.Normal ).PositionY = (Consts.UI.ChooseSide.OffsetFromTop + Mathf.Sin( chaosCyclePhase * 2f ) * 11f * m_AmplitudePhase.Value) * FixY;

			m_lockedEntitiesManager.Update();

			UpdateBuyPremiumPage( fDeltaTime );

			// m_textLoading is non-null only after a side has been picked and the fade-out has
			// started.
			if ( m_textLoading != null && m_fade.VisualPhase.IsAtMax() )
			{
				m_spriteLoading.Alpha = 1;
				m_textLoading.Alpha = 1;
			}
		}
	}
