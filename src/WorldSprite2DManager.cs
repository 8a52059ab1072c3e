/*
 * Hands out pooled Sprite2D objects from a pool sized by an estimated maximum, and returns them to
 * that pool.
 */
using UnityEngine;

public class WorldSprite2DManager
{
	protected Sprite2DPool m_entitiesPool;

	public WorldSprite2DManager(World world, int nEstimatedMax)
	{
		m_entitiesPool = new Sprite2DPool(world, nEstimatedMax);
	}
	
	public Sprite2D Create()
	{
		return m_entitiesPool.Request();		
	}
	
	public void Destroy(Sprite2D sprite)
	{
		// Cleared so a sprite reused from the pool carries no leftover screen area.
		sprite.ScreenArea = null;
		m_entitiesPool.Release(sprite);
	}
	
	public void AllocateMax()
	{
		m_entitiesPool.AllocateMax();
	}
}
