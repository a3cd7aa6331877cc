/// <summary>
/// Wraps a Rectangle2DPool: Create requests a pooled rectangle, Destroy clears its screen area
/// before releasing it, and AllocateMax forwards to the pool.
/// </summary>
public class WorldRectangle2DManager
{
	private readonly Rectangle2DPool m_entitiesPool;

	public WorldRectangle2DManager(World world, int nEstimatedMax)
	{
		m_entitiesPool = new Rectangle2DPool(world, nEstimatedMax);
	}

	public Rectangle2D Create()
	{
		return m_entitiesPool.Request();
	}

	public void Destroy( Rectangle2D rectangle )
	{
		rectangle.ScreenArea = null;
		m_entitiesPool.Release( rectangle );
	}

	public void AllocateMax()
	{
		m_entitiesPool.AllocateMax();
	}
}
