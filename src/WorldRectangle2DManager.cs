/// <summary>
/// Wraps a Rectangle2DPool sized by an estimated maximum. Destroy clears ScreenArea before
/// releasing, so a rectangle taken again from the pool starts with none.
/// </summary>
public class WorldRectangle2DManager
{
	protected Rectangle2DPool m_entitiesPool;

	public WorldRectangle2DManager(World world, int nEstimatedMax)
	{
		m_entitiesPool = new Rectangle2DPool(world, nEstimatedMax);
	}
	
	public Rectangle2D Create()
	{
		return m_entitiesPool.Request();		
	}
	
	public void Destroy(Rectangle2D rectangle)
	{
		rectangle.ScreenArea = null;
		m_entitiesPool.Release(rectangle);
	}

	public void AllocateMax()
	{
		m_entitiesPool.AllocateMax();
	}

}
