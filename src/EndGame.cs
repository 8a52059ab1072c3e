using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen after a battle: shows victory or defeat with the figures the battle collected, records a
/// campaign victory, then goes back to the main menu or, after a campaign victory, on to the story
/// of the next map.
/// </summary>
public class EndGame : Stage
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
	public Texture2D m_texBackground;
	public Texture2D m_texBtnMainMenu;
	public Texture2D m_texBtnContinue;

	public TextAsset m_fontAsset;
	public Texture2D m_texFont;

	public AudioClip m_sndMenuClick;

	protected AngelFont m_font;

	protected Button m_btnMainMenu;
	protected Button m_btnContinue;
	protected RelatedButtons m_relatedButtons;

	protected Fade m_fade;

	public override void AddGUITextures(TextureManager manager)
	{
		manager.WhiteTexture = m_texPureWhite;

		manager.AddGUITexture(m_texPureWhite);
		manager.AddGUITexture(m_texBackground);
		manager.AddGUITexture(m_texBtnMainMenu);
		manager.AddGUITexture(m_texBtnContinue);
		manager.AddGUITexture(m_texFont);
	}

	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);

		SharedState sharedState = Game.SharedState;
		bool bCampaignVictory = (EGameType.Campaign == sharedState.GameType && ELastGame.Victory == sharedState.LastGame);
		if (bCampaignVictory)
		{
			RecordCampaignVictory();
		}

		if (null == m_font)
		{
			m_font = new AngelFont();
			m_font.Load(m_fontAsset);
		}

		Sprite2D spriteBackground = world.Sprites.Create();
		spriteBackground.Texture = m_texBackground;
		spriteBackground.ResizeToFullScreen();
		spriteBackground.Depth = (int)EDepth.D01_Background;

		// The result, then the battle's figures one line below the other.
		int nSeconds = Mathf.RoundToInt(sharedState.TotalSecondsPlayed);
		CreateText(world, (ELastGame.Victory == sharedState.LastGame) ? "Victory" : "Defeat", 90.0f);
		CreateText(world, "Time played: " + (nSeconds / 60).ToString() + ":" + (nSeconds % 60).ToString("00"), 170.0f);
		CreateText(world, "Buildings lost: " + sharedState.BuildingsLost.ToString(), 215.0f);
		CreateText(world, "Resources spent: " + sharedState.ResourcesSpent.ToString(), 260.0f);
		CreateText(world, "Damage done by your warriors: " + Mathf.RoundToInt(sharedState.DamageDoneByPlayerWarriors).ToString(), 305.0f);

		m_relatedButtons = new RelatedButtons(Game.Stylus);

		m_btnMainMenu = CreateButton(world, m_texBtnMainMenu, 70.5f, MainMenuButtonAction);
		m_btnMainMenu.State(Button.EStableState.Initial).PositionX -= 240.0f * Stage.FixX;

		// Only a campaign victory goes on; Story takes the player back to the main menu after the
		// last map.
		if (bCampaignVictory)
		{
			m_btnContinue = CreateButton(world, m_texBtnContinue, 729.5f, ContinueButtonAction);
			m_btnContinue.State(Button.EStableState.Initial).PositionX += 240.0f * Stage.FixX;
		}

		m_relatedButtons.OnClickEvent += OnButtonSelected;
		m_relatedButtons.InitializationAnimTime = Global.Consts.UI.Button.InitializationAnimTime.MainMenu;
		UpdateEvent += m_relatedButtons.Update;

		Rectangle2D rectFade = world.Rectangles.Create();
		rectFade.ResizeToFullScreen();
		rectFade.Alpha = 0.0f;
		rectFade.Depth = (int)EDepth.D16_Fade;
		m_fade = new Fade(rectFade);
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;

		m_fade.StartFading(sharedState.Side, Fade.Type.FadeIn);
	}

	/// <summary>
	/// The won map joins the side's completed maps (MainMenu goes on from the highest of them), the
	/// Order tutorial maps 0 and 1 and the last campaign map set their flags, and all is saved.
	/// </summary>
	protected void RecordCampaignVictory()
	{
		SharedState sharedState = Game.SharedState;
		int nMap = sharedState.MapNumber;

		if (ESide.Order == sharedState.Side)
		{
			// A new campaign leaves the list null.
			if (null == sharedState.OrderCompletedMaps)
			{
				sharedState.OrderCompletedMaps = new List<int>();
			}
			if (!sharedState.OrderCompletedMaps.Contains(nMap))
			{
				sharedState.OrderCompletedMaps.Add(nMap);
			}

			if (0 == nMap)
			{
				sharedState.FinishedBasicTutorial = true;
			}
			else if (1 == nMap)
			{
				sharedState.FinishedCombatTutorial = true;
			}
			if (Global.Consts.Maps.Count.Campaign == nMap)
			{
				sharedState.FinishedOrderCampaign = true;
			}
		}
		else
		{
			if (null == sharedState.ChaosCompletedMaps)
			{
				sharedState.ChaosCompletedMaps = new List<int>();
			}
			if (!sharedState.ChaosCompletedMaps.Contains(nMap))
			{
				sharedState.ChaosCompletedMaps.Add(nMap);
			}

			if (Global.Consts.Maps.Count.Campaign == nMap)
			{
				sharedState.FinishedChaosCampaign = true;
			}
		}

		Game.WriteSharedState();
	}

	/// <summary>
	/// A line of text centred at the given height of the 800x480 layout, in the side's colour.
	/// </summary>
	protected void CreateText(World world, string strValue, float fPosY)
	{
		Text text = world.Texts.Create();
		text.Font = m_font;
		text.Texture = m_texFont;
		text.Value = strValue;
		text.ResizeToFitTextFix();
		text.CenterPos = new Vector2(Screen.width / 2, fPosY * Stage.FixY);
		text.AllignPositionToPixels();
		text.Colour = (ESide.Order == Game.SharedState.Side) ? Global.Consts.UI.FontColour.DarkerOrder : Global.Consts.UI.FontColour.DefaultChaos;
		text.Depth = (int)EDepth.D14_Top;
	}

	protected Button CreateButton(World world, Texture2D texButton, float fPosX, EventHandler action)
	{
		Sprite2D spriteButton = world.Sprites.Create();
		spriteButton.Texture = texButton;
		spriteButton.ResizeToTextureFixNoStretch();
		spriteButton.CenterPos = new Vector2(fPosX * Stage.FixX, 413.5f * Stage.FixY);
		spriteButton.Depth = (int)EDepth.D12_Buttons;

		Button button = ButtonFactory.CreateMainMenuButton(spriteButton);
		button.ManualActionEvent += action;
		m_relatedButtons.Add(button);
		return button;
	}

	public void ClickMainMenuButton()
	{
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnMainMenu);
	}

	/// <summary>
	/// Choosing a button only starts the fade-out; its action runs when the fade ends.
	/// </summary>
	protected void OnButtonSelected(object sender, EventArgs e)
	{
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
		Game.SoundSource.PlayOneShot(m_sndMenuClick);
	}

	/// <summary>
	/// Runs after the fade-in too, when no button has been chosen yet and nothing happens.
	/// </summary>
	protected void OnFadeFinished(object sender, EventArgs e)
	{
		m_relatedButtons.RaiseManualActionEvent();
	}

	protected void MainMenuButtonAction(object sender, EventArgs e)
	{
		Game.SharedState.NextStageName = "MainMenu" + Game.SharedState.Side;
		Application.LoadLevel("MainMenu" + Game.SharedState.Side);
	}

	/// <summary>
	/// Story tells the victory of the map before MapNumber and the intro of MapNumber, so it is
	/// moved on to the next map first; Story then hands on to LoadingHelp and that map's battle.
	/// </summary>
	protected void ContinueButtonAction(object sender, EventArgs e)
	{
		++Game.SharedState.MapNumber;
		Game.SharedState.NextStageName = "Story";
		Game.FindAndSwitchToStage("Story");
	}
}
