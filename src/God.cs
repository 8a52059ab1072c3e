/*
 * Runs the battle's building and warrior bookkeeping. It creates, upgrades, replaces and destroys
 * level objects (buildings), swapping each one's visual model to match its level. It moves warrior
 * data into and out of buildings, spawns warrior models and disposes of them. Spawn requests and
 * disposal requests are queued and only take effect when Update runs, which always disposes before
 * it spawns. Buildings marked for flattening wait until FlattenOldLevelObjs is called. Per-type
 * warrior counts and per-side health statistics are kept here, and gameplay events are forwarded
 * to Gameplay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class God
{
	#region Variables

    protected Game m_game = null;
    protected ItemDataManager m_itemManager = null;
	protected Gameplay m_gameplay = null;
	protected World m_world = null;

	/// <summary>
	/// Warriors queued by RegisterWarriorForDisposal, with no duplicates. RemoveDisposableWarriors
	/// empties it on each Update.
	/// </summary>
	protected LinkedList<WarriorModel> m_disposableWarriorsList = new LinkedList<WarriorModel>();
	/// <summary>
	/// Buildings queued by SpawnRandomWarriorFromBuildingLater. Duplicates are kept, so a building
	/// queued twice tries to spawn twice on the next Update.
	/// </summary>
	protected LinkedList<LevelObjModel> m_spawnWarriorsBuildingsList = new LinkedList<LevelObjModel>();

	/// <summary>
	/// Buildings waiting for FlattenOldLevelObjs, kept free of duplicates by
	/// AddLevelObjForFlattening.
	/// </summary>
	protected LinkedList<LevelObjModel> m_allLevelObjsForFlattening = new LinkedList<LevelObjModel>();

	/// <summary>
	/// Per warrior type, how many warriors sit as data in building waiting or spawning lists.
	/// AddWarriorToBuilding raises it and a spawn from a non-cage building lowers it.
	/// </summary>
	protected Dictionary<EWarrior, int> m_warriorsInBuildingsCount = new Dictionary<EWarrior, int>(6);
	/// <summary>
	/// Per warrior type, the live warriors the side owns. RegisterNewWarriorCreated raises it, and
	/// RegisterWarriorKilled lowers it, including when a spawned warrior loses its home.
	/// </summary>
	protected Dictionary<EWarrior, int> m_warriorsTotalCount = new Dictionary<EWarrior, int>(6);

	/// <summary>
	/// Holds only Order and Chaos entries, created in the constructor.
	/// </summary>
	protected Dictionary<ESide, HealthStatisticsData> m_allHealthStatistics = new Dictionary<ESide, HealthStatisticsData>(2);
	
	#endregion

	#region Constructors

	/// <summary>
	/// Reads the item manager from the game's shared state, so that state must already be set up
	/// when God is built.
	/// </summary>
	public God(Game game, Gameplay gameplay, World world)
	{
        m_game = game;
        m_itemManager = game.SharedState.ItemManager;
		m_gameplay = gameplay;
		m_world = world;

        // Seeds every warrior type with enum values 0 to 5 at zero. The count getters and the
        // ++/-- updates use the indexer, which throws for any key that was never added.
        for (int i = 0; i < 6; ++i)
		{
			m_warriorsInBuildingsCount[(EWarrior)i] = 0;
            m_warriorsTotalCount[(EWarrior)i] = 0;
		}

		m_allHealthStatistics.Add(ESide.Order, new HealthStatisticsData());
		m_allHealthStatistics.Add(ESide.Chaos, new HealthStatisticsData());
	}

	#endregion

	#region Properties

	public World World { get { return m_world; } }

    /// <summary>
    /// Throws KeyNotFoundException for any side other than Order or Chaos.
    /// </summary>
    public HealthStatisticsData HealthStatistics(ESide eSide)
	{
		return m_allHealthStatistics[eSide];
	}

    #endregion
    
    #region Methods

    /// <summary>
    /// Creates the camera only on the first call and returns the same instance afterwards. The
    /// camera's GameObject is looked up by the scene name "Main Camera", and its soul is linked
    /// back to both the camera and the game.
    /// </summary>
    public SmartCamera CreateSmartCamera()
    {
        if (m_world.ActiveCamera == null)
        {
            m_world.ActiveCamera = new SmartCamera();
            m_world.ActiveCamera.GameObject = GameObject.Find("Main Camera");
            CameraSoul cameraSoul = new CameraSoul();
            cameraSoul.Camera = m_world.ActiveCamera;
            cameraSoul.Game = m_game;
            m_world.ActiveCamera.Soul = cameraSoul;
        }
        return m_world.ActiveCamera;
    }

    /// <summary>
    /// Swaps the building's visual model for the prefab that matches its side, type and level. The
    /// soul's Level is 1-based, so only levels 1 to 3 do anything; for example, level 2 gives index
    /// 1 and selects Castle_Level2. Level objects not listed in the switch keep Unknown and are
    /// left unchanged.
    /// </summary>
    public void UpdateModelAndTexture(LevelObjModel levelObjModel)
    {
        int nLevelIndex = levelObjModel.Soul.Level - 1;
        if (nLevelIndex >= 0 && nLevelIndex <= 2)
        {
            GameObject prfbModel = null;
            // Any side that is not Order uses the Chaos tables.
            if (levelObjModel.Side == ESide.Order)
            {
                EOrderLevelObjModels eOrderLevelObj = EOrderLevelObjModels.Unknown;
                switch (levelObjModel.LevelObj)
                {
                    case ELevelObj.Castle:
                        eOrderLevelObj = new EOrderLevelObjModels[] { 
                            EOrderLevelObjModels.Castle_Level1, 
                            EOrderLevelObjModels.Castle_Level2, 
                            EOrderLevelObjModels.Castle_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.Cottage:
                        eOrderLevelObj = new EOrderLevelObjModels[] { 
                            EOrderLevelObjModels.Cottage_Level1, 
                            EOrderLevelObjModels.Cottage_Level2, 
                            EOrderLevelObjModels.Cottage_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.Temple:
                        eOrderLevelObj = new EOrderLevelObjModels[] { 
                            EOrderLevelObjModels.Temple_Level1, 
                            EOrderLevelObjModels.Temple_Level2, 
                            EOrderLevelObjModels.Temple_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.GuardTower:
                        eOrderLevelObj = new EOrderLevelObjModels[] { 
                            EOrderLevelObjModels.GuardTower_Level1, 
                            EOrderLevelObjModels.GuardTower_Level2, 
                            EOrderLevelObjModels.GuardTower_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.CannonTower:
                        eOrderLevelObj = new EOrderLevelObjModels[] { 
                            EOrderLevelObjModels.CannonTower_Level1, 
                            EOrderLevelObjModels.CannonTower_Level2, 
                            EOrderLevelObjModels.CannonTower_Level3 }
                        [nLevelIndex];
                        break;
                }
                if (eOrderLevelObj != EOrderLevelObjModels.Unknown)
                {
                    // The model enum value is used directly as an index into the gameplay prefab
                    // array, so that array's order must match the enum order.
                    prfbModel = m_gameplay.m_prfbOrderLevelObjs[(int)eOrderLevelObj];
                }
            }
            else
            {
                EChaosLevelObjModels eChaosLevelObj = EChaosLevelObjModels.Unknown;
                switch (levelObjModel.LevelObj)
                {
                    case ELevelObj.MainCamp:
                        eChaosLevelObj = new EChaosLevelObjModels[] {
                            EChaosLevelObjModels.MainCamp_Level1,
                            EChaosLevelObjModels.MainCamp_Level2,
                            EChaosLevelObjModels.MainCamp_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.Slaughterhouse:
                        eChaosLevelObj = new EChaosLevelObjModels[] { 
                            EChaosLevelObjModels.Slaughterhouse_Level1, 
                            EChaosLevelObjModels.Slaughterhouse_Level2, 
                            EChaosLevelObjModels.Slaughterhouse_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.SlavesCage:
                        eChaosLevelObj = new EChaosLevelObjModels[] {
                            EChaosLevelObjModels.SlavesCage_Level1,
                            EChaosLevelObjModels.SlavesCage_Level2,
                            EChaosLevelObjModels.SlavesCage_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.ScoutTower:
                        eChaosLevelObj = new EChaosLevelObjModels[] { 
                            EChaosLevelObjModels.ScoutTower_Level1, 
                            EChaosLevelObjModels.ScoutTower_Level2, 
                            EChaosLevelObjModels.ScoutTower_Level3 }
                        [nLevelIndex];
                        break;
                    case ELevelObj.PoisonTower:
                        eChaosLevelObj = new EChaosLevelObjModels[] { 
                            EChaosLevelObjModels.PoisonTower_Level1, 
                            EChaosLevelObjModels.PoisonTower_Level2, 
                            EChaosLevelObjModels.PoisonTower_Level3 }
                        [nLevelIndex];
                        break;
                }
                if (eChaosLevelObj != EChaosLevelObjModels.Unknown)
                {
                    prfbModel = m_gameplay.m_prfbChaosLevelObjs[(int)eChaosLevelObj];
                }
            }

            if(prfbModel != null)
            {
                // The new instance takes over the old object's local position, rotation and scale.
                // The soul is then told about the new GameObject.
                GameObject gamePlob = levelObjModel.GameObject;
                levelObjModel.GameObject = (GameObject)GameObject.Instantiate(prfbModel);
                levelObjModel.GameObject.transform.localPosition = gamePlob.transform.localPosition;
                levelObjModel.GameObject.transform.localRotation = gamePlob.transform.localRotation;
                levelObjModel.GameObject.transform.localScale = gamePlob.transform.localScale;
                levelObjModel.Soul.UpdateLevelObj(levelObjModel);
            }
        }
    }

    /// <summary>
    /// Returns null when the prefab has no LevelObjData. Otherwise it places a fully phased,
    /// already-built object with full health.
    /// </summary>
    public LevelObjModel CreateLevelObj(GameObject prfbObj, int nLevel, Vector3 vPosition, float fRotation)
    {
        LevelObjModel building = null;
        LevelObjData levelObjData = prfbObj.GetComponent<LevelObjData>();
        if (levelObjData != null)
        {
            ELevelObj eLevelObj = levelObjData.m_levelObj;
            building = m_world.LevelObjs.Create(prfbObj);
            building.Position = vPosition;
            building.BoundingShape.Position = vPosition;
            building.Rotation = fRotation;
            LevelObjSoul soul = building.Soul;
            soul.StartBuilding();
            // Sets the phase to 1.0 straight after StartBuilding.
            soul.LevelObjPhase.Value = 1.0f;
            soul.LevelObjState = eLevelObj == ELevelObj.Unknown ? ELevelObjState.Unknown : ELevelObjState.Normal;
            // The level must be set before adding warriors and before UpdateModelAndTexture,
            // because the model swap reads Soul.Level to choose a prefab.
            soul.Level = nLevel;
            soul.AddWarriorsToTheBuilding();
            UpdateModelAndTexture(building);
            soul.UpdateLevelObj(building);
            // Health is filled last, after the model and level updates have run.
            building.HealthNow = building.HealthMax;
        }
        return building;
    }

    public void NotifyBuildingDestroyed(LevelObjModel model)
    {
        m_gameplay.NotifyLevelObjDestroyed(model);
    }

    /// <summary>
    /// Contains is a linear scan, so a building already queued is not added again.
    /// </summary>
    public void AddLevelObjForFlattening(LevelObjModel buildingModel)
    {
        if (!m_allLevelObjsForFlattening.Contains(buildingModel))
            m_allLevelObjsForFlattening.AddLast(buildingModel);
    }

    /// <summary>
    /// Replaces a destroyed building with its ReplaceOnDestruction prefab, if it has one, and then
    /// always destroys the original model.
    /// </summary>
    protected void FlattenLevelObj(LevelObjModel buildingModel)
    {
        LevelObjSoul levelObjSoul = buildingModel.Soul;

        // Remove enchantment, if exists
        levelObjSoul.RemoveEnchantment();

        // Get/Find 'ReplaceOnDestroyed' model
        GameObject gameObject = buildingModel.GameObject;
		// Reads LevelObjData from the current GameObject. After a model swap, that is the
		// instantiated level prefab.
		LevelObjData levelObjData = gameObject.GetComponent<LevelObjData>();
        GameObject prfbReplaceOnDestruction = levelObjData.m_prfbReplaceOnDestruction;
        if (prfbReplaceOnDestruction != null)
        {
            // Keeps the building's x and y but puts the replacement on the fixed level-object Z
            // plane.
            Vector3 vPosition = new Vector3(
                buildingModel.Position.x,
                buildingModel.Position.y,
                Global.Consts.Battle.LevelObjs.PosZ);
            // The replacement is always created at level 1 with the old rotation.
            LevelObjModel flattenedBuildingModel = CreateLevelObj(prfbReplaceOnDestruction, 1, vPosition, buildingModel.Rotation);
            if (flattenedBuildingModel == null)
            {
                // CreateLevelObj returns null when the replacement prefab lacks LevelObjData.
                Debug.LogError("Wrong ReplaceOnDestruction prefab.");
            }
            else
            {
                // Carries the AI tower value over to the rubble that takes the building's place.
                flattenedBuildingModel.AITowerValue = buildingModel.AITowerValue;
            }
        }

        // Destroy previous building model
        m_world.LevelObjs.Destroy(buildingModel);

    }

    /// <summary>
    /// Turns an empty building place into a building under construction. The new building copies
    /// the place's position, rotation and AI tower value, and the place itself is then destroyed.
    /// </summary>
    public LevelObjModel BuildAtBuildingPlace(LevelObjModel buildingPlace, GameObject prfbLevelObj)
	{
		LevelObjModel building = m_world.LevelObjs.Create(prfbLevelObj);
        UpdateModelAndTexture(building);
		building.Position = buildingPlace.Position;
		building.BoundingShape.Position = buildingPlace.Position;
		building.Rotation = buildingPlace.Rotation;
		building.Scale = 1.0f;
		building.TintColor = Color.white;
		building.AITowerValue = buildingPlace.AITowerValue;
		LevelObjSoul soul = building.Soul;
		soul.StartBuilding();
		soul.UpdateLevelObj(building);

		// Marks the place as no longer valid for drops before it is destroyed.
		buildingPlace.Soul.ValidAsDropTarget = false;
		m_world.LevelObjs.Destroy(buildingPlace);

		return building;
	}

    /// <summary>
    /// Places a new building under construction at a free ground position with a neutral scale and
    /// tint, and an AI tower value of zero.
    /// </summary>
    public LevelObjModel BuildAtGivenPlace(Vector3 vGroundPosition, GameObject prfbLevelObj)
    {
        LevelObjModel building = m_world.LevelObjs.Create(prfbLevelObj);
        UpdateModelAndTexture(building);
        building.Position = vGroundPosition;
        building.BoundingShape.Position = vGroundPosition;
        building.Rotation = 0;
        // Order buildings are turned to face the first Castle found. Other sides, or Order with no
        // castle, keep rotation 0.
        if (building.Side == ESide.Order)
        {
            LevelObjModel castle = m_world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
            if (castle != null)
            {
                building.Rotation = Global.Math.FindRotationAroundZ(vGroundPosition, castle.Position);
            }
        }
        building.Scale = 1.0f;
        building.TintColor = Color.white;
        building.AITowerValue = 0;
        LevelObjSoul soul = building.Soul;
        soul.StartBuilding();
        soul.UpdateLevelObj(building);

        return building; 
    }

	/// <summary>
	/// Damage is credited to the side that owns the damaged warrior type, and the same amount is
	/// also reported as blood income.
	/// </summary>
	public void NotifyDamageDoneToWarrior(EWarrior eWarrior, float fDamage)
	{
		ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
		HealthStatistics(eSide).m_fDamageHP += fDamage;
		m_gameplay.NotifyBloodIncomeFromDamage(fDamage);
	}

	public void NotifyFaithChange(float fFaith)
	{
		m_gameplay.NotifyFaithChange(fFaith);
	}

    public void NotifyGoldChange(float fGold)
    {
        m_gameplay.NotifyGoldChange(fGold);
    }

	/// <summary>
	/// Flattens every queued building, then empties the queue.
	/// </summary>
	public void FlattenOldLevelObjs()
	{
		foreach (LevelObjModel building in m_allLevelObjsForFlattening)
		{
			FlattenLevelObj(building);
		}
		m_allLevelObjsForFlattening.Clear();
	}

	/// <summary>
	/// Sets the speeds of the warrior's run, flee, attack and death clips from its current stats.
	/// The speed multiplier is the soul's speed over the type's base speed; for example, a speed of
	/// 3 against a base of 2 gives 1.5. A warrior with no soul uses 1 for both multipliers.
	/// </summary>
	public void ResetWarriorAnimationSpeeds(WarriorModel warriorModel)
	{
		float fWarriorAtkRateMult = warriorModel.Soul != null ? warriorModel.Soul.AttackSpeedMultEffective : 1f;
        float fWarriorSpeedMult = warriorModel.Soul != null ?
            warriorModel.Soul.Speed / m_itemManager.GetWarriorSpeed(warriorModel.Warrior) : 1f;

        // Apply time multiplyer for debuggin purposes
        fWarriorAtkRateMult *= m_gameplay.DebugTimeMult;
        // Both multipliers are scaled by the gameplay debug time multiplier. At 1 they are
        // unchanged.
        fWarriorSpeedMult *= m_gameplay.DebugTimeMult;

		// Update warrior's animation speed
		switch (warriorModel.Warrior)
		{
			case EWarrior.Goblin:
				// Run speed is the type's speed constant over a per-type divisor, divided by the
				// model scale and times the speed multiplier. If Speed.Goblin were 6, a scale of
				// 1.5 and a multiplier of 1 would give 6 / 3 / 1.5 = 1.33. Larger models play
				// their run slower.
				warriorModel.GameObject.animation["Run"].speed = Global.Consts.Battle.Warriors.Speed.Goblin / 3f / warriorModel.Scale * fWarriorSpeedMult;
				warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;
				// normalizedSpeed is the attack multiplier divided by the attack duration. A 2
				// second attack with a multiplier of 1 gives 0.5, so the whole clip plays in 2
				// seconds, and doubling the multiplier halves that time.
				warriorModel.GameObject.animation["AttackNormal"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Goblin / fWarriorAtkRateMult);
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Goblin / fWarriorAtkRateMult);
				break;
			case EWarrior.Orc:
				warriorModel.GameObject.animation["Run"].speed = Global.Consts.Battle.Warriors.Speed.Orc / 3f / warriorModel.Scale * fWarriorSpeedMult;
				warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;
				warriorModel.GameObject.animation["AttackNormal"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Orc / fWarriorAtkRateMult);
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Orc / fWarriorAtkRateMult);
				break;
			case EWarrior.Mutant:
				warriorModel.GameObject.animation["Run"].speed = Global.Consts.Battle.Warriors.Speed.Mutant / 4f / warriorModel.Scale * fWarriorSpeedMult;
				warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;
				warriorModel.GameObject.animation["AttackNormal"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Mutant / fWarriorAtkRateMult);
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mutant / fWarriorAtkRateMult);
				break;
			case EWarrior.Mercenary:
				warriorModel.GameObject.animation["Run"].speed = Global.Consts.Battle.Warriors.Speed.Mercenary / 3f / warriorModel.Scale * fWarriorSpeedMult;
				warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;
				warriorModel.GameObject.animation["AttackNormal"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Mercenary / fWarriorAtkRateMult);
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mercenary / fWarriorAtkRateMult);
				break;
			case EWarrior.Knight:
				warriorModel.GameObject.animation["Run"].speed = Global.Consts.Battle.Warriors.Speed.Knight / 3f / warriorModel.Scale * fWarriorSpeedMult;
				warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;
				warriorModel.GameObject.animation["AttackNormal"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Knight / fWarriorAtkRateMult);
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Knight / fWarriorAtkRateMult);
				break;
			case EWarrior.Paladin:
				warriorModel.GameObject.animation["Run"].speed = Global.Consts.Battle.Warriors.Speed.Paladin / 4.8f / warriorModel.Scale * fWarriorSpeedMult;
				warriorModel.GameObject.animation["Flee"].speed = warriorModel.GameObject.animation["Run"].speed;
				warriorModel.GameObject.animation["AttackNormal"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Paladin / fWarriorAtkRateMult);
                warriorModel.GameObject.animation["AttackRare"].normalizedSpeed = 1f / (Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Paladin / fWarriorAtkRateMult);
				break;
		}

		// Death speed depends only on scale and the debug multiplier, so every warrior type gets
		// it, even one not listed in the switch.
		warriorModel.GameObject.animation["Death"].speed = 1f / warriorModel.Scale * m_gameplay.DebugTimeMult;
	}

	/// <summary>
	/// Freezes all five clips by zeroing their speed. ResetWarriorAnimationSpeeds sets them again.
	/// </summary>
	public void PauseWarriorAnimations(WarriorModel warriorModel)
	{
		warriorModel.GameObject.animation["Run"].speed = 0;
		warriorModel.GameObject.animation["Flee"].speed = 0;
		warriorModel.GameObject.animation["AttackNormal"].speed = 0;
		warriorModel.GameObject.animation["AttackRare"].speed = 0;
		warriorModel.GameObject.animation["Death"].speed = 0;
	}

	public int GetWarriorsInBuildingsCount(EWarrior eWarrior)
	{
		return m_warriorsInBuildingsCount[eWarrior];
	}

	/// <summary>
	/// Sums the three in-building counts of the side's warrior types. Any side other than Order or
	/// Chaos gives 0.
	/// </summary>
	public int GetTotalWarriorsInBuildingsCount(ESide eSide)
	{
		int nCount = 0;
		switch (eSide)
		{
			case ESide.Order:
				{
					nCount += m_warriorsInBuildingsCount[EWarrior.Mercenary];
					nCount += m_warriorsInBuildingsCount[EWarrior.Knight];
					nCount += m_warriorsInBuildingsCount[EWarrior.Paladin];
					break;
				}
			case ESide.Chaos:
				{
					nCount += m_warriorsInBuildingsCount[EWarrior.Goblin];
					nCount += m_warriorsInBuildingsCount[EWarrior.Orc];
					nCount += m_warriorsInBuildingsCount[EWarrior.Mutant];
					break;
				}
		}
		return nCount;
	}

	/// <summary>
	/// Weights the live counts 1, 2 and 4 by warrior tier. For example, 3 Mercenaries, 2 Knights
	/// and 1 Paladin give 3 + 4 + 4 = 11. Any side that is not Order is scored with the Chaos
	/// types.
	/// </summary>
	public int GetLiveWarriorsTotalStrength(ESide eSide)
	{
		int nStrength = 0;
		if (eSide == ESide.Order)
		{
			nStrength += GetWarriorsTotalCount(EWarrior.Mercenary) * 1; // Weak
			nStrength += GetWarriorsTotalCount(EWarrior.Knight) * 2; // Average
			nStrength += GetWarriorsTotalCount(EWarrior.Paladin) * 4; // Strong (Paladin)
		}
		else
		{
			nStrength += GetWarriorsTotalCount(EWarrior.Goblin) * 1; // Weak
			nStrength += GetWarriorsTotalCount(EWarrior.Orc) * 2; // Average
			nStrength += GetWarriorsTotalCount(EWarrior.Mutant) * 4; // Strong (Mutant)
		}
		return nStrength;
	}

	public int GetWarriorsTotalCount(EWarrior eWarrior)
	{
		return m_warriorsTotalCount[eWarrior];
	}

	/// <summary>
	/// Builds fresh warrior data for the type, tied to this building, and queues it. The live total
	/// is not changed here; TryPurchaseWarriorInBuilding does that.
	/// </summary>
	public WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, EWarrior eWarrior, bool bSpawnNow)
	{
		WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, building);
		AddWarriorToBuilding(building, warriorInBuilding, bSpawnNow);
		return warriorInBuilding;
	}

	// Internal
	protected WarriorInBuilding AddWarriorToBuilding(LevelObjModel building, WarriorModel warrior)
	{
		// Takes its data from an existing warrior model and always puts it in the waiting list.
		WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(warrior);
		AddWarriorToBuilding(building, warriorInBuilding, false);
		return warriorInBuilding;
	}

	/// <summary>
	/// Puts a captured warrior's data in the cage's waiting list without raising the in-buildings
	/// count. The cage spawn path likewise never lowers that count. Gameplay is then asked to make
	/// sure no one keeps targeting the warrior.
	/// </summary>
	public void AddWarriorToSlavesCage(LevelObjModel slavesCage, WarriorModel warrior)
	{
		WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(warrior);
		slavesCage.Soul.AllWarriorsWaiting.Add(warriorInBuilding);
		m_gameplay.MakeSureNoOneTargetsWarrior(warrior);
	}

	public void RegisterNewWarriorCreated(EWarrior eWarrior)
	{
		// Update total warrior count
		m_warriorsTotalCount[eWarrior]++;

		// Update GUI
		ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
        // Gameplay must be a Battle here: otherwise the cast gives null and reading BattleGUI
        // throws.
        BattleGUI battleGUI = (m_gameplay as Battle).BattleGUI;
		// Only warriors of the player's own side make their tier's count text zoom.
		if (battleGUI != null && eSide == m_game.SharedState.Side)
		{
			switch (eWarrior)
			{
				case EWarrior.Mercenary:
				case EWarrior.Goblin:
					battleGUI.WarriorWeakCountText.PlayZoomAnimation(); break;
				case EWarrior.Knight:
				case EWarrior.Orc:
					battleGUI.WarriorAverageCountText.PlayZoomAnimation(); break;
				case EWarrior.Paladin:
				case EWarrior.Mutant:
					battleGUI.WarriorStrongCountText.PlayZoomAnimation(); break;
			}
		}
	}

	/// <summary>
	/// Nothing here stops the count from going below zero, so calls must match earlier creations.
	/// </summary>
	public void RegisterWarriorKilled(EWarrior eWarrior)
	{
		m_warriorsTotalCount[eWarrior]--;
	}

	/// <summary>
	/// bSpawnNow chooses the spawning list, whose entries the spawn code draws from, over the
	/// waiting list. The in-buildings count rises either way.
	/// </summary>
	public void AddWarriorToBuilding(LevelObjModel building, WarriorInBuilding warriorInBuilding, bool bSpawnNow)
	{
		if (bSpawnNow)
			building.Soul.AllWarriorsSpawning.Add(warriorInBuilding);
		else
			building.Soul.AllWarriorsWaiting.Add(warriorInBuilding);

		m_warriorsInBuildingsCount[warriorInBuilding.Warrior]++;
	}

	/// <summary>
	/// Buys the warrior in its side's main building: the Castle for Order, the MainCamp otherwise.
	/// This only happens if that building exists, has health left and is in the Normal state; if
	/// not, it returns false without buying.
	/// </summary>
	public bool TryPurchaseWarriorInMainBuilding(EWarrior eWarrior)
	{
		ESide eSide = ItemDataManager.GetWarriorSide(eWarrior);
        ELevelObj eMainBuilding = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel mainBuilding = m_game.World.LevelObjs.FindFirstLevelObj(eMainBuilding);
		if (mainBuilding != null && mainBuilding.HealthNow > 0f && mainBuilding.Soul.LevelObjState == ELevelObjState.Normal)
		{
			return TryPurchaseWarriorInBuilding(mainBuilding, eWarrior);
		}
		return false;
	}

	/// <summary>
	/// Buys one warrior at a time and stops at the first failure. A count of 0 or less buys nothing
	/// and returns true; a count of 3 loops three times.
	/// </summary>
	public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy, int nCount) 
	{
		while (nCount-- > 0)
		{
            if (!TryPurchaseWarriorInBuilding(building, eWarriorToBuy))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Adds the warrior and registers it as created without any further check, so it always returns
	/// true. Whether it spawns now depends on the gameplay's spawn state for its side.
	/// </summary>
	public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy)
	{
		ESide eSide = ItemDataManager.GetWarriorSide(eWarriorToBuy);
		bool bSpawnNow = m_gameplay.ShouldSpawnWarriors(eSide);
		AddWarriorToBuilding(building, eWarriorToBuy, bSpawnNow);
		RegisterNewWarriorCreated(eWarriorToBuy);
		return true;
	}

	/// <summary>
	/// Contains keeps a warrior from being queued twice, so it is disposed of only once per Update.
	/// </summary>
	public void RegisterWarriorForDisposal(WarriorModel warriorModel)
	{
		if (!m_disposableWarriorsList.Contains(warriorModel))
			m_disposableWarriorsList.AddLast(warriorModel);
	}

	/// <summary>
	/// A disposed warrior that is neither a prisoner nor dead goes back into its home building as
	/// data, so it is kept rather than lost. Every queued warrior then has its health zeroed and
	/// its GUI hidden, gameplay is notified, and its model is destroyed. The queue is cleared last.
	/// </summary>
	protected void RemoveDisposableWarriors(float fDeltaTime)
	{
		foreach (WarriorModel disposableWarrior in m_disposableWarriorsList)
		{
			WarriorSoul soul = disposableWarrior.Soul;
			if (soul.State != EWarriorState.Prisoner && soul.State != EWarriorState.Dead)
			{
				ESide eSide = disposableWarrior.Side;
				bool bSpawnNow = m_gameplay.ShouldSpawnWarriors(eSide);
				WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(disposableWarrior);
				// Like a purchase, the return goes into the spawning list when the side is
				// spawning now, otherwise into the waiting list. The in-buildings count goes back
				// up.
				AddWarriorToBuilding(soul.Home, warriorInBuilding, bSpawnNow);
				m_gameplay.NotifyWarriorReturnedHome(disposableWarrior);
			}
			disposableWarrior.HealthNow = 0.0f;
			disposableWarrior.Soul.HideGUI();
			disposableWarrior.Soul.HideGUI();
			m_gameplay.NotifyWarriorIsDisposed(disposableWarrior);
			m_world.Warriors.Destroy(disposableWarrior);
		}
		m_disposableWarriorsList.Clear();
	}

	/// <summary>
	/// The spawn happens on the next Update, after that Update's disposals.
	/// </summary>
	public void SpawnRandomWarriorFromBuildingLater(LevelObjModel building)
	{
		m_spawnWarriorsBuildingsList.AddLast(building);
	}

    /// <summary>
    /// Turns stored warrior data back into a live model with the same health, experience, level and
    /// poison. A warrior with no home is set to force attack.
    /// </summary>
    protected WarriorModel SpawnWarriorModelFromData(WarriorInBuilding warriorInBuilding, Vector3 vSpawnPosition, Vector3 vLookAtPosition)
	{
		WarriorModel warriorModel = m_world.Warriors.Create(warriorInBuilding.Warrior);
		warriorModel.HealthMax = warriorInBuilding.HealthMax;
		warriorModel.HealthNow = warriorInBuilding.HealthNow;
		warriorModel.Radius = ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
		warriorModel.Height = m_itemManager.GetWarriorDefaultHeight(warriorInBuilding.Warrior);
		warriorModel.Summoned = warriorInBuilding.Summoned;
		ResetWarriorAnimationSpeeds(warriorModel);
		warriorModel.Position = vSpawnPosition;
		WarriorSoul soul = warriorModel.Soul;
		soul.Home = warriorInBuilding.Home;
		soul.ExperienceNow = warriorInBuilding.ExperienceNow;
		soul.ExperienceMax = warriorInBuilding.ExperienceMax;
		soul.Level = warriorInBuilding.Level;
		soul.UpdateLevelStats();
		soul.ShowGUI();
		soul.LookAtPosition(vLookAtPosition, 1.0f);
		soul.PoisonDamage = warriorInBuilding.PoisonDamage;
		soul.ForceAttack = soul.Home == null;
		return warriorModel;
	}

	// Spawn warrior right away !
	protected void SpawnRandomWarriorFromBuildingNow(LevelObjModel building)
	{
		// Get random warrior from the building
		WarriorInBuilding warriorInBuilding = building.Soul.AllWarriorsSpawning.TakeRandom();
		// An empty spawning list yields null, and nothing spawns.
		if (warriorInBuilding == null)
			return;

		// Get sides
		ESide eWarriorSide = ItemDataManager.GetWarriorSide(warriorInBuilding.Warrior);
		ELevelObj eMainBuilding = eWarriorSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel mainBuilding = m_game.World.LevelObjs.FindFirstLevelObj(eMainBuilding);
		// With no healthy main building for the side, nothing spawns. The warrior already taken
		// from the spawning list is put back into it.
		if (mainBuilding == null || mainBuilding.HealthNow <= 0f || mainBuilding.Soul.LevelObjState != ELevelObjState.Normal)
		{
			building.Soul.AllWarriorsSpawning.Add(warriorInBuilding);
			return;
		}

		// Try finding a model to attack
		Model model = m_gameplay.FindRandomModelToAttack(
			building.Position, eWarriorSide, null, warriorInBuilding.Home != null);

		// Warriors coming out of slaves cage are prisoners !
		if (building.LevelObj == ELevelObj.SlavesCage)
		{
			// A random angle in 0 to 2π, with sine on x and cosine on y, so an angle of 0 points
			// straight up +y. A cage of radius 2 and a warrior of radius 0.5 put the prisoner 2.5
			// from the centre, just outside both outlines.
			float fRadians = (float)Global.Random.value * Mathf.PI * 2.0f;
			float fDistanceToSpawn = building.Radius + ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior);
			Vector3 vSpawnPosition = building.Position + new Vector3(Mathf.Sin(fRadians), Mathf.Cos(fRadians), 0.0f) * fDistanceToSpawn;
			WarriorModel warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, building.Position);
			WarriorSoul soul = warriorModel.Soul;
            // A prisoner first attacks the standing cage itself. Failing that, it goes for the
            // found target, and with neither it heads straight home.
            if (building.HealthNow > 0 && building.Soul.LevelObjState == ELevelObjState.Normal)
            {
                soul.RunToAttackBuildingNow(building);
                soul.ReturnHomeLater();
            }
            else if (model != null)
            {
                soul.RunToAttackModelNow(model);
                soul.ReturnHomeLater();
                soul.LookForEnemyWarriorsToAttack();
            }
            else
            {
                soul.ReturnHomeNow();
            }
			return;
		}

		// Update total warrior count
		m_warriorsInBuildingsCount[warriorInBuilding.Warrior]--;

		// Return warrior to safety if no models found to attack
		if (model == null)
		{
			// With nothing to attack, the warrior goes back into the waiting list, not the
			// spawning one. AddWarriorToBuilding raises the count again, so the decrement just
			// above is cancelled out.
			AddWarriorToBuilding(building, warriorInBuilding, false);
			return;
		}

		// Otherwise spawn warrior from the building
		{
			// Randomly move spawning position
            float fRadians = (float)Global.Random.value * Mathf.PI * 2;
            // Only half the warrior's radius is added here. For a building of radius 2 and a
            // warrior of radius 0.5, the warrior appears 2.25 from the centre.
            float fDistanceToSpawn = building.Radius + ItemDataManager.GetWarriorDefaultRadius(warriorInBuilding.Warrior) * 0.5f;
            Vector3 vSpawnPosition = building.Position + 
				new Vector3(Mathf.Sin(fRadians), Mathf.Cos(fRadians), 0.0f) * fDistanceToSpawn;

			// Spawn warrior
			WarriorModel warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, model.Position);

			// Run and attack model, return home after that !
			WarriorSoul soul = warriorModel.Soul;
			// Heals a fraction of maximum health, capped at the maximum. For example, with 40 of
			// 100 and HealOnSpawn 0.25, health becomes min(65, 100) = 65. Poison is cleared on the
			// next line.
			warriorModel.HealthNow = Mathf.Min(warriorModel.HealthNow + warriorModel.HealthMax * Global.Consts.Battle.Warriors.HealOnSpawn, warriorModel.HealthMax);
			warriorModel.Soul.PoisonDamage = 0f;
			soul.RunToAttackModelNow(model);
			soul.ReturnHomeLater();
			soul.LookForEnemyWarriorsToAttack();

			// If the building is destroyed, don't let the warrior go home
			if (building.HealthNow <= 0f || building.Soul.LevelObjState != ELevelObjState.Normal)
			{
				// A warrior from a lost building has no home to return to, so it keeps attacking.
				// It also stops counting as a live warrior. The Home check makes sure it is
				// removed from the count only once.
				soul.ForceAttack = true;
				if (soul.Home != null)
				{
					soul.Home = null;
					RegisterWarriorKilled(warriorModel.Warrior);
				}
			}

			// Statistics
			HealthStatistics(warriorModel.Side).m_fSpawnedHP += warriorModel.HealthNow;
		}
	}

	/// <summary>
	/// Handles each queued entry once, with duplicates giving extra spawn attempts, then empties
	/// the queue.
	/// </summary>
	protected void SpawnNewWarriors()
	{
		foreach (LevelObjModel building in m_spawnWarriorsBuildingsList)
		{
			SpawnRandomWarriorFromBuildingNow(building);
		}
		m_spawnWarriorsBuildingsList.Clear();
	}

    /// <summary>
    /// Spawns a warrior straight onto the field, using data built from its side's main building,
    /// which may be null if there is none. It attacks a found target or, with none, heads home at
    /// once. The warrior counts are not changed here.
    /// </summary>
    public WarriorModel SpawnWarriorInFieldNow(EWarrior eWarrior, Vector3 vSpawnPosition)
    {
        ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
        LevelObjModel mainBuilding = eWarriorSide == ESide.Order ?
            m_game.World.LevelObjs.FindFirstLevelObj(ELevelObj.Castle) :
            m_game.World.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);

        // Randomly start with stats
        WarriorInBuilding warriorInBuilding = m_itemManager.GetWarriorData(eWarrior, mainBuilding);

        // Try finding a model to attack
        Model model = m_gameplay.FindRandomModelToAttack(vSpawnPosition, eWarriorSide, null, warriorInBuilding.Home != null);

        // Spawn warrior model
        WarriorModel warriorModel = null;
        if (model != null)
        {
            warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, model.Position);

            // Run and attack model, return home after that !
            WarriorSoul soul = warriorModel.Soul;
            soul.RunToAttackModelNow(model);
            soul.ReturnHomeLater();
            soul.LookForEnemyWarriorsToAttack();
        }
        else
        {
            warriorModel = SpawnWarriorModelFromData(warriorInBuilding, vSpawnPosition, Vector3.zero);
            WarriorSoul soul = warriorModel.Soul;
            soul.ReturnHomeNow();
            soul.LookForEnemyWarriorsToAttack();
        }

        return warriorModel;
    }

    /// <summary>
    /// Disposal runs first, so warriors returned home this frame can already be picked by this
    /// frame's spawns.
    /// </summary>
    public void Update(float fDeltaTime)
	{
		RemoveDisposableWarriors(fDeltaTime);
		SpawnNewWarriors();
	}

	#endregion

	#region Nested Classes

	/// <summary>
	/// Per-side totals: health lost to damage, and health brought onto the field by spawns from
	/// buildings.
	/// </summary>
	public class HealthStatisticsData
	{
		public float /*healthPoints*/ m_fDamageHP;
		public float /*healthPoints*/ m_fSpawnedHP;
	}

	#endregion
}
