/*
 * Holds Inspector data for one level object and draws editor gizmos for it. Two flat circles are
 * drawn around the object: its own radius in blue, and in white the bounding radius that
 * ItemDataManager derives from type, side and radius. CopyFromTo copies this data onto another
 * component.
 */
using UnityEngine;

public class LevelObjData : MonoBehaviour
{
	public ELevelObj m_levelObj;
	public ESide m_side;
	public float m_health = 1.0f;
	public int m_level = 1;
	public float m_radius = Global.Consts.Battle.LevelObjs.DefaultRadius;
	public GameObject m_prfbReplaceOnDestruction;
	public bool m_destructable;
	public bool m_enableGizmos = true;
	protected ItemDataManager m_itemManager;

	/// <summary>
	/// Copies every data field except m_enableGizmos and m_itemManager, so the target keeps its own
	/// values for those two.
	/// </summary>
	public static void CopyFromTo(LevelObjData from, LevelObjData to)
	{
		to.m_levelObj = from.m_levelObj;
		to.m_side = from.m_side;
		to.m_health = from.m_health;
		to.m_level = from.m_level;
		to.m_radius = from.m_radius;
		to.m_prfbReplaceOnDestruction = from.m_prfbReplaceOnDestruction;
		to.m_destructable = from.m_destructable;
	}

	/// <summary>
	/// Draws 20 chords in the XZ plane around the object's position; chord i runs from angle
	/// i*2π/20 to (i+1)*2π/20, so the last chord ends at 2π and closes the circle. The radius is
	/// not scaled by the transform.
	/// </summary>
	void DrawCircle(float fRadius, Color color)
	{
		const int SEGMENTS = 20;
		Gizmos.color = color;

		for (int i = 0; i < SEGMENTS; i++)
		{
			float fAngleFrom = i*2*Mathf.PI/SEGMENTS;
			Vector3 vFrom = new Vector3(fRadius*Mathf.Cos(fAngleFrom), 0, fRadius*Mathf.Sin(fAngleFrom));
			vFrom += transform.position;

			float fAngleTo = (i + 1)*2*Mathf.PI/SEGMENTS;
			Vector3 vTo = new Vector3(fRadius*Mathf.Cos(fAngleTo), 0, fRadius*Mathf.Sin(fAngleTo));
			vTo += transform.position;

			Gizmos.DrawLine(vFrom, vTo);
			vFrom = vTo;
		}
	}

	void OnDrawGizmos()
	{
		if (m_enableGizmos)
		{
			float fActualRadius = m_radius;
			float fHalfBoundingRadius = ItemDataManager.GetBoundingRadius(m_levelObj, m_side, m_radius);
			DrawCircle(fActualRadius, Color.blue);
			DrawCircle(fHalfBoundingRadius, Color.white);
			if (m_levelObj != ELevelObj.SlavesCage && 
				ItemDataManager.GetLevelObjType(m_levelObj) != ELevelObjType.Defense && 
				m_levelObj != ELevelObj.Castle)
			{
				if (m_levelObj == ELevelObj.MainCamp)
				{
				}
			}
		}
	}

#region
#endregion

#region Getters and Setters
#endregion
}
