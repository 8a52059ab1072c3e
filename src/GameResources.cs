/*
 * Holds one float amount per game resource, indexed by the EGameResource value, along with the
 * rules for changing those amounts. The read helpers round differently: a display string is
 * rounded up and clamped at 0, while the plain value is floored. Spending either fails or clamps.
 * IncrementResources applies a whole income table scaled by elapsed time; it drains Faith and Food
 * and adds to every other resource, capped at its limit.
 */
using System;
using System.Collections.Generic;



public class GameResources
{
    //-----------------------------------------------------------------
    #region Fields

    protected List< float> m_allGameResources = new List< float>( (int)EGameResource.MAX);
    
    #endregion


    //-----------------------------------------------------------------
    #region Constructors

    public GameResources()
    {
        // Fills one zero slot per enum value below MAX, so every index lookup for those values is
        // in range.
        for( int nIndex = 0; nIndex < (int)EGameResource.MAX; ++nIndex)
            m_allGameResources.Add( 0.0f);
    }

    #endregion


    //-----------------------------------------------------------------
    #region Methods

    public List< float> AllGameResources
    {
        // Returns the live list itself, so changes made through it change this object's amounts.
        get { return m_allGameResources; }
    }

    public float GetResource( EGameResource eGameResource)
    {
        return m_allGameResources[(int)eGameResource];
    }

    /// <summary>
    /// Order shows production for Rage, Gold and Faith, and Chaos for Food and Rage. Any other side
    /// or resource gives false.
    /// </summary>
    public static bool IsResourceProductionVisible( EGameResource eResource, ESide eSide)
    {
        switch( eSide)
        {
            case ESide.Order:
            {
                switch( eResource)
                {
                    case EGameResource.Rage:
                    case EGameResource.Gold:
                    case EGameResource.Faith:
                    {
                        return true;
                    }
                    default:
                    {
                        return false;
                    }
                }
            }

            case ESide.Chaos:
            {
                switch( eResource)
                {
                    case EGameResource.Food:
                    case EGameResource.Rage:
                    {
                        return true;
                    }
                    default:
                    {
                        return false;
                    }
                }
            }
        }

        return false;
    }

    public string GetResourceCeilString( EGameResource eGameResource)
    {
        // Negative amounts show as 0, and fractions round up: 2.1 shows as 3.
        float fValue = UnityEngine.Mathf.Max( 0.0f, GetResource( eGameResource));
        int nValue = UnityEngine.Mathf.CeilToInt( fValue);
        return nValue.ToString();
    }

    public int GetResourceFloor( EGameResource eGameResource)
    {
        float fValue = GetResource( eGameResource);
        // No clamping here: -0.5 floors to -1.
        int nValue = UnityEngine.Mathf.FloorToInt( fValue);
        return nValue;
    }

    public string GetResourceFloorString( EGameResource eGameResource)
    {
        return GetResourceFloor( eGameResource).ToString();
    }

    public void SetResource( EGameResource eGameResource, float fValue)
    {
        m_allGameResources[(int)eGameResource] = fValue;
    }

    public void DecrementTowardsZero( EGameResource eGameResource, float fDecrement)
    {
        // Never drops below 0: an amount of 3 minus 5 leaves 0.
        m_allGameResources[(int)eGameResource] = UnityEngine.Mathf.Max( 0.0f, m_allGameResources[(int)eGameResource] - fDecrement);
    }

    public void Increment( EGameResource eGameResource, float fIncrement)
    {
        // Only the floored increment is added: 2.9 adds 2, and -0.5 subtracts 1. No upper cap
        // applies.
        m_allGameResources[(int)eGameResource] += UnityEngine.Mathf.FloorToInt( fIncrement);
    }

