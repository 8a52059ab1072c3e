/*
 * Hands out Text objects from one TextPool and returns them to it, clearing ScreenArea before each
 * release.
 */
using UnityEngine;

public class WorldTextManager
{
	protected TextPool m_entitiesPool;

	public WorldTextManager(World world, int nEstimatedMax)
	{
		m_entitiesPool = new TextPool(world, nEstimatedMax);
	}

	public Text Create()
	{
		return m_entitiesPool.Request();
	}

	public void Destroy(Text text)
	{
		text.ScreenArea = null;
		m_entitiesPool.Release(text);
	}
	
	public void AllocateMax()
	{
		m_entitiesPool.AllocateMax();
	}
}
