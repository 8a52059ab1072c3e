/// <summary>
/// Two pools recycle 2D rectangles and sprites for one World. A new object is only bound to the
/// world; activation adds it to the world's renderable 2D list and deactivation removes it, so only
/// requested objects sit in that list.
/// </summary>
public class Rectangle2DPool : Pool<Rectangle2D>
{
	protected World m_world;
	
	public Rectangle2DPool(World world, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_world = world;
	}

	public override Rectangle2D AllocateNewDeactivated()
	{
		Rectangle2D rect = new Rectangle2D();
		rect.World = m_world;
		return rect;
	}

	public override void Activate(Rectangle2D entity)
	{
		m_world.AllRenderableEntities2DList.Add(entity);
	}

	public override void Deactivate(Rectangle2D entity)
	{
		m_world.AllRenderableEntities2DList.Remove(entity);
	}
}

public class Sprite2DPool : Pool<Sprite2D>
{
	protected World m_world;
	
	public Sprite2DPool(World world, int nEstimatedMax) : 
		base(nEstimatedMax)
	{
		m_world = world;
	}

	public override Sprite2D AllocateNewDeactivated()
	{
		Sprite2D sprite = new Sprite2D();
		sprite.World = m_world;
		return sprite;
	}

	public override void Activate(Sprite2D entity)
	{
		// Reset on every activation so a recycled sprite starts at unit scale rather than the
		// scale it had when released.
		entity.Scale = 1f;
		m_world.AllRenderableEntities2DList.Add(entity);
	}

	public override void Deactivate(Sprite2D entity)
	{
		m_world.AllRenderableEntities2DList.Remove(entity);
	}
}
