/*
 * Stores a progress value meant to lie between MIN (0) and MAX (1), with clamped or wrapping
 * steps, overloads that turn a time step into a fraction of a duration, and linear blending by the
 * value. The constructor and setters do not clamp.
 */
using System;
using UnityEngine;

public class Phase
{
	// private structure
	public const float MIN = 0.0f;
	public const float MAX = 1.0f;
	float m_fValue;

	// constructor
	public Phase()
	{
		m_fValue = MIN;
	}
	public Phase(float fValue)
	{
		m_fValue = fValue;
	}

#region methods
	public Phase GetInvertedPhase()
	{
		return new Phase(InvValue);
	}

	public bool IsAtMin()
	{
		return m_fValue == MIN;
	}

	public bool IsAtMax()
	{
		return m_fValue == MAX;
	}

	/// <summary>
	/// 0.8 + 0.5 leaves 1.0 and returns the overshoot 0.3.
	/// </summary>
	public float Increment(float fDelta)
	{
		float fValue = m_fValue + fDelta;
		m_fValue = Math.Min(MAX, fValue);
		return Mathf.Max(0, fValue - MAX);
	}

	public float Increment(float fDelta, float fTotalDuration)
	{
		// The overshoot comes back in time units: duration 2, value 0.8, delta 1 returns 0.6.
		// Duration must be nonzero.
		return Increment(fDelta / fTotalDuration) * fTotalDuration;
	}

	public bool IncrementCycled(float fDelta)
	{
		m_fValue += fDelta;
		if (m_fValue < MAX)
		{
			return false;
		}

		// 0.7 + 0.6 = 1.3 wraps to 0.3; landing exactly on 1.0 gives 0.
		m_fValue -= (int)(m_fValue / MAX) * MAX;
		return true;
	}

	public bool IncrementCycled(float fDelta, float fCycleDuration)
	{
		return IncrementCycled(fDelta / fCycleDuration);
	}

	public void Decrement(float fDelta)
	{
		m_fValue = Math.Max(MIN, m_fValue - fDelta);
	}

	public void Decrement(float fDelta, float fTotalDuration)
	{
		Decrement(fDelta / fTotalDuration);
	}

	public bool DecrementCycled(float fDelta)
	{
		m_fValue -= fDelta;
		if (m_fValue > MIN)
		{
			return false;
		}

		// 0.2 - 0.5 = -0.3 wraps to 0.7; landing exactly on 0 wraps to 1.0 and returns true.
		m_fValue += (int)((MAX - m_fValue) / MAX) * MAX;
		return true;
	}

	public bool DecrementCycled(float fDelta, float fCycleDuration)
	{
		return DecrementCycled(fDelta / fCycleDuration);
	}

	public float BlendFromTo(float fFrom, float fTo)
	{
		return fFrom + (fTo - fFrom) * m_fValue;
	}

	public Vector2 BlendFromTo(Vector2 vFrom, Vector2 vTo)
	{
		return new Vector2(BlendFromTo(vFrom.x, vTo.x), BlendFromTo(vFrom.y, vTo.y));
	}
#endregion

#region properties
	public float Value
	{
		get { return m_fValue; }
		set { m_fValue = value; }
	}

	public float InvValue
	{
		get { return MAX - m_fValue; }
		set { m_fValue = MAX - value; }
	}
#endregion
}
