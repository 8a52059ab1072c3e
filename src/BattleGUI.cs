/*
 * Builds and animates the battle HUD for the player's side, Order or Chaos: resource and
 * warrior-count texts, the day/night icons, the combat button, a sliding pause menu with resume,
 * restart and quit buttons, the marketplace, a loading overlay and a fading level-up message.
 * Setup must run once after construction and before Update, because Update and the position
 * getters read the sprites, buttons and marketplace that Setup creates. Each frame, Update stores
 * the pause flag and moves m_pauseMenuPhase towards its max while paused or towards its min
 * otherwise. Every pause-menu position getter derives its offset from that phase, so the menu
 * slides in and out, and in the Chaos layout the side panels, texts and icons slide with it.
 * NotifyWarriorLevelUp and Update share m_warriorsLevelMessage and m_warriorsLevelMessagePhase:
 * the first restarts the message, and the second fades it out and destroys it.
 */
using System;
using System.IO;

using UnityEngine;

public class BattleGUI
{
	
	
	// vars
	protected Game m_game;
	protected Battle m_battle;

	/// <summary>
	/// Exposes the same phase object that Update drives, so a caller that sets it replaces the
	/// animation state read by every offset getter.
	/// </summary>
	public Phase PauseMenuPhase { get { return m_pauseMenuPhase; } set { m_pauseMenuPhase = value; } }
	
	/// <summary>
	/// Held only so Setup can pass it to the BattleMarket it creates. Update reads the resources
	/// passed in as its own argument instead.
	/// </summary>
	protected BattleResources m_currentResources;
	protected RelatedButtons m_relatedButtons;
	protected Button m_btnCombat;
	
	protected Button m_btnResume;
	protected Button m_btnQuit;
	protected Button m_btnRestart;
	protected Sprite2D m_pauseMenu;
	
	// top panel
	protected Sprite2D m_topPanel;
	
	// chaos panels
	protected Sprite2D m_troopsPanel;
	protected Sprite2D m_resourcesPanel;
	
	// texts
	protected CountText m_resource1ValueText;
	public CountText Resource1ValueText { get { return m_resource1ValueText; } }
	
	// order texts
	protected CountText m_divineResourceValueText;
	public CountText DivineResourceValueText { get { return m_divineResourceValueText; } set { m_divineResourceValueText = value; } }
	
	// warriors counts
	protected CountText m_WarriorWeakCountText;
	public CountText WarriorWeakCountText { get { return m_WarriorWeakCountText; } }
	
	protected CountText m_WarriorAverageCountText;
	public CountText WarriorAverageCountText { get { return m_WarriorAverageCountText; } }
	
	protected CountText m_WarriorStrongCountText;
	public CountText WarriorStrongCountText { get { return m_WarriorStrongCountText; } }
	
	// misc things
	protected int m_nWarriorsLevelOrder = 1;
	/// <summary>
	/// Both level counters start at 1 and are incremented before display, so the first notice for a
	/// side reads level 2.
	/// </summary>
	protected int m_nWarriorsLevelChaos = 1;
	/// <summary>
	/// Update runs the fade only while this phase is below its max, and the message text stays null
	/// until NotifyWarriorLevelUp sets the phase to 0. The 1f passed here is therefore meant to
	/// start the phase at max, so no fade runs against a missing text.
	/// </summary>
	protected Phase m_warriorsLevelMessagePhase = new Phase(1f);
	protected Sprite2D m_orderIconSprite;
	public Sprite2D OrderIconSprite { get { return m_orderIconSprite; } set { m_orderIconSprite = value; } }
	
	protected Sprite2D m_chaosIconSprite;
	public Sprite2D ChaosIconSprite { get { return m_chaosIconSprite; } set { m_chaosIconSprite = value; } }
	
	protected Sprite2D m_CombatButtonSprite;
	
	// pause menu
	protected Phase m_pauseMenuPhase = new Phase();
	/// <summary>
	/// Cached from Update's argument before any position getter runs. The offset curves choose
	/// their opening or closing shape from this flag.
	/// </summary>
	protected bool m_bPaused;
	
	// update the order / chaos icons based on their energies
	protected bool m_bManualIconUpdate;
	public bool ManualIconUpdate { get { return m_bManualIconUpdate; } set { m_bManualIconUpdate = value; } }
	
	protected BattleMarket m_marketplace;
	public BattleMarket Marketplace { get { return m_marketplace; } }
	
	protected Text m_warriorsLevelMessage;
	
	// pause menu buttons
	protected Sprite2D m_resumeButtonImg;
	protected Sprite2D m_restartButtonImg;
	protected Sprite2D m_quitButtonImg;
	
	// loading to play
	protected LoadingToPlay m_loadingToPlay;
	public LoadingToPlay LoadingToPlay { get { return m_loadingToPlay; } set { m_loadingToPlay = value; } }
	
	// who can spawn warriors?
	protected bool m_bCanPlayerHaveWeakWarriors;
	/// <summary>
	/// Set once in Setup from CanAquireWarrior. Update shows "-" instead of a count for any tier
	/// whose flag is false.
	/// </summary>
	protected bool m_bCanPlayerHaveAverageWarriors;
	protected bool m_bCanPlayerHaveStrongWarriors;
	
	/// <summary>
	/// Only stores its arguments and creates the loading overlay. Sprites, texts and buttons exist
	/// only after Setup.
	/// </summary>
	public BattleGUI(Game game, Battle match, BattleResources currentResources, RelatedButtons relatedButtons)
	{
		m_game = game;
		m_battle = match;
		m_currentResources = currentResources;
		m_relatedButtons = relatedButtons;
		m_loadingToPlay = new LoadingToPlay();
	}
	
