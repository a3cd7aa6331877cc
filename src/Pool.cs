using System.Collections.Generic;

/// <summary>
/// Provides a generic way of managing pooled objects
/// </summary>
public abstract class Pool<T> where T : class
{
	protected LinkedList<T> m_allFreeItems = new LinkedList<T>();
	protected int m_nCreatedItems = 0;	// The total created so far
	protected int m_nEstimatedMax;		// Max number to create at first
	protected FixedPoint m_fScreenWidth;
	protected FixedPoint m_fScreenHeight;
	
	
	/// <summary>
	/// The child class must implement a factory method which generates new, deactivated copies of the pooled object
	/// </summary>
	public abstract T AllocateNewDeactivated();
	public abstract void Activate(T item);
	
	public abstract void Deactivate(T item);
	
	public Pool(int nEstimatedMax)
	{
		m_nEstimatedMax = nEstimatedMax;
		// Screen size is read once here and passed to items on each activation.
		m_fScreenWidth = Stage.ScreenWidth;
		m_fScreenHeight = Stage.ScreenHeight;
	}

	protected void AddDeactivated(T item)
	{
		m_allFreeItems.AddLast(item);
	}
	
	/// <summary>
	/// Request an item from the pool. Will return deactivated when the caller is finished
	/// </summary>
	public T Request()
	{
		T t = null;
		if (m_allFreeItems.Count > 0)
		{
			// Takes the most recently freed item.
			t = m_allFreeItems.Last.Value;

			// Take it out of the free LL
			m_allFreeItems.RemoveLast();
		}
		else
		{
			t = AllocateNewDeactivated();
			// Counts only items made on demand; AllocateMax does not add to this count.
			m_nCreatedItems++;
		}
		
		// Activate it
		Activate(t);
		return t;
	}
	
	/// <summary>
	/// Handles deactivation of the entity, and returning it to our free list
	/// </summary>
	public void Release(T item)
	{
		Deactivate(item);
		// Deactivate runs before the item goes back on the free list, so every free item is
		// inactive.
		m_allFreeItems.AddLast(item);
	}

	/// <summary>
	/// Allocates enough entities, that there will be a high chance of it never needing to allocate more
	/// Useful if don't want to, e.g. activate the sprite right now, but want this process to be performed prior to starting a moment of great performance burden
	/// </summary>
	public void AllocateMax()
	{
		// Fills only the free list; with items out on request, the total made can go past the
		// estimate.
		while (m_allFreeItems.Count < m_nEstimatedMax)
		{
			AddDeactivated(AllocateNewDeactivated());
		}
	}
}
