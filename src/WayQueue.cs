/// <summary>
/// Fixed-capacity array of waypoints; Enqueue is ignored after Finalise, and Clear rewinds the
/// position without clearing the entries.
/// </summary>
class WayQueue
{
	Waypoint[] m_WayQueue;
	uint m_NextPosition;
	uint m_ReadPosition;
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
		m_ReadPosition = 0;
		m_Finalised = false;
	}
	
	/// <summary>
	/// Returns the oldest waypoint not yet dequeued and advances the read position.
	/// </summary>
	public Waypoint Dequeue()
	{
		return m_WayQueue[m_ReadPosition++];
	}
}
