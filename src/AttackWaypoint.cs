/*
 * A Waypoint marked EType.Attack that also carries a ModelSoul target, which the Target property
 * reads and replaces.
 */
using UnityEngine;
using Navigation;

public class AttackWaypoint : Waypoint
{
	protected ModelSoul m_Target = null;

	public AttackWaypoint(ModelSoul Target, Vector2 Pos, float fReachDistance)
		: base(Pos, fReachDistance)
	{
		m_Type = EType.Attack;
		m_Target = Target;
	}

	public ModelSoul Target
	{
		get { return m_Target; }
		set { m_Target = value; }
	}
}
