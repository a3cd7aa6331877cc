using Engine;
using UnityEngine;

/// <summary>
/// Pools models made from one prefab, kept inactive while free.
/// </summary>
public class ModelPool :  Pool<Model>
{
	/// <summary>
	/// Internal variables
	/// </summary>
	private readonly World m_world;
	private readonly GameObject m_prfbObj;

	
	public ModelPool(World world, GameObject prfbObj, int nEstimatedMax) : base(nEstimatedMax)
	{
		m_world = world;
		m_prfbObj = prfbObj;
	}
	
	
	public override Model AllocateNewDeactivated()
	{
		Model model = new Model();
		
		model.World = m_world;

		// Make a new game object & set its parent
		model.GameObject = (GameObject)Object.Instantiate(m_prfbObj);
		// Keeps the prefab name instead of the "(Clone)" suffix Unity adds.
		model.GameObject.name = m_prfbObj.name;
		
		// Initially it's not active
		model.GameObject.SetActive(false);

		return model;
	}
	
	public override void Activate(Model model)
	{
		model.GameObject.SetActive(true);
	}
	
	public override void Deactivate(Model model)
	{
		// Deactivate the model indefinitely, until Request() is called
		model.GameObject.SetActive(false);
	}
}
