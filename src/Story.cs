/*
 * Story stage that plays one or two scripts act by act, each act setting a title, a background
 * picture and a line spelled out letter by letter. LoadScripts picks the files from side, map
 * number and last result; SetupWorld builds the sprites, buttons and fade, then prepares the first
 * act while the screen fades in. The first finished fade shows the text and adds Skip and Next;
 * Next finishes spelling, advances acts, moves to the second script, or fades out. The second
 * finished fade records time and leaves for the main menu or the loading stage.
 */
using System;
using UnityEngine;

public class Story : Stage
{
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

	public Texture2D m_texPureWhite;
	public Texture2D m_texBtnNext;
	public Texture2D m_texBtnFill;
	public Texture2D m_texBtnSkip;
	
	public TextAsset m_fontAsset;
	public Texture2D m_texFont;
	
	public Texture2D m_texTextBackground;
	public Texture2D m_texLoading;

	public AudioClip m_musicStory;
	public AudioClip m_sndMenuClick;

	protected TextureManager m_textureManager;
	protected AngelFont m_font;

	/// <summary>
	/// Backgrounds a script can name; SetNewBackground matches act names against these paths with
	/// ".png" appended.
	/// </summary>
	protected string[] m_allBackgroundResNames = new string[]
	{
		"Story/Chaos-BattleMapCloseUp",
		"Story/Chaos-GraalAndMyrganaHappyInCampClose",
		"Story/Chaos-GraalAndMyrganaInCampClose",
		"Story/Chaos-GraalAndMyrganaInCampFar",
		"Story/Chaos-GraalGrinsInHisQuarters",
		"Story/Chaos-GraalNeutralInHisQuarters",
		"Story/Chaos-GraalPointingPlayerInCamp",
		"Story/Chaos-GraalPointingPlayerInHisQuarters",
		"Story/Chaos-MyrganaNeutralInGraalsQuarters",
		"Story/Chaos-MyrganaNeutralInHerHut",
		"Story/Chaos-MyrganaPersuasiveInCamp",
		"Story/Chaos-MyrganaPersuasiveInGraalsQuarters",
		"Story/Chaos-MyrganaPersuasiveInHerHut",
		"Story/Chaos-MyrganaSadInHerHut",
		"Story/Chaos-OrderVillage",
		"Story/Chaos-RognarFearsomInGraalsQuarters",
		"Story/Chaos-RuinsOfGlimora",
		"Story/Order-BattleMapCloseUp",
		"Story/Order-BoranInCedricsTent",
		"Story/Order-BoranInHisTent",
		"Story/Order-BoranNearChaosVillage",
		"Story/Order-BoranNextToCedricsTent",
		"Story/Order-CedricAndQueenInQueensRoom",
		"Story/Order-CedricBattleMapInHisTent",
		"Story/Order-CedricSarcasticInHisTent",
		"Story/Order-CedricSarcasticInQueensRoom",
		"Story/Order-CedricsPassionInHisTent",
		"Story/Order-QueenMajesticInHerRoom",
		"Story/Order-QueenNeutralInHerRoom",
		"Story/Order-TakanaBeforeAttack",
		"Story/Order-TakanaInRuins"
	};
	/// <summary>
	/// Last name given to SetNewBackground; starts empty, so an act with an empty background name
	/// changes nothing.
	/// </summary>
	protected string m_strLastBackgroundFileName = string.Empty;

	protected SlowBackgroundMover m_slowBackgroundMover = new SlowBackgroundMover();

	protected Sprite2D m_spriteBackground;

	protected Button m_btnSkip;
	protected Button m_btnNext;
	protected RelatedButtons m_relatedButtons;

	protected Fade m_fade;

	protected Script m_currentScript;
	protected Script m_nextScript;
	/// <summary>
	/// Index of the next act to show from m_currentScript; SkipStoryAction moves it past the end.
	/// </summary>
	protected int m_nNextScriptAct;

	protected Text m_titleText;
	protected LettersManager m_lettersManager;

