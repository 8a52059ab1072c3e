/*
 * Holds one ModelPool per prefab, keyed by the hash of the prefab's name. Create and Destroy look
 * pools up by name, so a pooled object's GameObject name must hash the same as its prefab's.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldModelManager
{
	protected World m_world;
	protected Dictionary<int, ModelPool> m_allPools = new Dictionary<int, ModelPool>();

	public WorldModelManager(World world)
	{
		m_world = world;
	}

	public void InitPool(GameObject prfbObj, int nEstimatedMax)
	{
		ModelPool entPool = new ModelPool(m_world, prfbObj, nEstimatedMax);
		int nPrefabId = prfbObj.name.GetHashCode();
		// Dictionary.Add throws when a second prefab's name hash is already present.
		m_allPools.Add(nPrefabId, entPool);
	}

	public Model Create(GameObject prfbObj)
	{
		int nPrefabId = prfbObj.name.GetHashCode();
		return m_allPools[nPrefabId].Request();
	}

	public void Destroy(Model model)
	{
		int nPrefabId = model.GameObject.name.GetHashCode();
		m_allPools[nPrefabId].Release(model);
	}

	public void AllocateMax()
	{
		foreach (ModelPool modelPool in m_allPools.Values)
		{
			modelPool.AllocateMax();
		}
	}
}
