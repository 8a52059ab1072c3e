/*
 * Drives a computer opponent that decides which upgrade to buy next and which building gets it.
 * Init sets the thinking interval and AddUpgrade lists the candidate upgrades. Each
 * ChooseWhatToBuyAndWhere refreshes every candidate: the current time of day decides whether the
 * upgrade applies and with which building group, health window and multiplier. CollectAllBuildings
 * finds the matching buildings, and their count times the multiplier becomes the weight. A target
 * building is chosen per candidate, then a weighted random pick sets m_eNextItemToBuy and
 * m_keyLevelObj together.
 */
using UnityEngine;
using System.Collections.Generic;



public class Improver : Strategist
{
    //-----------------------------------------------------------------
    #region Structures

    protected class UpgradeData
    {
        /// <summary>
        /// Building the upgrade would be applied to. It is null when no building currently
        /// qualifies.
        /// </summary>
        public LevelObjModel m_targetBuilding;
        public EMarketplaceItem m_eUpgrade;
        /// <summary>
        /// Count of qualifying buildings times the case's multiplier, or 0 when none qualify.
        /// </summary>
        public float m_fImportance;
    }

    #endregion


    //-----------------------------------------------------------------
    #region Enumerations

    protected enum EBuildingGroup
    {
        /// <summary>
        /// Building filters for CollectAllBuildings. The Production and tower groups list fixed
        /// building types; the Any groups accept every type God assigns to that side.
        /// </summary>
        Order_Production,
        Order_FiringEnabledBuildings,
        Order_Any,
        Chaos_Production,
        Chaos_Towers,
        Chaos_Any
    };

    #endregion


    //-----------------------------------------------------------------
    #region Fields

    protected Marketplace m_marketplace;
    protected float m_fTotalImportance;

    protected List< UpgradeData> m_allUpgradesData = new List< UpgradeData>();

    #endregion


    //-----------------------------------------------------------------
    #region Methods

    public Improver() :
        base()
    {

    }

    public void Init( Gameplay gameplay, float fStrengthOfAI)
    {
        m_gameplay = gameplay;
        m_marketplace = gameplay.GameplayGUI.Marketplace;

        // Strength 0 gives 20 and strength 1 gives 10, since Mathf.Lerp clamps the strength to
        // 0..1. The result is then scaled by a random 0.9 to 1.1.
        float fThinkingInterval = Mathf.Lerp( 20.0f, 10.0f, fStrengthOfAI) * Random.Range( 0.9f, 1.1f);

        Init( gameplay, fStrengthOfAI, fThinkingInterval);
    }

    /// <summary>
    /// Adds one candidate with no target and zero weight. Duplicates each take part in the pick.
    /// </summary>
    public void AddUpgrade( EMarketplaceItem eUpgrade)
    {
        UpgradeData newData = new UpgradeData();

        newData.m_eUpgrade = eUpgrade;
        newData.m_fImportance = 0.0f;

        m_allUpgradesData.Add( newData);
    }

