/*
 * Drives a computer opponent that decides which building to buy next and where. Init derives a
 * thinking interval from the AI strength and passes it to the Strategist base. AddBuilding fills
 * the list of candidate buildings. Each ChooseWhatToBuyAndWhere first sets every candidate's
 * importance from how many of that building the level already has, then makes a weighted random
 * pick. The pick goes into the inherited m_eNextItemToBuy, and m_keyLevelObj is set to a random
 * Castle or MainCamp of the side that owns the picked building.
 */
using UnityEngine;
using System.Collections.Generic;



public class Builder : Strategist
{
    //-----------------------------------------------------------------
    #region Structures

    protected class BuildingData
    {
        /// <summary>
        /// Marketplace item this entry offers to build. Several entries may hold the same item, and
        /// each then takes its own share of the weighted pick.
        /// </summary>
        public EMarketplaceItem m_eBuilding;
        /// <summary>
        /// Weight used by the random pick, rewritten by RecalculateImportance on each decision.
        /// Items that have no case there keep the 0 set by AddBuilding and add nothing to the
        /// total.
        /// </summary>
        public float m_fImportance;
    }

    #endregion


    //-----------------------------------------------------------------
    #region Fields

    protected Marketplace m_marketplace;
    /// <summary>
    /// Sum of all entries' weights from the latest RecalculateImportance. It serves both as the
    /// skip threshold and as the upper bound of the random draw.
    /// </summary>
    protected float m_fTotalImportance;

    /// <summary>
    /// Candidates in the order they were added. That order decides which entry a given random draw
    /// lands on.
    /// </summary>
    protected List< BuildingData> m_allBuildingsData = new List< BuildingData>();

    #endregion


    //-----------------------------------------------------------------
    #region Methods

    public Builder() :
        base()
    {
        
    }

    /// <summary>
    /// Prepares the builder for a game: it caches the marketplace and derives how often the AI
    /// thinks. Mathf.Lerp clamps the strength to 0..1, so strength 0 gives 10, strength 1 gives 2.5
    /// and strength 0.5 gives 6.25. The random factor then spreads 6.25 to anywhere from 5.625 to
    /// 6.875.
    /// </summary>
    public void Init( Gameplay gameplay, float fStrengthOfAI)
    {
        m_gameplay = gameplay;
        m_marketplace = gameplay.GameplayGUI.Marketplace;

        float fThinkingInterval = Mathf.Lerp( 10.0f, 2.5f, fStrengthOfAI) * Random.Range( 0.9f, 1.1f);

        // Hands the computed interval to the three-argument Init of the base, after m_gameplay and
        // the marketplace are in place.
        Init( gameplay, fStrengthOfAI, fThinkingInterval);
    }

    /// <summary>
    /// Registers one candidate building with zero weight; its real weight is only computed at the
    /// next decision. Adding the same item twice doubles its odds.
    /// </summary>
    public void AddBuilding( EMarketplaceItem eBuilding)
    {
        BuildingData newData = new BuildingData();

        newData.m_eBuilding = eBuilding;
        newData.m_fImportance = 0.0f;

        m_allBuildingsData.Add( newData);
    }

    /// <summary>
    /// Rebuilds each candidate's weight from a step table keyed by how many of that building the
    /// gameplay reports: 0, 1, 2, or 3 and more. It then sums the weights into m_fTotalImportance.
    /// Fewer existing buildings of a type give that type a higher weight.
    /// </summary>
    protected void RecalculateImportance()
    {
        m_fTotalImportance = 0.0f;

        // Filled by every GetLevelObjTotalCount call, but only the House and SlavesCage weights
        // are scaled by it.
        float fMultiplier = 0.0f;

        foreach( BuildingData data in m_allBuildingsData)
        {
            switch( data.m_eBuilding)
            {
                case EMarketplaceItem.Building_House:
                {
                    // Houses start with by far the highest weight (50) and fall fast. The result
                    // is scaled by the multiplier returned with the count: one house with
                    // multiplier 2 gives 25 * 2 = 50.
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.House, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 50.0f; break;
                        case 1: data.m_fImportance = 25.0f; break;
                        case 2: data.m_fImportance = 8.0f; break;
                        default: data.m_fImportance = 0.3f; break;
                    }

                    data.m_fImportance *= fMultiplier;
                    break;
                }

                // The Church weight is not scaled by the multiplier; it drops from 7 to 0.3 once
                // three or more churches exist.
                case EMarketplaceItem.Building_Church:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.Church, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 7.0f; break;
                        case 1: data.m_fImportance = 3.0f; break;
                        case 2: data.m_fImportance = 0.6f; break;
                        default: data.m_fImportance = 0.3f; break;
                    }
                    break;
                }

