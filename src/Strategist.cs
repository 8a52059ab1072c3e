/*
 * Base for AI players that choose one marketplace item and a target building, then wait until they
 * can afford it. Update runs on the interval set by Init. With nothing pending, it calls the
 * subclass's ChooseWhatToBuyAndWhere and fetches the price and the resource it costs;
 * TryToBuyNextItem then attempts the purchase. A pending choice survives across cycles until
 * resources suffice, and is then cleared whether or not the purchase succeeded. Enchantments are
 * cast through ApplyEnchantAroundBuilding, which may shift the cast point so it covers more
 * buildings.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Strategist
{

    /// <summary>
    /// Price and resource kind of the pending item, filled in by Update from GetItemPriceForAI
    /// through a ref argument.
    /// </summary>
    protected float m_fNextItemPrice;
    protected EBattleResource m_eNextItemNeedsGameResource;

    protected float m_fThinkDelay;
    protected Battle m_battle;
    protected LevelObjModel m_keyLevelObj; // двигаемся к этому
    protected float m_fStrengthOfAI;

    protected abstract void ChooseWhatToBuyAndWhere();

    /// <summary>
    /// Unknown means nothing is pending, so a new choice is made on the next think.
    /// </summary>
    protected EMarketplaceItem m_eNextItemToBuy = EMarketplaceItem.Unknown;
    protected Phase m_thinkPhase = new Phase();

    /// <summary>
    /// Drops the pending purchase if it targets the given building, so a later cycle chooses
    /// afresh.
    /// </summary>
    public void MakeSureNoOneTargets(LevelObjModel building)
    {
        if (m_keyLevelObj == building)
        {
            // забыть о цели
            m_keyLevelObj = null;
            m_eNextItemToBuy = EMarketplaceItem.Unknown;
        }
    }

    /// <summary>
    /// Gathers buildings eligible for the enchantment within twice its range of the target. It then
    /// tries random angles around the target at just inside the range. A sample replaces the
    /// current position only if it covers more eligible buildings than the best so far. The best
    /// starts at 1, so the target's own position stays unless a sample covers at least two. Angle
    /// steps are random in 0..60 degrees, so the number of samples varies per call.
    /// </summary>
    protected bool ApplyEnchantAroundBuilding(LevelObjModel building, EEnchantment eEnchant)
    {
        ESide eSide = ItemDataManager.GetEnchantSide(eEnchant);
        float fEnchantRange = m_battle.ItemManager.GetEnchantmentArea(eEnchant);
        float fEnchantRangeSqr = fEnchantRange * fEnchantRange;
        // A cast point placed range-0.1 from the target reaches at most 2*range-0.1 from it, so
        // buildings beyond twice the range can never be covered.
        float fSpellMaxDistanceSqr = 4.0f * fEnchantRangeSqr;
        float fTestDistance = fEnchantRange - 0.1f;

        Vector3 victimPosition = building.Position; // будем колдовать на эту позицию
        int bestPickOfBuildings = 1;
        List<LevelObjModel> allBuildingsGoodForEnchant = new List<LevelObjModel>();
        {
            foreach (LevelObjModel b in m_battle.Game.World.LevelObjs.List(eSide))
            {
                if (b.Soul.CanApplyEnchantment(eEnchant))
                {
                    if ((building.Position - b.Position).sqrMagnitude <= fSpellMaxDistanceSqr)
                    {
                        allBuildingsGoodForEnchant.Add(b);
                    }
                }
            }
        }

        for (float angle = Random.value * 60.0f; angle < 360.0f; angle += Random.value * 60.0f)
        {
            float fRadiansAngle = angle * Mathf.Deg2Rad;
            // Offsets lie in the X-Y plane, and z keeps the target's value.
            Vector3 testVictimPosition = building.Position + new Vector3(Mathf.Sin(fRadiansAngle) * fTestDistance, Mathf.Cos(fRadiansAngle) * fTestDistance, 0.0f);
            int iPossibleTargets = GetBuildingsGoodForEnchant(allBuildingsGoodForEnchant, fEnchantRangeSqr, testVictimPosition, eEnchant);
            if (iPossibleTargets > bestPickOfBuildings)
            {
                bestPickOfBuildings = iPossibleTargets;
                victimPosition = testVictimPosition;
            }
        }

        // выполнить заклинание
        bool fRet = m_battle.ApplyEnchantAtGivenPosition(victimPosition, eEnchant);
        if (fRet)
        {
            EMarketplaceItem eMarketplaceItem = Marketplace.GetMarketplaceItem(eEnchant);
        }
        return fRet;
    }

    protected int GetBuildingsGoodForEnchant(List<LevelObjModel> allPotentialBuildings, float fEnchantRangeSqr, Vector3 vTestPosition, EEnchantment eEnchant)
    {
        int iRet = 0;
        // перебрать все постройки в радиусе действия
        foreach (LevelObjModel building in allPotentialBuildings)
        {
            // The comparison is strict, so a building exactly at the range edge is not counted.
            if ((building.Position - vTestPosition).sqrMagnitude < fEnchantRangeSqr)
            {
                ++iRet;
            }
        }
        return iRet;
    }

    /// <summary>
    /// Runs only when the stored resource covers the price; otherwise the choice is kept for the
    /// next think. Resources are deducted only after a successful purchase, but the choice is
    /// cleared either way, including when the target is null.
    /// </summary>
    protected void TryToBuyNextItem()
    {
        if (m_battle.GameResourcesCurrent.GetResource(m_eNextItemNeedsGameResource) >= m_fNextItemPrice)
        {
            if (m_keyLevelObj != null)
            {
                bool bPurchased = false;
                EMarketplaceItemType eItemType = Marketplace.GetMarketplaceItemType(m_eNextItemToBuy);
                switch (eItemType)
                {
                    case EMarketplaceItemType.Building:
                        {
                            ELevelObj eLevelObj = Marketplace.GetLevelObjType(m_eNextItemToBuy);
                            GameObject lo = m_battle.GetLevelObjPrefab(eLevelObj);
                            bPurchased = m_battle.TryBuild(lo, m_keyLevelObj);
                            break;
                        }
                    case EMarketplaceItemType.Warrior:
                        {
                            switch (m_eNextItemToBuy)
                            {
                                case EMarketplaceItem.Warrior_Mercenary:
                                    bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Mercenary);
                                    break;
                                case EMarketplaceItem.Warrior_Knight:
                                    bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Knight);
                                    break;
                                case EMarketplaceItem.Warrior_Paladin:
                                    bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Paladin);
                                    break;
                                case EMarketplaceItem.Warrior_Goblin:
                                    bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Goblin);
                                    break;
                                case EMarketplaceItem.Warrior_Orc:
                                    bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Orc);
                                    break;
                                case EMarketplaceItem.Warrior_Mutant:
                                    bPurchased = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Mutant);
                                    break;
                            }
                            break;
                        }
                    case EMarketplaceItemType.Enchantment:
                        {
                            // Enchantments are not cast on a target whose health has reached 0.
                            if (m_keyLevelObj.HealthNow > 0.0f)
                            {
                                switch (m_eNextItemToBuy)
                                {
                                    case EMarketplaceItem.Enchantment_Armour:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Armour);
                                        break;
                                    case EMarketplaceItem.Enchantment_Repair:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Repair);
                                        break;
                                    case EMarketplaceItem.Enchantment_Explosives:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Explosives);
                                        break;
                                    case EMarketplaceItem.Enchantment_DoubleEffort:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.DoubleEffort);
                                        break;
                                    case EMarketplaceItem.Enchantment_Fear:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Fear);
                                        break;
                                    case EMarketplaceItem.Enchantment_Overwork:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Overwork);
                                        break;
                                    case EMarketplaceItem.Enchantment_PatchUp:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.PatchUp);
                                        break;
                                    case EMarketplaceItem.Enchantment_Spikes:
                                        bPurchased = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Spikes);
                                        break;
                                }
                            }
                            break;
                        }
                }

                if (bPurchased)
                    m_battle.GameResourcesCurrent.DecrementTowardsZero(m_eNextItemNeedsGameResource, m_fNextItemPrice);
            }

            m_eNextItemToBuy = EMarketplaceItem.Unknown;
            m_keyLevelObj = null;
        }
    }




    public void Init(Battle match, float fStrengthOfAI, float fThinkDelay)
    {
        m_battle = match;
        m_fStrengthOfAI = fStrengthOfAI;
        m_fThinkDelay = fThinkDelay;
    }

    /// <summary>
    /// IncrementCycled returning true marks a completed think interval.
    /// </summary>
    public void Update(float fDeltaTime)
    {
        if (m_thinkPhase.IncrementCycled(fDeltaTime, m_fThinkDelay))
        {
            if (m_eNextItemToBuy == EMarketplaceItem.Unknown)
            {
                ChooseWhatToBuyAndWhere();
                if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
                {
                    // Pricing happens only right after a fresh choice, so a pending item keeps the
                    // price it had when it was chosen.
                    m_fNextItemPrice = m_battle.ItemManager.GetItemPriceForAI(m_eNextItemToBuy, ref m_eNextItemNeedsGameResource);
                }
            }

            if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
            {
                TryToBuyNextItem();
            }
        }
    }
}
