/*
 * Pools Text entities for one World: activation adds a text to the renderable 2D list and resets
 * its value to empty and its colour to white, and release removes it from that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextPool : Pool<Text>
{
	protected World m_world;
	
	public TextPool(World world, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_world = world;
	}

	public override Text AllocateNewDeactivated()
	{
		Text txt = new Text();
		txt.World = m_world;
		return txt;
	}

	public override void Activate(Text entity)
	{
		m_world.AllRenderableEntities2DList.Add(entity);
		entity.Value = string.Empty;
		entity.Colour = Color.white;
	}

	public override void Deactivate(Text entity)
	{
		m_world.AllRenderableEntities2DList.Remove(entity);
	}
}
