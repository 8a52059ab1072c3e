/*
 * Tracks battle time as whole days, day-time periods passed in the current day, the current
 * EDayTime and a phase for progress through the current period. Update advances the phase; when
 * IncrementCycled reports a change it moves to the next day-time, wrapping to Morning at MAX,
 * rolls the day counter after DayTimesPerDay periods and raises OnTimeOfDayChange. The other
 * methods derive fractional days, seconds and proximity values from these counters.
 */
using UnityEngine;

public class BattleTime
{
    protected int m_nDaysInGame = 0;
    protected int m_nDayTimesPassed = 0;
    
    protected Phase m_dayTimePhase = new Phase();
    protected EDayTime m_eCurrentDayTime = Global.Consts.Battle.Time.StartingDayTime;

    // Events //////////////////////////////////////////////////////////////////
    public event TimeOfDayHandler OnTimeOfDayChange;
    //////////////////////////////////////////////////////////// End Of Events //
    
    // Construct ///////////////////////////////////////////////////////////////
    public BattleTime()
    {
    }
    ///////////////////////////////////////////////////////// End Of Construct //
    
    // Properties //////////////////////////////////////////////////////////////
    public int DaysInGame
    {
        get { return m_nDaysInGame; }
    }
    
    public Phase DayTimePhase
    {
        get { return m_dayTimePhase; }
        set { m_dayTimePhase = value; }
    }
    /////////////////////////////////////////////////////// End Of Properties //
    
    public float GetTimeAsDayFloat()
    {
        // With 4 periods per day, 2 passed and phase 0.5 this gives days + 2.5 / 4, that is days +
        // 0.625.
        return m_nDaysInGame + (m_nDayTimesPassed + m_dayTimePhase.Value) / Global.Consts.Battle.Time.DayTimesPerDay;
    }
    
    public float GetTimeAsSecondsFloat()
    {
        // Converts days back to seconds via periods per day and seconds per period.
        return GetTimeAsDayFloat() * Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration;
    }

    public EDayTime CurrentDayTime
    {
        get { return m_eCurrentDayTime; }
    }

    public int DayTimesPassed
    {
        get { return m_nDayTimesPassed; }
    }
    
    public EDayTime DayTimeBefore(EDayTime eDayTime)
    {
        // Morning wraps back to Night and Unknown maps to itself; others step to the previous enum
        // value.
        if (eDayTime == EDayTime.Morning)
            return EDayTime.Night;
            
        if (eDayTime == EDayTime.Unknown)
            return EDayTime.Unknown;
        
        return (EDayTime)(eDayTime -1);
    }
    
    public Phase GetDayTimeProximity(EDayTime eDayTimeTarget)
    {
        // Proximity rises through the period before the target and falls through the target
        // period.
        EDayTime eProcessedTarget = DayTimeBefore(eDayTimeTarget);
        
        // Target
        if (m_eCurrentDayTime == eDayTimeTarget)
        {
            // Inside the target period the phase is inverted; in the period just before it the raw
            // phase is returned; otherwise 0.
            return m_dayTimePhase.GetInvertedPhase();
        }
        // Time before target
        else if (m_eCurrentDayTime == eProcessedTarget)
        {
            return m_dayTimePhase;
        }
        // Nothing
        return new Phase(0.0f);
    }
    
    public float GetMiddleOfDayTimeProximity(EDayTime eMiddleOfDayTime)
    {
        // Raw virtual day phase (as float), between 0.0f .. MaxDayTime
        float fDayPhasePos = ((int)eMiddleOfDayTime - 0.5f) / (float)Global.Consts.Battle.Time.DayTimesPerDay;
        
        // 1 at the period's middle, dropping 4 per day fraction and negative beyond a quarter day;
        // Repeat wraps the distance across midnight. With 4 periods and a value of 2 the middle is
        // 0.375, and day phase 0.5 gives 0.5.
        float fProx = 1f - Mathf.Abs(Mathf.Repeat(GetDayPhase().Value - fDayPhasePos + 0.5f, 1f) - 0.5f) * 4f;
    
        return fProx;
    }
    
    public Phase GetDayPhase()
    {
        return new Phase((m_nDayTimesPassed + m_dayTimePhase.Value) / (float)Global.Consts.Battle.Time.DayTimesPerDay);
    }

    public void Update(float fDeltaTime)
    {
        bool bTimeOfDayChanged = m_dayTimePhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Time.DayTimeDuration);
        if (bTimeOfDayChanged)
        {
            // Next time day
            m_eCurrentDayTime = (EDayTime)((int)m_eCurrentDayTime + 1);
            
            // MAX is only a bound, so it wraps to Morning.
            if (m_eCurrentDayTime == EDayTime.MAX)
                m_eCurrentDayTime = EDayTime.Morning;

            // Rolls into a new day once the period count reaches DayTimesPerDay.
            if ((++m_nDayTimesPassed) == Global.Consts.Battle.Time.DayTimesPerDay)
            {
                m_nDayTimesPassed = 0;
                ++m_nDaysInGame;
            }

            // Fire event
            if (OnTimeOfDayChange != null)
                OnTimeOfDayChange(m_eCurrentDayTime);
        }
    }
    
}