    /// <summary>
    /// Returns buildings of the group that are in the Normal state and whose health fraction is
    /// above fHealthMin and at most fHealthMax. Because the lower bound is exclusive, a window
    /// starting at 0 still leaves out buildings at zero health. A window ending at 1.0 includes
    /// undamaged buildings.
    /// </summary>
    protected List< LevelObjModel> CollectAllBuildings( EBuildingGroup eBuildingGroup, float fHealthMin, float fHealthMax)
    {
        List< LevelObjModel> allBuildings = new List< LevelObjModel>();
        WorldLevelObjManager wlom = m_gameplay.Game.World.LevelObjs;

        foreach( LevelObjModel model in wlom.List)
        {
            switch( eBuildingGroup)
            {
                case EBuildingGroup.Order_Production:
                {
                    // continue drops a model whose type is outside the group, while break only
                    // leaves the switch and moves on to the state and health checks.
                    if (model.LevelObj != ELevelObj.House &&
                        model.LevelObj != ELevelObj.BarracksForMercenaries &&
                        model.LevelObj != ELevelObj.BarracksForKnights &&
                        model.LevelObj != ELevelObj.BarracksForPaladins &&
                        model.LevelObj != ELevelObj.Church &&
                        model.LevelObj != ELevelObj.Castle)
                    {
                        continue;
                    }
                    break;
                }

                case EBuildingGroup.Order_FiringEnabledBuildings:
                {
                    if (model.LevelObj != ELevelObj.GuardTower &&
                        model.LevelObj != ELevelObj.CannonTower)
                    {
                        continue;
                    }
                    break;
                }

                case EBuildingGroup.Order_Any:
                {
                    if (m_gameplay.God.GetLevelObjSide( model.LevelObj) != ESide.Order)
                        continue;
                    break;
                }

                case EBuildingGroup.Chaos_Production:
                {
                    if (model.LevelObj != ELevelObj.Brewery &&
                        model.LevelObj != ELevelObj.MainCamp)
                    {
                        continue;
                    }
                    break;
                }

                case EBuildingGroup.Chaos_Towers:
                {
                    if( model.LevelObj != ELevelObj.ScoutTower &&
                        model.LevelObj != ELevelObj.PoisonTower)
                    {
                        continue;
                    }
                    break;
                }

                case EBuildingGroup.Chaos_Any:
                {
                    if (m_gameplay.God.GetLevelObjSide( model.LevelObj) != ESide.Chaos)
                        continue;
                    break;
                }
            }

            if (model.Soul.LevelObjState != ELevelObjState.Normal)
                continue;

            // Example: 30 of 100 health gives 0.3, which passes the window (0.0, 0.6] but not
            // (0.4, 0.9].
            float fHealth = model.HealthNow / model.HealthMax;

            if (fHealth > fHealthMin && fHealth <= fHealthMax)
                allBuildings.Add( model);
        }

        return allBuildings;
    }

    /// <summary>
    /// Recomputes every candidate from scratch on each decision. Weight and target are cleared
    /// first, so an upgrade whose time of day or health window matches nothing stays at 0 with a
    /// null target.
    /// </summary>
    protected void RecalculateImportance()
    {
        m_fTotalImportance = 0.0f;

        foreach( UpgradeData data in m_allUpgradesData)
        {
            List< LevelObjModel> applicableBuildings = null;
            float fMultiplier = 1.0f;

            data.m_fImportance = 0.0f;
            data.m_targetBuilding = null;

            switch( data.m_eUpgrade)
            {
                case EMarketplaceItem.Upgrade_Armour:
                {
                    // Armour counts Order buildings at 40 to 90 percent health, only in the
                    // evening or at night, with double weight.
                    if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Evening ||
                        m_gameplay.GameTime.CurrentDayTime == EDayTime.Night)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Order_Any, 0.4f, 0.9f);
                        fMultiplier = 2.0f;
                    }
                    break;
                }