                // The three barracks share one table that falls only slowly, from 4.5 to 2.0, so
                // additional barracks keep a steady chance of being picked.
                case EMarketplaceItem.Building_BarracksForMercenaries:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.BarracksForMercenaries, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 4.5f; break;
                        case 1: data.m_fImportance = 4.0f; break;
                        case 2: data.m_fImportance = 3.5f; break;
                        default: data.m_fImportance = 2.0f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_BarracksForKnights:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.BarracksForKnights, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 4.5f; break;
                        case 1: data.m_fImportance = 4.0f; break;
                        case 2: data.m_fImportance = 3.5f; break;
                        default: data.m_fImportance = 2.0f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_BarracksForPaladins:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.BarracksForPaladins, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 4.5f; break;
                        case 1: data.m_fImportance = 4.0f; break;
                        case 2: data.m_fImportance = 3.5f; break;
                        default: data.m_fImportance = 2.0f; break;
                    }
                    break;
                }

                // Towers use steeper tables: a cannon tower goes from 6.5 when there are none to
                // 1.0 when there are three or more.
                case EMarketplaceItem.Building_CannonTower:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.CannonTower, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 6.5f; break;
                        case 1: data.m_fImportance = 3.5f; break;
                        case 2: data.m_fImportance = 1.25f; break;
                        default: data.m_fImportance = 1.0f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_GuardTower:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.GuardTower, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 7.5f; break;
                        case 1: data.m_fImportance = 4.0f; break;
                        case 2: data.m_fImportance = 2.5f; break;
                        default: data.m_fImportance = 1.0f; break;
                    }
                    break;
                }

                // Slave cages keep a high weight for the second cage (7.5), then fall to 0.1. Like
                // houses, they are scaled by the multiplier.
                case EMarketplaceItem.Building_SlavesCage:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.SlavesCage, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 8.0f; break;
                        case 1: data.m_fImportance = 7.5f; break;
                        case 2: data.m_fImportance = 3.0f; break;
                        default: data.m_fImportance = 0.1f; break;
                    }

                    data.m_fImportance *= fMultiplier;
                    break;
                }

                // The three huts share one table, halving from 5.0 to 2.5 after the first hut.
                case EMarketplaceItem.Building_HutForGoblins:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.HutForGoblins, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 5.0f; break;
                        case 1: data.m_fImportance = 2.5f; break;
                        case 2: data.m_fImportance = 2.0f; break;
                        default: data.m_fImportance = 1.0f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_HutForOrcs:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.HutForOrcs, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 5.0f; break;
                        case 1: data.m_fImportance = 2.5f; break;
                        case 2: data.m_fImportance = 2.0f; break;
                        default: data.m_fImportance = 1.0f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_HutForMutants:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.HutForMutants, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 5.0f; break;
                        case 1: data.m_fImportance = 2.5f; break;
                        case 2: data.m_fImportance = 2.0f; break;
                        default: data.m_fImportance = 1.0f; break;
                    }
                    break;
                }

                // The brewery keeps the highest unscaled floor, 4.1, so it stays a likely pick
                // even when many breweries exist.
                case EMarketplaceItem.Building_Brewery:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.Brewery, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 15.0f; break;
                        case 1: data.m_fImportance = 12.5f; break;
                        case 2: data.m_fImportance = 8.0f; break;
                        default: data.m_fImportance = 4.1f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_ScoutTower:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.ScoutTower, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 10.0f; break;
                        case 1: data.m_fImportance = 5.0f; break;
                        case 2: data.m_fImportance = 3.5f; break;
                        default: data.m_fImportance = 1.0f; break;
                    }
                    break;
                }

                case EMarketplaceItem.Building_PoisonTower:
                {
                    int nCount = m_gameplay.GetLevelObjTotalCount( ELevelObj.PoisonTower, out fMultiplier);

                    switch( nCount)
                    {
                        case 0: data.m_fImportance = 7.0f; break;
                        case 1: data.m_fImportance = 3.0f; break;
                        case 2: data.m_fImportance = 0.7f; break;
                        default: data.m_fImportance = 0.3f; break;
                    }
                    break;
                }
            }

            // Runs for every candidate, including items with no case above, which add their
            // unchanged weight.
            m_fTotalImportance += data.m_fImportance;
        }
    }

    /// <summary>
    /// Makes one buying decision. It may skip the turn and leave the previous choice in place.
    /// Otherwise it picks one candidate with odds proportional to its weight and stores a random
    /// main building of the owning side as m_keyLevelObj.
    /// </summary>
    protected override void ChooseWhatToBuyAndWhere()
    {
        RecalculateImportance();

        // When the total is below 5, the turn is skipped with probability (5 - total) / 5. At a
        // total of 2.5 about half the calls return here, while totals above 5 always continue.
        // Returning leaves m_eNextItemToBuy and m_keyLevelObj unchanged.
        if (m_fTotalImportance <= Random.Range( 0.0f, 5.0f))
            return;

        // Roulette draw: the loop subtracts each weight in list order until the remainder reaches
        // 0. With House 50 and Church 7 (total 57), a draw of 53 leaves 3 after House and -4 after
        // Church, so Church is chosen; a draw of 20 picks House.
        float fImportance = Random.Range( 0.0f, m_fTotalImportance);

        foreach( BuildingData data in m_allBuildingsData)
        {
            // Assigned before the test, so if rounding keeps the remainder above 0, the last
            // candidate ends up chosen.
            m_eNextItemToBuy = data.m_eBuilding;
            fImportance -= data.m_fImportance;

            if (fImportance <= 0.0f)
                break;
        }

        // Maps the chosen item to its level object type and then to that type's side. Order picks
        // a Castle; any other side picks a MainCamp.
        ELevelObj eLevelObj = m_gameplay.GameplayGUI.Marketplace.GetLevelObjType( m_eNextItemToBuy);
        ESide eSide = m_gameplay.God.GetLevelObjSide( eLevelObj);
        ELevelObj eMainCamp = eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;

        m_keyLevelObj = m_gameplay.Game.World.LevelObjs.FindRandomLevelObj( eMainCamp);
    }

    #endregion
}
