/// <summary>
/// Wraps a Sprite2DPool: Create requests a pooled sprite, Destroy nulls its ScreenArea before
/// releasing it, and AllocateMax forwards to the pool.
/// </summary>
public class WorldSprite2DManager
{
	private readonly Sprite2DPool m_entitiesPool;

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
		sprite.ScreenArea = null;
		m_entitiesPool.Release(sprite);
	}

	public void AllocateMax()
	{
		m_entitiesPool.AllocateMax();
	}
}
