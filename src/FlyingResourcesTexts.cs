/*
 * Owns every flying resource text in a battle, taking instances from a pool and returning them
 * when they finish. Each Update first reclaims texts that finished on the previous frame, then
 * advances all active ones. The old-text list is shared with the pool, which is where finished
 * texts are queued.
 */
using System.Collections.Generic;


public class FlyingResourcesTexts
{
	protected Battle m_battle;
	protected FlyingResourcesTextPool m_pool;
	protected List<object> m_activeFlyingResourcesTextList;
	protected List<object> m_oldFlyingResourcesTextList;

	public FlyingResourcesTexts(Battle battle, int nEstimatedMax, int nDepth)
	{
		m_battle = battle;

		m_activeFlyingResourcesTextList = new List<object>(nEstimatedMax);
		m_oldFlyingResourcesTextList = new List<object>(nEstimatedMax);

		// This pool receives the same old list instance that RemoveOldFlyingResourcesText drains.
		m_pool = new FlyingResourcesTextPool(battle, battle.Game.World, m_oldFlyingResourcesTextList, nEstimatedMax, nDepth);
	}

	protected void RemoveOldFlyingResourcesText()
	{
		foreach (object obj in m_oldFlyingResourcesTextList)
		{
			FlyingResourcesText flyingResourceText = (FlyingResourcesText)obj;

			Destroy(flyingResourceText);
		}
		m_oldFlyingResourcesTextList.Clear();
	}

	public FlyingResourcesText Create()
	{
		// The returned text still needs a setup call before it shows anything.
		FlyingResourcesText flyingResourceText = m_pool.Request();
		m_activeFlyingResourcesTextList.Add(flyingResourceText);
		return flyingResourceText;
	}

	public void Destroy(FlyingResourcesText flyingResourceText)
	{
		m_activeFlyingResourcesTextList.Remove(flyingResourceText);
		m_pool.Release(flyingResourceText);
	}

	public void AllocateMax()
	{
		m_pool.AllocateMax();
	}

	public void Update(FixedPoint fDeltaTime)
	{
		// Reclaims texts that finished last frame before iterating, since removing from the active
		// list inside the foreach below would break enumeration.
		RemoveOldFlyingResourcesText();
		
		FixedPoint fAlphaMult = m_battle.Game.World.ActiveCamera.GUIAlphaMult;
		foreach (object obj in m_activeFlyingResourcesTextList)
		{
			FlyingResourcesText flyingResourceText = (FlyingResourcesText)obj;

			flyingResourceText.Update(fDeltaTime, fAlphaMult);
		}
	}
}
