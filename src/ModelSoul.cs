/*
 * Base for souls that drive a game model. It adds gameplay and model references and level and
 * experience counters to Soul, and each subclass supplies its own TakeDamage.
 */
using UnityEngine;


//--------------------------------------------------------
public abstract class ModelSoul : Soul
{
	protected Gameplay m_gameplay;
	protected Model m_model;
	/// <summary>
	/// Level starts at 1, while both experience counters start at 0 until they are set.
	/// </summary>
	private int m_nLevel = 1;
	protected int m_nExperienceNow;
	protected int m_nExperienceMax;


//--------------------------------------------------------
	public Gameplay Gameplay { get { return m_gameplay; } set { m_gameplay = value; } }
	public Model Model { get { return m_model; } set { m_model = value; } }
	public int ExperienceNow { get { return m_nExperienceNow; } set { m_nExperienceNow = value; } }
	public int ExperienceMax { get { return m_nExperienceMax; } set { m_nExperienceMax = value; } }
	public int Level { get { return m_nLevel; } set { m_nLevel = value; } }


//--------------------------------------------------------
	public abstract void TakeDamage(Vector3 vAttackerPosition, float fDamage);
}