	/// <summary>
	/// False during the opening fade-in; OnFadeFinished uses it to tell the first finished fade
	/// from the closing one.
	/// </summary>
	protected bool m_bStartedToTellTheStory = false;
	protected Sprite2D m_textBackground;

	public override void AddGUITextures(TextureManager manager)
	{
		// Kept because SetNewBackground later loads background textures through this manager.
		m_textureManager = manager;
		
		manager.WhiteTexture = m_texPureWhite;

		manager.AddGUITexture(m_texPureWhite);
		manager.AddGUITexture(m_texBtnNext);
		manager.AddGUITexture(m_texBtnFill);
		manager.AddGUITexture(m_texBtnSkip);
		manager.AddGUITexture(m_texFont);
		manager.AddGUITexture(m_texTextBackground);
		manager.AddGUITexture(m_texLoading);
	}

	protected void LoadScripts()
	{
		// Once a current script exists, later setups keep the scripts already loaded instead of
		// reading files again.
		if(null != m_currentScript)
		{
			return;
		}

		string strSide = Game.SharedState.Side==ESide.Chaos?"Chaos":"Order";

		string strCurrentFile = string.Empty;
		string strNextFile = string.Empty;

		// Victory scripts belong to the previous map and the intro to the current one: for Order
		// on map 3 these are Order-Level2-VictoryMinor, Order-Level2-VictoryFlawless and
		// Order-Level3-Intro.
		string strVictoryMinorFile = "Scripts/"+strSide+"-Level"+(Game.SharedState.MapNumber-1).ToString()+"-VictoryMinor";
		string strVictoryFlawlessFile = "Scripts/"+strSide+"-Level"+(Game.SharedState.MapNumber-1).ToString()+"-VictoryFlawless";
		string strIntroFile = "Scripts/"+strSide+"-Level"+Game.SharedState.MapNumber.ToString()+"-Intro";

		// Map 1 plays only its intro, maps 2 to 6 a victory script followed by the next intro, map
		// 7 only a victory script; any other number leaves both names empty.
		switch(Game.SharedState.MapNumber)
		{
		case 1:
			strCurrentFile = strIntroFile;
			strNextFile = string.Empty;
			break;
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
			// Any result other than Victory, Defeat and Unknown included, selects the flawless
			// script.
			strCurrentFile = (Game.SharedState.LastGame == ELastGame.Victory)?strVictoryMinorFile:strVictoryFlawlessFile;
			strNextFile = strIntroFile;
			break;
		case 7:
			strCurrentFile = (Game.SharedState.LastGame == ELastGame.Victory)?strVictoryMinorFile:strVictoryFlawlessFile;
			strNextFile = string.Empty;
			break;
		}

		// A current script is always created, and stays unloaded when no file was chosen.
		m_currentScript = new Script();
		if(string.Empty != strCurrentFile)
		{
			m_currentScript.Load(strCurrentFile);
		}

		if(string.Empty != strNextFile)
		{
			m_nextScript = new Script();
			m_nextScript.Load(strNextFile);
		}
	}

