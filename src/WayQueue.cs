/// <summary>
/// Fixed-capacity array of waypoints; Enqueue is ignored after Finalise, and Clear rewinds the
/// position without clearing the entries.
/// </summary>
class WayQueue
{
	Waypoint[] m_WayQueue;
	uint m_NextPosition;
	bool m_Finalised;
	public WayQueue()
	{
        // With zero capacity, any Enqueue goes past the end of the array and throws.
        m_WayQueue = new Waypoint[0];
	}
	
	public WayQueue(uint size)
	{
		m_WayQueue = new Waypoint[size];
	}
	
	public void Enqueue(Waypoint wp)
	{
		if( m_Finalised )
			return;
		
		m_WayQueue[m_NextPosition] = wp;
		m_NextPosition ++;
		
	}
	
	public void Finalise()
	{
		m_Finalised = true;
	}
	
	public void Clear()
	{
		m_NextPosition = 0;
		m_Finalised = false;
	}
	
	/// <summary>
	/// Returns the slot at the write position without advancing, so this is the slot after the last
	/// one enqueued.
	/// </summary>
	public Waypoint Dequeue()
	{
		return m_WayQueue[m_NextPosition];
	}
}
