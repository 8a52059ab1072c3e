/*
 * Holds the four battle resource amounts as floats in a list indexed by EBattleResource cast to
 * int, with reads, rounding helpers, clamped changes and payments. IncrementResources advances one
 * frame using another BattleResources as income per day-time period: Blood and Food are drained,
 * Food scaled by nearness of night, while the remaining resources grow and are clamped between
 * zero and their maximum.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleResources
{
    protected List<float> m_allBattleResources = new List<float>(4);
    
    public BattleResources()
    {
        // Exactly four slots, so every EBattleResource used here must cast to 0 to 3.
        for (int i = 0; i < 4; ++i)
        {
            m_allBattleResources.Add(0f);
        }
    }
    
    public List<float> AllBattleResources
    {
        get
        {
            return m_allBattleResources;
        }
    }
    
    public float GetResource(EBattleResource eBattleResource)
    {
        return m_allBattleResources[(int)eBattleResource];
    }
    
    /// <summary>
    /// Order shows production only for Gold and Faith, Chaos only for Food and Blood; any other
    /// side shows none.
    /// </summary>
    public static bool IsResourceProductionVisible(EBattleResource eResource, ESide eSide)
    {
        switch (eSide)
        {
        case ESide.Order:
            switch (eResource)
            {
            case EBattleResource.Gold:
            case EBattleResource.Faith:
                return true;
            default:
                return false;
            }
        case ESide.Chaos:
            switch (eResource)
            {
            case EBattleResource.Food:
            case EBattleResource.Blood:
                return true;
            default:
                return false;
            }
        default:
            return false;
        }
    }
    
    /// <summary>
    /// Negative amounts display as "0", and fractions round up: 2.1 shows "3".
    /// </summary>
    public string GetResourceCeilString(EBattleResource eGameResource)
    {
        // Get resource but not less than 0
        float fResource = Mathf.Max(0.0f, GetResource(eGameResource));

        // Ceil it
        return Mathf.CeilToInt(fResource).ToString();
    }
    
    public int GetResourceFloor(EBattleResource eGameResource)
    {
        float fResource = GetResource(eGameResource);
        // Floors without clamping, so -0.5 gives -1.
        int nFloor = Mathf.FloorToInt(fResource);
        return nFloor;
    }
    
    public string GetResourceFloorString(EBattleResource eGameResource)
    {
        return GetResourceFloor(eGameResource).ToString();
    }
    
    public void SetResource(EBattleResource eGameResource, float fValue)
    {
        m_allBattleResources[(int)eGameResource] = fValue;
    }
    
    public void DecrementTowardsZero(EBattleResource eGameResource, float fDecrement)
    {
        // Never goes below zero: 3 minus 5 leaves 0.
        m_allBattleResources[(int)eGameResource] = Mathf.Max(0f, m_allBattleResources[(int)eGameResource] - fDecrement);
    }
    
    public void Increment(EBattleResource eGameResource, float fIncrement)
    {
        // The increment is floored before adding, so 2.9 adds 2 and -0.5 adds -1.
        m_allBattleResources[(int)eGameResource] += Mathf.FloorToInt(fIncrement);
    }
    
    public static int GetMaxLimit(EBattleResource eGameResource)
    {
        switch (eGameResource)
        {
        // Blood and Faith share the Divine cap; every other resource uses the Production cap.
        case EBattleResource.Blood:
        case EBattleResource.Faith:
            return Global.Consts.Battle.Resources.MaxLimit.Divine;
        default:
            return Global.Consts.Battle.Resources.MaxLimit.Production;
        }
    }
    
    public float IncrementTowardsMax(EBattleResource eGameResource, float fDesiredIncrement)
    {
        // Room left under the cap; with cap 100 and 95 held, a desired 10 adds 5 and returns 5. If
        // already above the cap the room is negative and the amount drops.
        float fHowMuchCanIncrement = GetMaxLimit(eGameResource) - m_allBattleResources[(int)eGameResource];
        
        float fIncrement = System.Math.Min(fDesiredIncrement, fHowMuchCanIncrement);
        
        m_allBattleResources[(int)eGameResource] += fIncrement;
        
        return fIncrement;
    }
    
    public bool Pay(EBattleResource eResource, float fAmount)
    {
        // On insufficient funds nothing is deducted and false is returned.
        if (m_allBattleResources[(int)eResource] >= fAmount)
        {
            m_allBattleResources[(int)eResource] -= fAmount;
            return true;
        }
        
        return false;
    }
    
    public float GetSumOfProductionResources(ESide eSide)
    {
        if (eSide == ESide.Order)
        {
            return GetResource(EBattleResource.Gold);
        }
        
        // Any side other than Order counts Food.
        return GetResource(EBattleResource.Food);
    }
    
    public void IncrementResources(BattleResources income, BattleTime gameTime, float fDeltaTime)
    {
        // Fraction of one day-time period elapsed this frame, since income is given per period;
        // 0.5 s of a 10 s period gives 0.05.
        float fAccelerateInTimeRatio = fDeltaTime / Global.Consts.Battle.Time.DayTimeDuration;
        
        for (int i = 0; i < 4; ++i)
        {
            float fProductionFactor = 1f;
            
            if (i == (int)EBattleResource.Blood)
            {
                // Decrement
                m_allBattleResources[i] -= income.AllBattleResources[i] * fAccelerateInTimeRatio;
            }
            else if (i == (int)EBattleResource.Food)
            {
                // Proximity is non-zero only in the period before Night and during Night, so Food
                // is drained only then.
                float fBlood2Night = (gameTime).GetDayTimeProximity(EDayTime.Night).Value;
                
                // Make it boil up faster after some time
                float fNewBlood2Night = 1f - (1f - fBlood2Night) * (1f - fBlood2Night);
                
                // Normalize it
                fNewBlood2Night /= 1.333f;
                
                // 1 - (1 - p)² then divided by 1.333: p = 0.5 gives 0.75 / 1.333, about 0.56, and
                // p = 1 about 0.75.
                fProductionFactor = fNewBlood2Night;
                
                // Decrement
                m_allBattleResources[i] -= income.AllBattleResources[i] * fAccelerateInTimeRatio * fProductionFactor;
            }
            else
            {
                // Increment
                m_allBattleResources[i] += income.AllBattleResources[i] * fAccelerateInTimeRatio * fProductionFactor;
                
                // Apply limits
                float fMax = GetMaxLimit((EBattleResource)i);
                // Clamp to the cap first, then to zero.
                m_allBattleResources[i] = Mathf.Min(m_allBattleResources[i], fMax);
                m_allBattleResources[i] = Mathf.Max(0f, m_allBattleResources[i]);
            }
        }
    }
}
