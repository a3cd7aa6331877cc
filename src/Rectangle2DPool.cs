using Engine;
/// <summary>
/// Pools 2D rectangles bound to one world.
/// </summary>
public class Rectangle2DPool :  Pool<Rectangle2D>
{
	/// <summary>
	/// Internal variables
	/// </summary>
	private readonly World m_world;
	
	public Rectangle2DPool(World world, int nEstimatedMax) : base(nEstimatedMax)
	{
		m_world = world;
	}
	
	
	public override Rectangle2D AllocateNewDeactivated()
	{
		Rectangle2D rectangle2D = new Rectangle2D();
		
		rectangle2D.World = m_world;

		return rectangle2D;
	}
	
	public override void Activate(Rectangle2D entity)
	{
		// Call the entity's version of this function, passing information that it's created w/ the pool needs
		entity.Activate(m_fScreenWidth, m_fScreenHeight);
	}
	
	public override void Deactivate(Rectangle2D entity)
	{
		// Call the entity's version of this function, which should get it back to free for to be reused
		entity.Deactivate();
	}
}
