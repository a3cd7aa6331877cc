using Engine;
/// <summary>
/// Pools text objects bound to one world.
/// </summary>
public class TextPool :  Pool<Text>
{
	/// <summary>
	/// Internal variables
	/// </summary>
	private readonly World m_world;

	
	public TextPool(World world, int nEstimatedMax) : base(nEstimatedMax)
	{
		m_world = world;
	}
	
	
	public override Text AllocateNewDeactivated()
	{
		Text text = new Text();
		
		text.World = m_world;
		
		return text;
	}
	
	public override void Activate(Text entity)
	{
		// Call the entity's version of this function, passing information that it's created w/ the pool needs
		entity.Activate(m_fScreenWidth, m_fScreenHeight);

		// Clears any text left over from the last use, so a reused Text starts empty.
		entity.Value = string.Empty;
	}
	
	public override void Deactivate(Text entity)
	{
		// Call the entity's version of this function, which should get it back to free for to be reused
		entity.Deactivate();
	}
}
