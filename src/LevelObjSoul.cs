/*
 * Runs one building-type level object through its battle life: construction with a rising and
 * bouncing animation and a health ramp, normal operation, and collapse. Update is the per-frame
 * entry point. It first counts down any active enchantment, then branches on m_eLevelObjState, and
 * finally tints the model. In the Normal state it runs the sell-button cooldown, resource
 * production or warrior resurrection, weapon reload and firing, enchantment healing or damage, and
 * spawning of warriors held inside. StartBuilding resets the Phase fields and caches the reload
 * and production times that later updates read. TakeDamage calls Collapse once health reaches
 * zero, and Collapse releases the warriors inside before the collapse animation runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelObjSoul : ModelSoul
{
	/// <summary>
	/// Set to 1 by every hit in TakeDamage. UpdateModelColour then decays it to 0 and blends the
	/// tint toward the damage colour by this amount.
	/// </summary>
	protected float m_fDamageStrength = 0.0f;
	protected LevelObjGUI m_levelObjGUI = null;
	
	// Aiming at target models
	protected Model m_targetModel = null;
	/// <summary>
	/// StartBuilding replaces this with a random starting value, so separate towers finish their
	/// aiming cycles at different moments.
	/// </summary>
	protected Phase m_aimingPhase   = new Phase();
	/// <summary>
	/// Counts shots in a row that UpdateFiringAtEnemies reports as fired. It goes back to 0 as soon
	/// as FireAtEnemies finds nothing.
	/// </summary>
	protected int m_nFireCountAtSameTarget = 0;
	
	// Reload weapons
	protected Phase m_reloadPhase   = new Phase(1.0f);
	/// <summary>
	/// Base reload time taken from the item manager. At zero the object has no weapon, and
	/// UpdateFiringAtEnemies skips firing altogether.
	/// </summary>
	protected float m_fReloadTime;
	
	// Resource production
	protected int m_nProduceResourceType = 0;
	/// <summary>
	/// Climbs toward 1 over one production cycle in UpdateResourceProduction. TakeDamage pushes it
	/// back.
	/// </summary>
	protected Phase m_resourceProductionPhase = new Phase(0.0f);
	/// <summary>
	/// Holds the most recently computed effective production time. Zero has two uses:
	/// CheckForPossibilityToResurrect treats it as a cue to re-check, and UpdateResourceProduction
	/// skips production unless a resurrection is pending.
	/// </summary>
	protected float m_fResourceProductionTime;
	
	// Self-repair
	protected Phase m_repairPhase   = new Phase(0.0f);
	
	// Sell button
	protected Phase m_disabledSellButtonPhase   = new Phase(1.0f);
	
	// LevelObj state
	protected Phase m_levelObjPhase = new Phase();
	/// <summary>
	/// Selects which branch of Update runs. StartBuilding sets Building, Update moves it to Normal
	/// at full construction, and Collapse sets Collapsing.
	/// </summary>
	protected ELevelObjState m_eLevelObjState;
	/// <summary>
	/// Divides fDeltaTime in the Building update and scales the collapse duration, so it must be
	/// positive before StartBuilding's object is first updated.
	/// </summary>
	protected float m_fBuildTime;

	protected Texture m_originalTexture;
	
	// Enchantments
	protected Color m_normalColour = Color.white;
	/// <summary>
	/// Drop-target and obstacle highlighting both feed UpdateHighlighting. When both are set, the
	/// obstacle colour wins.
	/// </summary>
	protected bool  m_bValidAsDropTarget   = false;
	protected bool  m_bHighlightAsObstacle = false;
	
	/// <summary>
	/// Unknown means no enchantment is active. Only one enchantment is held at a time.
	/// </summary>
	protected EEnchantment m_eEnchantment = EEnchantment.Unknown;
	/// <summary>
	/// Set to 1 when an enchantment is applied. Update decrements it over the enchantment's
	/// duration and removes the enchantment once it reaches the minimum.
	/// </summary>
	protected Phase m_EnchantmentPhase = new Phase(0);

	protected float m_fTimeToHealWarrior = 0;
	
 	/// <summary>
 	/// Spawn timer for UpdateSpawnWarriors. It starts at 0, so the first update with warriors
 	/// queued spawns one at once. Each spawn then subtracts SpawnDelay.
 	/// </summary>
 	protected float m_fTimeToSpawnWarrior = 0;
	
	// Spawning
	protected WarriorsInBuildingContainer m_allWarriorsWaiting = new WarriorsInBuildingContainer();
 	/// <summary>
 	/// Warriors already released for spawning. UpdateSpawnWarriors requests one spawn per tick
 	/// while this list is non-empty.
 	/// </summary>
 	protected WarriorsInBuildingContainer m_allWarriorsSpawning = new WarriorsInBuildingContainer();
	
	// Resurrection
	protected bool m_bResurrectWarriors = false;
	
	/// <summary>
	/// Set when the completion sound plays or when construction finishes, so the completion sound
	/// is played at most once after it is set.
	/// </summary>
	protected bool m_bPlayedBuildingCompleteSound = false;
	
	protected int m_nCreatedWarriors = 0;
	
 	public float DamageStrength
	{
		get { return m_fDamageStrength; }
		set { m_fDamageStrength = value; }
	}
	
	public LevelObjGUI GUI
	{
		get { return m_levelObjGUI; }
		set { m_levelObjGUI = value; }
	}
	
	public Model TargetModel
	{
		get { return m_targetModel; }
		set { m_targetModel = value; }
	}
	
	public int FireCount
	{
		get { return m_nFireCountAtSameTarget; }
		set { m_nFireCountAtSameTarget = value; }
	}
	
	public Phase AimingPhase
	{
		get { return m_aimingPhase; }
		set { m_aimingPhase = value; }
	}
	
	public Phase ReloadPhase
	{
		get { return m_reloadPhase; }
		set { m_reloadPhase = value; }
	}
	
	public Phase ResourceProductionPhase
	{
		get { return m_resourceProductionPhase; }
		set { m_resourceProductionPhase = value; }
	}
	
	public Phase RepairPhase
	{
		get { return m_repairPhase; }
		set { m_repairPhase = value; }
	}
	
	public Phase LevelObjPhase
	{
		get { return m_levelObjPhase; }
		set { m_levelObjPhase = value; }
	}
	
	public ELevelObjState LevelObjState
	{
		get { return m_eLevelObjState; }
		set { m_eLevelObjState = value; }
	}
	
	public float BuildTime
	{
		get { return m_fBuildTime; }
		set { m_fBuildTime = value; }
	}
	
	public bool ValidAsDropTarget
	{
		get { return m_bValidAsDropTarget; }
		set
		{
			// The shader is swapped and the colour refreshed only when the flag actually changes,
			// so repeated identical assignments cost nothing.
			if (m_bValidAsDropTarget != value)
			{
				m_bValidAsDropTarget = value;
				UpdateHighlighting();
			}
		}
	}
	
	public bool HighlightAsObstacle
	{
		get { return m_bHighlightAsObstacle; }
		set
		{
			// Same change-only guard as ValidAsDropTarget, so the highlight is rebuilt only when
			// the flag flips.
			if (m_bHighlightAsObstacle != value)
			{
				m_bHighlightAsObstacle = value;
				UpdateHighlighting();
			}
		}
	}

	/// <summary>
	/// Only the Castle and the MainCamp can bring dead warriors back. Every other type returns
	/// false.
	/// </summary>
	public bool IsAbleToResurrect()
	{
		switch (this.Model.LevelObj)
		{
			case ELevelObj.Castle:
			case ELevelObj.MainCamp:
				return true;
		}

		return false;
	}
	
	/// <summary>
	/// Re-evaluates resurrection when the cached production time is zero or the caller forces a
	/// check. A soul is reserved only if this building type can resurrect, because &amp;&amp; skips
	/// the reservation call otherwise. The production time is recomputed after the flag is set,
	/// because GetEffectiveResourceProductionTime reads m_bResurrectWarriors to choose between the
	/// resurrect time and the normal production time.
	/// </summary>
	public void CheckForPossibilityToResurrect(bool bForceCheck)
	{
		if (m_fResourceProductionTime == 0 || bForceCheck)
		{
			m_bResurrectWarriors = IsAbleToResurrect() && m_game.World.DeadWarriorSoulsManager.ReserveSoulForResurrect(this.Model);
		
			m_fResourceProductionTime = GetEffectiveResourceProductionTime();
			
			if (m_levelObjGUI != null)
			{
				if (m_bResurrectWarriors)
				{
					// While resurrecting, the production bar takes the side-specific resurrect
					// colour.
					m_levelObjGUI.ProductionBar.Colour = (this.Model.Side == ESide.Order) ? Global.Consts.UI.ResourceProductionBar.OrderResurrectColour : Global.Consts.UI.ResourceProductionBar.ChaosResurrectColour;
				}
				else
				{
					// With no resurrection pending, the Castle and the MainCamp keep a
					// default-coloured bar for normal production. Other types hide the bar here.
					if (this.Model.LevelObj == ELevelObj.Castle || this.Model.LevelObj == ELevelObj.MainCamp)
					{
						m_levelObjGUI.ProductionBar.Colour = Global.Consts.UI.ResourceProductionBar.DefaultColour;
					}
					else
					{
						m_levelObjGUI.ProductionBar.Hide();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Obstacle highlighting takes priority over drop-target highlighting, and neither flag means
	/// plain white. Highlighted objects get a self-illuminated shader so the colour stays readable
	/// in the dark. UpdateModelColour(0) applies the new m_normalColour at once without advancing
	/// the damage flash.
	/// </summary>
	protected void UpdateHighlighting()
	{
		if (m_bHighlightAsObstacle)
		{
			m_normalColour = Global.Consts.Battle.LevelObjs.HighlightAsObstacleColour;
		}
		else if (m_bValidAsDropTarget)
		{
			m_normalColour = Global.Consts.Battle.LevelObjs.ValidAsDropTargetColour;
		}
		else 
		{
			m_normalColour = Color.white;
		}
		
		// Takes the first MeshRenderer found under the model. Reading renderer.material gives that
		// renderer its own material instance, so the shader change affects only this object.
		MeshRenderer renderer = this.Model.GameObject.GetComponentInChildren<MeshRenderer>();
		if (m_bHighlightAsObstacle || m_bValidAsDropTarget)
		{
			renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
		}
		else
		{
			renderer.material.shader = Shader.Find("Diffuse");
		}
		
		UpdateModelColour(0);
	}
	
	public LevelObjModel Model
	{
		// The `as` cast yields null if the base model is not a LevelObjModel.
		get { return m_model as LevelObjModel; }
		set { m_model = value; }
	}
	
	public EEnchantment Enchantment
	{
		get { return m_eEnchantment; }
	}
	
	public Phase EnchantmentPhase
	{
		get { return m_EnchantmentPhase; }
	}
	
	public WarriorsInBuildingContainer AllWarriorsWaiting
	{
		get { return m_allWarriorsWaiting; }
		set { m_allWarriorsWaiting = value; }
	}
	
	public WarriorsInBuildingContainer AllWarriorsSpawning
	{
		get { return m_allWarriorsSpawning; }
		set { m_allWarriorsSpawning = value; }
	}
	
	public bool PlayedBuildingCompleteSound
	{
		get { return m_bPlayedBuildingCompleteSound; }
		set { m_bPlayedBuildingCompleteSound = value; }
	}
	
	/// <summary>
	/// Puts the object back at the start of construction with a zero phase, so the first Building
	/// update sees fOldValue == 0 and sets the starting health. Experience, level, cached times,
	/// target and fire count are also reset.
	/// </summary>
	public void StartBuilding()
	{
		m_levelObjPhase.Value = 0;
		m_eLevelObjState = ELevelObjState.Building;
		
		// Random starting phase for the aiming cycle.
		m_aimingPhase = new Phase(Global.Random.value); // Let each level object will aim in different directions
		
		m_resourceProductionPhase.Value = 0;
		m_nProduceResourceType = 0;
		
		this.ExperienceNow = 0;
		this.Level = 1;
		
		m_fResourceProductionTime = GetEffectiveResourceProductionTime();
		m_fReloadTime = this.Game.SharedState.ItemManager.GetBuildingReloadTime(this.Model.LevelObj);
		
		m_targetModel = null;
		m_nFireCountAtSameTarget = 0;
		m_nCreatedWarriors = 0;
		
		m_bResurrectWarriors = false;
	}
	
    public bool CanApplyEnchantment(EEnchantment eEnchantment)
	{
		// Enchantments can't be applied to building which has already collapsed
		if (m_eLevelObjState != ELevelObjState.Building && m_eLevelObjState != ELevelObjState.Normal)
			return false;
		
		// Read only after the state check, which rejects collapsing objects before their type is
		// looked at.
		ELevelObj eLevelObj = this.Model.LevelObj;
		
		// Can't apply any enchantment to not yet set level object
		if (eLevelObj == ELevelObj.Unknown || eLevelObj == ELevelObj.BuildingPlace)
			return false;
		
		switch (eEnchantment)
		{
		case EEnchantment.Armour:
		case EEnchantment.Repair:
			// All order level objects
 			return (this.Model.Side == ESide.Order);

		case EEnchantment.DoubleEffort:
			// All order level objects
			return (this.Model.Side == ESide.Order);

		// Explosives is decided by building type alone. No side test is made here.
		case EEnchantment.Explosives:
			// Some order level objects
			return (eLevelObj == ELevelObj.GuardTower || eLevelObj == ELevelObj.CannonTower || eLevelObj == ELevelObj.Castle);

		case EEnchantment.PatchUp:		
		case EEnchantment.Fear:
		case EEnchantment.Overwork:
		case EEnchantment.Spikes:
			// All chaos level objects
			return (this.Model.Side == ESide.Chaos);

		default:
			return false;
		}
	}
	
	/// <summary>
	/// Only Explosives has a start effect: it re-runs the gameplay's entity selection update. All
	/// other enchantments do nothing here.
	/// </summary>
	protected void StartEffectOfEnchantment(EEnchantment eEnchantment)
	{
		if (eEnchantment == EEnchantment.Explosives)
		{
			m_gameplay.UpdateEntitySelection();
		}
	}

	/// <summary>
	/// Mirrors StartEffectOfEnchantment, so applying and removing Explosives both refresh entity
	/// selection.
	/// </summary>
	protected void EndEffectOfEnchantment(EEnchantment eEnchantment)
	{
		if (eEnchantment == EEnchantment.Explosives)
		{
			m_gameplay.UpdateEntitySelection();
		}
	}
	
	/// <summary>
	/// Ignored unless the object is Building or Normal. Reapplying the active enchantment skips the
	/// end and start effects and only refills the timer to 1. A different enchantment first ends
	/// the old one's effect. ShowGUI may create the GUI so the enchantment icon can appear.
	/// </summary>
	public void ApplyEnchantment(EEnchantment eEnchantment)
	{
		if (m_eLevelObjState == ELevelObjState.Building || m_eLevelObjState == ELevelObjState.Normal)
		{
			if (m_eEnchantment != eEnchantment)
			{
				if (m_eEnchantment != EEnchantment.Unknown)
				{
					EndEffectOfEnchantment(m_eEnchantment);
				}
				
				m_eEnchantment = eEnchantment;
				StartEffectOfEnchantment(m_eEnchantment);
			}
			
			m_EnchantmentPhase.Value = 1;
			
			ShowGUI();
		}
	}

	/// <summary>
	/// Safe to call with no enchantment active: the end effect is skipped and the state is reset
	/// anyway. Refilling the phase to 1 leaves it full for the next ApplyEnchantment.
	/// </summary>
	public void RemoveEnchantment()
	{
		if (m_eEnchantment != EEnchantment.Unknown)
		{
			EndEffectOfEnchantment(m_eEnchantment);
		}
		
		if (m_levelObjGUI != null)
			m_levelObjGUI.LevelObjEnchantment.Hide();
		
		m_eEnchantment = EEnchantment.Unknown;
		m_EnchantmentPhase.Value = 1;
	}

	/// <summary>
	/// Creates the GUI lazily on first use. The health bar is always shown, and the enchantment
	/// icon only while an enchantment is active.
	/// </summary>
	public void ShowGUI()
	{
		if (m_levelObjGUI == null) // This is going to create new instance of LevelObjGUI
		{
			m_levelObjGUI = new LevelObjGUI(this.Gameplay, this.Game.World, base.Model);
		}
		
		m_levelObjGUI.HealthBar.Show();
		if (m_eEnchantment != EEnchantment.Unknown)
			m_levelObjGUI.LevelObjEnchantment.Show();
	}
	
	/// <summary>
	/// Hides every widget and then drops the reference, so the next ShowGUI builds a fresh
	/// LevelObjGUI.
	/// </summary>
	public void HideGUI()
	{
		if (m_levelObjGUI != null)
		{
			m_levelObjGUI.HealthBar.Hide();
			m_levelObjGUI.LevelObjEnchantment.Hide();
			m_levelObjGUI.SellButton.Hide();
			m_levelObjGUI.ReloadBar.Hide();
			m_levelObjGUI.ProductionBar.Hide();
			m_levelObjGUI.SlaveInCage.Hide();
			
			m_levelObjGUI = null;
		}
	}
	
	/// <summary>
	/// Used on collapse. It moves every waiting warrior into the spawning list and requests one
	/// delayed spawn from the building per entry in that list.
	/// </summary>
	protected void ForceSpawnAllWarriorsNow()
	{
		if (AllWarriorsWaiting.List.Count > 0)
		{
			StartSpawningAllWaitingWarriors();
			for (int i = 0; i < AllWarriorsSpawning.List.Count; i++)
			{
				m_god.SpawnRandomWarriorFromBuildingLater(this.Model);
			}
		}
	}
	/// <summary>
	/// Removes the enchantment before the GUI is hidden, so its icon is hidden while the GUI still
	/// exists. The highlight flags are cleared through their properties so the shader resets. The
	/// phase is set to 1 for the Collapsing countdown, and the object is taken out of selection and
	/// the selectables list. Finally, the warriors inside are released.
	/// </summary>
	public void Collapse()
	{
		RemoveEnchantment();
		HideGUI();

		this.ValidAsDropTarget = false;
		this.HighlightAsObstacle = false;
		
		m_levelObjPhase.Value = 1;
		m_eLevelObjState = ELevelObjState.Collapsing;
		UpdateLevelObj(this.Model);
		m_gameplay.DeselectedIfSelected(this.Model);
		
		if (this.Model.SelectableNode != null)
		{
			m_game.World.AllSelectablesList.Remove(this.Model.SelectableNode);
		}
		this.Model.SelectableNode = null;
		
		ForceSpawnAllWarriorsNow();
	}
	
	/// <summary>
	/// Drains both containers until TakeRandom returns null, registering every warrior taken out as
	/// killed.
	/// </summary>
	public void KillAllWarriorsInside()
	{
		for (WarriorInBuilding warriorInBuilding = AllWarriorsSpawning.TakeRandom(); warriorInBuilding != null; warriorInBuilding = AllWarriorsSpawning.TakeRandom())
		{
			m_god.RegisterWarriorKilled(warriorInBuilding.Warrior);
		}
		
		for (WarriorInBuilding warriorInBuilding = AllWarriorsWaiting.TakeRandom(); warriorInBuilding != null; warriorInBuilding = AllWarriorsWaiting.TakeRandom())
		{
			m_god.RegisterWarriorKilled(warriorInBuilding.Warrior);
		}
	}

	/// <summary>
	/// A zero-health building ignores hits. Any other hit blocks selling for a while, and Armour
	/// scales the damage. The damage is then rounded at random, capped at the remaining health, and
	/// applied. The hit earns blood, starts the red flash and sets back reload and production. At
	/// zero health it pays destruction rewards, plays the destruction sound and calls Collapse.
	/// Otherwise it plays a hit sound whose volume depends on the damage.
	/// </summary>
	public override void TakeDamage(Vector3 vAttackerPosition, float fOriginalDamage)
	{
		float fDamage     = fOriginalDamage;
		float fHealthLeft = this.Model.HealthNow;
		
		if (fHealthLeft == 0)
			return; // Can't hit dead/destroyed building
		
		this.DisableSellButton();
		
		// Armour scaling is applied here only when the Armour enchantment is active, so no other
		// enchantment, nor its absence, applies this multiplier.
		if (m_eEnchantment == EEnchantment.Armour) 
		{
			fDamage = fDamage * this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Armour, Global.Consts.Battle.Enchantments.Effect.Armour);
		}
		
		// Rounds down, then adds 1 with probability equal to the fractional part. For example, 7.3
		// becomes 7 and turns into 8 about 30% of the time, so the average damage is kept.
		fDamage = Mathf.Floor(fDamage) + ((fDamage - Mathf.Floor(fDamage)) > Global.Random.value ? 1 : 0);
		
		// Capping damage at the remaining health keeps the blood income and penalty from counting
		// overkill.
		fDamage = Mathf.Min(fDamage, fHealthLeft);
		fHealthLeft = Mathf.Max(0, fHealthLeft - fDamage);
		
		this.Model.HealthNow = fHealthLeft;
		
		// fDamage is already a whole number here, so rounding only converts it to int.
		int damageTo2dp = Mathf.RoundToInt(fDamage);
		if (damageTo2dp > 0)
		{
			m_gameplay.NotifyBloodIncomeFromDamage(damageTo2dp);
		}
		
		m_fDamageStrength = 1;
		
		// Penalty grows with the damage relative to max health, plus a fixed additive term. The
		// same value is passed to Decrement for both the reload and production phases together
		// with each cycle's effective time.
		float fResourceProductionPenalty = (Global.Consts.Battle.LevelObjs.ProductivityPenaltyDamageAdd + fDamage)/ this.Model.HealthMax * Global.Consts.Battle.LevelObjs.ProductivityPenaltyMult;
		
		float fReloadTime = GetEffectiveReloadTime();
		// Objects without a weapon have a zero reload time and are skipped here.
		if (fReloadTime > 0)
		{
			m_reloadPhase.Decrement(fResourceProductionPenalty, fReloadTime);
		}
		
		float fResourceProductionTime = GetEffectiveResourceProductionTime();
		if (fResourceProductionTime > 0)
		{
			m_resourceProductionPhase.Decrement(fResourceProductionPenalty, fResourceProductionTime);
		}
		
		bool bSideOrder = (this.Model.Side == ESide.Order);
		
		if (fHealthLeft == 0)
		{
			this.God.NotifyBuildingDestroyed(this.Model);

			// Gold production on destruction
			{
				// Reward depends on building type and level. Zero means none, and then no
				// notification or flying text is made.
				int nGold = m_gameplay.ItemManager.GetLevelObjGoldOnDestruction(this.Model.LevelObj, this.Level);
				if (nGold != 0)
				{
					this.God.NotifyGoldChange(nGold);
				
					// Flying text effect
					if (BattleResources.IsResourceProductionVisible(EBattleResource.Gold, m_game.SharedState.Side))
					{
						FlyingResourcesText flyingGoldText = m_game.World.FlyingResourcesTexts.Create();
						Vector3 vPosition = this.Model.Position;
						flyingGoldText.Setup(vPosition, EBattleResource.Gold, nGold, 4);
					}
				}
			}

			// Food production on destruction
			{
				// Food on destruction goes into the gameplay resources, capped by the resource
				// maximum.
				int nFood = this.Game.SharedState.ItemManager.GetLevelObjFoodOnDestruction(this.Model.LevelObj, this.Level);
				if (nFood != 0)
				{
					m_gameplay.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Food, nFood);
				
					// Flying text effect
					if (BattleResources.IsResourceProductionVisible(EBattleResource.Food, m_game.SharedState.Side))
					{
						FlyingResourcesText flyingFoodText = m_game.World.FlyingResourcesTexts.Create();
						Vector3 vPosition = this.Model.Position;
						flyingFoodText.Setup(vPosition, EBattleResource.Food, nFood, 4);
					}
				}
			}
			
			if (bSideOrder)
			{
				m_game.SoundSource.PlayOneShot(m_gameplay.m_sndOrderBuildingDestroyed);
			}
			else
			{
				m_game.SoundSource.PlayOneShot(m_gameplay.m_sndChaosBuildingDestroyed);
			}

			Collapse();
		}
		else
		{
			// Picks a random clip from the side's damage-sound list.
			AudioClip sound = null;
			if (bSideOrder)
			{
				sound = m_gameplay.m_sndOrderBuildingDamageList[Global.Random.Range(0, m_gameplay.m_sndOrderBuildingDamageList.Length)];
			}
			else
			{
				sound = m_gameplay.m_sndChaosBuildingDamageList[Global.Random.Range(0, m_gameplay.m_sndChaosBuildingDamageList.Length)];
			}
			float fVolume = 0.0f;
			// Volume is clamped at both ends and interpolated linearly in between. For example,
			// with damage bounds 10 and 50, a hit of 30 lands halfway between the minimum and
			// maximum volumes.
			if (fOriginalDamage <= Global.Consts.Audio.Volume.BuildingDamageForEffectsMin)
			{
				fVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMin;
			}
			else if (fOriginalDamage >= Global.Consts.Audio.Volume.BuildingDamageForEffectsMax)
			{
				fVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMax;
			}
			else
			{
				fVolume = Global.Consts.Audio.Volume.BuildingDamageEffectsMin + (Global.Consts.Audio.Volume.BuildingDamageEffectsMax - Global.Consts.Audio.Volume.BuildingDamageEffectsMin) * (fOriginalDamage - Global.Consts.Audio.Volume.BuildingDamageForEffectsMin) / (Global.Consts.Audio.Volume.BuildingDamageForEffectsMax - Global.Consts.Audio.Volume.BuildingDamageForEffectsMin);
			}
			
			fVolume *= m_game.SharedState.m_soundVolume;
			m_gameplay.FrequentSoundsManager.Play(sound, fVolume);
			
			// A hit on a slave cage that is still reloading restarts its reload from zero.
			if (this.Model.LevelObj == ELevelObj.SlavesCage && !m_reloadPhase.IsAtMax())
			{
				m_reloadPhase.Value = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// A higher main-building level shortens resurrection: the multiplier 1/(0.5+0.5·level) gives 1
	/// at level 1 and 0.5 at level 3. The dead warrior's own resurrect time is also multiplied by
	/// ResurrectTimeMult once for each effective level above 1.
	/// </summary>
	public static float GetResurrectTime(LevelObjModel mainBuilding, WarriorInBuilding deadWarrior)
	{
		float fProductionMult = (1.0f / (0.5f + 0.5f * mainBuilding.Soul.Level));
		
		float fDeadWarriorProductionTime = ItemDataManager.GetWarriorResurrectTime(deadWarrior.Warrior);
		
		int nEffectiveWarriorLevel = ItemDataManager.GetWarriorEffectiveLevel(deadWarrior.Level);
		
		float fTime = fDeadWarriorProductionTime * Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.ResurrectTimeMult, nEffectiveWarriorLevel-1) * fProductionMult;
		
		return fTime;
	}

	/// <summary>
	/// Base time depends on the type. Types not listed get 0, which means no production. Damage
	/// slows production: the health multiplier runs from DamageSlowDownMax at zero health to 1 at
	/// full health, so at half health it sits midway. DoubleEffort or Overwork then applies its own
	/// multiplier.
	/// </summary>
	protected float GetEffectiveResourceProductionTime()
	{
		float fTime = 0.0f;
		
		switch (this.Model.LevelObj)
		{
			case ELevelObj.MainCamp:
				// While resurrecting, the cycle lasts as long as it takes to revive the warrior
				// about to be resurrected rather than the fixed MainCamp production time.
				fTime = m_bResurrectWarriors ? GetResurrectTime(this.Model, m_game.World.DeadWarriorSoulsManager.GetWarriorAboutToResurrect(this.Model)) : Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.MainCamp;
				break;
			case ELevelObj.Slaughterhouse:
				fTime = this.Game.SharedState.ItemManager.GetBuildingProductionSpeed(this.Model.LevelObj);
				break;
			case ELevelObj.SlavesCage:
				fTime = this.Game.SharedState.ItemManager.GetBuildingProductionSpeed(this.Model.LevelObj);
				break;
			case ELevelObj.Castle:
				fTime = m_bResurrectWarriors ? GetResurrectTime(this.Model, m_game.World.DeadWarriorSoulsManager.GetWarriorAboutToResurrect(this.Model)) : Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Castle;
				break;
			case ELevelObj.Cottage:
				fTime = this.Game.SharedState.ItemManager.GetBuildingProductionSpeed(this.Model.LevelObj);
				break;
			case ELevelObj.Temple:
				fTime = this.Game.SharedState.ItemManager.GetBuildingProductionSpeed(this.Model.LevelObj);
				break;
		}
		
		// A zero max health skips the lerp and uses 1, which avoids dividing by zero.
		float fHealthMult = (this.Model.HealthMax == 0) ? 1.0f : Mathf.Lerp(Global.Consts.Battle.LevelObjs.Production.DamageSlowDownMax, 1.0f, this.Model.HealthNow / this.Model.HealthMax);
		
		float fEnchantmentMult = 1.0f;
		switch (this.Model.Soul.Enchantment)
		{
			case EEnchantment.DoubleEffort:
			{
				fEnchantmentMult = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortTimeMult);
				break;
			}
			case EEnchantment.Overwork:
			{
				fEnchantmentMult = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkEffortTimeMult);
				break;
			}
		}
		
		float fEffectiveTime = fTime * fHealthMult * fEnchantmentMult;
		
		return fEffectiveTime;
	}

	/// <summary>
	/// Types not listed return 0.
	/// </summary>
	protected int GetProducedResourcesTypesCount()
	{
		switch (this.Model.LevelObj)
		{
			case ELevelObj.MainCamp:
				return Global.Consts.Battle.LevelObjs.Production.ResourcesTypesCount.MainCamp;
			case ELevelObj.Slaughterhouse:
				return Global.Consts.Battle.LevelObjs.Production.ResourcesTypesCount.Slaughterhouse;
			case ELevelObj.Castle:
				return Global.Consts.Battle.LevelObjs.Production.ResourcesTypesCount.Castle;
			case ELevelObj.Cottage:
				return Global.Consts.Battle.LevelObjs.Production.ResourcesTypesCount.Cottage;
			case ELevelObj.Temple:
				return Global.Consts.Battle.LevelObjs.Production.ResourcesTypesCount.Temple;
		}

		return 0;
	}
	
	protected float GetWeaponDamageMin()
	{
		switch (this.Model.LevelObj)
		{
			case ELevelObj.Castle:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.CastleMin;
			case ELevelObj.GuardTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMin;
			case ELevelObj.CannonTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMin;
			case ELevelObj.MainCamp:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.MainCampMin;
			case ELevelObj.ScoutTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMin;
			case ELevelObj.PoisonTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMin;
		}
		
		return 0.0f;
	}

	protected float GetWeaponDamageMax()
	{
		switch (this.Model.LevelObj)
		{
			case ELevelObj.Castle:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.CastleMax;
			case ELevelObj.GuardTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.GuardTowerMax;
			case ELevelObj.CannonTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.CannonTowerMax;
			case ELevelObj.MainCamp:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.MainCampMax;
			case ELevelObj.ScoutTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.ScoutTowerMax;
			case ELevelObj.PoisonTower:
				return Global.Consts.Battle.LevelObjs.Weapons.Damage.PoisonTowerMax;
		}
		
		return 0.0f;
	}
	
	/// <summary>
	/// Linear between the type's minimum and maximum. For example, with min 4, max 8 and
	/// effectiveness 0.25, the result is 5. Types without a weapon give 0.
	/// </summary>
	protected float GetWeaponDamage(float fEffectiveness)
	{
		float fMin = GetWeaponDamageMin();
		float fMax = GetWeaponDamageMax();
		
		float fDamage = fMin + (fMax - fMin) * fEffectiveness;
		
		return fDamage;
	}
	
	/// <summary>
	/// The target is chosen in a fixed order. First comes a random opposing model from the targeted
	/// list that is in range. Failing that, the given warrior if it is still alive and in range, or
	/// any warrior in range. Last, the nearest enemy building if it is in range. Returns the model
	/// fired at. When nothing is fired, the argument comes back unchanged.
	/// </summary>
	protected Model FireAtEnemies(Model targetModel)
	{
		ESide eWarriorSide = this.Model.Side;
		ESide eOtherSide = (eWarriorSide == ESide.Order) ? ESide.Chaos : ESide.Order;
	
		float fFiringRange = m_gameplay.ItemManager.GetBuildingFiringRange(this.Model.LevelObj);
		// Explosives widens the firing range as well as raising the damage further down.
		if (Enchantment == EEnchantment.Explosives)
		{
			fFiringRange *= this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesRadiusMult);
		}
		
		WarriorModel warriorModel = targetModel as WarriorModel;
		LevelObjModel levelObjModel = targetModel as LevelObjModel;
		
		// Takes the targeted list of the side opposite to this object.
		List<Model> targetedList = (eOtherSide == ESide.Order) ? m_gameplay.TargetingManager.m_targetedOrderModelsList : m_gameplay.TargetingManager.m_targetedChaosModelsList;
		
		int n = 0;
		for (int i = 0; i < targetedList.Count; i++)
		{
			Model model = targetedList[i];
			// Compares squared distances, which avoids a square root per candidate.
			if ((model.Position - this.Model.Position).sqrMagnitude <= fFiringRange * fFiringRange && model.Side != this.Model.Side)
			{
				n++;
				
				// Reservoir sampling: the n-th candidate in range replaces the current choice with
				// probability 1/n, so each in-range candidate is equally likely to end up chosen
				// in a single pass.
				bool bChange = (Global.Random.Range(0, n) == 0);
				
				if (bChange)
				{
					if (model is LevelObjModel)
					{
						levelObjModel = model as LevelObjModel;
						warriorModel = null;
					}
					else
					{
						warriorModel = model as WarriorModel;
						levelObjModel = null;
					}
				}
			}
		}
		
		if (levelObjModel == null)
		{
			if (warriorModel != null)
			{
				float fDistance = (warriorModel.Position - this.Model.Position).magnitude;
				if (fDistance > fFiringRange || warriorModel.HealthNow <= 0)
				{
					warriorModel = null;
				}
			}
			if (warriorModel == null)
			{
				// Positions are reduced to x and y for the search, since z holds the height offset
				// set in UpdateLevelObj.
				warriorModel = m_god.World.Warriors.FindAnyWarriorWithinRange(new Vector2(this.Model.Position.x, this.Model.Position.y), fFiringRange, eOtherSide);
			}
		}
		
		if (warriorModel == null && levelObjModel == null)
		{
			Vector2 position = new Vector2(this.Model.Position.x, this.Model.Position.y);
			levelObjModel = m_god.World.LevelObjs.FindNearestBuilding(position, eOtherSide);
			if (levelObjModel != null)
			{
				if ((levelObjModel.Position - this.Model.Position).magnitude > fFiringRange)
				{
					levelObjModel = null;
				}
			}
		}
		
		if (warriorModel != null || levelObjModel != null)
		{
			float fDamageMult = this.Model.DamageMult;
			Vector3 vTargetPosition = (warriorModel != null) ? warriorModel.Position : levelObjModel.Position;
			
			// The hit strength for this side picks a point between the weapon's minimum and
			// maximum damage.
			float fHitStrength = m_gameplay.GetHitStrength(this.Model.Side);
			float fProjectileDamage = GetWeaponDamage(fHitStrength) * fDamageMult;
			
			if (m_eEnchantment == EEnchantment.Explosives)
			{
				fProjectileDamage = fProjectileDamage * this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesDamageMult);
			}
			
			float fProjectilePoisonDamage = 0.0f;
			
			if (warriorModel != null)
			{
				// Only poison towers add poison, and only against warriors. It grows by DamageMult
				// once for each level above 1.
				if (this.Model.LevelObj == ELevelObj.PoisonTower)
				{
					fProjectilePoisonDamage = Global.Consts.Battle.Warriors.PoisonPerDartDamage * Mathf.Pow(Global.Consts.Battle.LevelObjs.LevelUp.DamageMult, Level-1);
				}
				
				targetModel = warriorModel;
			}
			else
			{
				targetModel = levelObjModel;
			}

			this.Gameplay.ProjectilesManager.FireProjectile(this.Model, targetModel, fProjectileDamage, fProjectilePoisonDamage);
			
			AudioClip sndTowerFire = null;
			// Types not listed leave the clip null.
			switch(this.Model.LevelObj)
			{
				case ELevelObj.Castle:
				case ELevelObj.GuardTower:
					sndTowerFire = m_gameplay.m_sndGuardTowerFire;
					break;
				case ELevelObj.CannonTower:
					sndTowerFire = m_gameplay.m_sndCannonTowerFire;
					break;
				case ELevelObj.MainCamp:
				case ELevelObj.ScoutTower:
					sndTowerFire = m_gameplay.m_sndScoutTowerFire;
					break;
				case ELevelObj.PoisonTower:
					sndTowerFire = m_gameplay.m_sndPoisonTowerFire;
					break;
			}
			float fVolume = m_game.SharedState.m_soundVolume * Global.Consts.Audio.Volume.BuildingFireEffects;
			m_gameplay.FrequentSoundsManager.Play(sndTowerFire, fVolume);
		}
		
		return targetModel;
	}
	
	/// <summary>
	/// Noon and night return fixed speeds. Order builds fastest at noon and chaos at night, and the
	/// other extreme gives 0.25. Morning and evening ease between them with 0.25 + (1-(1-v)²)·0.75.
	/// For example, v = 0.5 gives 0.8125. The local player's side chooses the table, and any other
	/// day time leaves v at 0, which gives 0.25.
	/// </summary>
	protected float GetConstructionSpeed()
	{
		EDayTime eDayTime = m_gameplay.GameTime.CurrentDayTime;
		float fValue = 0;
		
		if (this.Game.SharedState.Side == ESide.Order)
		{
			switch (eDayTime)
			{
				case EDayTime.Noon:
					return 1.0f;
				case EDayTime.Night:
					return 0.25f;
				case EDayTime.Morning:
					fValue = m_gameplay.GameTime.DayTimePhase.Value;
					break;
				case EDayTime.Evening:
					fValue = m_gameplay.GameTime.DayTimePhase.InvValue;
					break;
			}
		}
		else
		{
			switch (eDayTime)
			{
				case EDayTime.Noon:
					return 0.25f;
				case EDayTime.Night:
					return 1.0f;
				case EDayTime.Morning:
					fValue = m_gameplay.GameTime.DayTimePhase.InvValue;
					break;
				case EDayTime.Evening:
					fValue = m_gameplay.GameTime.DayTimePhase.Value;
					break;
			}
		}
		
		fValue = 0.25f + (1.0f - (1.0f - fValue)*(1.0f - fValue))*0.75f;
		return fValue;
	}
	
	/// <summary>
	/// Overwork damage per second. It differs between production houses, archer towers and the main
	/// camp, and every other type gets 0.
	/// </summary>
	protected float GetOverworkDamage()
	{
		float fOverworkDamage = 0;
		switch (this.Model.LevelObj)
		{
		case ELevelObj.Slaughterhouse:
		case ELevelObj.SlavesCage: // Production buildings
			fOverworkDamage = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkDamageHouses);
			break;
		case ELevelObj.ScoutTower:
		case ELevelObj.PoisonTower: // Archer towers
			fOverworkDamage = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkDamageTowers);
			break;
		case ELevelObj.MainCamp:
			fOverworkDamage = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkDamageMainCamp);
			break;
		}

		return fOverworkDamage;
	}

	/// <summary>
	/// Advances the resource index and wraps it to 0 when it reaches the type's count. With a count
	/// of 0 the equality never holds, so the index keeps growing.
	/// </summary>
	protected void IncProducedResourceType()
	{
		if (++m_nProduceResourceType ==  GetProducedResourcesTypesCount())
		{
			m_nProduceResourceType = 0; // Cycle produced resources for this kind of level object
		}
	}
	/// <summary>
	/// Each level above 1 adds ProductionAdd of the base amount. The rounded amount is pushed
	/// toward the resource maximum, and the flying text shows what was actually gained after the
	/// cap. Every production call also gives one point of experience.
	/// </summary>
	protected void ProduceResource(EBattleResource eResource, float fAmount, int nBuildingLevel)
	{
		int amountTo2dp = Mathf.RoundToInt(fAmount * (1.0f + ((nBuildingLevel-1) * Global.Consts.Battle.LevelObjs.LevelUp.ProductionAdd)));
		int amountGained = Mathf.RoundToInt(m_gameplay.GameResourcesCurrent.IncrementTowardsMax(eResource, amountTo2dp));
		
		this.ExperienceNow = this.ExperienceNow + 1;
		
		// Flying text effect
		if (BattleResources.IsResourceProductionVisible(eResource, m_gameplay.Game.SharedState.Side))
		{
			FlyingResourcesText flyingResourcesText = m_gameplay.Game.World.FlyingResourcesTexts.Create();
			// Text starts above the building, scaled by the model's height.
			Vector3 vPosition = this.Model.Position + new Vector3(0, 0, this.Model.Height * Global.Consts.UI.FlyingResourcesText.InitialLevelObjHeightMult);
			flyingResourcesText.Setup(vPosition, eResource, amountGained, 4);
		}
	}
	
	protected void ProduceWarrior(EWarrior eWarrior)
	{
		m_god.AddWarriorToBuilding(this.Model, eWarrior, true);
		m_god.RegisterNewWarriorCreated(eWarrior);
	}
	
	/// <summary>
	/// Maps each producing type to one resource. Types not listed produce nothing.
	/// </summary>
	protected void ProduceSomeResources()
	{
		float fResourceProduction = this.Game.SharedState.ItemManager.GetBuildingProductionQuantity(this.Model.LevelObj);
		
		switch (this.Model.LevelObj)
		{
			case ELevelObj.MainCamp:
				ProduceResource(EBattleResource.Food, fResourceProduction, this.Model.Soul.Level);
				break;
			case ELevelObj.Slaughterhouse:
				ProduceResource(EBattleResource.Food, fResourceProduction, this.Model.Soul.Level);
				break;
			case ELevelObj.SlavesCage:
				ProduceResource(EBattleResource.Blood, fResourceProduction, this.Model.Soul.Level);
				break;
			case ELevelObj.Castle:
				ProduceResource(EBattleResource.Gold, fResourceProduction, this.Model.Soul.Level);
				break;
			case ELevelObj.Cottage:
				ProduceResource(EBattleResource.Gold, fResourceProduction, this.Model.Soul.Level);
				break;
			case ELevelObj.Temple:
				ProduceResource(EBattleResource.Faith, fResourceProduction, this.Model.Soul.Level);
				break;
		}
	}
	
	/// <summary>
	/// Heals a fraction of max health per second, capped at max. For example, 0.02 per second for
	/// 0.5 s on 400 max health adds 4.
	/// </summary>
	protected void RepairOverTime(float fHealPerSecond, float fDeltaTime)
	{
		this.Model.HealthNow = Mathf.Min(this.Model.HealthNow + fDeltaTime * fHealPerSecond * this.Model.HealthMax, this.Model.HealthMax);
	}
	
    public void UpdateGUI(float fDeltaTime)
	{
		if (m_levelObjGUI != null)
		{
			m_levelObjGUI.Update(fDeltaTime);
		}
	}
	
	/// <summary>
	/// Drops the cached target when the given object is the one being aimed at.
	/// </summary>
	public void MakeSureToNotUse(LevelObjModel levelObj)
	{
		if (m_targetModel == levelObj)
		{
			m_targetModel = null;
		}
	}

	/// <summary>
	/// Caller ensures the waiting list is non-empty before calling, since TakeRandom removes one
	/// prisoner and its result is used without a null check. Damage is a random share of the
	/// prisoner's max health plus its poison, scaled by the torture delay and by Overwork. It is
	/// rounded at random and capped at the prisoner's health. A survivor goes back into the cage
	/// and yields blood. A death yields food and leaves a soul for resurrection.
	/// </summary>
	protected void SlaveCageTorture()
	{
		float fReloadTimeMult = Global.Consts.Battle.LevelObjs.Weapons.SlavesCageTortureDelay;
		if (m_eEnchantment == EEnchantment.Overwork)
		{
			fReloadTimeMult *= this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkReloadMult);
		}
		
		WarriorInBuilding warriorInBuilding = m_allWarriorsWaiting.TakeRandom();
		
		// Inflict some pain
		float fDamageOriginal = Mathf.Lerp(Global.Consts.Battle.LevelObjs.Weapons.Damage.SlavesCageMin, Global.Consts.Battle.LevelObjs.Weapons.Damage.SlavesCageMax, Global.Random.value) * warriorInBuilding.HealthMax * fReloadTimeMult;
		
		float fDamage = fDamageOriginal;
		
		fDamage *= this.Model.DamageMult;
		
		// Pain of poison
		float fPoisonDamage = warriorInBuilding.PoisonDamage * fReloadTimeMult;
		float fDamageSum = fDamage + fPoisonDamage;
	
		float fDamageRounded = Mathf.Floor(fDamageSum) + (((fDamageSum - Mathf.Floor(fDamageSum)) > Global.Random.value) ? 1 : 0);
		fDamageRounded = Mathf.Min(fDamageRounded, warriorInBuilding.HealthNow);
		warriorInBuilding.HealthNow -= fDamageRounded;
		
		// Additional pain because of duplication
		if (warriorInBuilding.Summoned)
		{
			// The duplication loss is added to the reported damage only. It is not taken from the
			// prisoner's health.
			float fDuplicateHealthLoss = Global.Consts.Battle.Spells.Effect.DuplicateHeathLoss;
			
			float fDamageDuplicated = fDuplicateHealthLoss * this.Model.HealthMax * fReloadTimeMult;
			fDamageRounded += fDamageDuplicated;
		}
		
		int damageTo2dp = Mathf.RoundToInt(fDamageRounded);
		if (damageTo2dp > 0)
		{
			this.God.NotifyDamageDoneToWarrior(warriorInBuilding.Warrior, damageTo2dp);
		}
		
		if (warriorInBuilding.HealthNow > 0)
		{
			// Warrior can prickle another day
			m_allWarriorsWaiting.Add(warriorInBuilding);
			
			// Requires the GUI to exist, since the cage's health bar is updated directly.
			m_levelObjGUI.SlaveInCage.Health = warriorInBuilding.HealthNow / warriorInBuilding.HealthMax;
			
			ProduceResource(EBattleResource.Blood, Global.Consts.Battle.LevelObjs.Production.Blood.SlavesCageWithPrisoner, this.Model.Soul.Level);
		}
		else
		{
			// Warrior died... Still some food income
			int foodTo2dp = Mathf.RoundToInt(this.Gameplay.ItemManager.GetWarriorFoodOnKill(warriorInBuilding.Warrior) * ItemDataManager.GetWarriorDeathRewardMult(warriorInBuilding.Level));
			if (foodTo2dp != 0)
			{
				this.Gameplay.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Food, foodTo2dp);
		
				// Flying text effect
				if (BattleResources.IsResourceProductionVisible(EBattleResource.Food, m_game.SharedState.Side))
				{
					FlyingResourcesText flyingFoodText = m_game.World.FlyingResourcesTexts.Create();
					Vector3 vPosition = this.Model.Position;
					flyingFoodText.Setup(vPosition, EBattleResource.Food, foodTo2dp, 4);
				}
			}
			
			// Only warriors with a Home are registered as killed.
			if (warriorInBuilding.Home != null) // Was held prisoner
			{
				m_god.RegisterWarriorKilled(warriorInBuilding.Warrior);
			}
			
			m_levelObjGUI.SlaveInCage.Hide();
			// Resetting the reload phase after a death restarts the cage's reload from zero.
			m_reloadPhase.Value = 0.0f;
			
			m_gameplay.NotifyWarriorDied(warriorInBuilding.Warrior);
			
			// For resurection
			Vector3 position = this.Model.Position;
			// Leaves a dead soul at the cage so a main building can resurrect the warrior later.
			m_game.World.DeadWarriorSoulsManager.SpawnNewSoul(position, warriorInBuilding, null);
		}
	}
	
	/// <summary>
	/// Zeroing the phase starts the no-sell cooldown, which UpdateSellButton runs back up to 1.
	/// </summary>
	protected void DisableSellButton()
	{
		m_disabledSellButtonPhase.Value = 0.0f;
		if (m_levelObjGUI != null) {
			m_levelObjGUI.SellButton.Enabled = false;
		}
	}

	protected void EnableSellButton()
	{
		m_disabledSellButtonPhase.Value = 1.0f;
		if (m_levelObjGUI != null) {
			m_levelObjGUI.SellButton.Enabled = true;
		}
	}
	
	public void AddWarriorsToTheBuilding()
	{
	}
	
	/// <summary>
	/// The enchantment timer runs in every state. Then the state branch runs, and the tint is
	/// refreshed last so it reflects this frame's state and damage.
	/// </summary>
	public override void Update(float fDeltaTime)
	{
		if (m_eEnchantment != EEnchantment.Unknown)
		{
			float duration = this.Game.SharedState.ItemManager.GetEnchantmentDuration(m_eEnchantment);
	
			m_EnchantmentPhase.Decrement(fDeltaTime, duration);		
			if (m_EnchantmentPhase.IsAtMin())
			{
				RemoveEnchantment();
			}
			else
			{
				// Seconds left on the enchantment. For example, with a 20 s duration and a phase
				// of 0.05, 1 s is left, and with a FadeOutTime of 2 the icon is drawn at 0.5
				// transparency.
				float durationLeft = duration * m_EnchantmentPhase.Value;
				if (durationLeft < Global.Consts.UI.Enchantment.FadeOutTime)
				{
					float fFade = durationLeft / Global.Consts.UI.Enchantment.FadeOutTime;
					if (m_levelObjGUI != null)
						m_levelObjGUI.LevelObjEnchantment.SetTransparency(fFade);
				}
			}
		}
		
		switch (m_eLevelObjState)
		{
			case ELevelObjState.Building:
			{
				
				float fOldValue = m_levelObjPhase.Value;
				// Fraction of construction done this frame. DoubleEffort and Overwork scale it,
				// and Overwork also wears down health while building.
				float fMult = fDeltaTime/m_fBuildTime;
				
				if (m_eEnchantment == EEnchantment.DoubleEffort)
				{
					fMult *= this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortConstructionSpeedMult);
				}
				if (m_eEnchantment == EEnchantment.Overwork)
				{
					fMult *= this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Overwork, Global.Consts.Battle.Enchantments.Effect.OverworkConstructionSpeedMult);
					TakeDamageFromOverwork(fDeltaTime);
				}

				m_levelObjPhase.Increment(fMult);
				
				// Progress fraction at which the final jump starts. For example, with BuildTime 10
				// and JumpToTime 2 it is 0.8.
				float fPartBuildingWithWarriorJump = 1.0f - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime / BuildTime;
				
				// Share of the pre-jump progress made this frame, normalised so the shares add up
				// to 1 once the jump starts. Moving from 0.4 to 0.5 with the 0.8 above gives 0.125
				// of the extra health.
				float fWarriorJumpPartOfBuilding = Mathf.Clamp01(Mathf.Min(m_levelObjPhase.Value, fPartBuildingWithWarriorJump) - fOldValue) / fPartBuildingWithWarriorJump;
				
				// Runs before the health update so HealthMax and the animation match the new
				// progress.
				UpdateLevelObj(this.Model);
				
				float fMaxHealth = this.Game.SharedState.ItemManager.GetLevelObjHealth(this.Model.LevelObj);
				
				// Only the first Building update after StartBuilding sees zero, and it gives the
				// object its starting share of health.
				if (fOldValue == 0)
				{
					this.Model.HealthNow = fMaxHealth * Global.Consts.Battle.LevelObjs.SpawnHealthMult;
				}
				if (fWarriorJumpPartOfBuilding > 0)
				{
					float fHealthAdd = fMaxHealth * (1 - Global.Consts.Battle.LevelObjs.SpawnHealthMult);
					this.Model.HealthNow += fHealthAdd * fWarriorJumpPartOfBuilding;
				}
				
				
				// On completion the object switches to Normal and the sound flag is set so a late
				// completion sound is not played. Entity selection is refreshed if selecting is
				// enabled.
				if (m_levelObjPhase.IsAtMax())
				{
					m_eLevelObjState = ELevelObjState.Normal;
					m_bPlayedBuildingCompleteSound = true;
					
					if (m_gameplay.SelectingEnabled)
					{
						m_gameplay.UpdateEntitySelection();
					}
					
					AddWarriorsToTheBuilding();
				}
				
				if (!m_bPlayedBuildingCompleteSound)
				{
					// Completion sound plays once the time left drops to RaiseToTime, when
					// UpdateLevelObj ends the rise and starts the jump.
					float fTimeBuildLeft = BuildTime * m_levelObjPhase.InvValue;
					
					if (fTimeBuildLeft <= Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime)
					{
						ESide eSide = m_model.Side;
						AudioClip sndBuildingComplete = (eSide == ESide.Order) ? m_gameplay.m_sndOrderBuildingComplete : m_gameplay.m_sndChaosBuildingComplete;
						m_game.SoundSource.PlayOneShot(sndBuildingComplete);
						
						m_bPlayedBuildingCompleteSound = true;
					}
				}
			}
			break;
			
			case ELevelObjState.Normal:
			{
				// The Normal subsystems run in this order each frame.
				UpdateSellButton(fDeltaTime);
				UpdateResourceProduction(fDeltaTime);
				UpdateFiringAtEnemies(fDeltaTime);
				ApplyUpgradesEffect(fDeltaTime);
				UpdateSpawnWarriors(fDeltaTime);
			}
			break;
			
			case ELevelObjState.Collapsing:
			{
				// Collapse lasts BuildTime·CollapseMult seconds.
				float fMult = m_fBuildTime*Global.Consts.Battle.LevelObjs.CollapseMult;
				m_levelObjPhase.Decrement(fDeltaTime, fMult);
			
				if (m_levelObjPhase.IsAtMin())
				{
					// At the end of the collapse the object is handed over for flattening and its
					// GUI is dropped.
					this.God.AddLevelObjForFlattening(this.Model);

					if (m_levelObjGUI != null) {
						HideGUI();
					}
				}
				else
				{
					// Squashes the model toward the collapsed proportions as the collapse
					// advances.
					this.Model.ScaleUp   = Global.Math.Blend(1.0f, Global.Consts.Battle.LevelObjs.CollapsedScaleUp, 1.0f - m_levelObjPhase.Value);
					this.Model.ScaleSides = Global.Math.Blend(1.0f, Global.Consts.Battle.LevelObjs.CollapsedScaleSides, 1.0f - m_levelObjPhase.Value);
				}
			}
			break;
		}
		
		UpdateModelColour(fDeltaTime);
	}
	
	/// <summary>
	/// While collapsing, the tint darkens from white to black in step with the collapse: at a phase
	/// of 0.75 the tint is 0.75 grey. Otherwise a recent hit blends toward the damage colour, with
	/// its strength falling by fDeltaTime/SingleShakeDuration each frame. For example, at 0.5 s and
	/// 0.1 s frames, strength goes from 1 to 0.8, giving 80% damage colour. With no flash left, the
	/// highlight colour is used.
	/// </summary>
	protected void UpdateModelColour(float fDeltaTime)
	{
		// Set color - lerp is used for color of building when it is in damage state
		if (m_eLevelObjState == ELevelObjState.Collapsing)
		{
			float fFadeOut  = m_fBuildTime * Global.Consts.Battle.LevelObjs.CollapseMult;
			float fBlack    = fFadeOut; 
			float fNow      = (1.0f - m_levelObjPhase.Value) * m_fBuildTime * Global.Consts.Battle.LevelObjs.CollapseMult;
	
			float fFadeMult;
			if (fNow >= fBlack)
			{
				fFadeMult = 1.0f;
			}
			else
			{
				fFadeMult = fNow / fBlack;
			}
			
			float fFadeBlack =  1.0f - fFadeMult;
			this.Model.TintColor = new Color(fFadeBlack, fFadeBlack, fFadeBlack, 1);
		}
		else if (m_fDamageStrength > 0)
		{
			m_fDamageStrength = Mathf.Max(0, m_fDamageStrength - fDeltaTime / Global.Consts.Battle.LevelObjs.Damage.SingleShakeDuration.Default);
			float fMult = Mathf.Min(m_fDamageStrength, 1.0f);
				
			this.Model.TintColor = Global.Math.Blend(m_normalColour, Global.Consts.Battle.LevelObjs.Damage.Colour.Default, fMult);
		}
		else
		{
			this.Model.TintColor = m_normalColour;
		}
	}
	
	/// <summary>
	/// Repair and PatchUp heal a fraction of max health each second, and PatchUp gives the MainCamp
	/// its own rate. Overwork wears the object down instead.
	/// </summary>
	protected void ApplyUpgradesEffect(float fDeltaTime)
	{
		if (m_eEnchantment == EEnchantment.Repair)
		{
			float healPerSecond = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Repair, Global.Consts.Battle.Enchantments.Effect.Repair);
			RepairOverTime(healPerSecond, fDeltaTime);
		}
		
		if (m_eEnchantment == EEnchantment.PatchUp)
		{
			float healPerSecond = this.Model.LevelObj == ELevelObj.MainCamp ? Global.Consts.Battle.Enchantments.Effect.PatchUpMainCamp : Global.Consts.Battle.Enchantments.Effect.PatchUpNormal;
			healPerSecond = this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.PatchUp, healPerSecond);
			RepairOverTime(healPerSecond, fDeltaTime);
		}
		
		if (m_eEnchantment == EEnchantment.Overwork)
		{
			TakeDamageFromOverwork(fDeltaTime);
		}
	}
	
	/// <summary>
	/// Spawns at most one warrior per call while warriors are queued and the gameplay allows this
	/// side to spawn. After a spawn the timer drops by SpawnDelay, so the next spawn waits that
	/// long.
	/// </summary>
	protected void UpdateSpawnWarriors(float fDeltaTime)
	{
		bool bSpawnWarriors = (m_allWarriorsSpawning.List.Count > 0 && m_gameplay.ShouldSpawnWarriors(this.Model.Side));
		if (bSpawnWarriors)
		{
			m_fTimeToSpawnWarrior += fDeltaTime;
			if (m_fTimeToSpawnWarrior >= 0) // == 0 means call Spawn just once :)
			{
				m_god.SpawnRandomWarriorFromBuildingLater(this.Model);
				
				m_fTimeToSpawnWarrior -= Global.Consts.Battle.Warriors.SpawnDelay;
			}
		}
	}
	
	/// <summary>
	/// Damage lengthens or shortens the reload by lerping from DamageSlowDownReloadMax at zero
	/// health to 1 at full. Overwork applies its constant directly, while DoubleEffort goes through
	/// the item manager.
	/// </summary>
	protected float GetEffectiveReloadTime()
	{
		float fReloadTimeMult = (this.Model.HealthMax == 0) ? 1.0f : Mathf.Lerp(Global.Consts.Battle.LevelObjs.Weapons.DamageSlowDownReloadMax, 1.0f, this.Model.HealthNow / this.Model.HealthMax);
		float fEffectiveReloadTime = m_fReloadTime * fReloadTimeMult;
		
		if (m_eEnchantment == EEnchantment.Overwork)
		{
			fEffectiveReloadTime *= Global.Consts.Battle.Enchantments.Effect.OverworkReloadMult;
		}
		if (m_eEnchantment == EEnchantment.DoubleEffort)
		{
			fEffectiveReloadTime *= this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.DoubleEffort, Global.Consts.Battle.Enchantments.Effect.DoubleEffortReloadMult);
		}
			
		return fEffectiveReloadTime;
	}

	/// <summary>
	/// Skipped for objects without a weapon and while PatchUp is active. Once reloaded, the aiming
	/// phase cycles, and only its wrap-around triggers a shot. A successful shot restarts reload
	/// and aiming and clears the target so the next shot picks again. A shot with nothing in range
	/// resets the fire count and re-reads the base reload time.
	/// </summary>
	protected void UpdateFiringAtEnemies(float fDeltaTime)
	{
		if (m_fReloadTime > 0 && Enchantment != EEnchantment.PatchUp)
		{
			float fEffectiveReloadTime = GetEffectiveReloadTime();
			m_reloadPhase.Increment(fDeltaTime, fEffectiveReloadTime);
			
			bool bTimeToFire = m_reloadPhase.IsAtMax();
			
			if (bTimeToFire)
			{
				bool bTryFireCompletely = m_aimingPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.LevelObjs.Weapons.AimingTimeMax);
				
				if (bTryFireCompletely)
				{
					// A target set from outside through TargetModel restarts reload and aiming
					// before the shot.
					if (m_targetModel != null)
					{
						m_reloadPhase.Value = 0;
						m_aimingPhase.Value = 1;
					}
					
					m_targetModel = FireAtEnemies(m_targetModel);
					
					if (m_targetModel != null)
					{
						m_reloadPhase.Value = 0;
						m_aimingPhase.Value = 1;
						m_nFireCountAtSameTarget++;
						
						m_targetModel = null;
					}
					else
					{
						m_nFireCountAtSameTarget = 0;
						m_fReloadTime = this.Game.SharedState.ItemManager.GetBuildingReloadTime(this.Model.LevelObj);
					}
				}
		
				// Requires the GUI to exist whenever the weapon is loaded.
				m_levelObjGUI.ReloadBar.Hide();
			}
		
			if (!m_reloadPhase.IsAtMax())
			{
				// Time left is based on the base reload time. In the last FadeOutTime seconds the
				// bar fades in proportion to that time.
				float fLeft = (1-m_reloadPhase.Value) * m_fReloadTime;
				float fFade = (fLeft < Global.Consts.UI.ReloadWeaponsBar.FadeOutTime) ? fLeft / Global.Consts.UI.ReloadWeaponsBar.FadeOutTime : 1.0f;
				m_levelObjGUI.ReloadBar.Show();
				m_levelObjGUI.ReloadBar.FrontAlpha = Global.Consts.UI.ReloadWeaponsBar.FrontAlpha * fFade;
				m_levelObjGUI.ReloadBar.BackAlpha = Global.Consts.UI.ReloadWeaponsBar.BackAlpha * fFade;
				m_levelObjGUI.ReloadBar.Progress = m_reloadPhase.Value;
			}
		}
	}
	
	/// <summary>
	/// Runs while the object produces something or a resurrection is pending, and is paused while
	/// PatchUp is active. The time is recomputed every frame because health and enchantments change
	/// it. IncrementCycled reports the cycle wrapping. A cycle resurrects the reserved soul,
	/// tortures a prisoner in a slave cage, or produces resources.
	/// </summary>
	protected void UpdateResourceProduction(float fDeltaTime)
	{
		if (m_fResourceProductionTime > 0 || m_bResurrectWarriors)
		{
			if (Enchantment != EEnchantment.PatchUp)
			{
			
				m_fResourceProductionTime = GetEffectiveResourceProductionTime();
				
				bool bTimeToProduce = m_resourceProductionPhase.IncrementCycled(fDeltaTime, m_fResourceProductionTime);
			
				if (bTimeToProduce)
				{
					if (m_bResurrectWarriors)
					{
						m_game.World.DeadWarriorSoulsManager.ResurrectReservedSoul(this.Model);
						
						// Current warrior wave may be full, so try to find another one to resurrect...
						CheckForPossibilityToResurrect(true);
					}
					// Produce instanteously
					else if (this.Model.LevelObj == ELevelObj.SlavesCage && m_allWarriorsWaiting.List.Count > 0)
					{
						SlaveCageTorture();
					}
					else
					{
						ProduceSomeResources();
						// After producing, a resurrection may have become possible, so the check
						// is forced.
						CheckForPossibilityToResurrect(true);
					}
				}
				
				// Updating GUI
				if (this.Model.Side == m_game.SharedState.Side && m_fResourceProductionTime > 0)
				{
					// Progress is shown only for the local player's own buildings.
					m_levelObjGUI.ProductionBar.Show();
					m_levelObjGUI.ProductionBar.Progress = m_resourceProductionPhase.Value;
				}
			}
		}
	}
	
	/// <summary>
	/// After a hit, the phase climbs back over NoSellAfterHitTime seconds. The button is re-enabled
	/// only on the frame the phase reaches full.
	/// </summary>
	protected void UpdateSellButton(float fDeltaTime)
	{
        if (!m_disabledSellButtonPhase.IsAtMax())
        {
            m_disabledSellButtonPhase.Increment(fDeltaTime, Global.Consts.Battle.LevelObjs.NoSellAfterHitTime);
            if (m_disabledSellButtonPhase.IsAtMax())
            {
				EnableSellButton();
            }
        }
	}
	
	/// <summary>
	/// A lethal amount goes through TakeDamage, so rewards, sounds and Collapse happen. Smaller
	/// amounts are subtracted directly, with no flash, sell block or production penalty.
	/// </summary>
	private void TakeDamageFromOverwork(float fDeltaTime)
	{
		float fHealthLeft = this.Model.HealthNow;
		if (fHealthLeft > 0)
		{
			float fDamage = GetOverworkDamage() * fDeltaTime;
	
			if (fDamage >= fHealthLeft)
			{
				TakeDamage(this.Model.Position, fDamage);
			}
			else
			{
				this.Model.HealthNow = fHealthLeft - fDamage;
			}
		}
	}
	
	/// <summary>
	/// Moves every waiting warrior into the spawning list in random order, leaving the waiting list
	/// empty.
	/// </summary>
	public void StartSpawningAllWaitingWarriors()
	{
		while (m_allWarriorsWaiting.List.Count > 0)
		{
			WarriorInBuilding warriorInBuilding = m_allWarriorsWaiting.TakeRandom();
			
			m_allWarriorsSpawning.Add(warriorInBuilding);
		}
	}
	
	/// <summary>
	/// Refreshes stats and pose from build progress. HealthMax and DamageMult grow by the level-up
	/// multipliers once for each level above 1. A building place lies flat at a fixed height and
	/// scale. Otherwise the time left picks a band: rising from below ground, a sine-shaped hop, or
	/// a damped bounce of the vertical scale in the last JumpToTime seconds. A level-based scale is
	/// applied last.
	/// </summary>
	public void UpdateLevelObj(LevelObjModel levelObjModel)
	{
		Phase phaseLevelObj = levelObjModel.Soul.LevelObjPhase;
		ELevelObj eLevelObj = levelObjModel.LevelObj;
		ESide eSide = levelObjModel.Side;
		
		float fMaxHealth = this.Game.SharedState.ItemManager.GetLevelObjHealth(eLevelObj);
		if (eSide != ESide.Unknown && eLevelObj != ELevelObj.BuildingPlace)
		{
			// -1 marks a type with no configured health, which is logged as an error.
			if (fMaxHealth == -1)
			{
				Debug.LogError("MaxHealth must be set for important buildings.");
			}
			
			float fBuildingHealthMult = 1;
			float fBuildingDamageMult = 1;
			
			// Higher the health.... the lower the health units take from player
			if (eSide != this.Game.SharedState.Side)
			{
				fBuildingHealthMult = 1;
				fBuildingDamageMult = 1;
			}
			
			levelObjModel.HealthMax = fMaxHealth * fBuildingHealthMult * Mathf.Pow(Global.Consts.Battle.LevelObjs.LevelUp.HealthMult, levelObjModel.Soul.Level - 1);
			levelObjModel.DamageMult = fBuildingDamageMult * Mathf.Pow(Global.Consts.Battle.LevelObjs.LevelUp.DamageMult, levelObjModel.Soul.Level - 1);
		}
		
		
		if (eLevelObj == ELevelObj.BuildingPlace)
		{
			// Where the dust blows whereever it wants to ... no buildings, no resction, nature back
			levelObjModel.Position = new Vector3(levelObjModel.Position.x, levelObjModel.Position.y, Global.Consts.Battle.OtherObjects.BuildingPlace.PosZ);
			levelObjModel.Scale = Global.Consts.Battle.OtherObjects.BuildingPlace.Scale;
		}
		else
		{
			LevelObjSoul soul = levelObjModel.Soul;
			
			float fBuildTime = soul.BuildTime;

			float fTimeLeftOut = fBuildTime * phaseLevelObj.InvValue;
			
			float fAddHeight = 0;
			if (fTimeLeftOut > Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime)
			{
				// Rise band: the phase runs from 0 to 1 as the time left falls from BuildTime to
				// RaiseToTime. For example, with BuildTime 10, RaiseToTime 3 and 6.5 s left, it is
				// 0.5, halfway up from the sunken start.
				Phase phase = new Phase(1.0f - (fTimeLeftOut - Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime)/ (fBuildTime - Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime));
				fAddHeight = phase.BlendFromTo(levelObjModel.Height * Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult * -1f, 0);

				levelObjModel.ScaleUp = Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult;
				levelObjModel.ScaleSides = Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleSidesMult;
			}
			else if (fTimeLeftOut > Global.Consts.Battle.LevelObjs.Spawning.JumpToTime)
			{
				Phase phase = new Phase(1.0f - (fTimeLeftOut - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime)/ (Global.Consts.Battle.LevelObjs.Spawning.RaiseToTime - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime));
				// Hop band: a half sine gives a hop of JumpHeight while both scales ease back to
				// 1.
				fAddHeight = Global.Consts.Battle.LevelObjs.Spawning.JumpHeight * Mathf.Sin(phase.Value * Mathf.PI);
				levelObjModel.ScaleUp = phase.BlendFromTo(Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleUpMult, 1.0f);
				levelObjModel.ScaleSides = phase.BlendFromTo(Global.Consts.Battle.LevelObjs.Spawning.RaiseScaleSidesMult, 1.0f);
			}
			else
			{
				Phase ph = new Phase(1.0f - (fTimeLeftOut / Global.Consts.Battle.LevelObjs.Spawning.JumpToTime));
				
				// Decelerate towards the end - power of 2
				Phase bounce = new Phase(1.0f - (ph.InvValue*ph.InvValue*0.7f + ph.InvValue*0.3f));
				
				// Accelerate towards the end - mix of power 2 and 3 to keep smoothless 
				Phase easeOut = new Phase(ph.InvValue*ph.InvValue*0.45f + ph.InvValue*ph.InvValue*ph.InvValue*0.55f);
				
				levelObjModel.ScaleUp = 1.0f + Global.Consts.Battle.LevelObjs.Spawning.BounceMax * Mathf.Sin(Mathf.PI * (1.0f + bounce.Value*5)) * easeOut.Value;
				levelObjModel.ScaleSides = 1.0f;
			}
			
			// Each level object level up lets it become higher
			float fLevelUpScaleMult = Mathf.Pow(Global.Consts.Battle.LevelObjs.LevelUp.ScaleMult, soul.Level - 1);
			levelObjModel.ScaleUp *= fLevelUpScaleMult;
			levelObjModel.ScaleSides *= fLevelUpScaleMult;
			
			// z carries the height offset, which is 0 after the rise band.
			levelObjModel.Position = new Vector3(levelObjModel.Position.x, levelObjModel.Position.y, fAddHeight);
		}
	}
}
