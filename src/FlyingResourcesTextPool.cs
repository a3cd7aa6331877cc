/*
 * Pools FlyingResourcesText objects, handing each newly allocated one the battle, world, shared
 * old-text list and depth passed to the constructor. Activation does nothing, and release calls
 * the text's own Deactivate before the base pool returns it to the free list.
 */
using System.Collections.Generic;

public class FlyingResourcesTextPool :  Pool<FlyingResourcesText>
{
	/// <summary>
	/// Internal variables
	/// </summary>
	private readonly Battle m_battle;
	private readonly World m_world;
	private readonly List<object> m_oldFlyingResourcesTextList;
	private readonly int m_nDepth;

	
	public FlyingResourcesTextPool(Battle battle, World world, List<object> oldFlyingResourcesTextList, int nEstimatedMax, int nDepth) 
        : base(nEstimatedMax)
	{
		m_battle = battle;
		m_world = world;
		m_oldFlyingResourcesTextList = oldFlyingResourcesTextList;
		m_nDepth = nDepth;
	}
	
	
	/// <summary>
	/// All instances from one pool hold the same list reference, so they share one
	/// OldFlyingResourcesTextList.
	/// </summary>
	public override FlyingResourcesText AllocateNewDeactivated()
	{
		FlyingResourcesText flyingResourcesText = new FlyingResourcesText();
		
		flyingResourcesText.Battle = m_battle;
		flyingResourcesText.World = m_world;
		flyingResourcesText.OldFlyingResourcesTextList = m_oldFlyingResourcesTextList;
		flyingResourcesText.Depth = m_nDepth;
		
		return flyingResourcesText;
	}
	
	public override void Activate(FlyingResourcesText flyingResourcesText)
	{
	}
	
	public override void Deactivate(FlyingResourcesText flyingResourcesText)
	{
		// Call the entity's version of this function, which should get it back to free for to be reused
		flyingResourcesText.Deactivate();
	}
}