                case EMarketplaceItem.Upgrade_AutoRepair:
                {
                    // Auto repair looks for Order buildings at or below 60 percent health in the
                    // morning, at noon and in the evening. The multiplier of 10 makes it dominate
                    // whenever any such building exists.
                    if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Morning ||
                        m_gameplay.GameTime.CurrentDayTime == EDayTime.Noon ||
                        m_gameplay.GameTime.CurrentDayTime == EDayTime.Evening)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Order_Any, 0.0f, 0.6f);
                        fMultiplier = 10.0f;
                    }
                    break;
                }

                case EMarketplaceItem.Upgrade_Damage:
                {
                    // Damage applies only in the evening, to nearly intact guard and cannon
                    // towers, with weight 1 per tower.
                    if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Evening)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Order_FiringEnabledBuildings, 0.8f, 1.0f);
                    }
                    break;
                }

                case EMarketplaceItem.Upgrade_DoubleEffort:
                {
                    // Double effort has no time condition and the largest multiplier: 20 per Order
                    // production building above 70 percent health.
                    applicableBuildings = CollectAllBuildings( EBuildingGroup.Order_Production, 0.7f, 1.0f);
                    fMultiplier = 20.0f;
                    break;
                }

                case EMarketplaceItem.Upgrade_Fear:
                {
                    // Fear targets Chaos buildings. Its health window moves lower and its weight
                    // rises from morning to noon.
                    if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Morning)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Chaos_Any, 0.6f, 0.9f);
                        fMultiplier = 1.5f;
                    }
                    else if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Noon)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Chaos_Any, 0.3f, 0.7f);
                        fMultiplier = 2.0f;
                    }
                    break;
                }

                case EMarketplaceItem.Upgrade_Overwork:
                {
                    // Overwork counts Chaos production buildings in the evening and at night, and
                    // towers in the morning at weight 1.
                    if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Evening ||
                        m_gameplay.GameTime.CurrentDayTime == EDayTime.Night)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Chaos_Production, 0.5f, 1.0f);
                        fMultiplier = 1.5f;
                    }
                    else if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Morning)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Chaos_Towers, 0.7f, 1.0f);
                    }
                    break;
                }

                case EMarketplaceItem.Upgrade_PatchUp:
                {
                    if (m_gameplay.GameTime.CurrentDayTime == EDayTime.Morning ||
                        m_gameplay.GameTime.CurrentDayTime == EDayTime.Evening ||
                        m_gameplay.GameTime.CurrentDayTime == EDayTime.Night)
                    {
                        applicableBuildings = CollectAllBuildings( EBuildingGroup.Chaos_Any, 0.0f, 0.6f);
                        fMultiplier = 10.0f;
                    }
                    break;
                }

                case EMarketplaceItem.Upgrade_Spikes:
                {
                    // Spikes apply at any time to Chaos buildings between 40 and 99 percent
                    // health.
                    applicableBuildings = CollectAllBuildings( EBuildingGroup.Chaos_Any, 0.4f, 0.99f);
                    break;
                }
            }

            if (applicableBuildings != null &&
                applicableBuildings.Count > 0)
            {
                // Example: three Order buildings at or below 60 percent health in the morning give
                // AutoRepair 3 * 10 = 30.
                data.m_fImportance = applicableBuildings.Count * fMultiplier;

                if (data.m_eUpgrade == EMarketplaceItem.Upgrade_AutoRepair ||
                    data.m_eUpgrade == EMarketplaceItem.Upgrade_PatchUp)
                {
                    // Repair upgrades pick a target uniformly. The int Random.Range excludes its
                    // upper bound, so the index stays in range.
                    data.m_targetBuilding = applicableBuildings[Random.Range( 0, applicableBuildings.Count)];
                }
                else
                {
                    // Other upgrades pick a target with odds proportional to squared missing
                    // health. Buildings missing 10 and 20 weigh 100 and 400, so the more damaged
                    // one is chosen 80 percent of the time.
                    float fTotalDamage = 0.0f;

                    foreach( LevelObjModel model in applicableBuildings)
                    {
                        float fDamage = model.HealthMax - model.HealthNow;
                        fTotalDamage += fDamage * fDamage;
                    }

                    // When every candidate is at full health the total is 0, so the loop below
                    // stops on the first building.
                    fTotalDamage *= Random.value;

                    foreach( LevelObjModel model in applicableBuildings)
                    {
                        // Set before the test, so if rounding keeps the remainder above 0, the
                        // last building ends up chosen.
                        data.m_targetBuilding = model;
                        float fDamage = model.HealthMax - model.HealthNow;
                        fTotalDamage -= fDamage * fDamage;

                        if (fTotalDamage <= 0.0f)
                            break;
                    }
                }
            }

            m_fTotalImportance += data.m_fImportance;
        }
    }

    /// <summary>
    /// Totals below 5 may skip the turn (with probability (5 - total) / 5) and keep the previous
    /// choice. Otherwise the loop subtracts weights in list order from a draw in [0, total],
    /// picking an upgrade with odds proportional to its weight.
    /// </summary>
    protected override void ChooseWhatToBuyAndWhere()
    {
        RecalculateImportance();

        if (m_fTotalImportance <= Random.Range( 0.0f, 5.0f))
            return;

        float fImportance = Random.Range( 0.0f, m_fTotalImportance);

        foreach( UpgradeData data in m_allUpgradesData)
        {
            m_eNextItemToBuy = data.m_eUpgrade;

            // The target comes from the same entry as the upgrade, so the chosen upgrade and its
            // building stay paired.
            m_keyLevelObj = data.m_targetBuilding;

            fImportance -= data.m_fImportance;

            if (fImportance <= 0.0f)
                break;
        }
    }

    #endregion
}
