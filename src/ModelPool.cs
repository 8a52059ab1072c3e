/*
 * Pools models built from one prefab: each new model gets its own instance, renamed to the
 * prefab's name and kept inactive until requested, and activation and release just toggle its
 * GameObject.
 */
using System;
using UnityEngine;

public class ModelPool : Pool<Model>
{
	protected World m_world;
	protected GameObject m_prfbObj;
	
	public ModelPool(World world, GameObject prfbObj, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_world = world;
		m_prfbObj = prfbObj;
	}

	public override Model AllocateNewDeactivated()
	{
		Model model = new Model();
		model.World = m_world;
		model.GameObject = (GameObject)UnityEngine.Object.Instantiate(m_prfbObj);
		model.GameObject.name = m_prfbObj.name;
		model.GameObject.active = false;
		return model;
	}

	public override void Activate(Model model)
	{
		model.GameObject.active = true;
	}

	public override void Deactivate(Model model)
	{
		model.GameObject.active = false;
	}
}
