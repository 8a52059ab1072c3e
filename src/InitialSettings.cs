/*
 * Holds Inspector-editable values with no logic: counts per unit type, resource amounts, a
 * time-to-survive value and difficulty.
 */
using UnityEngine;

public class InitialSettings : MonoBehaviour
{
	public int m_nMercenaries = 0;
	public int m_nPaladins = 0;
	public int m_nGoblins = 0;
	public int m_nMutants = 0;
	public float m_fTimeToSurvive = 0.0f;
	public float m_difficulty = 0.5f;
	public int m_nGold = 600;
	public int m_nFaith = 777;
	public int m_nFood = 500;
	public int m_nBlood = 666;
	public int m_nKnights = 4;
	public int m_nOrcs = 4;
}