	public override void SetupWorld(World world)
	{
		// The base call drops earlier update handlers, so the subscriptions made below are the
		// only ones.
		base.SetupWorld(world);

		Game.MusicSource.clip = m_musicStory;
		Game.MusicSource.Play();

		// The font is parsed once per stage object and reused on later setups.
		if (null == m_font)
		{
			m_font = new AngelFont();
			m_font.Load(m_fontAsset);
		}
		m_lettersManager = new LettersManager(world,m_font,m_texFont,(Game.SharedState.Side == ESide.Chaos),14);

		LoadScripts();
		// Every setup starts again from the first act of the current script.
		m_nNextScriptAct = 0;

		m_spriteBackground = world.Sprites.Create();
		m_spriteBackground.Texture = m_texPureWhite;
		// The background is 900 layout units wide against the 800-unit layout and centred, so 50
		// units overhang each side.
		m_spriteBackground.Width = 900.0f*Stage.FixX;
		m_spriteBackground.Height = 480.0f*Stage.FixY;
		m_spriteBackground.CenterPos = new Vector2(Screen.width/2,Screen.height/2);
		m_spriteBackground.Depth = (int)EDepth.D01_Background;

		// Text background
		m_textBackground = world.Sprites.Create();
		m_textBackground.Texture = m_texTextBackground;
		m_textBackground.ResizeToTextureFix();
		// Hidden until the opening fade ends; OnFadeFinished sets its alpha to 1.
		m_textBackground.Alpha = 0.0f;
		// Placed 7 units above the bottom edge: on a 480-pixel screen with FixY 1 and a
		// 60-pixel-high picture, its centre y is 480 - 30 - 7 = 443.
		m_textBackground.CenterPos = new Vector2(Screen.width/2,Screen.height - m_textBackground.Height/2.0f - 7.00f*Stage.FixY);
		m_textBackground.Depth = (int)EDepth.D08_Middle;

		// Next button
		Sprite2D sprBtnNext = world.Sprites.Create();
		// Next starts with the fill texture; UpdateWorld swaps in the next texture once the line
		// stops spawning.
		sprBtnNext.Texture = m_texBtnFill;
		sprBtnNext.ResizeToTextureFix();
		sprBtnNext.Alpha = 0.0f;
		sprBtnNext.CenterPos = new Vector2(753.0f*Stage.FixX,401.0f*Stage.FixY);
		sprBtnNext.AllignPositionToPixels();
		sprBtnNext.Depth = (int)EDepth.D12_Buttons;
		m_btnNext = ButtonFactory.CreateMainMenuButton(sprBtnNext);
		m_btnNext.ManualActionEvent += NextStoryPageAction;
		// Both buttons start invisible and only join m_relatedButtons in OnFadeFinished, after the
		// opening fade.
		m_btnNext.State(Button.EStableState.Initial).Alpha = 0.0f;

		// Skip button
		Sprite2D sprBtnSkip = world.Sprites.Create();
		sprBtnSkip.Texture = m_texBtnSkip;
		sprBtnSkip.ResizeToTextureFix();
		sprBtnSkip.Alpha = 0.0f;
		// Puts the button's edges 10 layout units from the right side and from y = 0.
		sprBtnSkip.CenterPos = new Vector2(Screen.width - sprBtnSkip.Width/2.0f - 10.0f*Stage.FixX,sprBtnSkip.Height/2.0f + 10.0f*Stage.FixY);
		sprBtnSkip.Depth = (int)EDepth.D12_Buttons;
		m_btnSkip = ButtonFactory.CreateMainMenuButton(sprBtnSkip);
		m_btnSkip.ManualActionEvent += SkipStoryAction;
		m_btnSkip.State(Button.EStableState.Initial).Alpha = 0.0f;

		m_relatedButtons = new RelatedButtons(Game.Stylus);
		// Clicks collected here reach OnButtonSelected, which raises the chosen button's own
		// action.
		m_relatedButtons.OnClickEvent += OnButtonSelected;
		UpdateEvent += m_relatedButtons.Update;

		// Fade rectangle
		Rectangle2D rectFade = world.Rectangles.Create();
		rectFade.ResizeToFullScreen();
		rectFade.Alpha = 0.0f;
		rectFade.Depth = (int)EDepth.D16_Fade;
		m_fade = new Fade();
		m_fade.SetRectangle(rectFade);
		// FinishedEvent fires twice per story, after the fade-in and after the fade-out;
		// OnFadeFinished handles both.
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;

		// Title text
		m_titleText = world.Texts.Create();
		m_titleText.Font = m_font;
		m_titleText.Texture = m_texFont;
		m_titleText.Value = string.Empty;
		m_titleText.Alpha = 0.0f;
		m_titleText.ResizeToFitTextFix();
		m_titleText.Depth = (int)EDepth.D14_Top;
		if (Game.SharedState.Side == ESide.Chaos)
		{
			m_titleText.CenterPos = new Vector2(180.0f*Stage.FixX,330.0f*Stage.FixY);
			m_titleText.Colour = Global.Consts.UI.FontColour.StoryChaosHeader;
		}
		else
		{
			m_titleText.CenterPos = new Vector2(155.0f*Stage.FixX,330.0f*Stage.FixY);
			m_titleText.Colour = Global.Consts.UI.FontColour.StoryOrderHeader;
		}

		// The first act is prepared before the fade-in, but its title and text background stay
		// hidden and its letters only advance once that fade ends.
		SetupNextScriptAct();
		
		m_fade.StartFading(Game.SharedState.Side,Fade.Type.FadeIn,Global.Consts.Fade.FadeInTime.Story);

		if(EGameVersionType.Full == Game.SharedState.GameVersionType)
		{
			Game.ShowAdsAtTheTop();
		}
	}

