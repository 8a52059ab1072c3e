/*
 * Sells one of its side's buildings from time to time, but only when the used-slot value reported
 * by the battle equals 1. Update calls ConsiderSellingSomeBuilding on a fixed interval set in
 * Init. The candidates are weighted, and one is drawn at random and passed to Battle.SellBuilding.
 * It runs separately from the Strategist purchase cycle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Умеет выгодно продавать базы, когда уже нечего строить
/// </summary>
public class Seller
{
    protected class BuildingForDemolition
    {
        public LevelObjModel m_building;
        public float m_fImportance;
    }

    protected Battle m_battle;
    protected float m_fThinkDelay;
    protected ESide m_eSide;
    protected Phase m_thinkPhase = new Phase();

    protected ELevelObj m_eMainBuilding = ELevelObj.Unknown;
    protected ELevelObj m_eProductionBuilding = ELevelObj.Unknown;

    public void Init(Battle match, ESide eSide, float fAIStrength)
    {
        m_battle = match;
        m_eSide = eSide;
        m_eMainBuilding = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
        m_eProductionBuilding = eSide == ESide.Order ? ELevelObj.Cottage : ELevelObj.Slaughterhouse;

        // A stronger AI gets a longer interval: 10 at strength 0 and 20 at strength 1, with no
        // random factor.
        float fDelay = Mathf.Lerp(10.0f, 20.0f, fAIStrength);
        m_fThinkDelay = fDelay;
    }

    protected void ConsiderSellingSomeBuilding()
    {
        float fUsedBuildingSlots = 0.0f;
        // GetLevelObjTotalCount writes the used share of building slots into the ref argument.
        m_battle.GetLevelObjTotalCount(ELevelObj.BuildingPlace, m_eSide, ref fUsedBuildingSlots);
        // Selling is only considered when every building slot is used, so no empty plot is left.
        if (fUsedBuildingSlots == 1)
        {
            float fImportance = 0.0f;
            List<BuildingForDemolition> allPossibleToDemolish = new List<BuildingForDemolition>();
            WorldLevelObjManager levelObjs = m_battle.Game.World.LevelObjs;
            // Candidates exclude the main building, unknown, dead or non-Normal buildings,
            // enchanted ones, and any with warriors spawning or waiting.
            foreach (LevelObjModel building in levelObjs.List(m_eSide))
            {
                if (building.LevelObj == ELevelObj.Unknown)
                    continue;
                if (building.LevelObj == m_eMainBuilding)
                    continue; // его жалко
                if (building.HealthNow <= 0)
                    continue;
                if (building.Soul.LevelObjState != ELevelObjState.Normal)
                    continue;
                if (building.Soul.Enchantment != EEnchantment.Unknown)
                    continue;
                if (building.Soul.AllWarriorsSpawning.List.Count + building.Soul.AllWarriorsWaiting.List.Count != 0)
                    continue;
                {
                    float fMinDemolitionHealthRatio = 0.3f;
                    float fRealDamageRatio = building.HealthNow / building.HealthMax;
                    if (building.LevelObj == m_eProductionBuilding || fRealDamageRatio <= fMinDemolitionHealthRatio)
                    {
                        BuildingForDemolition ri = new BuildingForDemolition();
                        ri.m_building = building;
                        // A production building always weighs 1. Any other building qualifies only
                        // at or below 0.3 health, and weighs 3 minus 3 times its share of that
                        // 0.3. Health 0.1 gives 3 - 1 = 2; health 0.3 gives 0 and adds nothing to
                        // the total.
                        ri.m_fImportance = building.LevelObj == m_eProductionBuilding ? 1 : 3 - fRealDamageRatio / fMinDemolitionHealthRatio * 3;
                        allPossibleToDemolish.Add(ri);
                        fImportance += ri.m_fImportance;
                    }
                }
            }

            if (fImportance > 0)
            {
                // At most one building is sold per think, drawn in proportion to its weight.
                fImportance *= Global.Random.value;
                foreach (BuildingForDemolition ri in allPossibleToDemolish)
                {
                    fImportance -= ri.m_fImportance;
                    if (fImportance <= 0.0f)
                    {
                        m_battle.SellBuilding(ri.m_building);
                        break;
                    }
                }
            }
        }
    }

    public void Update(float fDeltaTime)
    {
        if (m_thinkPhase.IncrementCycled(fDeltaTime, m_fThinkDelay))
        {
            ConsiderSellingSomeBuilding();
        }
    }
}
