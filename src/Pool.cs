/*
 * Generic object pool. Request reuses the most recently released free item or allocates a new one,
 * calling Activate either way; Release calls Deactivate and returns the item to the free list.
 * Subclasses supply allocation and both hooks.
 */
using System.Collections.Generic;

public abstract class Pool<T> where T : class
{
	protected LinkedList<T> m_allFreeItems = new LinkedList<T>();
	protected int m_nCreatedItems = 0;
	protected int m_nEstimatedMax;
	
	public Pool(int nEstimatedMax)
	{
		m_nEstimatedMax = nEstimatedMax;
	}

	public abstract T AllocateNewDeactivated();
	public abstract void Activate(T item);
	public abstract void Deactivate(T item);
	
	protected void AddDeactivated(T item)
	{
		m_allFreeItems.AddLast(item);
	}
	
	public T Request()
	{
		T item = null;
		if (m_allFreeItems.Count > 0)
		{
			item = m_allFreeItems.Last.Value;
			m_allFreeItems.RemoveLast();
		}
		else
		{
			item = AllocateNewDeactivated();
			m_nCreatedItems++;
		}
		Activate(item);
		return item;
	}
	
	public void Release(T item)
	{
		Deactivate(item);
		m_allFreeItems.AddLast(item);
	}
	
	public void AllocateMax()
	{
		// Preallocated items go straight to the free list without Activate.
		while(m_allFreeItems.Count < m_nEstimatedMax)
		{
			AddDeactivated(AllocateNewDeactivated());
		}
	}
}
