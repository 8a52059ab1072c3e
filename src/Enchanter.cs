/*
 * Decides which of the AI's enchantments to cast and on which building. It scores candidate
 * buildings and then draws weighted random choices. AddEnchantment registers each available
 * enchantment. On every think cycle, ChooseWhatToBuyAndWhere calls RecalculateImportance, which
 * asks CollectAllImprovementOptions for the scored targets of each enchantment; that method
 * filters buildings through CollectAllBuildings and the Prefer* evaluators. Each enchantment keeps
 * one randomly drawn target plus the sum of all its candidates' scores. Those sums weight the
 * final pick and compete with a fixed chance of doing nothing. The chosen item and building are
 * left in the base class fields for the purchase step.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Умеет соблюдать общую идею применения зачарований, но не в деталях
/// 
/// метод AddEnchantment необходимо вызывать для имеющихся у ИИ зачарований
/// </summary>
public class Enchanter : Strategist
{
    #region Nested types

    /// <summary>
    /// Target filters for CollectAllBuildings. The named groups match fixed building types, while
    /// the _Any groups accept every building whose type belongs to that side.
    /// </summary>
    protected enum EBuildingGroup
    {
        Order_Production,
        Order_FiringEnabledBuildings, // башни и пушки
        Order_Any,
        Chaos_MainCamp,
        Chaos_Production,
        Chaos_Towers, // вышки и отравитель
        Chaos_Any,
    }


    /// <summary>
    /// Scores one building. A result of 0 or less rules the building out, unless another evaluator
    /// in the same call scores it above 0.
    /// </summary>
    protected delegate float ImportanceEvaluator(LevelObjModel building);

    public class ImprovementOption
    {
        public LevelObjModel m_building;
        public float m_fImportance;
    }


    /// <summary>
    /// Per-enchantment state rebuilt by RecalculateImportance. It holds the drawn target and the
    /// summed scores of all candidates, and that sum is the enchantment's weight in the final
    /// choice.
    /// </summary>
    protected class EnchantmentData
    {
        public LevelObjModel m_targetBuilding;
        public EEnchantment m_eEnchantment;
        public float m_fImportance;
    }

    #endregion

    protected Marketplace m_marketplace;
    /// <summary>
    /// Sum of m_fImportance over all enchantments, recomputed from zero on every
    /// RecalculateImportance.
    /// </summary>
    protected float m_fTotalImportance;
    /// <summary>
    /// Side whose buildings CollectAllBuildings scans. AddEnchantment overwrites it with each
    /// enchantment's side, so the last enchantment added decides it.
    /// </summary>
    protected ESide m_eSide;

    protected List<EnchantmentData> m_allEnchantmentsData = new List<EnchantmentData>();

    /// <summary>
    /// The think interval falls linearly from 6 at strength 0 to 2 at strength 1 (0.5 gives 4),
    /// then gets a random 0.9..1.1 factor. Mathf.Lerp clamps strengths outside 0..1.
    /// </summary>
    public void Init(Battle battle, float fStrengthOfAI)
    {
        m_battle = battle;
        m_marketplace = battle.BattleGUI.Marketplace;

        float fDelay = Mathf.Lerp(6.0f, 2.0f, fStrengthOfAI);
        fDelay *= Global.Random.Range(0.9f, 1.1f);

        Init(battle, fStrengthOfAI, fDelay);
    }

    /// <summary>
    /// Registers an enchantment with zero weight; only RecalculateImportance fills in its target
    /// and weight. Adding the same enchantment twice creates two entries, each drawn separately.
    /// </summary>
    public void AddEnchantment(EEnchantment eEnchantment)
    {
        EnchantmentData data = new EnchantmentData();
        data.m_eEnchantment = eEnchantment;
        data.m_fImportance = 0.0f;
        m_eSide = ItemDataManager.GetEnchantSide(eEnchantment); // в первую очередь подходит для зачарования своей стороны, но не обязательно
        m_allEnchantmentsData.Add(data);
    }

    /// <summary>
    /// Возвращает список зданий группы <paramref name="eBuildingGroup"/>, подходящих для зачарования
    /// </summary>
    /// <param name="rfTotalImportance">Сумма важностей всех возможных улучшений</param>
    protected List<ImprovementOption> CollectAllBuildings(EBuildingGroup eBuildingGroup, List<ELevelObjState> validStateList, // в каком состоянии должна быть цель зачаровывания
                                                              ImportanceEvaluator[] importanceEvaluatorsArray, float[] importanceMultArray,
                                                              ref float rfTotalImportance)
    {
        // Skips buildings of m_eSide that already carry an enchantment, fall outside the group,
        // are not in a listed state, or score 0. The score is the largest evaluator result times
        // its matching multiplier, so importanceMultArray must be at least as long as the
        // evaluator array. Example: results 0.09 and 0.125 with multipliers 600 and 10000 give
        // max(54, 1250) = 1250.
        List<ImprovementOption> ret = new List<ImprovementOption>();
        WorldLevelObjManager screen = m_battle.Game.World.LevelObjs;
        foreach (LevelObjModel building in screen.List(m_eSide))
        {
            if (building.Soul.Enchantment != EEnchantment.Unknown)
                continue;

            // по группе зданий
            switch (eBuildingGroup)
            {
                case EBuildingGroup.Order_Production:
                    if (building.LevelObj != ELevelObj.Cottage && building.LevelObj != ELevelObj.Temple && building.LevelObj != ELevelObj.Castle)
                        continue;
                    break;
                case EBuildingGroup.Order_FiringEnabledBuildings:
                    if (building.LevelObj != ELevelObj.GuardTower && building.LevelObj != ELevelObj.CannonTower)
                        continue;
                    break;
                case EBuildingGroup.Order_Any:
                    if (ItemDataManager.GetLevelObjSide(building.LevelObj) != ESide.Order)
                        continue;
                    break;
                case EBuildingGroup.Chaos_MainCamp:
                    if (building.LevelObj != ELevelObj.MainCamp)
                        continue;
                    break;
                case EBuildingGroup.Chaos_Production:
                    if (building.LevelObj != ELevelObj.Slaughterhouse && building.LevelObj != ELevelObj.MainCamp)
                        continue;
                    break;
                case EBuildingGroup.Chaos_Towers:
                    if (building.LevelObj != ELevelObj.ScoutTower && building.LevelObj != ELevelObj.PoisonTower)
                        continue;
                    break;
                case EBuildingGroup.Chaos_Any:
                    if (ItemDataManager.GetLevelObjSide(building.LevelObj) != ESide.Chaos)
                        continue;
                    break;
            }

            // в нужном состояни
            if (!validStateList.Contains(building.Soul.LevelObjState))
                continue;

            // рассчитать ценность
            float fImportance = 0.0f;
            for (int metricIndex = 0; metricIndex < importanceEvaluatorsArray.Length; ++metricIndex)
            {
                float fMetricImportance = importanceEvaluatorsArray[metricIndex](building) * importanceMultArray[metricIndex];
                fImportance = Mathf.Max(fImportance, fMetricImportance);
            }
            // A building is kept only if some evaluator gives it a positive score, so an empty
            // evaluator array yields no candidates.
            if (fImportance <= 0.0f)
                continue;

            ImprovementOption improvement = new ImprovementOption();
            improvement.m_building = building;
            improvement.m_fImportance = fImportance;
            ret.Add(improvement);

            // Adds to the caller's running total instead of replacing it; RecalculateImportance
            // zeroes that total first.
            rfTotalImportance += fImportance;
        }
        return ret;
    }

    /// <summary>
    /// Scores 0 unless health is above 0.8 and at least one warrior attacks, since InverseLerp
    /// clamps to 0..1. Health 0.9 gives 0.5 and three attackers give 0.6, so the score is
    /// (0.5*0.6)^2 = 0.09. Five or more attackers count as full.
    /// </summary>
    protected float PreferHealthyAndUnderAttack(LevelObjModel building)
    {
        float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
        float fHealthImportance = Mathf.InverseLerp(0.8f, 1.0f, fHealth);
        int nWarriorsAttacking = building.WarriorsAttackingCount; // [0..n]
        float fUnderAttackImportance = Mathf.Clamp01(nWarriorsAttacking / 5.0f);
        float fValue = fHealthImportance * fUnderAttackImportance; // 0..1
        fValue *= fValue;
        return fValue;
    }
    /// <summary>
    /// Health window reversed: 0.8 or more scores 0, and 0.3 or less scores full. Health 0.55 with
    /// five attackers gives 0.5^2 = 0.25.
    /// </summary>
    protected float PreferDamagedAndUnderAttack(LevelObjModel building)
    {
        float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
        float fHealthImportance = Mathf.InverseLerp(0.8f, 0.3f, fHealth);
        int nWarriorsAttacking = building.WarriorsAttackingCount; // [0..n]
        float fUnderAttackImportance = Mathf.Clamp01(nWarriorsAttacking / 5.0f);
        float fValue = fHealthImportance * fUnderAttackImportance; // 0..1
        fValue *= fValue;
        return fValue;
    }
    /// <summary>
    /// Ignores attackers. Health 0.9 gives 0.5 squared = 0.25, and anything at or below 0.8 gives
    /// 0.
    /// </summary>
    protected float PreferHealthyBuildings(LevelObjModel building)
    {
        float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
        float fValue = Mathf.InverseLerp(0.8f, 1.0f, fHealth);
        fValue *= fValue;
        return fValue;
    }
    /// <summary>
    /// Widens the health window to 0.5..1. Health 0.75 with three attackers gives (0.5*0.6)^2 =
    /// 0.09.
    /// </summary>
    protected float PreferSomewhatHealthyAndUnderAttack(LevelObjModel building)
    {
        float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
        float fHealthImportance = Mathf.InverseLerp(0.5f, 1.0f, fHealth);
        int nWarriorsAttacking = building.WarriorsAttackingCount; // [0..n]
        float fUnderAttackImportance = Mathf.Clamp01(nWarriorsAttacking / 5.0f);
        float fValue = fHealthImportance * fUnderAttackImportance; // 0..1
        fValue *= fValue;
        return fValue;
    }
    /// <summary>
    /// Non-zero only for a Castle or MainCamp that is under attack and below half health. Health
    /// 0.25 gives 0.5 cubed = 0.125, and the cube keeps the score small until health drops well
    /// below half.
    /// </summary>
    protected float PreferRescueMainBuilding(LevelObjModel building)
    {
        float fValue = 0.0f;
        if (building.LevelObj == ELevelObj.MainCamp || building.LevelObj == ELevelObj.Castle)
        {
            if (building.WarriorsAttackingCount > 0) // подлечивать только главную базу
            {
                float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
                float fHealthDenial = Mathf.InverseLerp(0.5f, 0.0f, fHealth);
                fValue = fHealthDenial * fHealthDenial * fHealthDenial;
            }
        }
        return fValue;
    }
    /// <summary>
    /// Like the rescue score, but it needs no attackers and starts rising as soon as health drops
    /// below full. Health 0.5 gives 0.5 cubed = 0.125.
    /// </summary>
    protected float PreferDamagedMainBuilding(LevelObjModel building)
    {
        float fValue = 0.0f;
        if (building.LevelObj == ELevelObj.MainCamp || building.LevelObj == ELevelObj.Castle)
        {
            float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
            float fHealthDenial = Mathf.InverseLerp(1.0f, 0.0f, fHealth);
            fValue = fHealthDenial * fHealthDenial * fHealthDenial;
        }
        return fValue;
    }
    /// <summary>
    /// Health at or above 0.7 scores 0. Health 0.35 gives 0.5 squared = 0.25.
    /// </summary>
    protected float PreferDamagedBuildings(LevelObjModel building)
    {
        float fHealth = building.HealthNow / building.HealthMax; // [0-1] 0..1
        float fValue = Mathf.InverseLerp(0.7f, 0.0f, fHealth);
        fValue *= fValue;
        return fValue;
    }



    /// <summary>
    /// Возвращает список улучшений, способных применить заклинание <paramref name="eEnchantment"/>
    /// </summary>
    /// <param name="rfTotalImportance">Сумма важностей всех возможных улучшений</param>
    protected List<ImprovementOption> CollectAllImprovementOptions(EEnchantment eEnchantment, ref float rfTotalImportance)
    {
        // Maps each enchantment to a target group, allowed states, evaluators and multipliers,
        // mostly branching on whether enemy warriors are in our territory. An enchantment with no
        // case, or a case whose condition is false, returns an empty list and leaves the total
        // unchanged.
        ESide eEnemySide = ItemDataManager.GetEnemySide(m_eSide);
        // есть ли в атаке вражеские существа
        bool bAttackUnderway = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory(eEnemySide);

        List<ImprovementOption> ret = new List<ImprovementOption>();
        switch (eEnchantment)
        {
            case EEnchantment.Armour:
                {
                    // Armour is considered only during an attack. The 10000 multiplier on
                    // PreferRescueMainBuilding lets a failing main building outscore ordinary
                    // targets, whose ceiling here is 600.
                    if (bAttackUnderway)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Order_Any, validStateList,
                                                      new ImportanceEvaluator[] { PreferSomewhatHealthyAndUnderAttack, PreferRescueMainBuilding }, new float[] { 600.0f, 10000.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.Repair:
                {
                    // Repair weighting depends on whether the battle says Chaos should spawn
                    // warriors. Without spawning the multipliers are 400 and 5000; with spawning
                    // they drop to 75 and 3000.
                    bool bProduceWarriors = m_battle.ShouldSpawnWarriors(ESide.Chaos);
                    if (!bProduceWarriors)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Order_Any, validStateList,
                                                      new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding }, new float[] { 400.0f, 5000.0f },
                                                      ref rfTotalImportance);
                    }
                    else
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Order_Any, validStateList,
                                                      new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding }, new float[] { 75.0f, 3000.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.Explosives:
                {
                    if (bAttackUnderway)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        // Qualifying targets are only guard and cannon towers above 0.8 health
                        // that are under attack.
                        ret = CollectAllBuildings(EBuildingGroup.Order_FiringEnabledBuildings, validStateList,
                                                      new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new float[] { 400.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.DoubleEffort:
                {
                    if (bAttackUnderway)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Order_FiringEnabledBuildings, validStateList,
                                                      new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new float[] { 400.0f },
                                                      ref rfTotalImportance);
                    }
                    else
                    {
                        // не очень дорогая цель (строительство) для создания ресурса или чего-то еще полезного
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        // Outside an attack, Order production buildings still under construction
                        // are accepted along with finished ones, at a low multiplier of 30.
                        validStateList.Add(ELevelObjState.Building);
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Order_Production, validStateList,
                                                      new ImportanceEvaluator[] { PreferHealthyBuildings }, new float[] { 30.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.Fear:
                {
                    if (bAttackUnderway)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        // Fear scores Chaos buildings under attack higher as their damage grows.
                        // It uses the same 10000 rescue weight for the main building.
                        ret = CollectAllBuildings(EBuildingGroup.Chaos_Any, validStateList,
                                                      new ImportanceEvaluator[] { PreferDamagedAndUnderAttack, PreferRescueMainBuilding }, new float[] { 100.0f, 10000.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.Overwork:
                {
                    if (bAttackUnderway)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Chaos_Towers, validStateList,
                                                      new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new float[] { 500.0f },
                                                      ref rfTotalImportance);
                    }
                    else
                    {
                        // не очень дорогая цель (строительство) для создания ресурса или чего-то еще полезного
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        // Outside an attack, Chaos production buildings may be targeted while
                        // under construction too, at a multiplier of 100.
                        validStateList.Add(ELevelObjState.Building);
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Chaos_Production, validStateList,
                                                      new ImportanceEvaluator[] { PreferHealthyBuildings }, new float[] { 100.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.PatchUp:
                {
                    // Without an attack, any damaged Chaos building may be patched. During an
                    // attack only the MainCamp is considered, scored purely by its damage.
                    if (!bAttackUnderway)
                    {
                        // зачаровывается только своя сторона
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Chaos_Any, validStateList,
                                                      new ImportanceEvaluator[] { PreferDamagedBuildings, PreferDamagedMainBuilding }, new float[] { 200.0f, 1000.0f },
                                                      ref rfTotalImportance);
                    }
                    else
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Chaos_MainCamp, validStateList,
                                                      new ImportanceEvaluator[] { PreferDamagedMainBuilding }, new float[] { 300.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
            case EEnchantment.Spikes:
                {
                    if (bAttackUnderway)
                    {
                        List<ELevelObjState> validStateList = new List<ELevelObjState>();
                        validStateList.Add(ELevelObjState.Normal);
                        ret = CollectAllBuildings(EBuildingGroup.Chaos_Any, validStateList,
                                                      new ImportanceEvaluator[] { PreferHealthyAndUnderAttack }, new float[] { 200.0f },
                                                      ref rfTotalImportance);
                    }
                    break;
                }
        }

        return ret;
    }

    /// <summary>
    /// For each enchantment, the candidate scores are summed into m_fImportance and one target is
    /// drawn with probability proportional to its score. Example: scores 100 and 300 give a total
    /// of 400, and Random.value 0.5 gives a pick of 200. Then 200-100 = 100 stays positive and
    /// 100-300 = -200, so the second building is chosen. An empty list leaves the target null and
    /// the weight 0.
    /// </summary>
    protected void RecalculateImportance()
    {
        m_fTotalImportance = 0.0f;
        foreach (EnchantmentData enchantData in m_allEnchantmentsData)
        {
            enchantData.m_fImportance = 0;
            enchantData.m_targetBuilding = null;

            EMarketplaceItem eItem = Marketplace.GetMarketplaceItem(enchantData.m_eEnchantment);

            // Passing the entry's own field by ref makes CollectAllBuildings add the candidates'
            // scores straight into it.
            List<ImprovementOption> allImprovementsList = CollectAllImprovementOptions(enchantData.m_eEnchantment, ref enchantData.m_fImportance);
            float fImportancePick = enchantData.m_fImportance * UnityEngine.Random.value;
            foreach (ImprovementOption improvement in allImprovementsList)
            {
                // The target is assigned before the test, so if rounding keeps the pick above 0,
                // the last candidate still ends up chosen.
                enchantData.m_targetBuilding = improvement.m_building;
                fImportancePick -= improvement.m_fImportance;
                if (fImportancePick <= 0.0f)
                    break;
            }

            m_fTotalImportance += enchantData.m_fImportance;
        }
    }

    protected override void ChooseWhatToBuyAndWhere()
    {
        // Clears the previous choice first, so a declined turn leaves nothing pending.
        m_eNextItemToBuy = EMarketplaceItem.Unknown;
        m_keyLevelObj = null;

        RecalculateImportance(); // пересчитывает приоритеты зачарований

        // выбрать наиболее приоритетное действие, или не предпринимать действий
        if (Global.Random.Range(0.0f, m_fTotalImportance + 400.0f) <= 400.0f)
            return; // не предпринимать действий

        // Reaching this line means the earlier draw over 0..total+400 landed above 400, so idling
        // carries a fixed weight of 400 against the summed weights; a total of 1200 gives a 25%
        // chance of doing nothing. The enchantment is then drawn in proportion to its weight by
        // the same subtract-until-nonpositive walk. An entry without a target leaves m_keyLevelObj
        // null, and TryToBuyNextItem drops that choice without buying.
        float fImportance = Global.Random.Range(0.0f, m_fTotalImportance);
        foreach (EnchantmentData enchantData in m_allEnchantmentsData)
        {
            m_eNextItemToBuy = Marketplace.GetMarketplaceItem(enchantData.m_eEnchantment);
            m_keyLevelObj = enchantData.m_targetBuilding;

            fImportance -= enchantData.m_fImportance;
            if (fImportance <= 0.0f)
                break;
        }
    }
}
