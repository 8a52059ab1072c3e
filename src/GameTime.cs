/*
 * Tracks the game clock as whole days, the parts of day finished within the current day, and a
 * phase through the current part. Update advances that phase, and each time it completes it steps
 * the part of day, rolls the day count and notifies listeners; the queries derive fractional time
 * and proximity values from this shared state.
 */
using UnityEngine;

public enum EDayTime
{
    Unknown,
    Morning,
    Noon,
    Afternoon,
    Evening,
    Night,

    MAX
}

public class GameTime
{
    protected int m_nDaysInGame;

    protected int m_nDayTimesPassed;

    protected Phase m_dayTimePhase = new Phase();

    protected EDayTime m_eCurrentDayTime = Global.Consts.Gameplay.Time.StartingDayTime;


    public event TimeOfDayHandler OnTimeOfDayChange;


    public GameTime()
    {
    }


    public int DaysInGame
    {
        get { return m_nDaysInGame; }
    }


    public Phase DayTimePhase
    {
        get { return m_dayTimePhase; }
    }


    public float GetTimeAsFloat()
    {
        // For example, day 3 with two parts passed, phase 0.5 and four parts per day gives 3 + 2.5
        // / 4 = 3.625.
        return m_nDaysInGame + (m_nDayTimesPassed + m_dayTimePhase.Value) / Global.Consts.Gameplay.Time.DayTimesPerDay;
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
        if (eDayTime == EDayTime.Unknown)
        {
            return EDayTime.Unknown;
        }

        if (eDayTime == EDayTime.Morning)
        {
            return EDayTime.Night;
        }

        // Relies on Morning through Night being consecutive enum values.
        EDayTime eResult = (EDayTime) (eDayTime - 1);

        return eResult;
    }


    public Phase GetDayTimeProximity(EDayTime eDayTimeTarget)
    {
        EDayTime eDayTimeBefore = DayTimeBefore(eDayTimeTarget);
        // Counts up toward the target during the part before it and counts down during the target
        // itself; any other part gives zero.
        if (m_eCurrentDayTime == eDayTimeTarget)
        {
            return m_dayTimePhase.GetInvertedPhase();
        }
        else if (m_eCurrentDayTime == eDayTimeBefore)
        {
            return m_dayTimePhase;
        }

        return new Phase(0);
    }


    public float GetMiddleOfDayTimeProximity(EDayTime eMiddleOfDayTime)
    {
        // Morning (value 1) centres at 0.5 / DayTimesPerDay of the day.
        float fMiddleOfDayTimePhase = ((int) eMiddleOfDayTime - 0.5f) / Global.Consts.Gameplay.Time.DayTimesPerDay;

        // The wrapped distance lies in [-0.5, 0.5) of a day, so proximity is 1 at the centre, 0 a
        // quarter day away and negative beyond.
        float fProximity = 1 - Mathf.Abs((Mathf.Repeat(GetDayPhase().Value - fMiddleOfDayTimePhase + 0.5f, 1) - 0.5f))*4;

        return fProximity;
    }


    public Phase GetDayPhase()
    {
        return new Phase((m_nDayTimesPassed + m_dayTimePhase.Value) / Global.Consts.Gameplay.Time.DayTimesPerDay);
    }


    public void Update(float fDeltaTime)
    {
        // A true result is treated as the end of the current part of day.
        bool bEndOfDayTime = m_dayTimePhase.IncrementCycled(fDeltaTime, Global.Consts.Gameplay.Time.DayTimeDuration);
        if (bEndOfDayTime)
        {
            m_eCurrentDayTime++;
            if (m_eCurrentDayTime == EDayTime.MAX)
            {
                m_eCurrentDayTime = EDayTime.Morning;
            }


            // The day boundary comes from this counter, not from the part-of-day enum.
            if (++m_nDayTimesPassed == Global.Consts.Gameplay.Time.DayTimesPerDay)
            {
                m_nDayTimesPassed = 0;
                m_nDaysInGame++;
            }

            // Raised once per finished part of day, after the day count has rolled over, so
            // listeners already see the new day. With no subscriber nothing is raised.
            TimeOfDayHandler handler = OnTimeOfDayChange;
            if (handler != null)
            {
                handler(m_eCurrentDayTime);
            }
        }
    }
}
