using Engine;

/// <summary>
/// Pools 2D sprites bound to one world.
/// </summary>
public class Sprite2DPool :  Pool<Sprite2D>
{
	/// <summary>
	/// Internal variables
	/// </summary>
	private readonly World m_world;
	
	public Sprite2DPool(World world, int nEstimatedMax) : base(nEstimatedMax)
	{
		m_world = world;
	}
	
	
	public override Sprite2D AllocateNewDeactivated()
	{
		Sprite2D sprite2D = new Sprite2D();
		
		sprite2D.World = m_world;
		
		return sprite2D;
	}
	
	public override void Activate(Sprite2D entity)
	{
		// Call the entity's version of this function, passing information that it's created w/ the pool needs
		entity.Activate(m_fScreenWidth, m_fScreenHeight);
	}
	
	public override void Deactivate(Sprite2D entity)
	{
		// Call the entity's version of this function, which should get it back to a state to be reused
		entity.Deactivate();
	}
}