    /// <summary>
    /// Rage and Faith share the Divine cap; every other resource uses the Production cap.
    /// </summary>
    public static int GetMaxLimit( EGameResource eGameResource)
    {
        switch( eGameResource)
        {
            case EGameResource.Rage:
            case EGameResource.Faith:
            {
                return Global.Consts.Gameplay.Resources.MaxLimit.Divine;
            }

            default:
            {
                return Global.Consts.Gameplay.Resources.MaxLimit.Production;
            }
        }
    }

    public int IncrementTowardsMax( EGameResource eGameResource, int nDesiredIncrement)
    {
        // Headroom is the cap minus the amount truncated to int. With a cap of 100 and an amount
        // of 97, a desired 5 adds only 3, and 3 is returned.
        int nFirstMaxIncrement = GetMaxLimit( eGameResource) - (int)m_allGameResources[(int)eGameResource];
        int nReallyIncremented = Math.Min( nDesiredIncrement, nFirstMaxIncrement);

        m_allGameResources[(int)eGameResource] += nReallyIncremented;

        return nReallyIncremented;
    }

    public void SetToDefaultAmounts()
    {
        SetResource( EGameResource.Food, Global.Consts.Gameplay.Resources.InitialAmount.Food);
        SetResource( EGameResource.Rage, Global.Consts.Gameplay.Resources.InitialAmount.Rage);
        SetResource( EGameResource.Gold, Global.Consts.Gameplay.Resources.InitialAmount.Gold);
        SetResource( EGameResource.Faith, Global.Consts.Gameplay.Resources.InitialAmount.Faith);
    }

    /// <summary>
    /// Fails without changing anything when the balance is too low. An amount equal to the balance
    /// succeeds and leaves 0.
    /// </summary>
    public bool Pay( EGameResource eResource, float fAmount)
    {
        if (m_allGameResources[(int)eResource] < fAmount)
            return false;

        m_allGameResources[(int)eResource] -= fAmount;
        return true;
    }

    public float GetSumOfProductionResources( ESide eSide)
    {
        // Order reads Gold; any other side reads Food.
        if (eSide == ESide.Order)
            return GetResource( EGameResource.Gold);
        return GetResource( EGameResource.Food);
    }

    public void IncrementResources( GameResources income, GameTime gameTime, float fDeltaTime)
    {
        // Fraction of one day-time duration that has passed. A resource therefore changes by its
        // full income value over one such duration.
        float fModifier = fDeltaTime / Global.Consts.Gameplay.Time.DayTimeDuration;

        for( int nIndex = 0; nIndex < (int)EGameResource.MAX; ++nIndex)
        {
            float fNightModifier = 1.0f;

            if (nIndex == (int)EGameResource.Faith)
            {
                // Faith income is drained rather than added, and the result is neither capped nor
                // clamped at 0.
                m_allGameResources[nIndex] -= income.AllGameResources[nIndex] * fModifier;
                continue;
            }

            if (nIndex == (int)EGameResource.Food)
            {
                float v = gameTime.GetDayTimeProximity( EDayTime.Night).Value;

                // The Food drain is weighted by nearness to night: v = 0 gives 0, v = 0.5 gives
                // 0.75 / 1.333 ≈ 0.56, and v = 1 gives about 0.75 of the full rate. Like Faith,
                // Food skips clamping.
                float fEffectivity = 1.0f - ((1.0f - v) * (1.0f - v));
                fNightModifier = fEffectivity / 1.333f;

                m_allGameResources[nIndex] -= income.AllGameResources[nIndex] * fModifier * fNightModifier;
                continue;
            }

            m_allGameResources[nIndex] += income.AllGameResources[nIndex] * fModifier * fNightModifier;

            float fMax = GetMaxLimit( (EGameResource)nIndex);

            // Every other resource is capped at its limit and kept at or above 0.
            m_allGameResources[nIndex] = UnityEngine.Mathf.Min( m_allGameResources[nIndex], fMax);
            m_allGameResources[nIndex] = UnityEngine.Mathf.Max( 0.0f, m_allGameResources[nIndex]);
        }
    }
    #endregion
}