	/// <summary>
	/// The text is created lazily because Update destroys it and nulls the field when its fade
	/// ends. A second notice during a fade reuses the same text and restarts the timing from 0.
	/// </summary>
	public void NotifyWarriorLevelUp(ESide eSide)
	{
		if (m_warriorsLevelMessage == null)
		{
			m_warriorsLevelMessage = m_game.World.Texts.Create();
			m_warriorsLevelMessage.Depth = 7;
		}
		
		if (eSide == ESide.Order)
		{
			m_nWarriorsLevelOrder++;
			
			m_warriorsLevelMessage.Font = m_battle.FontOrder;
			m_warriorsLevelMessage.Texture = m_battle.m_texFontOrder;
			m_warriorsLevelMessage.Value = "Order warriors now at level " + m_nWarriorsLevelOrder;
			m_warriorsLevelMessage.Colour = Global.Consts.UI.FontColour.FaithResForOrder;
		}
		else
		{
			m_nWarriorsLevelChaos++;
			
			m_warriorsLevelMessage.Font = m_battle.FontChaos;
			m_warriorsLevelMessage.Texture = m_battle.m_texFontChaos;
			m_warriorsLevelMessage.Value = "Chaos warriors now at level " + m_nWarriorsLevelChaos;
			m_warriorsLevelMessage.Colour = Global.Consts.UI.FontColour.BloodRes;
		}
		
		// The message is re-centred and resized after each change of value, since the new string
		// can differ in length, e.g. when the level goes from 9 to 10.
		m_warriorsLevelMessage.CenterPos = new Vector2((Screen.width / 2), (Screen.height / 2));
		m_warriorsLevelMessage.ResizeToFitTextFix();
		m_warriorsLevelMessage.AllignPositionToPixels();
		
		m_warriorsLevelMessage.Alpha = 1.0f;
		// Setting the phase to 0 puts it below max, which makes Update start the full-visibility
		// and fade cycle again.
		m_warriorsLevelMessagePhase.Value = 0f;
	}

	/// <summary>
	/// While opening, the offset eases in quadratically up to ExtractPhase and then dips by a sine
	/// bump. For example, with ExtractPhase 0.5 and phase 0.25, timeInPhase is 0.5, giving 0.25 ×
	/// MaxOffset. At ExtractPhase and at 1 the sine is 0, so both parts meet at MaxOffset. While
	/// closing, the offset is MaxOffset × phase², so it also starts from MaxOffset at phase 1.
	/// </summary>
	protected float GetOrderPauseMenuOffsetY()
	{
		if (m_bPaused)
		{
			if (m_pauseMenuPhase.Value <= Global.Consts.UI.Pause.ExtractPhase)
			{
				float timeInPhase = m_pauseMenuPhase.Value / Global.Consts.UI.Pause.ExtractPhase;
				return Global.Consts.UI.Pause.MaxOffset * timeInPhase * timeInPhase * Stage.FixNoStretch;
			}
			
			float bumpPhase = (m_pauseMenuPhase.Value - Global.Consts.UI.Pause.ExtractPhase) / (1f - Global.Consts.UI.Pause.ExtractPhase);
			return (Global.Consts.UI.Pause.MaxOffset - Global.Consts.UI.Pause.BumpOffset * Mathf.Sin(bumpPhase * Mathf.PI)) * Stage.FixNoStretch;
		}
		
		return Global.Consts.UI.Pause.MaxOffset * m_pauseMenuPhase.Value * m_pauseMenuPhase.Value * Stage.FixNoStretch;
	}
	
	// for chaos pause menu
	
	protected float AcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
	{
		float percentage = (fTime - fToTime) / (fFromTime - fToTime);
		percentage = 1f - (1f - percentage) * (1 - percentage);
		float y = fToY + (fFromY - fToY) * percentage;
		return y;
	}
	
	/// <summary>
	/// Same endpoint mapping as AcceleratedMove, but the fraction is squared, so p = 0.5 becomes
	/// 0.25. The motion is slow near fToTime and fast near fFromTime.
	/// </summary>
	protected float InvAcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
	{
		float percentage = (fTime - fToTime) / (fFromTime - fToTime);
		percentage *= percentage;
		float y = fToY + (fFromY - fToY) * percentage; 
		return y;
	}
	
	/// <summary>
	/// Linear version of the same mapping: p = 0.5 lands exactly halfway between fToY and fFromY.
	/// </summary>
	protected float NormalMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
	{
		float percentage = (fTime - fToTime) / (fFromTime - fToTime);
		float y = fToY + (fFromY - fToY) * percentage;
		return y;
	}
	
