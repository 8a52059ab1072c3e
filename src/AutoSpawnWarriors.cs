/*
 * Holds Inspector settings for spawning one warrior type and, in the editor, draws gizmos for
 * them: an icon chosen by the warrior's side and a line showing the spawn width. No spawning
 * happens in this class.
 */
using UnityEngine;

public class AutoSpawnWarriors : MonoBehaviour
{
	public EWarrior m_Warrior = EWarrior.Unknown;
	public float m_SpawnWidth = 1.0f; // dimensions of spawning area
	public float m_DelayBeforeSpawning = 0.5f;
	public float m_SpawnFrequency = 1.0f;
	public float m_SpawnDuration;
	public int m_Level = 1;
	public float m_ScaleMult = 1.0f;
	public float m_HealthMult = 1.0f;
	public float m_DamageMult = 1.0f;
	public Texture2D m_CustomSkinTexture;
	public Material m_customMaterial;

	private void OnDrawGizmos()
	{
		// draw icon
		ESide eWarriorSide = ItemDataManager.GetWarriorSide(m_Warrior);
		// Sides other than Order and Chaos get no icon.
		switch (eWarriorSide)
		{
			case ESide.Order:
				Gizmos.DrawIcon(transform.position, "OrderSpawnIcon.png");
				break;
			case ESide.Chaos:
				Gizmos.DrawIcon(transform.position, "ChaosSpawnIcon.png");
				break;
		}

		// draw spawn area size
		Vector3 v1 = transform.TransformPoint(0, 0, m_SpawnWidth/2);
		Vector3 v2 = transform.TransformPoint(0, 0, -m_SpawnWidth/2);
		Gizmos.DrawLine(v1, v2);
	}
}
