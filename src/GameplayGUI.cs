/*
 * Builds and animates the in-match HUD for the side in SharedState.Side: resource and warrior
 * counters, day/night strength icons, a combat toggle, a pause dialog with resume, help and quit
 * buttons, plus the marketplace and help screens. Setup must run once before Update, because
 * Update and every position helper read the sprites and counters that Setup creates, and Setup
 * picks the Order or Chaos layout. Each frame, Update moves m_pauseMenuPhase up (opening) or down
 * (closing) between 0 and 1. Every pause-related position is then recomputed from that phase:
 * Order slides the dialog vertically, and Chaos slides it horizontally along a keyframed curve
 * that also drags the Chaos panels and texts. Update also refreshes the counters and fades the
 * warrior level-up message.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameplayGUI
{
	// Constructors

	public GameplayGUI(Game game, Gameplay gameplay, GameResources currentResources, RelatedButtons relatedButtons)
	{
		// The constructor only stores collaborators; no sprite or counter exists until Setup runs.
		m_game = game;
		m_gameplay = gameplay;
		m_currentResources = currentResources;
		m_relatedButtons = relatedButtons;
		// Help is created here so the Help property works before Setup, which later calls Init on
		// this same instance.
		m_help = new Help();
	}

	// Properties

	public Phase PauseMenuPhase
	{
		// Update advances this Phase instance and every position helper reads it, so assigning a
		// new one redirects all pause animation.
		get { return m_pauseMenuPhase; }
		set { m_pauseMenuPhase = value; }
	}
	/// <summary>
	/// The counter properties return null until Setup has run.
	/// </summary>
	public CountText Resource1ValueText
	{
		get { return m_resource1ValueText; }
	}
	public CountText DivineResourceValueText
	{
		get { return m_divineResourceValueText; }
		// Update keeps driving whatever instance this field holds, so a replacement must already
		// be set up.
		set { m_divineResourceValueText = value; }
	}
	public CountText WarriorWeakCountText
	{
		get { return m_WarriorWeakCountText; }
	}
	public CountText WarriorAverageCountText
	{
		get { return m_WarriorAverageCountText; }
	}
	public CountText WarriorStrongCountText
	{
		get { return m_WarriorStrongCountText; }
	}
	public Marketplace Marketplace
	{
		get { return m_marketplace; }
	}
	public Help Help
	{
		get { return m_help; }
		set { m_help = value; }
	}

	// Methods

	public void NotifyWarriorLevelUp(ESide eSide)
	{
		// First time ?
		if (m_warriorsLevelMessage == null)
		{
			// The text is created lazily and kept only until its fade ends; Update then destroys
			// it and nulls the field, so the next notification creates it again.
			m_warriorsLevelMessage = m_game.World.Texts.Create();
			m_warriorsLevelMessage.Depth = Entity2D.EDepth.D07_LowestText;
		}

		// Setup text
		if(eSide == ESide.Order)
		{
			// Each side has its own counter starting at 1, so the first Order notification reads
			// "level 2".
			m_nWarriorsLevelOrder ++;
			// One text object serves both sides, so a new notification overwrites any message
			// still on screen, including its font, texture and colour.
			m_warriorsLevelMessage.Font = m_gameplay.FontOrder;
			m_warriorsLevelMessage.Texture = m_gameplay.m_texFontOrder;

			m_warriorsLevelMessage.Value = "Order warriors now at level " + m_nWarriorsLevelOrder.ToString();
			m_warriorsLevelMessage.Colour = Global.Consts.UI.FontColour.FaithResForOrder;
		}
		else
		{
			m_nWarriorsLevelChaos ++;
			m_warriorsLevelMessage.Font = m_gameplay.FontChaos;
			m_warriorsLevelMessage.Texture = m_gameplay.m_texFontChaos;

			m_warriorsLevelMessage.Value = "Chaos warriors now at level " + m_nWarriorsLevelChaos.ToString();
			m_warriorsLevelMessage.Colour = Global.Consts.UI.FontColour.RageRes;
		}
		
		// Allign pos
		m_warriorsLevelMessage.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
		m_warriorsLevelMessage.ResizeToFitTextFix();
		m_warriorsLevelMessage.AllignPositionToPixels();
				
		// Restart show phase
		m_warriorsLevelMessage.Alpha = 1.0f;
		// Resetting the phase to 0 restarts the hold-then-fade timeline in Update; alpha is forced
		// back to 1 in case an earlier message was mid-fade.
		m_warriorsLevelMessagePhase.Value = 0.0f;
	}
	// ---
	protected float GetOrderPauseMenuOffsetY()
	{
		// Opening (paused) eases in quadratically over phase 0..0.7, then dips back by up to 10
		// units at the sine peak and returns to 368 at phase 1. For example, phase 0.35 gives
		// 368·0.25 = 92 and phase 0.85 gives 358, both times FixNoStretch. Closing uses only the
		// plain quadratic, so there is no bounce on the way out.
		if(m_bPaused)
		{
			if(m_pauseMenuPhase.Value <= 0.7f)
			{
				float fA = m_pauseMenuPhase.Value / 0.7f;
				return 368.0f * fA * fA * Stage.FixNoStretch;
			}
			else
			{
				float fA = (m_pauseMenuPhase.Value - 0.7f) / 0.3f;
                return (368.0f - 10.0f * Mathf.Sin(fA * Mathf.PI)) * Stage.FixNoStretch;
			}
		}
		return 368.0f * m_pauseMenuPhase.Value * m_pauseMenuPhase.Value * Stage.FixNoStretch;
	}

	// ---
	protected float AcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
	{
		// Normalises fTime so that fToTime maps to 0 and fFromTime maps to 1, then eases with
		// 1-(1-t)², so the value changes fast near fToY and flattens near fFromY. Halfway gives
		// 0.75 of the way from fToY to fFromY. Callers must pass distinct times, because the span
		// is a divisor.
		float fSplineInterpF = (fTime - fToTime) / (fFromTime - fToTime);
		fSplineInterpF = 1.0f - (1.0f - fSplineInterpF) * 
			(1.0f - fSplineInterpF);
		
		float fCurValue = fToY + (fFromY - fToY) * fSplineInterpF;
		return fCurValue;
	}
	protected float InvAcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
	{
		// Same mapping as AcceleratedMove, but squared, so the change starts slowly at fToY and
		// speeds up towards fFromY; halfway gives 0.25 of the span.
		float fSplineInterpF = (fTime - fToTime) / (fFromTime - fToTime);
		fSplineInterpF *= fSplineInterpF;
		
		float fCurValue = fToY + (fFromY - fToY) * fSplineInterpF;
		return fCurValue;
	}
	protected float NormalMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
	{
		// Linear version of the same mapping; halfway gives exactly half the span.
		float fSplineInterpF = (fTime - fToTime) / (fFromTime - fToTime);
		float fCurValue = fToY + (fFromY - fToY) * fSplineInterpF;
		return fCurValue;
	}
	// ---
	protected float GetChaosTroopsPanelOffsetX()
	{
		// The troops panel shifts only on an 800-pixel-wide screen, while paused, in the second
		// half of the opening. The shift is the panel width minus the menu offset, so it is 0 when
		// the menu sits at full width. At phase 0.625 the offset is 0.9·279, which pushes the
		// panel right by about 28·FixNoStretch.
		float fWidthV = 279.0f * Stage.FixNoStretch;
		
		if(m_bPaused)
		{
			if(m_pauseMenuPhase.Value >= 0.5f)
			{
				if(Screen.width == 800)
				{
					return fWidthV - GetChaosPauseMenuOffsetX ();
				}
			}
		}
		return 0.0f;
	}
	protected float GetChaosPauseMenuOffsetX()
	{
		// Returns the Chaos pause menu's X offset as a fraction of 279·FixNoStretch, floored to
		// whole pixels. The t values are keyframe times and the c values are the fractions reached
		// at them; the t names are only aliases of c7..c13.
		float fWidth = 279.0f * Stage.FixNoStretch;
		if(m_bPaused)
		{
			const float c0 = 1.0f;
			const float c1 = 0.98f;
			const float c2 = 1.00f;
			const float c3 = 0.90f;
			const float c4 = 1.00f;
			const float c5 = -1.0f * 0.05f;
			const float c6 = 0.00f;
			const float c7 = 1.00f;
			const float c8 = 0.875f;
			const float c9 = 0.75f;
			const float c10 = 0.625f;
			const float c11 = 0.5f;
			const float c12 = 0.08f;
			const float c13 = 0.00f;
			
			const float t0 = c7;
			const float t1 = c8;
			const float t2 = c9;
			const float t3 = c10;
			const float t4 = c11;
			const float t5 = c12;
			const float t6 = c13;
			
			// Tracing the opening from phase 0 upwards: 0→0.08 pulls back to -0.05, 0.08→0.5
			// slides in to 1.0, then the fraction settles through 0.9 at 0.625, 1.0 at 0.75, 0.98
			// at 0.875 and 1.0 at phase 1.
			if(m_pauseMenuPhase.Value >= t1)
			{
				return Mathf.Floor(NormalMove(m_pauseMenuPhase.Value, t0, t1, c0, c1) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t2)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, t1, t2, c1, c2) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t3)
			{
				return Mathf.Floor(InvAcceleratedMove(m_pauseMenuPhase.Value, t2, t3, c2, c3) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t4)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, t3, t4, c3, c4) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t5)
			{
				return Mathf.Floor(InvAcceleratedMove(m_pauseMenuPhase.Value, t4, t5, c4, c5) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t6)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, t5, t6, c5, c6) * fWidth);
			}
			else
			{
				return 0.0f;
			}
		}
		else
		{
			// The closing curve, read as the phase falls from 1: 1.0 at phase 1, overshoot to
			// -0.06 at 0.3, back to 0.03 at 0.15, and 0 at phase 0.
			const float c0 = 1.0f;
			const float c1 = -1.0f * 0.06f;
			const float c2 = 0.03f;
			const float c3 = 0.00f;			
		
			const float t0 = 1.0f;
			const float t1 = 0.30f;
			const float t2 = 0.15f;
			const float t3 = 0.00f;
			
			if(m_pauseMenuPhase.Value >= t1)
			{
				return Mathf.Floor(AcceleratedMove(m_pauseMenuPhase.Value, t0, t1, c0, c1) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t2)
			{
				return Mathf.Floor(InvAcceleratedMove(m_pauseMenuPhase.Value, t1, t2, c1, c2) * fWidth);
			}
			else if(m_pauseMenuPhase.Value >= t3)
			{
				return Mathf.Floor(NormalMove(m_pauseMenuPhase.Value, t2, t3, c2, c3) * fWidth);
			}
			else
			{
				return 0.0f;
			}
		}
	}
	// ---
	protected Vector2 GetPauseMenuPos()
	{
		// For Order, the centre sits at -184·FixNoStretch when closed and at +184·FixNoStretch
		// when fully open. For Chaos, the menu starts a half-width left of x=0 and the offset
		// slides it right; this reads the menu's size, so the sprite must already be sized.
		if(m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2(Screen.width / 2, -184.0f * Stage.FixNoStretch + GetOrderPauseMenuOffsetY());
		}
		else
		{
			return new Vector2((-m_pauseMenu.Width / 2.0f) + 2.0f * Stage.FixNoStretch + GetChaosPauseMenuOffsetX(), m_pauseMenu.Height / 2);
		}
	}
	// ---
	protected Vector2 GetChaosResourcesPanelPos()
	{
		// The "- 0.0f" term contributes nothing. The resources panel moves right by the full pause
		// menu offset, staying left-aligned when the menu is closed.
		return new Vector2(Mathf.Floor(m_resourcesPanel.Width / 2) - 0.0f * Stage.FixNoStretch + 
			GetChaosPauseMenuOffsetX(), m_resourcesPanel.Height / 2);
	}
	protected Vector2 GetTimeDialPos()
	{
		if(m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2(Screen.width / 2, GetOrderPauseMenuOffsetY());
		}
		else
		{
			return new Vector2(GetChaosPauseMenuOffsetX(), Screen.height / 2);
		}
	}
	protected Vector2 GetTimeDialArrowsPos()
	{
		return new Vector2(Screen.width / 2, GetOrderPauseMenuOffsetY());
	}
	// ---
	protected Vector2 GetResumeButtonPos()
	{
		// Order buttons stack below the dialog's moving offset at -220, -145 and -70. Chaos
		// buttons are fixed offsets from the pause menu's current centre, so the menu must be
		// positioned before these helpers are called, as Update does.
		if(m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2(Screen.width / 2, GetOrderPauseMenuOffsetY() - 220.0f * Stage.FixNoStretch);
		}
		return m_pauseMenu.CenterPos + new Vector2(-13.0f, -80.0f) * Stage.FixNoStretch;
	}
	protected Vector2 GetHelpButtonPos()
	{
		if(m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2(Screen.width / 2, GetOrderPauseMenuOffsetY() - 145.0f * Stage.FixNoStretch);
		}
		return m_pauseMenu.CenterPos + new Vector2(-21.0f, -2.0f) * Stage.FixNoStretch;
	}
	protected Vector2 GetQuitButtonPos()
	{
		if(m_game.SharedState.Side == ESide.Order)
		{
			return new Vector2(Screen.width / 2, GetOrderPauseMenuOffsetY() - 70.0f * Stage.FixNoStretch);
		}
		return m_pauseMenu.CenterPos + new Vector2(-20.0f, 68.0f) * Stage.FixNoStretch;
	}
	protected Vector2 GetChaosTroopsPanelPos()
	{
		// The troops panel is right-aligned to the screen edge, plus the 800-pixel-only shift.
		return new Vector2(Screen.width - m_troopsPanel.Width / 2 + GetChaosTroopsPanelOffsetX(), m_troopsPanel.Height / 2); 
	}
	/// <summary>
	/// Both resource text positions are relative to the resources panel's centre, so the panel must
	/// be placed first.
	/// </summary>
	protected Vector2 GetChaosRes1TextPos()
	{
		return m_resourcesPanel.CenterPos + new Vector2(-24.0f, -11.0f) * Stage.FixNoStretch; 
	}
	// ---
	protected Vector2 GetChaosDivineResTextPos()
	{
		return m_resourcesPanel.CenterPos + new Vector2(-5.0f, -55.0f) * Stage.FixNoStretch; 
	}
	/// <summary>
	/// This is Chaos-only, because it reads m_resourcesPanel and m_troopsPanel, which Setup creates
	/// only for Chaos. Troop counters, the combat button and the chaos icon follow the troops-panel
	/// shift. The order icon follows the resources panel and therefore the full pause offset. These
	/// coordinates replace Setup's slightly different initial Chaos positions from the first Update
	/// onward.
	/// </summary>
	protected void UpdateChaosGUITextPositions()
	{
		m_resource1ValueText.CenterPos = GetChaosRes1TextPos();
		m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();

		m_WarriorWeakCountText.CenterPos = new Vector2(Screen.width - 22.0f * Stage.FixNoStretch + 
			GetChaosTroopsPanelOffsetX(), 78.0f * Stage.FixNoStretch);
        
		m_WarriorAverageCountText.CenterPos = new Vector2(Screen.width - 96.0f * Stage.FixNoStretch + 
			GetChaosTroopsPanelOffsetX(), 68.0f * Stage.FixNoStretch);
        
		m_WarriorStrongCountText.CenterPos = new Vector2(Screen.width - 158.0f * Stage.FixNoStretch + 
			GetChaosTroopsPanelOffsetX(), 57.0f * Stage.FixNoStretch);
        
		m_CombatButtonSprite.CenterPos = new Vector2(Screen.width - 229.0f * Stage.FixNoStretch + 
			GetChaosTroopsPanelOffsetX(), 53.0f * Stage.FixNoStretch);

		m_chaosIconSprite.CenterPos = new Vector2(Screen.width - 283.5f * Stage.FixNoStretch + 
			GetChaosTroopsPanelOffsetX(), 30.5f * Stage.FixNoStretch);
        
		m_orderIconSprite.CenterPos = GetChaosResourcesPanelPos() + new Vector2(63.5f, -45.0f) * 
			Stage.FixNoStretch;
	}
	// ---
	protected void UpdateStrengthIndicators(ref float rfAlpha, ref float rfScale)
	{
		// Blinking applies only to a nearly opaque icon. fSinB = sin(frac(time·speed)·π) rises
		// from 0 to 1 and back once per 1/speed seconds. Alpha then swings between 1-strength at
		// fSinB=0 and the original alpha at fSinB=1. For example, with alpha 1 and strength 0.3 it
		// ranges from 0.7 to 1.0, while the scale grows by up to ScaleBlinkingStrength.
		if(rfAlpha > 0.9f)
		{
			float fBlinkingSpeed = Global.Consts.UI.DayNightIcons.BlinkingSpeed;
			float fAlphaBlinkingStrength = Global.Consts.UI.DayNightIcons.AlphaBlinkingStrength;
            float fScaleBlinkingStrength = Global.Consts.UI.DayNightIcons.ScaleBlinkingStrength;
			
            float fSinB = Mathf.Sin((Time.time * fBlinkingSpeed - Mathf.Floor(Time.time * fBlinkingSpeed)) * 3.14159265f);
            rfAlpha = rfAlpha - (rfAlpha - (1.0f - fAlphaBlinkingStrength)) * (1.0f - fSinB);
            rfScale = rfScale + fSinB * fScaleBlinkingStrength;
		}
	}
	// ---
	protected void OrderChaosIconsUpdate(float fDeltaTime)
	{
        // The proximity is shifted and halved, so 1 maps to 1 and -1 maps to 0. Order fades in
        // once the indicator exceeds 1-AlphaBlendProximity, and Chaos fades in once it drops below
        // AlphaBlendProximity, each over AlphaBlendRange. For example, with 0.3 and 0.1, Order is
        // fully shown at 0.8 or above and Chaos at 0.2 or below.
        float fPowerIndicator = (m_gameplay.GameTime.GetMiddleOfDayTimeProximity(EDayTime.Noon) + 1) * 0.5f;
        float fOrderAlpha = Mathf.Clamp01((fPowerIndicator - 1.0f + Global.Consts.UI.DayNightIcons.AlphaBlendProximity) / Global.Consts.UI.DayNightIcons.AlphaBlendRange);
        float fChaosAlpha = Mathf.Clamp01((Global.Consts.UI.DayNightIcons.AlphaBlendProximity - fPowerIndicator) / Global.Consts.UI.DayNightIcons.AlphaBlendRange);

		float fOrderScale = 1.0f;
		float fChaosScale = 1.0f;
		
		UpdateStrengthIndicators(ref fOrderAlpha, ref fOrderScale);
		UpdateStrengthIndicators(ref fChaosAlpha, ref fChaosScale);

		m_orderIconSprite.Alpha = fOrderAlpha;
		m_chaosIconSprite.Alpha = fChaosAlpha;

		m_orderIconSprite.Scale = fOrderScale;
		m_chaosIconSprite.Scale = fChaosScale;
	}
	// ---
	public void Setup(World world)
	{
		// The pause menu is created first and its size floored to whole pixels, because
		// GetPauseMenuPos reads its width and height.
		m_pauseMenu = world.Sprites.Create();
		m_pauseMenu.Texture = m_gameplay.m_texPauseDialog;
		m_pauseMenu.ResizeToTextureFixNoStretch();
		m_pauseMenu.Width = Mathf.Floor(m_pauseMenu.Width);
		m_pauseMenu.Height = Mathf.Floor(m_pauseMenu.Height);
		m_pauseMenu.CenterPos = GetPauseMenuPos();
		m_pauseMenu.Depth = Entity2D.EDepth.D10_Dialog;
		// Order creates only the top panel, and Chaos only the troops and resources panels. The
		// unused fields stay null, which is why Update touches the Chaos panels only in the Chaos
		// branch.
		if(m_game.SharedState.Side == ESide.Order)
		{
			m_topPanel = world.Sprites.Create();
			// m_texAllGUIPics indices mean different things per side. Order uses 0 for the top
			// panel, 1 and 2 for the order and chaos icons, and 3/4 for the combat button. Chaos
			// uses 0 for resources, 1 for troops, 2 and 3 for the icons, and 4/5 for the combat
			// button. OnToggleCombat depends on this mapping.
			m_topPanel.Texture = m_gameplay.m_texAllGUIPics[0];
			m_topPanel.ResizeToTextureFix();
            m_topPanel.CenterPos = new Vector2(Screen.width / 2.0f, m_topPanel.Height / 2);
			m_topPanel.Depth = Entity2D.EDepth.D08_Middle;
		}
		else
		{
			m_troopsPanel = world.Sprites.Create();
			m_troopsPanel.Texture = m_gameplay.m_texAllGUIPics[1];
			m_troopsPanel.ResizeToTextureFixNoStretch();
			// The troops panel is positioned after sizing because GetChaosTroopsPanelPos reads its
			// width and height.
			m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
			m_troopsPanel.Depth = Entity2D.EDepth.D08_Middle;
			
			m_resourcesPanel = world.Sprites.Create();
			m_resourcesPanel.Texture = m_gameplay.m_texAllGUIPics[0];
			m_resourcesPanel.ResizeToTextureFixNoStretch();
			m_resourcesPanel.Width = Mathf.Floor(m_resourcesPanel.Width);
			m_resourcesPanel.Height = Mathf.Floor(m_resourcesPanel.Height);
			m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
			m_resourcesPanel.Depth = Entity2D.EDepth.D08_Middle;
		}
		// Both resource counters start with empty text, which Update fills on its first call.
		m_resource1ValueText = new CountText(m_gameplay);
		m_resource1ValueText.Text.Value = string.Empty;
		m_resource1ValueText.ZoomOnGreaterValue = true;
		m_resource1ValueText.MaxZoom = Global.Consts.UI.CountText.MaxZoom.Resources;
		m_resource1ValueText.Scale = 1.25f;
		m_resource1ValueText.Text.Depth = Entity2D.EDepth.D09_BellowDialog;
		if(m_game.SharedState.Side == ESide.Order)
		{
			// Slot 1 shows Gold for Order and Food for Chaos; the divine counter below shows Faith
			// or Rage. Each FlashValue is that resource's maximum limit.
			m_resource1ValueText.FlashValue = GameResources.GetMaxLimit(EGameResource.Gold);
			m_resource1ValueText.CenterPos = new Vector2(246.0f * Stage.FixX, 26.0f * Stage.FixY);
		}
		else
		{
			m_resource1ValueText.FlashValue = GameResources.GetMaxLimit(EGameResource.Food);
			m_resource1ValueText.CenterPos = GetChaosRes1TextPos();
		}
		m_divineResourceValueText = new CountText(m_gameplay);
		m_divineResourceValueText.Text.Value = string.Empty;
		m_divineResourceValueText.ZoomOnGreaterValue = true;
		m_divineResourceValueText.MaxZoom = Global.Consts.UI.CountText.MaxZoom.Resources;
		m_divineResourceValueText.Scale = 1.25f;
		m_divineResourceValueText.Text.Depth = Entity2D.EDepth.D09_BellowDialog;
		if(m_game.SharedState.Side == ESide.Order)
		{
			m_divineResourceValueText.CenterPos = new Vector2(100.0f * Stage.FixX, 30.0f * Stage.FixY);
			m_divineResourceValueText.Text.Colour = Global.Consts.UI.FontColour.DefaultOrder;
			m_divineResourceValueText.FlashValue = GameResources.GetMaxLimit(EGameResource.Faith);
		}
		else
		{
			m_divineResourceValueText.CenterPos = GetChaosDivineResTextPos();
			m_divineResourceValueText.Text.Colour = Global.Consts.UI.FontColour.RageRes;
			m_divineResourceValueText.FlashValue = GameResources.GetMaxLimit(EGameResource.Rage);
		}
		// Weak, average and strong counters are later filled by Update with
		// Mercenary/Knight/Paladin for Order and Goblin/Orc/Mutant for Chaos.
		m_WarriorWeakCountText = new CountText(m_gameplay);
		m_WarriorWeakCountText.Value = 0;
		m_WarriorWeakCountText.CenterPos = (m_game.SharedState.Side == ESide.Order) ?
			new Vector2(Screen.width - 35.0f * Stage.FixX, 38.0f * Stage.FixY) :
			new Vector2(Screen.width - 22.0f * Stage.FixNoStretch, 78.0f * Stage.FixNoStretch);
		m_WarriorWeakCountText.Scale = 1.25f;
		m_WarriorWeakCountText.Text.Depth = Entity2D.EDepth.D09_BellowDialog;
		m_WarriorAverageCountText = new CountText(m_gameplay);
		m_WarriorAverageCountText.Value = 0;
		m_WarriorAverageCountText.CenterPos = (m_game.SharedState.Side == ESide.Order) ?
            new Vector2(Screen.width - 128.0f * Stage.FixX, 29.0f * Stage.FixY) :
			new Vector2(Screen.width - 101.0f * Stage.FixNoStretch, 68.0f * Stage.FixNoStretch);
		m_WarriorAverageCountText.Scale = 1.25f;
		m_WarriorAverageCountText.Text.Depth = Entity2D.EDepth.D09_BellowDialog;
		m_WarriorStrongCountText = new CountText(m_gameplay);
        m_WarriorStrongCountText.Value = 0;
		m_WarriorStrongCountText.CenterPos = (m_game.SharedState.Side == ESide.Order) ?
			new Vector2(Screen.width - 236.0f * Stage.FixX, 26.0f * Stage.FixY) :
			new Vector2(Screen.width - 165.0f * Stage.FixNoStretch, 58.0f * Stage.FixNoStretch);
		m_WarriorStrongCountText.Scale = 1.25f;
		m_WarriorStrongCountText.Text.Depth = Entity2D.EDepth.D09_BellowDialog;
		if(m_game.SharedState.Side == ESide.Order)
		{
			m_orderIconSprite = world.Sprites.Create();
			m_orderIconSprite.Texture = m_gameplay.m_texAllGUIPics[1];
			m_orderIconSprite.ResizeToTextureFix();
			m_orderIconSprite.CenterPos = new Vector2(336.5f * Stage.FixX, 44.5f * Stage.FixY);
			m_orderIconSprite.Depth = Entity2D.EDepth.D09_BellowDialog;
			
			m_chaosIconSprite = world.Sprites.Create();
			m_chaosIconSprite.Texture = m_gameplay.m_texAllGUIPics[2];
			m_chaosIconSprite.ResizeToTextureFix();
			m_chaosIconSprite.CenterPos = new Vector2(465.5f * Stage.FixX, 45.5f * Stage.FixY);
			m_chaosIconSprite.Depth = Entity2D.EDepth.D09_BellowDialog;
			
			// The Order combat button starts on texture 3 and the Chaos one on texture 4, the
			// states that OnToggleCombat treats as spawning off.
			m_CombatButtonSprite = world.Sprites.Create();
			m_CombatButtonSprite.Texture = m_gameplay.m_texAllGUIPics[3];
			m_CombatButtonSprite.ResizeToTextureFix();
			m_CombatButtonSprite.CenterPos = new Vector2(Screen.width / 2.0f, m_CombatButtonSprite.Height / 2 + 10.0f * Stage.FixY);
			m_CombatButtonSprite.Depth = Entity2D.EDepth.D09_BellowDialog;
		}
		else
		{
			m_orderIconSprite = world.Sprites.Create();
			m_orderIconSprite.Texture = m_gameplay.m_texAllGUIPics[2];
			m_orderIconSprite.ResizeToTextureFixNoStretch();
			m_orderIconSprite.CenterPos = new Vector2(169.0f * Stage.FixNoStretch, 21.0f * 
				Stage.FixNoStretch);
			m_orderIconSprite.Depth = Entity2D.EDepth.D09_BellowDialog;
			
			m_chaosIconSprite = world.Sprites.Create();
			m_chaosIconSprite.Texture = m_gameplay.m_texAllGUIPics[3];
			m_chaosIconSprite.ResizeToTextureFixNoStretch();
			m_chaosIconSprite.CenterPos = new Vector2(515.5f * Stage.FixNoStretch, 21.5f * 
				Stage.FixNoStretch);
			m_chaosIconSprite.Depth = Entity2D.EDepth.D09_BellowDialog;
			
			m_CombatButtonSprite = world.Sprites.Create();
			m_CombatButtonSprite.Texture = m_gameplay.m_texAllGUIPics[4];
			m_CombatButtonSprite.ResizeToTextureFixNoStretch();
			m_CombatButtonSprite.CenterPos = new Vector2(571.0f * Stage.FixNoStretch, 51.0f * 
				Stage.FixNoStretch);
			m_CombatButtonSprite.Depth = Entity2D.EDepth.D09_BellowDialog;
		}
		m_btnCombat = ButtonFactory.CreateMainMenuButton(m_CombatButtonSprite);
		m_btnCombat.OnClickEvent += OnToggleCombat;
		m_btnCombat.CustomSound = m_gameplay.m_sndMenuClick;
		m_relatedButtons.Add(m_btnCombat);
		m_resumeButtonImg = world.Sprites.Create();
		m_resumeButtonImg.Texture = m_gameplay.m_texBtnPauseResume;
		m_resumeButtonImg.ResizeToTextureFixNoStretch();
		m_resumeButtonImg.Depth = Entity2D.EDepth.D11_Buttons;
		m_resumeButtonImg.CenterPos = GetResumeButtonPos();
		m_helpButtonImg = world.Sprites.Create();
		m_helpButtonImg.Texture = m_gameplay.m_texBtnPauseHelp;
		m_helpButtonImg.ResizeToTextureFixNoStretch();
		m_helpButtonImg.Depth = Entity2D.EDepth.D11_Buttons;
		m_helpButtonImg.CenterPos = GetHelpButtonPos();
		m_quitButtonImg = world.Sprites.Create();
		m_quitButtonImg.Texture = m_gameplay.m_texBtnPauseGiveUp;
		m_quitButtonImg.ResizeToTextureFixNoStretch();
		m_quitButtonImg.Depth = Entity2D.EDepth.D11_Buttons;
		m_quitButtonImg.CenterPos = GetQuitButtonPos();
		if(m_game.SharedState.Side == ESide.Chaos)
		{
			m_resumeButtonImg.Rotation = -0.083f;
			m_helpButtonImg.Rotation = -0.033f;
			m_quitButtonImg.Rotation = 0.043f;
		}
		// Resume is kept in a field so ClickResumeButton can raise its click. Help and quit stay
		// locals, reachable only through m_relatedButtons.
		m_btnResume = ButtonFactory.CreateMainMenuButton(m_resumeButtonImg);
		m_btnResume.OnClickEvent += ResumeButtonAction;
		m_btnResume.CustomSound = m_gameplay.m_sndPauseResume;
		m_relatedButtons.Add(m_btnResume);
		Button btnHelp = ButtonFactory.CreateMainMenuButton(m_helpButtonImg);
		btnHelp.OnClickEvent += HelpButtonAction;
		btnHelp.State(Button.EStableState.Done).Scale = 1.0f;
		btnHelp.State(Button.EStableState.Done).Alpha = 1.0f;
		m_relatedButtons.Add(btnHelp);
		// A campaign passes the current map number for both values; other game types pass 1 for
		// the current value and 6 for the maximum.
		int iMap = (m_game.SharedState.GameType == EGameType.Campaign) ? m_game.SharedState.MapNumber : 1;
		int iMapMax = (m_game.SharedState.GameType == EGameType.Campaign) ? m_game.SharedState.MapNumber : 6;
		m_help.Init(m_game.SharedState.Side, m_gameplay, m_game.World, m_game.FindTextureManager(m_gameplay), iMapMax, iMap);
		m_help.DoneShowingHelpEvent += OnDoneShowingHelpEvent;
		Button btnQuit = ButtonFactory.CreateMainMenuButton(m_quitButtonImg);
		btnQuit.OnClickEvent += QuitButtonAction;
		m_relatedButtons.Add(btnQuit);
		
		// The marketplace is built last and shares the same current-resources object passed to the
		// constructor.
		m_marketplace = new Marketplace(m_game, m_gameplay, m_currentResources);
		m_marketplace.Setup();
	}
	// ---
	protected void OnToggleCombat(object sender, EventArgs e)
	{
		// Order
		if(m_game.SharedState.Side == ESide.Order)
		{
			// The toggle state is read from the sprite's current texture, not from a flag, so
			// changing this texture elsewhere changes what the next click does. Order switches 3
			// to 4 to start spawning; Chaos switches 4 to 5.
			if(m_CombatButtonSprite.Texture == m_gameplay.m_texAllGUIPics[3])
			{
				m_gameplay.SetSpawningWarriors(m_game.SharedState.Side, true);
				m_CombatButtonSprite.Texture = m_gameplay.m_texAllGUIPics[4];
			}
			else
			{
				m_gameplay.SetSpawningWarriors(m_game.SharedState.Side, false);
				m_CombatButtonSprite.Texture = m_gameplay.m_texAllGUIPics[3];
			}
		}
		else
		{
			if(m_CombatButtonSprite.Texture == m_gameplay.m_texAllGUIPics[4])
			{
				m_gameplay.SetSpawningWarriors(m_game.SharedState.Side, true);
				m_CombatButtonSprite.Texture = m_gameplay.m_texAllGUIPics[5];
			}
			else
			{
				m_gameplay.SetSpawningWarriors(m_game.SharedState.Side, false);
				m_CombatButtonSprite.Texture = m_gameplay.m_texAllGUIPics[4];
			}
		}
		
		// After the spawning state changes, the related button group is reset.
		m_relatedButtons.Reset();
	}
	// ---
	protected void OnDoneShowingHelpEvent(object sender, EventArgs e)
	{
		m_relatedButtons.Reset();
		m_relatedButtons.Reset();
	}
	// ---
	protected void QuitButtonAction(object sender, EventArgs e)
	{
		m_gameplay.QuitGameplay();
	}
	// ---
	protected void HelpButtonAction(object sender, EventArgs e)
	{
		m_help.ShowHelpPage(true);
	}
	// ---
	public void ClickPauseButton() 
	{
		// The frozen check keeps repeated pause clicks from pausing twice.
		if(!m_gameplay.IsGameFrozen())
		{
			m_gameplay.PauseGame();
		}
	}
	// ---
	public void ClickResumeButton()
	{
		// The resume click is routed through the button group, so it follows the same handler path
		// as a real press.
		m_relatedButtons.SafeRaiseOnClickEvent(m_btnResume);
	}
	// ---
	protected void ResumeButtonAction(object sender, EventArgs e)
	{
		// Resume acts only when the game is frozen; otherwise the click does nothing.
		if(m_gameplay.IsGameFrozen())
		{
			m_gameplay.ResumeGame();
		}
	}
	// ---
	protected void TogglePauseButtonAction(object sender, EventArgs e)
	{
		if(m_gameplay.IsGameFrozen())
		{
			m_gameplay.ResumeGame();
		}
		else
		{
			m_gameplay.PauseGame();
		}
	}
	// ---
	protected float GetSplineAngle(float f0, float f1, float f2, float f3, float fT)
	{
		return 0.5f * (2.0f * f1 + (-f0 + f2) * fT + (2.0f * f0 - 5.0f * f1 + 4.0f * f2 - f3) * fT * fT + 
			(-f0 + 3.0f * f1 - 3.0f * f2 + f3) * fT * fT * fT);
	}
	// ---
	public void Update(GameResources resourcesCurrent, GameResources resourcesIncome, GameTime 
		gameTime, float fDeltaTime, bool bPaused)
	{
		// This reacts only when the pause flag changes. While paused, the combat button's screen
		// area becomes a rectangle of -1s; on resume it is set back to null.
		if(m_bPaused != bPaused)
		{
			m_bPaused = bPaused;
			if(bPaused)
			{
				m_CombatButtonSprite.ScreenArea = new ScreenAreaRectangle(-1, -1, -1, -1);
			}
			else
			{
				m_CombatButtonSprite.ScreenArea = null;
			}
		}
		// ---
		if(bPaused && (m_gameplay.GameplayGUI.Help.State == Help.EState.VisibleInGame || m_gameplay.GameplayGUI.Help.HelpType == Help.EHelp.HowToPlay))
		{
			if(!m_pauseMenuPhase.IsAtMax())
			{
				// Open and close durations differ per side. The button group is reset exactly
				// once, when the phase first reaches fully open or fully closed.
				float fOpenTime = (m_game.SharedState.Side == ESide.Order) ? Global.Consts.UI.Pause.ShowTimeOrder : Global.Consts.UI.Pause.ShowTimeChaos;
				m_pauseMenuPhase.Increment(fDeltaTime, fOpenTime);
				if(m_pauseMenuPhase.IsAtMax())
				{
					m_relatedButtons.Reset();
				}
			}
		}
		else
		{
			if(!m_pauseMenuPhase.IsAtMin())
			{
				float fOpenTime = (m_game.SharedState.Side == ESide.Order) ? Global.Consts.UI.Pause.HideTimeOrder : Global.Consts.UI.Pause.HideTimeChaos;
				m_pauseMenuPhase.Decrement(fDeltaTime, fOpenTime);
				if(m_pauseMenuPhase.IsAtMin())
				{
					m_relatedButtons.Reset();
				}
			}
		}
		// ---
		m_pauseMenu.CenterPos = GetPauseMenuPos();
		m_resumeButtonImg.CenterPos = GetResumeButtonPos();
		m_helpButtonImg.CenterPos = GetHelpButtonPos();
		m_quitButtonImg.CenterPos = GetQuitButtonPos();
		if(m_game.SharedState.Side == ESide.Chaos)
		{
			// Early campaign maps show "-" instead of a number: Rage below map 2, Faith below map
			// 3, and the strong Chaos counter below map 5. The text is written directly and
			// resized, bypassing the counter's numeric Value.
			if(m_game.SharedState.GameType == EGameType.Campaign && m_game.SharedState.MapNumber < 2)
			{
				m_divineResourceValueText.Text.Value = "-";
				m_divineResourceValueText.Text.ResizeToFitTextFixNoStretch();
			}
			else
			{
				// Divine resources round up with CeilToInt, so a Rage of 2.1 displays as 3.
				m_divineResourceValueText.Value = Mathf.CeilToInt(resourcesCurrent.GetResource(EGameResource.Rage));
			}
			// The panels are moved before UpdateChaosGUITextPositions, because the text positions
			// are derived from the panels.
			m_resourcesPanel.CenterPos = GetChaosResourcesPanelPos();
			m_troopsPanel.CenterPos = GetChaosTroopsPanelPos();
			UpdateChaosGUITextPositions();
			m_resource1ValueText.Value = resourcesCurrent.GetResourceFloor(EGameResource.Food);
			m_WarriorWeakCountText.Value = 
				m_gameplay.God.GetWarriorsTotalCount(EWarrior.Goblin);
            m_WarriorAverageCountText.Value = 
				m_gameplay.God.GetWarriorsTotalCount(EWarrior.Orc);
			if(m_game.SharedState.GameType == EGameType.Campaign && m_game.SharedState.MapNumber < 5)
			{
				m_WarriorStrongCountText.Text.Value = "-";
				m_WarriorStrongCountText.Text.ResizeToFitTextFixNoStretch();
			}
			else
			{
				m_WarriorStrongCountText.Value = 
					m_gameplay.God.GetWarriorsTotalCount(EWarrior.Mutant);
			}
		}
		else
		{
			if(m_game.SharedState.GameType == EGameType.Campaign && m_game.SharedState.MapNumber < 3)
			{
				m_divineResourceValueText.Text.Value = "-";
				m_divineResourceValueText.Text.ResizeToFitTextFixNoStretch();
			}
			else
			{
				m_divineResourceValueText.Value = Mathf.CeilToInt(resourcesCurrent.GetResource(EGameResource.Faith));
			}
			m_resource1ValueText.Value = resourcesCurrent.GetResourceFloor(EGameResource.Gold);
			m_WarriorWeakCountText.Value = 
				m_gameplay.God.GetWarriorsTotalCount(EWarrior.Mercenary);
            m_WarriorAverageCountText.Value = 
				m_gameplay.God.GetWarriorsTotalCount(EWarrior.Knight);
            m_WarriorStrongCountText.Value = 
				m_gameplay.God.GetWarriorsTotalCount(EWarrior.Paladin);
		}
		// ---
		m_marketplace.Show(!m_bPaused && !(m_gameplay.GameState == EGameState.EndGame));
		m_marketplace.Update(fDeltaTime);
		m_divineResourceValueText.Update(fDeltaTime);
		m_resource1ValueText.Update(fDeltaTime);
		m_WarriorWeakCountText.Update(fDeltaTime);
		m_WarriorAverageCountText.Update(fDeltaTime);
		m_WarriorStrongCountText.Update(fDeltaTime);
		OrderChaosIconsUpdate(fDeltaTime);

		// Display warriors level up message
		if (!m_warriorsLevelMessagePhase.IsAtMax())
		{
			float fMaximumDisplayTime = Global.Consts.UI.WarriorLevelUpMessage.ShowTime + Global.Consts.UI.WarriorLevelUpMessage.FadeOutTime;
			m_warriorsLevelMessagePhase.Increment(fDeltaTime, fMaximumDisplayTime);
			if (m_warriorsLevelMessagePhase.IsAtMax())
			{
				m_game.World.Texts.Destroy(m_warriorsLevelMessage);
				m_warriorsLevelMessage = null;
			}
			else
			{
				float fHoldPhaseEnd = Global.Consts.UI.WarriorLevelUpMessage.ShowTime / fMaximumDisplayTime;
				float fFadePhaseAlpha = m_warriorsLevelMessagePhase.Value <= fHoldPhaseEnd ? 
					1.0f : (1.0f - m_warriorsLevelMessagePhase.Value) / (1.0f - fHoldPhaseEnd);
				m_warriorsLevelMessage.Alpha = fFadePhaseAlpha;
			}
		}

		// Help update
		m_help.Update(fDeltaTime);
	}
	
	// Fields
	
	protected Game m_game;
	protected Gameplay m_gameplay;
	protected GameResources m_currentResources;
	protected RelatedButtons m_relatedButtons;
	protected Button m_btnCombat;
	protected Button m_btnResume;
	/// <summary>
	/// A new Phase starts closed, so the pause menu begins hidden.
	/// </summary>
	protected Phase m_pauseMenuPhase = new Phase();
	protected Sprite2D m_pauseMenu;
	protected Sprite2D m_topPanel;
	protected Sprite2D m_troopsPanel;
	protected Sprite2D m_resourcesPanel;
	protected Sprite2D m_resumeButtonImg;
	protected Sprite2D m_helpButtonImg;
	protected Sprite2D m_quitButtonImg;
	/// <summary>
	/// This is the last pause flag seen by Update and starts false, so a first paused frame counts
	/// as a change.
	/// </summary>
	protected bool m_bPaused;
	protected CountText m_resource1ValueText;
	protected CountText m_divineResourceValueText;
	protected CountText m_WarriorWeakCountText;
	protected CountText m_WarriorAverageCountText;
	protected CountText m_WarriorStrongCountText;
	protected Sprite2D m_orderIconSprite;
	protected Sprite2D m_chaosIconSprite;
	protected Sprite2D m_CombatButtonSprite;
	protected Marketplace m_marketplace;
	/// <summary>
	/// Shown level numbers start at 1 and only ever increase.
	/// </summary>
	protected int m_nWarriorsLevelOrder = 1;
	protected int m_nWarriorsLevelChaos = 1;
	protected Text m_warriorsLevelMessage;
	/// <summary>
	/// This phase starts at its maximum, so Update skips the level-up message until
	/// NotifyWarriorLevelUp resets it to 0.
	/// </summary>
	protected Phase m_warriorsLevelMessagePhase = new Phase(1.0f);
	protected Help m_help;
}