	protected void SetNewTitle(string strTitle)
	{
		m_titleText.Value = strTitle;
		// The size has to follow the new value before aligning to whole pixels.
		m_titleText.ResizeToFitTextFix();
		m_titleText.AllignPositionToPixels();
	}

	protected void SetNewBackground(string strBackgroundFileName)
	{
		// The same name as last time keeps the current picture and skips loading.
		if(strBackgroundFileName == m_strLastBackgroundFileName)
		{
			return;
		}
		
		m_strLastBackgroundFileName = strBackgroundFileName;
		
		// The sprite goes white and transparent first, so a name that matches nothing or fails to
		// load leaves no picture shown.
		m_spriteBackground.Texture = m_texPureWhite;
		m_spriteBackground.Alpha = 0.0f;
		
		// Only names ending in ".png" with more before it are looked up; the check is a
		// case-insensitive suffix match, so "order-takanainruins.png" selects
		// "Story/Order-TakanaInRuins".
		if(strBackgroundFileName.EndsWith(".png",StringComparison.OrdinalIgnoreCase) && (strBackgroundFileName.Length>4))
		{
			foreach(string strResName in m_allBackgroundResNames)
			{
				string strCompName = strResName+".png";
				if(strCompName.EndsWith(strBackgroundFileName,StringComparison.OrdinalIgnoreCase))
				{
					Texture2D texNewBackground = Global.Helper.LoadRGBTextureFromResources(m_textureManager,strResName);
					if(null != texNewBackground)
					{
						m_spriteBackground.Texture = texNewBackground;
						m_spriteBackground.Alpha = 1.0f;
					}
					// The search stops at the first match, whether or not the texture loaded.
					break;
				}
			}
		}
	}

	protected bool SetupNextScriptAct()
	{
		// Returns false with nothing changed once every act was shown; otherwise it shows act
		// m_nNextScriptAct and moves the index on.
		if(m_nNextScriptAct >= m_currentScript.LoadedActs().Length)
		{
			return false;
		}
		Script.ScriptInXML.Act act = m_currentScript.LoadedActs()[m_nNextScriptAct];

		SetNewTitle(act.Title);
		SetNewBackground(act.Background);
		// The line starts at (60, 365) layout units and gets 620 units of width, 1240 pixels when
		// FixX is 2.
		m_lettersManager.SpawnText(act.Line,new Vector2(60.0f*Stage.FixX,365.0f*Stage.FixY),620.0f*Stage.FixX);

		m_nNextScriptAct++;

		return true;
	}

	protected void OnButtonSelected(object sender,System.EventArgs e)
	{
		// Expects selection args from RelatedButtons and forwards the click to that button's
		// action, NextStoryPageAction or SkipStoryAction.
		RelatedButtons.ButtonSelectedEventArgs args = e as RelatedButtons.ButtonSelectedEventArgs;
		Button activatedButton = args.GetSelectedButton();
		activatedButton.RaiseManualActionEvent();
	}

