/*
 * Registers warriors in a master list, per-side lists, per-type lists, a 1-unit spatial grid and,
 * for sides other than the local one, the world's selectable list. List nodes are stored on each
 * model, so removal needs no search. Create instantiates the prefab for the type, then sets side
 * and scale from ItemDataManager and builds the soul. Destroy clears the soul, unregisters the
 * warrior and switches off its targeting. UpdateGrid must be called after warriors move so that
 * grid queries see current cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldWarriorsManager
{
    #region Classes

    /// <summary>
    /// Same role as LevelObjNodes: each node is removed in constant time and then set to null.
    /// </summary>
    public class WarriorNodes
    {
        public LinkedListNode<WarriorModel> MainListNode;
        public LinkedListNode<WarriorModel> BySideListNode;
        public LinkedListNode<WarriorModel> ByTypeListNode;
    }


    #endregion Classes
    
    private readonly World m_world;
    private readonly Battle m_battle;
    private readonly God m_god;
    private readonly SpaceGrid<WarriorModel> m_grid;
    
    private readonly LinkedList<WarriorModel> m_allWarriors = new LinkedList<WarriorModel>();
    private readonly Dictionary<ESide, LinkedList<WarriorModel>> m_allWarriorsBySide = new Dictionary<ESide, LinkedList<WarriorModel>>();
    private readonly Dictionary<EWarrior, LinkedList<WarriorModel>> m_allWarriorsByType = new Dictionary<EWarrior, LinkedList<WarriorModel>>();

    public WorldWarriorsManager(Battle battle)
    {
        m_world = battle.Game.World;
        m_battle = battle;
        m_god = battle.God;

        // the left overhang (bottom left) is from -37 to -55, right (top right) is 37 to 55
        // the bottom overhang (bottom left) is from -27 to -37, top (top right) is 27 to 38
        // cell size of 1.0 leaves remainder 0.3 and 0.5. Bottom block is 0.3 x 1.0
        //the bottom overhang is 27 to 37, that's 10 units divided by 1.0 gives 0.3 remainder
        //the left overhang is 37 to 55, that's 18.3. with 12 grids, remainder is 6.3/12 =0.525 
        m_grid = new SpaceGrid<WarriorModel>(-50, 50, -30, 30, 1.0f);

        // Initialize the dictionaries of lists
        foreach (ESide eSide in Enum.GetValues(typeof(ESide)))
        {
            m_allWarriorsBySide[eSide] = new LinkedList<WarriorModel>();
        }
        foreach (EWarrior eWarrior in Enum.GetValues(typeof(EWarrior)))
        {
            m_allWarriorsByType[eWarrior] = new LinkedList<WarriorModel>();
        }
    }

    #region Accessors
    public SpaceGrid<WarriorModel> Grid
    {
        get { return m_grid; }
    }
    public LinkedList<WarriorModel> All
    {
        get { return m_allWarriors; }
    }
    public LinkedList<WarriorModel> List(ESide eSide)
    {
        return m_allWarriorsBySide[eSide];
    }
    public LinkedList<WarriorModel> List(EWarrior eWarrior)
    {
        return m_allWarriorsByType[eWarrior];
    }
    #endregion

    #region Methods

    /// <summary>
    /// ChiefPaladin shares the Paladin prefab and SuperMutant the Mutant prefab; any other value
    /// returns null.
    /// </summary>
    protected GameObject GetWarriorPrefab(EWarrior eWarrior)
    {
        switch (eWarrior)
        {
            case EWarrior.Mercenary: return m_battle.m_prfbMercenary;
            case EWarrior.Knight: return m_battle.m_prfbKnight;
            case EWarrior.Paladin: return m_battle.m_prfbPaladin;
            case EWarrior.ChiefPaladin: return m_battle.m_prfbPaladin;
            case EWarrior.Goblin: return m_battle.m_prfbGoblin;
            case EWarrior.Orc: return m_battle.m_prfbOrc;
            case EWarrior.Mutant: return m_battle.m_prfbMutant;
            case EWarrior.SuperMutant: return m_battle.m_prfbMutant;
        }
        return null;
    }
	
	/// <summary>
	/// Re-buckets every registered warrior on each call, whether or not it moved.
	/// </summary>
	public void UpdateGrid()
	{	
        foreach (WarriorModel warriorModel in m_allWarriors)
        {
			m_grid.UpdateModelPosition(warriorModel);	
		}
	}
	
    protected void AddToAllLists(WarriorModel model)
    {
        // Add Warrior to appropriate lists
        model.WarriorNodes.MainListNode = m_allWarriors.AddLast(model);
        model.WarriorNodes.BySideListNode = m_allWarriorsBySide[model.Side].AddLast(model);
        model.WarriorNodes.ByTypeListNode = m_allWarriorsByType[model.Warrior].AddLast(model);

		//Can't select the agent
        if (model.Side != m_battle.Game.SharedState.Side)
        {
            model.SelectableNode = m_world.AllSelectables.AddLast(model);
        }
		
        m_grid.AddModel(model);
    }
	
	
	
    protected void RemoveFromAllLists(WarriorModel model)
    {
        // Remove Warrior from appropriate lists
        m_allWarriors.Remove(model.WarriorNodes.MainListNode);
        model.WarriorNodes.MainListNode = null;
        m_allWarriorsBySide[model.Side].Remove(model.WarriorNodes.BySideListNode);
        model.WarriorNodes.BySideListNode = null;
        m_allWarriorsByType[model.Warrior].Remove(model.WarriorNodes.ByTypeListNode);
        model.WarriorNodes.ByTypeListNode = null;
        if (model.SelectableNode != null)
        {
            m_world.AllSelectables.Remove(model.SelectableNode);
            model.SelectableNode = null;
        }

        // Visual and effective targeting are both switched off as the warrior leaves the lists.
        m_battle.TargetingManager.SetVisualTargeting(model, false);
        m_battle.TargetingManager.SetEffectiveTargeting(model, false);

        m_grid.RemoveModel(model);
    }

    /// <summary>
    /// Side comes from the warrior type, not from the prefab, and Scale comes from ItemDataManager.
    /// Side and Warrior must then stay fixed while the warrior is registered, because removal finds
    /// its lists by them.
    /// </summary>
    public WarriorModel Create(EWarrior eWarrior)
    {
        WarriorModel newModel = new WarriorModel();

        newModel.World = m_world;

        GameObject prfbObj = GetWarriorPrefab(eWarrior);

        newModel.GameObject = (GameObject)GameObject.Instantiate(prfbObj);
        newModel.Warrior = eWarrior;
        newModel.Side = ItemDataManager.GetWarriorSide(eWarrior);
        newModel.BoundingShape = new BoundingSphere(newModel);
        newModel.Scale = ItemDataManager.GetWarriorScale(eWarrior);
        newModel.TintColor = Color.white;
        newModel.Soul = new WarriorSoul(m_battle.Game, m_battle, newModel, m_god);
        newModel.CollisionEnabled = true;
        newModel.WarriorsAttackingCount = 0;
        AddToAllLists(newModel);
        return newModel;
    }

    /// <summary>
    /// The model must be registered, because after removal its nodes are null and LinkedList.Remove
    /// throws on a null node.
    /// </summary>
    public void Destroy(WarriorModel model)
    {
        model.Soul = null;
        RemoveFromAllLists(model);
        model.GameObject = null; //unity-specific
    }


    public WarriorModel FindNearestWarrior(FixedVector2 vPosition, ESide eSide)
    {
        return m_world.FindNearestModel<WarriorModel>(vPosition, List(eSide));
    }
    public WarriorModel FindNearestWarrior(FixedVector2 vPosition, EWarrior eWarrior)
    {
        return m_world.FindNearestModel<WarriorModel>(vPosition, List(eWarrior));
    }

    /// <summary>
    /// Reservoir sampling: the k-th alive, visible warrior in range replaces the selection with
    /// probability 1/k, so each of n warriors ends up chosen with probability 1/n without building
    /// a list. Example with three: the third wins with 1/3, and the second survives with 1/2 * 2/3
    /// = 1/3. Squared distances avoid a square root. One NetRandom draw is used per warrior in
    /// range.
    /// </summary>
    public WarriorModel FindAnyWarriorWithinRange(FixedVector2 vPosition, FixedPoint fRange, ESide eSide)
    {
        FixedPoint sqrRange = fRange * fRange;
        WarriorModel selectedWarrior = null;

        // temp var, for reservoir sampling optimisation
        int nCount = 0;
        foreach (WarriorModel model in List(eSide))
        {
			if(model.IsAlive && model.Visible){ 
	                FixedPoint sqrDist = ((FixedVector2) model.Position - vPosition).SqrMagnitude();

	                bool inRange = sqrDist <= sqrRange;
	                if (inRange)
	                {
	                    nCount++;
	                    int nRandomIndex = Global.NetRandom.Range(0, nCount, "WorldWarriorsManager(207).FindAnyWarriorWithinRange()");
	                    if (nRandomIndex == 0)
	                    {
	                        selectedWarrior = model;
	                    }
			}

            }

        }
        return selectedWarrior;
    }
	
    /// <summary>
    /// Order warriors count when x &gt; 0 and all others when x &lt; 0; only alive, visible
    /// warriors are checked.
    /// </summary>
    public bool HaveEnemyWarriorsInOurTerritory(ESide eEnemySide)
    {
		foreach (WarriorModel model in List(eEnemySide))
		{
			if(model.IsAlive && model.Visible){
				if(eEnemySide == ESide.Order ? model.Position.x > 0 : model.Position.x < 0){
					return true;
				}
			}
		}
		return false;
	}
    
    #endregion
}
