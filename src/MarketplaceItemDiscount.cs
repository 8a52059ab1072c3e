/*
 * Gives each item a price multiplier that swings over time. Every instance draws a random period
 * between the configured day bounds and a random phase within that period, and GetDiscount maps a
 * time to a factor between 1 − fluctuation and 1 + fluctuation.
 */
using System;

using UnityEngine;

public class MarketplaceItemDiscount
{
    public float m_fPhaseDuration;
    public float m_fPhaseOffset;

    public MarketplaceItemDiscount()
    {
        float fDaysMin= Global.Consts.Gameplay.Marketplace.ItemPrice.MultidaySinusDaysMin;
        float fDaysMax = Global.Consts.Gameplay.Marketplace.ItemPrice.MultidaySinusDaysMax;
        m_fPhaseDuration= fDaysMin + (fDaysMax - fDaysMin) * UnityEngine.Random.value;

        m_fPhaseOffset= m_fPhaseDuration *UnityEngine.Random.value;
    }

    public float GetDiscount(float fTimeAsFloat)
    {
        float value = m_fPhaseOffset + fTimeAsFloat;                                            
        // Floor-based modulo, which keeps the value in [0,1) even for negative times. Example:
        // period 4, offset 1, time 6 gives 7 − 4 = 3, so 0.75; sin(0.75π) ≈ 0.707, which with
        // fluctuation 0.1 gives ≈ 0.959.
        float fLocalTime = (value - (Mathf.Floor(value / m_fPhaseDuration) * m_fPhaseDuration)) / m_fPhaseDuration;

        float f1 = Mathf.Sin(fLocalTime * Mathf.PI);
        float f3 = Global.Consts.Gameplay.Marketplace.ItemPrice.MultidaySinusFluctuation;
        float f = 1f + f3 - (f1 * (f3 * 2f));
        return f;
    }
}