	protected void NextStoryPageAction(object sender,System.EventArgs e)
	{
		// Each press does one step, tried in order: finish spelling the line, show the next act,
		// start the second script from its first act, or hide ads and fade out. The click sound
		// plays in every case.
		if(m_lettersManager.IsSpawning())
		{
			m_lettersManager.ForceSpawnAllText();
			m_relatedButtons.Reset();
		}		
		else if(SetupNextScriptAct())
		{
			m_relatedButtons.Reset();
		}
		else if(null != m_nextScript)
		{
			// The second script is used once; clearing m_nextScript makes the next time acts run
			// out lead to the fade-out.
			m_currentScript = m_nextScript;
			m_nextScript = null;
			m_nNextScriptAct = 0;
			SetupNextScriptAct();
			m_relatedButtons.Reset();
		}
		else
		{
			// Unlike the other steps, the fade-out branch does not reset m_relatedButtons.
			if(EGameVersionType.Full == Game.SharedState.GameVersionType)
			{
				Game.HideAds();
			}

			m_fade.StartFading(Game.SharedState.Side,Fade.Type.FadeOut);
		}
		
		Game.SoundSource.PlayOneShot(m_sndMenuClick);
	}

	public void ClickSkipButton()
	{
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnSkip);
	}
	
	protected void SkipStoryAction(object sender,System.EventArgs e)
	{
		// Dropping the second script and moving the index past the end makes SetupNextScriptAct
		// return false from now on.
		m_nextScript = null;
		m_nNextScriptAct = m_currentScript.LoadedActs().Length;
		m_fade.StartFading(Game.SharedState.Side,Fade.Type.FadeOut);

		if(EGameVersionType.Full == Game.SharedState.GameVersionType)
		{
			Game.HideAds();
		}

		Game.SoundSource.PlayOneShot(m_sndMenuClick);
	}

	protected void OnFadeFinished(object sender,System.EventArgs e)
	{
		// The second finish, after a fade-out, ends the story; the first, after the fade-in,
		// starts it.
		if(m_bStartedToTellTheStory)
		{
			// Adds this level's time since load to the running story total.
			Game.SharedState.TotalSecondsStory += Time.timeSinceLevelLoad;

			// A map number above the campaign map count leads to the side's main menu instead of
			// the loading stage.
			bool bLastMap = (Game.SharedState.MapNumber > Global.Consts.Maps.Count.Campaign);
			if(bLastMap)
			{
				if (Game.SharedState.Side == ESide.Chaos)
				{
					Game.SharedState.NextStageName = "MainMenuChaos";
					Application.LoadLevel("MainMenuChaos");
				}
				else
				{
					Game.SharedState.NextStageName = "MainMenuOrder";
					Application.LoadLevel("MainMenuOrder");
				}
			}
			else
			{
				if (Game.SharedState.Side == ESide.Order)
				{
					// Difficulty grows by 1/9 per map: Order map 4 gives 3/9 = 0.333; Chaos adds
					// 0.4, so Chaos map 4 gives 0.733.
					Game.SharedState.Difficulty = (Game.SharedState.MapNumber-1)/9.0f;
				}
				else
				{
					Game.SharedState.Difficulty = 0.4f + (Game.SharedState.MapNumber-1)/9.0f;
				}

				Game.SharedState.NextStageName = "LoadingHelp";
				Game.FindAndSwitchToStage("LoadingHelp");
			}
		}
		else
		{
			m_bStartedToTellTheStory = true;
			
			// Title and text background only appear now, after the opening fade.
			m_textBackground.Alpha = 1.0f;
			m_titleText.Alpha = 1.0f;
			
			// Add skip button, and activate it
			m_relatedButtons.Add(m_btnSkip);
			// Add next button, and activate it
			m_relatedButtons.Add(m_btnNext);
		}
	}

	public override void UpdateWorld(World world,float fDeltaTime)
	{
		base.UpdateWorld(world,fDeltaTime);

		// The background keeps moving every frame, during fades as well.
		m_slowBackgroundMover.SlowlyMoveBackground(m_spriteBackground,fDeltaTime);

		// Letters only advance after the opening fade; Next shows the fill texture while letters
		// still spawn and the next texture once the line is complete.
		if(m_bStartedToTellTheStory)
		{
			m_lettersManager.Update(fDeltaTime);

			Sprite2D sprNextButton = m_btnNext.Entity as Sprite2D;
			sprNextButton.Texture = m_lettersManager.IsSpawning()?m_texBtnFill:m_texBtnNext;
		}
	}
}