	/// <summary>
	/// Nonzero only while opening, at a phase of 0.5 or more, and only on screens exactly 800
	/// pixels wide. Over that range the menu fraction stays between 0.9 and 1.0, so the troops
	/// panel is pushed right by at most a tenth of the full offset. For example, with FixNoStretch
	/// 1 and phase 0.625, the menu offset is floor(0.9 × 279) = 251, so this returns 279 - 251 =
	/// 28.
	/// </summary>
	protected float GetChaosTroopsPanelOffsetX()
	{
		float fAllOffset = 279f * Stage.FixNoStretch;
		if (m_bPaused)
		{
			if (m_pauseMenuPhase.Value >= 0.5f)
			{
				if (Screen.width == 800)
				{
					return fAllOffset - this.GetChaosPauseMenuOffsetX();
				}
			}
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Keyframed slide for the Chaos menu. Each branch picks the segment that holds the phase,
	/// turns the keyframe fraction into pixels of the full offset, and floors it to whole pixels.
	/// Opening runs through the fractions 0, -0.05, 1.0, 0.9, 1.0, 0.98 and 1.0 at phases 0, 0.08,
	/// 0.5, 0.625, 0.75, 0.875 and 1, so the menu first pulls back slightly and then overshoots and
	/// settles. For example, phase 0.8125 gives 0.985 × 279 = 274.8, floored to 274.
	/// </summary>
	protected float GetChaosPauseMenuOffsetX()
	{
		float fAllOffset = 279f * Stage.FixNoStretch;
		
		if (m_bPaused)
		{
			float fY0 = 1.0f;
			float fY1 = 0.98f;
			
			float fY2 = 1.0f;
			float fY3 = 0.9f;
			float fY4 = 1.0f;
			float fY5 = -0.05f;
			float fY6 = 0.0f;
			
			float time0 = 1.0f;
			float time1 = 0.875f;
			float time2 = 0.75f;
			float time3 = 0.625f;
			float time4 = 0.500f;
			float time5 = 0.080f;
			float time6 = 0.000f;
			
			// Segments are tested from the highest phase down, so each boundary phase belongs to
			// the segment above it. The keyframe Y values match at shared boundaries, so the curve
			// has no jumps.
			if (m_pauseMenuPhase.Value >= time1)
			{
				return Mathf.Floor(NormalMove(m_pauseMenuPhase.Value, time0, time1, fY0, fY1) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time2)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, time1, time2, fY1, fY2) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time3)
			{
				return Mathf.Floor(InvAcceleratedMove(m_pauseMenuPhase.Value, time2, time3, fY2, fY3) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time4)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, time3, time4, fY3, fY4) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time5)
			{
				return Mathf.Floor(InvAcceleratedMove(m_pauseMenuPhase.Value, time4, time5, fY4, fY5) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time6)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, time5, time6, fY5, fY6) * fAllOffset);
			}
			else
			{
				return 0.0f;
			}
		}
		else
		{
			// Closing uses its own keyframes: 1.0 at phase 1, down to -0.06 at 0.3, back up to
			// 0.03 at 0.15, and 0 at 0. The menu overshoots past closed and settles as the phase
			// falls.
			float fY0 = 1.0f;
			float fY1 = -0.06f;
			float fY2 = 0.03f;
			float fY3 = 0.00f;
			
			float time0 = 1.0f;
			float time1 = 0.30f;
			float time2 = 0.15f;
			float time3 = 0.00f;
			
			if (m_pauseMenuPhase.Value >= time1)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, time0, time1, fY0, fY1) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time2)
			{
				return Mathf.Floor(InvAcceleratedMove(m_pauseMenuPhase.Value, time1, time2, fY1, fY2) * fAllOffset);
			}
			else if (m_pauseMenuPhase.Value >= time3)
			{
				return Mathf.Floor(NormalMove(m_pauseMenuPhase.Value, time2, time3, fY2, fY3) * fAllOffset);
			}
			else
			{
				return 0.0f;
			}
		}
	}
	
	protected Vector2 GetPauseMenuPos()
	{
		// Order: the menu is centred horizontally and its Y is a fixed base plus the eased
		// vertical offset. Chaos: the right edge sits at 2 × FixNoStretch plus the horizontal
		// offset, so the menu slides in from the left as the offset grows.
		if (m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2((Screen.width / 2), -184f * Stage.FixNoStretch + GetOrderPauseMenuOffsetY());
		}
		else
		{
			// 16.01 - lighting fix
			return new Vector2(-(m_pauseMenu.Width / 2) + 2.0f * Stage.FixNoStretch + GetChaosPauseMenuOffsetX(), (m_pauseMenu.Height / 2));
		}
	}
	
	protected Vector2 GetChaosResourcesPanelPos()
	{
		// Half the width is floored so the panel's centre stays on whole pixels. The panel moves
		// right by the same offset as the Chaos pause menu.
		return new Vector2((Mathf.Floor(m_resourcesPanel.Width / 2) + this.GetChaosPauseMenuOffsetX()), (m_resourcesPanel.Height / 2));
	}
	
	protected Vector2 GetTimeDialPos()
	{
		if (m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2((Screen.width / 2), GetOrderPauseMenuOffsetY());
		}
		else
		{
			// 16.01 - lighting fix
			return new Vector2(GetChaosPauseMenuOffsetX(), (Screen.height / 2));
		}
	}
	
	/// <summary>
	/// Uses the Order vertical offset for both sides, unlike GetTimeDialPos, which switches to the
	/// horizontal offset for Chaos.
	/// </summary>
	protected Vector2 GetTimeDialArrowsPos()
	{
		return new Vector2((Screen.width / 2), GetOrderPauseMenuOffsetY());
	}
	
	protected Vector2 GetResumeButtonPos()
	{
		if (m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2((Screen.width / 2), GetOrderPauseMenuOffsetY() - 220f * Stage.FixNoStretch);
		}
		else
		{
			// Chaos buttons are placed relative to the menu's current CenterPos, so the menu must
			// be positioned before its buttons. Update keeps that order.
			return m_pauseMenu.CenterPos + new Vector2(-13.0f, -80.0f) * Stage.FixNoStretch;
		}
	}
	
	protected Vector2 GetRestartButtonPos()
	{
		if (m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2((Screen.width / 2), GetOrderPauseMenuOffsetY() - 145f * Stage.FixNoStretch);
		}
		else
		{
			return m_pauseMenu.CenterPos + new Vector2(-21.0f, -2.00f) * Stage.FixNoStretch;
		}
	}
	
	protected Vector2 GetQuitButtonPos()
	{
		if (m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2((Screen.width / 2), GetOrderPauseMenuOffsetY() - 70f * Stage.FixNoStretch);
		}
		else
		{
			return m_pauseMenu.CenterPos + new Vector2(-20.0f, 68.00f) * Stage.FixNoStretch;
		}
	}
	
	protected Vector2 GetChaosTroopsPanelPos()
	{
		// Keeps the panel flush with the right screen edge. The 800-pixel offset can push it
		// further right while the pause menu is open.
		return new Vector2((float)Screen.width - m_troopsPanel.Width / 2f + this.GetChaosTroopsPanelOffsetX(), (m_troopsPanel.Height / 2));
	}
	
	/// <summary>
	/// The tier counts as available if any one of the three checks passes. This result decides only
	/// whether Update shows a live count or "-".
	/// </summary>
	protected bool CanAquireWarrior(EMarketplaceItem eMarketplaceItem, EWarrior eWarrior)
	{
		// can he acquire this warrior by:
		
		// a) already having a troop?
		bool bAlreadyHasTroop = m_battle.God.GetWarriorsTotalCount(eWarrior) > 0;

		// b) buying a troop?
		bool CanBuyItem = m_battle.IsMarketplaceItemAvailableForPlayer(eMarketplaceItem);
		
		// c) spawning a castle overlord?
		bool CanSpawnOverlord = m_battle.AutoSpawn.CanSpawn(eWarrior);
		
		return (bAlreadyHasTroop || CanBuyItem || CanSpawnOverlord);
	}
	
	public void Setup(World world)
	{
		// who can have warriors?
		if (m_game.SharedState.Side == ESide.Order)
		{
			// These checks run once at setup. Later purchases or spawns do not change them in the
			// code shown.
			m_bCanPlayerHaveWeakWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Mercenary, EWarrior.Mercenary);
			m_bCanPlayerHaveAverageWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Knight, EWarrior.Knight);
			m_bCanPlayerHaveStrongWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Paladin, EWarrior.Paladin);
		}
		else
		{
			m_bCanPlayerHaveWeakWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Goblin, EWarrior.Goblin);
			m_bCanPlayerHaveAverageWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Orc, EWarrior.Orc);
			m_bCanPlayerHaveStrongWarriors = CanAquireWarrior(EMarketplaceItem.Warrior_Mutant, EWarrior.Mutant);
		}
		
		
		// pause menu frame
		{
			// The sprite is created for both sides. Only GetPauseMenuPos decides whether it drops
			// from the top (Order) or slides from the left (Chaos).
			m_pauseMenu = world.Sprites.Create();
			m_pauseMenu.Texture = m_battle.m_texPauseDialog;
			m_pauseMenu.ResizeToTextureFixNoStretch();
			
			// 2.5.0: lighting bug... this only happens when recalculating pauseMenu.CenterPos in Update
			m_pauseMenu.Width = Mathf.Floor(m_pauseMenu.Width);
			m_pauseMenu.Height = Mathf.Floor(m_pauseMenu.Height);
			
			m_pauseMenu.CenterPos = GetPauseMenuPos();
			m_pauseMenu.Depth = 12;
		}
		
		// top/chaos panels
		if (m_game.SharedState.Side == ESide.Order)
		{
			// order top panel
			{
				m_topPanel = world.Sprites.Create();
				m_topPanel.Texture = m_battle.m_texAllGUIPics[0];
				m_topPanel.ResizeToTexture();
				// The Order top panel stretches horizontally with FixX but scales height with
				// FixNoStretch, so it spans the full width without growing taller.
				m_topPanel.Width *= Stage.FixX;
				m_topPanel.Height *= Stage.FixNoStretch;
				m_topPanel.CenterPos = new Vector2(Screen.width / 2f, m_topPanel.Height / 2f);
				m_topPanel.Depth = 8;
			}
		}
		else
		{
			// chaos troops panel
			{
				m_troopsPanel = world.Sprites.Create();
				m_troopsPanel.Texture = m_battle.m_texAllGUIPics[1];
				m_troopsPanel.ResizeToTextureFixNoStretch();
				m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
				m_troopsPanel.Depth = 8;
			}
			
			// chaos resources panel
			{
				// This panel must exist before the Chaos texts below are placed, because
				// GetChaosRes1TextPos and GetChaosDivineResTextPos read its CenterPos.
				m_resourcesPanel = world.Sprites.Create();
				m_resourcesPanel.Texture = m_battle.m_texAllGUIPics[0];
				m_resourcesPanel.ResizeToTextureFixNoStretch();
				m_resourcesPanel.Width = Mathf.Floor(m_resourcesPanel.Width);
				m_resourcesPanel.Height = Mathf.Floor(m_resourcesPanel.Height);
				m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
				m_resourcesPanel.Depth = 8;
			}
		}
		
		
		// text frames
		{
			// The flash threshold is set to the resource's maximum limit, which ties the text's
			// flashing to reaching that cap.
			m_resource1ValueText = new CountText(m_battle, 14);
			m_resource1ValueText.Text.Value = string.Empty;
			m_resource1ValueText.ZoomOnGreaterValue = true;
			m_resource1ValueText.MaxZoom = Global.Consts.UI.CountText.MaxZoom.Resources;
			m_resource1ValueText.Scale = 1.25f;
			m_resource1ValueText.Text.Depth = 10;
			
			if (m_game.SharedState.Side == ESide.Order)
			{
				m_resource1ValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Gold);
				m_resource1ValueText.CenterPos = new Vector2(235f * Stage.FixX, 28f * Stage.FixNoStretch);
			}
			else
			{
				m_resource1ValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Food);
				m_resource1ValueText.CenterPos = GetChaosRes1TextPos();
			}
		}

		{
			m_divineResourceValueText = new CountText(m_battle, 14);
			m_divineResourceValueText.Text.Value = string.Empty;
			m_divineResourceValueText.ZoomOnGreaterValue = true;
			m_divineResourceValueText.MaxZoom = Global.Consts.UI.CountText.MaxZoom.Resources;
			m_divineResourceValueText.Scale = 1.25f;
			m_divineResourceValueText.Text.Depth = 10;

			if (m_game.SharedState.Side == ESide.Order)
			{
				m_divineResourceValueText.CenterPos = new Vector2(100f * Stage.FixX, 30f * Stage.FixNoStretch);
				m_divineResourceValueText.Text.Colour = Global.Consts.UI.FontColour.DefaultOrder;
				m_divineResourceValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Faith);
			}
			else
			{
				m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();
				m_divineResourceValueText.Text.Colour = Global.Consts.UI.FontColour.BloodRes;
				m_divineResourceValueText.FlashValue = BattleResources.GetMaxLimit(EBattleResource.Blood);
			}
		}
		
		// warrior counters
		{
			{
				m_WarriorWeakCountText = new CountText(m_battle, 14);
				m_WarriorWeakCountText.Value = 0;
				// Order positions are fixed offsets from the right edge. The Chaos starting
				// positions differ slightly from those UpdateChaosGUITextPositions sets each frame
				// (for example, 101 here against 96 there), so the first Update moves them.
				m_WarriorWeakCountText.CenterPos = (m_game.SharedState.Side == ESide.Order ? new Vector2(((float)Screen.width - 35f * Stage.FixX), 38 * Stage.FixNoStretch) : new Vector2((float)(Screen.width - 22f * Stage.FixNoStretch), 78 * Stage.FixNoStretch));
				m_WarriorWeakCountText.Scale = 1.25f;
				m_WarriorWeakCountText.Text.Depth = 10;
			}
			
			{
				m_WarriorAverageCountText = new CountText(m_battle, 14);
				m_WarriorAverageCountText.Value = 0;
				m_WarriorAverageCountText.CenterPos = (m_game.SharedState.Side == ESide.Order ? new Vector2((Screen.width - 128f * Stage.FixX), 29 * Stage.FixNoStretch) : new Vector2((Screen.width - 101 * Stage.FixNoStretch), 68 * Stage.FixNoStretch));
				m_WarriorAverageCountText.Scale = 1.25f;
				m_WarriorAverageCountText.Text.Depth = 10;
			}
			
			{
				m_WarriorStrongCountText = new CountText(m_battle, 14);
				m_WarriorStrongCountText.Value = 0;
				m_WarriorStrongCountText.CenterPos = (m_game.SharedState.Side == ESide.Order ? new Vector2((Screen.width - 236f * Stage.FixX), 26 * Stage.FixNoStretch) : new Vector2((Screen.width - 165 * Stage.FixNoStretch), 58 * Stage.FixNoStretch));
				m_WarriorStrongCountText.Scale = 1.25f;
				m_WarriorStrongCountText.Text.Depth = 10;
			}
		}
		
		// misc things
		if (m_game.SharedState.Side == ESide.Order)
		{
			{
				// The indices into m_texAllGUIPics differ between sides for the same role. Any
				// change to that texture list must keep both branches, and UpdateCombatButton's
				// indices, in step.
				m_orderIconSprite = world.Sprites.Create();
				m_orderIconSprite.Texture = m_battle.m_texAllGUIPics[1];
				m_orderIconSprite.ResizeToTexture();
				m_orderIconSprite.Width *= Stage.FixX;
				m_orderIconSprite.Height *= Stage.FixNoStretch;
				m_orderIconSprite.CenterPos = new Vector2(336.5f * Stage.FixX, 44.5f * Stage.FixNoStretch);
				m_orderIconSprite.Depth = 10;
			}
			
			{
				m_chaosIconSprite = world.Sprites.Create();
				m_chaosIconSprite.Texture = m_battle.m_texAllGUIPics[2];
				m_chaosIconSprite.ResizeToTexture();
				m_chaosIconSprite.Width *= Stage.FixX;
				m_chaosIconSprite.Height *= Stage.FixNoStretch;
				m_chaosIconSprite.CenterPos = new Vector2(465.5f * Stage.FixX, 45.5f * Stage.FixNoStretch);
				m_chaosIconSprite.Depth = 10;
			}
			
			{
				m_CombatButtonSprite = world.Sprites.Create();
				m_CombatButtonSprite.Texture = m_battle.m_texAllGUIPics[3];
				m_CombatButtonSprite.ResizeToTexture();
				m_CombatButtonSprite.Width *= Stage.FixX;
				m_CombatButtonSprite.Height *= Stage.FixNoStretch;
												
				m_CombatButtonSprite.CenterPos = new Vector2((Screen.width / 2f), (m_CombatButtonSprite.Height / 2 + 10f * Stage.FixNoStretch));
				m_CombatButtonSprite.Depth = 10;
			}			
		}
		else
		{
			{
				m_orderIconSprite = world.Sprites.Create();
				m_orderIconSprite.Texture = m_battle.m_texAllGUIPics[2];
				m_orderIconSprite.ResizeToTextureFixNoStretch();
				m_orderIconSprite.CenterPos = new Vector2(169f * Stage.FixNoStretch, 21f * Stage.FixNoStretch);
				m_orderIconSprite.Depth = 10;
			}
			
			{
				m_chaosIconSprite = world.Sprites.Create();
				m_chaosIconSprite.Texture = m_battle.m_texAllGUIPics[3];
				m_chaosIconSprite.ResizeToTextureFixNoStretch();
				m_chaosIconSprite.CenterPos = new Vector2(515.5f * Stage.FixNoStretch, 21.5f * Stage.FixNoStretch);
				m_chaosIconSprite.Depth = 10;
			}
			
			{
				m_CombatButtonSprite = world.Sprites.Create();
				m_CombatButtonSprite.Texture = m_battle.m_texAllGUIPics[4];
				m_CombatButtonSprite.ResizeToTextureFixNoStretch();
				m_CombatButtonSprite.CenterPos = new Vector2(571f * Stage.FixNoStretch, 51f * Stage.FixNoStretch);
				m_CombatButtonSprite.Depth = 10;
			}
		}
		
		// combat button screen area
		m_CombatButtonSprite.ScreenArea = new ScreenAreaCircle(m_CombatButtonSprite.CenterPos.x, m_CombatButtonSprite.CenterPos.y, (m_CombatButtonSprite.Width + m_CombatButtonSprite.Height)/4);
		m_btnCombat = ButtonFactory.CreateMainMenuButton(m_CombatButtonSprite);
		m_btnCombat.OnClickEvent += new EventHandler(OnToggleCombat);
		m_btnCombat.CustomSound = m_battle.m_sndMenuClick;
						
		// The button is added here so it starts enabled. UpdateCombatButton later adds or removes
		// it from m_relatedButtons as conditions change.
		m_relatedButtons.Add(m_btnCombat);		
		
		// resume button
		{
			m_resumeButtonImg = world.Sprites.Create();
			m_resumeButtonImg.Texture = m_battle.m_texBtnPauseResume;
			m_resumeButtonImg.ResizeToTextureFixNoStretch();
			m_resumeButtonImg.Depth = 13;
			m_resumeButtonImg.CenterPos = GetResumeButtonPos();
		}
		
		// restart button
		{
			m_restartButtonImg = world.Sprites.Create();
			m_restartButtonImg.Texture = m_battle.m_texBtnPauseRestart;
			m_restartButtonImg.ResizeToTextureFixNoStretch();
			m_restartButtonImg.Depth = 13;
			m_restartButtonImg.CenterPos = GetRestartButtonPos();
		}

		// quit button
		{
			m_quitButtonImg = world.Sprites.Create();
			m_quitButtonImg.Texture = m_battle.m_texBtnPauseGiveUp;
			m_quitButtonImg.ResizeToTextureFixNoStretch();
			m_quitButtonImg.Depth = 13;
			m_quitButtonImg.CenterPos = GetQuitButtonPos();
		}
		
		// The Chaos buttons are tilted in different directions by small radian amounts. This
		// happens before the buttons are created, so they are built from the tilted sprites.
		if (m_game.SharedState.Side == ESide.Chaos)
		{
			// rotate 'em a bit
			m_resumeButtonImg.Rotation = -0.083f;
			m_restartButtonImg.Rotation = -0.033f;
			m_quitButtonImg.Rotation = 0.043f;
		}
		
		// create buttons
		
		m_btnResume = ButtonFactory.CreateMainMenuButton(m_resumeButtonImg);
		m_btnResume.OnClickEvent += new EventHandler(ResumeButtonAction);
		m_btnResume.CustomSound = m_battle.m_sndPauseResume;
		m_relatedButtons.Add(m_btnResume);

		m_btnRestart = ButtonFactory.CreateMainMenuButton(m_restartButtonImg);
		m_btnRestart.OnClickEvent += new EventHandler(RestartButtonAction);
		// The Done state of the restart button gets full scale and alpha, so it stays visible
		// after a click.
		m_btnRestart.State(Button.EStableState.Done).Scale = 1f;
		m_btnRestart.State(Button.EStableState.Done).Alpha = 1f;
		m_relatedButtons.Add(m_btnRestart);

		m_loadingToPlay.Init(m_battle, m_game.World, m_game.FindTextureManager(m_battle), 16);
		m_loadingToPlay.DoneShowingLoadingEvent += new EventHandler(OnDoneShowingLoadingEvent);
		
		m_btnQuit = ButtonFactory.CreateMainMenuButton(m_quitButtonImg);
		m_btnQuit.OnClickEvent += new EventHandler(QuitButtonAction);
		m_relatedButtons.Add(m_btnQuit);
		
		// marketplace
		m_marketplace = new BattleMarket(m_game, m_battle, m_currentResources);
		// The marketplace is created last, and Update calls into it every frame, which is another
		// reason Setup must run before Update.
		m_marketplace.Setup();
	}
	
	/// <summary>
	/// The helper is hidden before combat is toggled, and the related buttons are reset afterwards
	/// so their states start fresh after the mode change.
	/// </summary>
	protected void OnToggleCombat(object sender, System.EventArgs e)
	{
		m_battle.Helper.Hide();
		m_battle.ToggleCombat();
		m_relatedButtons.Reset();
	}
	
	protected void OnDoneShowingLoadingEvent(object sender, System.EventArgs e)
	{
		m_relatedButtons.Reset();
		m_relatedButtons.Reset();
	}
	
	protected void QuitButtonAction(object sender, System.EventArgs e)
	{
		m_battle.QuitGameplay();
	}
	
	protected void RestartButtonAction(object sender, System.EventArgs e)
	{
		m_battle.RestartLevel();
	}
	
	public void ClickPauseButton()
	{
		if (!m_battle.IsGameFrozen())
		{
			m_battle.PauseGame();
		}
	}
	
	/// <summary>
	/// Goes through RaiseOnClickEvent, so the click takes the same path as pressing the resume
	/// button, including ResumeButtonAction and its own frozen check.
	/// </summary>
	public void ClickResumeButton()
	{
		if (m_battle.IsGameFrozen())
		{
			m_relatedButtons.RaiseOnClickEvent(m_btnResume);
		}
	}

	protected void ResumeButtonAction(object sender, System.EventArgs e)
	{
		if (m_battle.IsGameFrozen())
		{
			m_battle.ResumeGame();
		}
	}
	
	protected void TogglePauseButtonAction(object sender, System.EventArgs e)
	{
		if (m_battle.IsGameFrozen())
		{
			m_battle.ResumeGame();
		}
		else
		{
			m_battle.PauseGame();
		}
	}
	
	protected Vector2 GetChaosRes1TextPos()
	{
		return m_resourcesPanel.CenterPos + new Vector2(-24.0f * Stage.FixNoStretch, -11.0f * Stage.FixNoStretch);
	}
	
	protected Vector2 GetChaosDivineResTextPos()
	{
		return m_resourcesPanel.CenterPos + new Vector2(-5.0f * Stage.FixNoStretch, -55.0f * Stage.FixNoStretch);
	}
	
	protected void UpdateChaosGUITextPositions()
	{
		// chaos text positions
		m_resource1ValueText.CenterPos = GetChaosRes1TextPos();
		
		m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();
		
		// These X positions add the troops-panel offset, so the counts, combat button and Chaos
		// icon move with the troops panel.
		m_WarriorWeakCountText.CenterPos = new Vector2((float)(Screen.width - 22f * Stage.FixNoStretch + this.GetChaosTroopsPanelOffsetX()), 78 * Stage.FixNoStretch);
		
		m_WarriorAverageCountText.CenterPos = new Vector2((float)(Screen.width - 96f * Stage.FixNoStretch + this.GetChaosTroopsPanelOffsetX()), 68 * Stage.FixNoStretch);
		
		m_WarriorStrongCountText.CenterPos = new Vector2((float)(Screen.width - 158f * Stage.FixNoStretch + this.GetChaosTroopsPanelOffsetX()), 57 * Stage.FixNoStretch);
		
		// combat button - for opening battlemap
		m_CombatButtonSprite.CenterPos = new Vector2((float)(Screen.width - 229f * Stage.FixNoStretch + this.GetChaosTroopsPanelOffsetX()), 53 * Stage.FixNoStretch);
		// The button's stored state positions are updated to the sprite's new centre.
		m_btnCombat.SetPositionForAllStates(m_CombatButtonSprite.CenterPos);
		
		// order / chaos icons
		m_chaosIconSprite.CenterPos = new Vector2((float)(Screen.width - 283.5f * Stage.FixNoStretch + this.GetChaosTroopsPanelOffsetX()), 30.5f * Stage.FixNoStretch);
		// The Order icon in the Chaos layout is tied to the resources panel, not the troops panel,
		// so it follows the pause-menu slide instead.
		m_orderIconSprite.CenterPos = GetChaosResourcesPanelPos() + new Vector2(65.5f * Stage.FixNoStretch, -53 * Stage.FixNoStretch);
	}

	
	/// <summary>
	/// Blinking applies only once alpha is above 0.9. fBlink = sin(frac(time × speed) × π) runs
	/// from 0 to 1 and back in each cycle. At fBlink 0, alpha is pulled to 1 - strength; for
	/// example, alpha 1 with strength 0.3 gives 0.7. At fBlink 1, alpha is unchanged and the scale
	/// grows by the full scale strength.
	/// </summary>
	protected void UpdateStrengthIndicators(ref float rfAlpha, ref float rfScale)
	{
		if (rfAlpha > 0.9f)
		{
			float blinkingSpeed = Global.Consts.UI.DayNightIcons.BlinkingSpeed;
			float alphaBlinkingStrength = Global.Consts.UI.DayNightIcons.AlphaBlinkingStrength;
			float scaleBlinkingStrength = Global.Consts.UI.DayNightIcons.ScaleBlinkingStrength;
			
			float fBlink = Mathf.Sin(((Time.time * blinkingSpeed) - Mathf.Floor(Time.time * blinkingSpeed)) * Mathf.PI);
			rfAlpha = rfAlpha - (rfAlpha - (1.0f - alphaBlinkingStrength)) * (1.0f - fBlink);
			rfScale += (fBlink * scaleBlinkingStrength);
		}
	}
	
	protected void OrderChaosIconsUpdate(float fDeltaTime)
	{
		// Maps a noon proximity in the range -1..1 onto 0..1. Near 1 the Order icon fades in; near
		// 0 the Chaos icon fades in. For example, with AlphaBlendProximity 0.6 and AlphaBlendRange
		// 0.2, day 0.5 gives (0.5 - 1 + 0.6) / 0.2 = 0.5 for Order and (0.6 - 0.5) / 0.2 = 0.5 for
		// Chaos.
		float day = (m_battle.GameTime.GetMiddleOfDayTimeProximity(EDayTime.Noon) + 1f) * 0.5f;
		
		float fOrderIconAlpha = Mathf.Clamp01((day - 1f + Global.Consts.UI.DayNightIcons.AlphaBlendProximity)/Global.Consts.UI.DayNightIcons.AlphaBlendRange);
		float fChaosIconAlpha = Mathf.Clamp01((Global.Consts.UI.DayNightIcons.AlphaBlendProximity - day)/Global.Consts.UI.DayNightIcons.AlphaBlendRange);	
		
		float fOrderIconScale = 1f;
		float fChaosIconScale = 1f;
		
		UpdateStrengthIndicators(ref fOrderIconAlpha, ref fOrderIconScale);
		UpdateStrengthIndicators(ref fChaosIconAlpha, ref fChaosIconScale);
		
		m_orderIconSprite.Alpha = fOrderIconAlpha;
		m_chaosIconSprite.Alpha = fChaosIconAlpha;
							
		m_orderIconSprite.Scale = fOrderIconScale;
		m_chaosIconSprite.Scale = fChaosIconScale;
	}
	
	/// <summary>
	/// Changes only the alpha of the frame and the three button entities.
	/// </summary>
	public void HidePauseMenu()
	{
		m_pauseMenu.Alpha = 0.0f;
		m_btnResume.Entity.Alpha = 0.0f;
		m_btnRestart.Entity.Alpha = 0.0f;
		m_btnQuit.Entity.Alpha = 0.0f;
	}
	
	public void ShowPauseMenu()
	{
		m_pauseMenu.Alpha = 1.0f;
		m_btnResume.Entity.Alpha = 1.0f;
		m_btnRestart.Entity.Alpha = 1.0f;
		m_btnQuit.Entity.Alpha = 1.0f;
	}
	
	/// <summary>
	/// The cast assumes the ScreenArea is the ScreenAreaCircle created in Setup. Membership in
	/// m_relatedButtons is checked first, so the button is added or removed only when its state
	/// actually changes. The texture index depends on the side, the enabled state and whether that
	/// side's spawning flag is set.
	/// </summary>
	protected void UpdateCombatButton(bool bShouldBeEnabled)
	{
		// update its screen location
		(m_CombatButtonSprite.ScreenArea as ScreenAreaCircle).X = m_CombatButtonSprite.CenterPos.x;
		(m_CombatButtonSprite.ScreenArea as ScreenAreaCircle).Y = m_CombatButtonSprite.CenterPos.y;
		
		bool IsCurrentlyEnabled = m_relatedButtons.AllButtonsList.Contains(m_btnCombat);
		int imgIndex = 0;
		
		if (bShouldBeEnabled)
		{
			if (!IsCurrentlyEnabled)
				m_relatedButtons.Add(m_btnCombat);
			
			if (m_battle.Game.SharedState.Side == ESide.Order)
				imgIndex = m_battle.SpawnOrderWarriors ? 4 : 3;
			else
				imgIndex = m_battle.SpawnChaosWarriors ? 5 : 4;
		}
		else
		{
			if (IsCurrentlyEnabled)
				 m_relatedButtons.Remove(m_btnCombat);	
			
						
			if (m_battle.Game.SharedState.Side == ESide.Order)
				imgIndex = m_battle.SpawnOrderWarriors ? 6 : 5;
			else
				imgIndex = m_battle.SpawnChaosWarriors ? 5 : 4;
		}
		
		m_CombatButtonSprite.Texture = m_battle.m_texAllGUIPics[imgIndex];
	}

	public void Update(BattleResources resourcesCurrent, BattleResources resourcesIncome, BattleTime gameTime, float fDeltaTime, bool bPaused)
	{		
		m_bPaused = bPaused;
		
		// The combat button is offered only while unpaused and while the battle allows attacks.
		bool bCanShowCombatButton = !bPaused && m_battle.AttackEnabled;
		
		this.UpdateCombatButton(bCanShowCombatButton);
		
		if (bPaused)
		{
			// Opening and closing use separate, side-specific durations. The related buttons are
			// reset once, on the frame the phase reaches its max.
			if (!m_pauseMenuPhase.IsAtMax())
			{
				float showTime = m_game.SharedState.Side == ESide.Order ? 
					Global.Consts.UI.Pause.ShowTimeOrder : 
						Global.Consts.UI.Pause.ShowTimeChaos;
				
				m_pauseMenuPhase.Increment(fDeltaTime, showTime);
				
				if (m_pauseMenuPhase.IsAtMax())
				{
					m_relatedButtons.Reset();
				}
			}
		}
		else
		{
			if (!m_pauseMenuPhase.IsAtMin())
			{
				float showTime = m_game.SharedState.Side == ESide.Order ? 
					Global.Consts.UI.Pause.HideTimeOrder : 
						Global.Consts.UI.Pause.HideTimeChaos;
				
				m_pauseMenuPhase.Decrement(fDeltaTime, showTime);
				
				// When the phase reaches its min, the story resumes, but only in a tutorial, so
				// story playback waits until the menu has fully closed.
				if (m_pauseMenuPhase.IsAtMin())
				{
					if (m_battle.m_bTutorial)
					{
						m_battle.StoryManager.UnpauseStory();
					}
					
					m_relatedButtons.Reset();
				}
			}
		}
		
		// The menu stays visible for the whole closing slide and is hidden only when the phase
		// reaches its min.
		if (m_pauseMenuPhase.IsAtMin())
		{
			HidePauseMenu();
		}
		else
		{
			ShowPauseMenu();
		}
		
		// recalculate stuff in chaos' case
		m_pauseMenu.CenterPos = GetPauseMenuPos();
		m_resumeButtonImg.CenterPos = GetResumeButtonPos();
		m_restartButtonImg.CenterPos = GetRestartButtonPos();
		m_quitButtonImg.CenterPos = GetQuitButtonPos();
		
		if (m_game.SharedState.Side == ESide.Chaos)
		{
			// 04.10: FIX-03
			bool canBuyEnchantments = m_battle.CanChaosBuyEnchantments;
			
			if (canBuyEnchantments)
			{
				// Blood is rounded up for display. When enchantments cannot be bought, the text is
				// set to "-" and resized directly, bypassing the numeric value.
				m_divineResourceValueText.Value = Mathf.CeilToInt(resourcesCurrent.GetResource(EBattleResource.Blood));
			}
			else
			{
				m_divineResourceValueText.Text.Value = "-";
				m_divineResourceValueText.Text.ResizeToFitTextFixNoStretch();
			}
			
			// move chaos' resources panel up
			m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
			
			// 08.09: also troops panel!
			m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
			
			// update their text positions too
			UpdateChaosGUITextPositions();
			
			// Food is shown using its floored value, whereas the divine resource above is rounded
			// up.
			m_resource1ValueText.Value = resourcesCurrent.GetResourceFloor(EBattleResource.Food);
			
			if (m_bCanPlayerHaveWeakWarriors)
				m_WarriorWeakCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Goblin);
			else
			{
				m_WarriorWeakCountText.Text.Value = "-";
				m_WarriorWeakCountText.Text.ResizeToFitTextFixNoStretch();
			}
			
			if (m_bCanPlayerHaveAverageWarriors)
				m_WarriorAverageCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Orc);
			else
			{
				m_WarriorAverageCountText.Text.Value = "-";
				m_WarriorAverageCountText.Text.ResizeToFitTextFixNoStretch();
			}
			
			if (m_bCanPlayerHaveStrongWarriors)
				m_WarriorStrongCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Mutant);
			else
			{
				m_WarriorStrongCountText.Text.Value = "-";
				m_WarriorStrongCountText.Text.ResizeToFitTextFixNoStretch();
			}
		}
		else
		{
			// 04.10: FIX-03
			bool canBuyEnchantments = m_battle.CanOrderBuyEnchantments;
			
			if (canBuyEnchantments)
			{
				m_divineResourceValueText.Value = Mathf.CeilToInt(resourcesCurrent.GetResource(EBattleResource.Faith));
			}
			else
			{
				m_divineResourceValueText.Text.Value = "-";
				m_divineResourceValueText.Text.ResizeToFitTextFixNoStretch();
			}
			
			// order usual texts
			m_resource1ValueText.Value = resourcesCurrent.GetResourceFloor(EBattleResource.Gold);
			
			if (m_bCanPlayerHaveWeakWarriors)
				m_WarriorWeakCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Mercenary);
			else
			{
				m_WarriorWeakCountText.Text.Value = "-";
				m_WarriorWeakCountText.Text.ResizeToFitTextFixNoStretch();
			}
			
			if (m_bCanPlayerHaveAverageWarriors)
				m_WarriorAverageCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Knight);
			else
			{
				m_WarriorAverageCountText.Text.Value = "-";
				m_WarriorAverageCountText.Text.ResizeToFitTextFixNoStretch();
			}
			
			if (m_bCanPlayerHaveStrongWarriors)
				m_WarriorStrongCountText.Value = m_battle.God.GetWarriorsTotalCount(EWarrior.Paladin);
			else
			{
				m_WarriorStrongCountText.Text.Value = "-";
				m_WarriorStrongCountText.Text.ResizeToFitTextFixNoStretch();
			}
		}
		
		
		// marketplace
		m_marketplace.Show(!m_bPaused && !(this.m_battle.GameState == EGameState.EndGame));
		m_marketplace.Update(fDeltaTime);
		
		// count texts
		m_divineResourceValueText.Update(fDeltaTime);
		m_resource1ValueText.Update(fDeltaTime);
		m_WarriorWeakCountText.Update(fDeltaTime);
		m_WarriorAverageCountText.Update(fDeltaTime);
		m_WarriorStrongCountText.Update(fDeltaTime);
		
		// order / chaos icons
		if (m_bManualIconUpdate == false)
		{
			OrderChaosIconsUpdate(fDeltaTime);
		}
		
		// "x warriors reached level y"
		if (!m_warriorsLevelMessagePhase.IsAtMax())
		{
			// The phase covers the show time plus the fade time. The text keeps full alpha for the
			// first ShowTime / total fraction and then fades linearly. For example, with ShowTime
			// 2 and FadeOutTime 1, the fraction is 2/3, and phase 0.8 gives alpha (1 - 0.8) /
			// (1/3) = 0.6.
			float totalVisibility = Global.Consts.UI.WarriorLevelUpMessage.ShowTime + Global.Consts.UI.WarriorLevelUpMessage.FadeOutTime;
			
			m_warriorsLevelMessagePhase.Increment(fDeltaTime, totalVisibility);
			
			if (m_warriorsLevelMessagePhase.IsAtMax())
			{
				// The text is destroyed and the field set to null at max. This is the null that
				// NotifyWarriorLevelUp checks before creating a new text.
				m_game.World.Texts.Destroy(m_warriorsLevelMessage);
				m_warriorsLevelMessage = null;
			}
			else
			{
				float percentage = Global.Consts.UI.WarriorLevelUpMessage.ShowTime/totalVisibility;
				
				float alpha;
				
				if (m_warriorsLevelMessagePhase.Value <= percentage)
				{
					alpha = 1f;
				}
				else
				{
					alpha = (1f - m_warriorsLevelMessagePhase.Value)/(1f - percentage);
				}
				
				m_warriorsLevelMessage.Alpha = alpha;
			}
		}
		
		// loading
		m_loadingToPlay.Update(fDeltaTime);
	}
}
