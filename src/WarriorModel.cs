/*
 * A model for one warrior that carries its soul, type, mass, summoned and visibility flags, and
 * its nodes from WorldWarriorsManager. The material and texture helpers reach the first
 * SkinnedMeshRenderer under its GameObject.
 */
using UnityEngine;

public class WarriorModel : Model  
{
	protected WarriorSoul		m_soul;
	protected float				m_fMass;
	protected bool				m_bSummoned;
	/// <summary>
	/// Stays Unknown until a caller assigns Warrior.
	/// </summary>
	protected EWarrior			m_eWarrior		= EWarrior.Unknown;
	protected WorldWarriorsManager.WarriorNodes m_warriorNodes = new WorldWarriorsManager.WarriorNodes();
	protected bool 				m_bVisible		= true;
	
	public WarriorModel ()
	{
	}
	
	public EWarrior Warrior
	{
		get { return m_eWarrior; }
		set { m_eWarrior = value; }
	}

	public WarriorSoul Soul
	{
		get { return m_soul; }
		set { m_soul = value; }
	}

	public WorldWarriorsManager.WarriorNodes WarriorNodes
	{
		get { return m_warriorNodes; }
		set { m_warriorNodes = value; }
	}
	
	/// <summary>
	/// Each helper looks the renderer up again on every call. If the GameObject has no
	/// SkinnedMeshRenderer among its children, the lookup returns null and the next line throws.
	/// </summary>
	public void SetMaterial(Material material)
	{
			SkinnedMeshRenderer s = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			s.material = material;
	}
	
	public void SetTexture(Texture2D texture)
	{			
			SkinnedMeshRenderer s = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			s.material.mainTexture = texture;
	}
	
	public Texture GetTexture()
	{			
			SkinnedMeshRenderer s = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			return s.material.mainTexture;
	}

	public float Mass 
	{
		get { return m_fMass; }
		set { m_fMass = value; }
	}

	public bool Summoned 
	{
		get { return m_bSummoned; }
		set { m_bSummoned = value; }
	}

	public bool Visible
	{
		get { return m_bVisible; }
		set { m_bVisible = value; }
	}
}
