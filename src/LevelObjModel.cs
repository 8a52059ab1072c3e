/*
 * Extends Model with data for a level object: its kind, its linked soul, a node set, a
 * destructable flag and an AI tower value that starts at 1.
 */
using UnityEngine;

public class LevelObjModel : Model
{
	private LevelObjSoul m_soul;
	protected bool m_bDestructable = false;
	/// <summary>
	/// Stays Unknown until a caller assigns the kind.
	/// </summary>
	protected ELevelObj m_eLevelObj = ELevelObj.Unknown;
	protected WorldLevelObjManager.LevelObjNodes m_levelObjNodes = new WorldLevelObjManager.LevelObjNodes();
	
	protected float m_fAITowerValue = 1.0f;
	
	public LevelObjModel()
	{
	}
	
	public ELevelObj LevelObj
	{
		get{return m_eLevelObj;}
		set{m_eLevelObj = value;}
	}
	
	public LevelObjSoul Soul
	{
		get { return m_soul; }
		set { m_soul = value; }
	}
	
	public WorldLevelObjManager.LevelObjNodes LevelObjNodes
	{
		get { return m_levelObjNodes; }
		set { m_levelObjNodes = value; }
	}
	
	public bool Destructable
	{
		get { return m_bDestructable; }
		set { m_bDestructable = value; }
	}
	
	public float AITowerValue
	{
		get{return m_fAITowerValue;}
		set{m_fAITowerValue = value;}
	}
}
