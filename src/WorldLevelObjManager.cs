/*
 * Registers every level object of a battle, buildings and building places, in a master list, one
 * list per side, one list per type, a spatial grid and the world's selectable list. Each model
 * stores its list nodes, so it can be removed without a search. Create builds the model and its
 * soul, then registers it through Activate; Destroy deactivates and unregisters it.
 * RecalculateAllAITowerValues writes a 0–1 AITowerValue onto each object, and
 * FindNiceBuildingPlaceFor later uses it as a weight. Target and upgrade choices draw through
 * Global.NetRandom.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldLevelObjManager
{
    #region Internal classes

    /// <summary>
    /// Nodes the model occupies in the three manager lists; RemoveFromAllLists passes them to
    /// LinkedList.Remove for constant-time removal and then nulls them.
    /// </summary>
    public class LevelObjNodes
    {
        public LinkedListNode<LevelObjModel> MainListNode;
        public LinkedListNode<LevelObjModel> BySideListNode;
        public LinkedListNode<LevelObjModel> ByTypeListNode;
    }

    /// <summary>
    /// Scratch record for one pass of RecalculateFactionAITowerValues; the seeding constructor
    /// builds the running minimum (FixedPoint.MaxValue) and maximum (0) trackers.
    /// </summary>
    protected class AITowerValueData
    {
        /// <summary>
        /// Sum of squared distances to every friendly object of the side, the object itself
        /// included with a zero term.
        /// </summary>
        public FixedPoint DistanceToFriendlyBuildings;
        public FixedPoint DistanceToEnemyBuildings;
        public FixedPoint DistanceToMainBuilding;

        public AITowerValueData()
        {

        }
        public AITowerValueData(FixedPoint defaultValues)
        {
            DistanceToFriendlyBuildings = defaultValues;
            DistanceToEnemyBuildings = defaultValues;
            DistanceToMainBuilding = defaultValues;
        }
    }

    /// <summary>
    /// Built by ChooseTargetBuilding: Health is HealthNow/HealthMax, and Distance starts as the raw
    /// distance to the warrior until CalculateAttackValue overwrites it with a 0–1 value.
    /// </summary>
    protected class TargetBuildingData
    {
        public LevelObjModel BuildingModel;
        public FixedPoint Health;
        public FixedPoint Distance;
        public float AttackValue;
        public bool Priority;

        public TargetBuildingData()
        {

        }

        /// <summary>
        /// Scores 5 - 2.5*health - 1.5*normalised distance, so values run from 1 (full health,
        /// farthest) to 5 (no health, nearest). Example: health 0.5 and distance 0.2 give 5 - 1.25
        /// - 0.3 = 3.45, and with two attackers that becomes 3.45 / 4 = 0.8625. Distance is
        /// overwritten in place, so call this once per record.
        /// </summary>
        public float CalculateAttackValue(FixedPoint fMinDistance, FixedPoint fMaxDistance)
        {
            Distance = MathFixed.InverseLerp(fMinDistance, fMaxDistance, Distance);
            AttackValue = (5 - Health * 2.5f - Distance * 1.5f).ToFloat();

            // Fear takes precedence: a feared building is scaled by the Fear effect and never gets
            // the priority boost, even when Priority is set.
            if (BuildingModel.Soul.Enchantment == EEnchantment.Fear)
            {
                AttackValue *= BuildingModel.Soul.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Fear, Global.Consts.Battle.Enchantments.Effect.Fear).ToFloat();
            }
            else if (Priority)
            {
                // The 1e8 factor lets a prioritised target win the later weighted draw in all but
                // negligible cases.
                AttackValue *= 100000000.0f;
            }
            
            // A building with three attackers keeps one eighth of its score, which spreads
            // warriors across targets.
            AttackValue /= Mathf.Pow(2.0f, BuildingModel.WarriorsAttackingCount);
            
            return AttackValue;
        }
    }

    #endregion Internal classes
    
    private readonly World m_world;
    private readonly Battle m_battle;
    private readonly SpaceGrid<LevelObjModel> m_grid;

    private readonly LinkedList<LevelObjModel> m_allLevelObjList = new LinkedList<LevelObjModel>();
    private readonly Dictionary<ESide, LinkedList<LevelObjModel>> m_allLevelObjBySide = new Dictionary<ESide, LinkedList<LevelObjModel>>();
    private readonly Dictionary<ELevelObj, LinkedList<LevelObjModel>> m_allLevelObjByType = new Dictionary<ELevelObj, LinkedList<LevelObjModel>>();
    
    public WorldLevelObjManager(Battle battle)
    {
        m_world = battle.Game.World;
        m_battle = battle;
        m_grid = new SpaceGrid<LevelObjModel>(-50, 50, -30, 30, 4f);

        // Initialize the dictionaries of lists
        foreach (ESide eSide in Enum.GetValues(typeof(ESide)))
        {
            // A list is created for every enum value up front, so List(side) and List(type) never
            // miss a key.
            m_allLevelObjBySide[eSide] = new LinkedList<LevelObjModel>();
        }
        foreach (ELevelObj eLevelObj in Enum.GetValues(typeof(ELevelObj)))
        {
            m_allLevelObjByType[eLevelObj] = new LinkedList<LevelObjModel>();
        }
    }

    #region Accessors
    public SpaceGrid<LevelObjModel> Grid
    {
        get { return m_grid; }
    }
    /// <summary>
    /// These return the manager's own lists; adding or removing through them bypasses the stored
    /// nodes and the grid.
    /// </summary>
    public LinkedList<LevelObjModel> ListAll
    {
        get { return m_allLevelObjList; }
    }
    public LinkedList<LevelObjModel> List(ESide eSide)
    {
        return m_allLevelObjBySide[eSide];
    }
    public LinkedList<LevelObjModel> List(ELevelObj eLevelObj)
    {
        return m_allLevelObjByType[eLevelObj];
    }
    #endregion

    #region Methods

    /// <summary>
    /// The prefab must carry a LevelObjData component, because its fields are read directly; the
    /// instance's own component is then overwritten from it by CopyFromTo. Building places get a
    /// BoundingCircle and all other types a BoundingSphere.
    /// </summary>
    public LevelObjModel Create(GameObject prfbObj)
    {
        LevelObjModel newModel = new LevelObjModel();

        newModel.GameObject = (GameObject)GameObject.Instantiate(prfbObj);
        newModel.GameObject.transform.localScale = prfbObj.transform.localScale;

        LevelObjData prefabData = prfbObj.GetComponent<LevelObjData>();
        
        newModel.LevelObj = prefabData.m_levelObj;
        newModel.Side = prefabData.m_side;
        newModel.Radius = prefabData.m_radius;
        newModel.Destructable = prefabData.m_destructable;

        newModel.Height = m_battle.ItemManager.GetLevelObjHeight(newModel.LevelObj);
		if (newModel.LevelObj == ELevelObj.BuildingPlace) {
			newModel.BoundingShape = new BoundingCircle(newModel);
		}
		else {
			newModel.BoundingShape = new BoundingSphere(newModel);
		}
        newModel.CollisionEnabled = true;

        LevelObjData modelData = newModel.GameObject.GetComponent<LevelObjData>();
        LevelObjData.CopyFromTo(prefabData, modelData);


        newModel.Soul = new LevelObjSoul(m_battle.Game, m_battle, newModel, m_battle.God);
        
        // Add LevelObj to appropriate lists
        Activate(newModel);

        return newModel;
    }

    /// <summary>
    /// Side and LevelObj must not change while the model is registered, because RemoveFromAllLists
    /// finds the side and type lists by those values. Every level object becomes selectable.
    /// </summary>
    protected void AddToAllLists(LevelObjModel model)
    {
        // Add LevelObj to appropriate lists
        model.LevelObjNodes.MainListNode = m_allLevelObjList.AddLast(model);
        model.LevelObjNodes.BySideListNode = m_allLevelObjBySide[model.Side].AddLast(model);
        model.LevelObjNodes.ByTypeListNode = m_allLevelObjByType[model.LevelObj].AddLast(model);
        model.SelectableNode = m_world.AllSelectables.AddLast(model);
        m_grid.AddModel(model);
    }
    protected void RemoveFromAllLists(LevelObjModel model)
    {
        // Remove LevelObj from appropriate lists
        m_allLevelObjList.Remove(model.LevelObjNodes.MainListNode);
        model.LevelObjNodes.MainListNode = null;
        m_allLevelObjBySide[model.Side].Remove(model.LevelObjNodes.BySideListNode);
        model.LevelObjNodes.BySideListNode = null;
        m_allLevelObjByType[model.LevelObj].Remove(model.LevelObjNodes.ByTypeListNode);
        model.LevelObjNodes.ByTypeListNode = null;
        if (model.SelectableNode != null)
        {
            m_world.AllSelectables.Remove(model.SelectableNode);
            model.SelectableNode = null;
        }
        m_grid.RemoveModel(model);
    }

    /// <summary>
    /// Sets scale 1, white tint and zero attackers before the model enters the lists and grid.
    /// </summary>
    protected void Activate(LevelObjModel model)
    {
        model.GameObject.SetActive(true);
        model.Scale = 1;
        model.TintColor = Color.white;
		model.WarriorsAttackingCount = 0;
        AddToAllLists(model);
    }
    /// <summary>
    /// The model must be registered: after removal its nodes are null, and LinkedList.Remove throws
    /// on a null node.
    /// </summary>
    public void Destroy(LevelObjModel model)
    {
        model.Soul = null;
        model.GameObject.SetActive(false);
        RemoveFromAllLists(model);
    }
    
    /// <summary>
    /// Earliest registered object of the type, whatever its side or alive state, or null when there
    /// are none.
    /// </summary>
    public LevelObjModel FindFirstLevelObj(ELevelObj eBuilding)
    {
        LevelObjModel building = List(eBuilding).Count > 0 ? List(eBuilding).First.Value : null;
        return building;
    }

    /// <summary>
    /// Castle and MainCamp may level up to the global LevelCap, other types only to the side's
    /// tier. One alive object of the side below that cap is drawn uniformly, or null is returned.
    /// </summary>
    public LevelObjModel FindRandomLevelObjForUpgrading(ELevelObj eNeededLevelObj, ESide eSide) {
        int tier = (eNeededLevelObj == ELevelObj.Castle || eNeededLevelObj == ELevelObj.MainCamp)
            ? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap
            : m_battle.GetTier(eSide);

        List<LevelObjModel> levelObjLevelList = new List<LevelObjModel>();
        foreach (LevelObjModel levelObjModel in List(eNeededLevelObj)) {
            if (levelObjModel.IsAlive && levelObjModel.Side == eSide && levelObjModel.Soul.Level < tier) {
                levelObjLevelList.Add(levelObjModel);
            }
        }
        if(levelObjLevelList.Count > 0){
            LevelObjModel upgradedLevelObj = levelObjLevelList[Global.NetRandom.Range(0, levelObjLevelList.Count, "WorldLevelObjManager(173).FindRandomLevelObjForUpgrading()")];
            return upgradedLevelObj;
        }
        else {
            return null;
        }

    }

    public void RecalculateAllAITowerValues()
    {
        // Castle is Order's main building and MainCamp is Chaos's; if either is missing, the
        // existing AITowerValues stay unchanged.
        LevelObjModel orderMainBuilding = FindFirstLevelObj(ELevelObj.Castle);
        LevelObjModel chaosMainBuilding = FindFirstLevelObj(ELevelObj.MainCamp);
        if (orderMainBuilding == null || chaosMainBuilding == null)
        {
            return;
        }

        RecalculateFactionAITowerValues(orderMainBuilding, List(ESide.Order), List(ESide.Chaos));
        RecalculateFactionAITowerValues(chaosMainBuilding, List(ESide.Chaos), List(ESide.Order));
    }

    /// <summary>
    /// The first pass gathers, for each object, the squared distance to the main building and the
    /// summed squared distances to all friendly and all enemy objects, tracking each metric's min
    /// and max; this pass is quadratic in the side's size. The second pass normalises the metrics,
    /// weights them 0.1, 0.1 and 0.8, so that closeness to the enemy dominates, then clamps and
    /// cubes the result. The third pass remaps the values so the side's lowest becomes 0 and its
    /// highest 1.
    /// </summary>
    protected void RecalculateFactionAITowerValues(LevelObjModel mainBuilding,
        LinkedList<LevelObjModel> friendlyLevelObjList,
        LinkedList<LevelObjModel> enemyLevelObjList)
    {
        // Gathering needed values
        Dictionary<LevelObjModel, AITowerValueData> buildingValueDataDict = new Dictionary<LevelObjModel, AITowerValueData>(friendlyLevelObjList.Count);
        AITowerValueData minValueData = new AITowerValueData(FixedPoint.MaxValue);
        AITowerValueData maxValueData = new AITowerValueData(0);
        foreach (LevelObjModel buildingModel in friendlyLevelObjList)
        {
            AITowerValueData newData = new AITowerValueData();
            buildingValueDataDict.Add(buildingModel, newData);

            // Gathering distances to main building
            newData.DistanceToMainBuilding = (mainBuilding.Position - buildingModel.Position).SqrMagnitude();
            minValueData.DistanceToMainBuilding = MathFixed.Min(newData.DistanceToMainBuilding, minValueData.DistanceToMainBuilding);
            maxValueData.DistanceToMainBuilding = MathFixed.Max(newData.DistanceToMainBuilding, maxValueData.DistanceToMainBuilding);
            // Gathering distances to other friendly buildings
            foreach (LevelObjModel distBuildingModel in friendlyLevelObjList)
            {
                FixedPoint distanceTemp = (buildingModel.Position - distBuildingModel.Position).SqrMagnitude();
                newData.DistanceToFriendlyBuildings += distanceTemp;
            }
            minValueData.DistanceToFriendlyBuildings = MathFixed.Min(newData.DistanceToFriendlyBuildings, minValueData.DistanceToFriendlyBuildings);
            maxValueData.DistanceToFriendlyBuildings = MathFixed.Max(newData.DistanceToFriendlyBuildings, maxValueData.DistanceToFriendlyBuildings);
            // Gathering distances to enemy buildings
            foreach (LevelObjModel distBuildingModel in enemyLevelObjList)
            {
                FixedPoint distanceTemp = (buildingModel.Position - distBuildingModel.Position).SqrMagnitude();
                newData.DistanceToEnemyBuildings += distanceTemp;
            }
            minValueData.DistanceToEnemyBuildings = MathFixed.Min(newData.DistanceToEnemyBuildings, minValueData.DistanceToEnemyBuildings);
            maxValueData.DistanceToEnemyBuildings = MathFixed.Max(newData.DistanceToEnemyBuildings, maxValueData.DistanceToEnemyBuildings);
        }


        // Applying built values
        FixedPoint minTowerValue = FixedPoint.MaxValue;
        FixedPoint maxTowerValue = 0;
        foreach (LevelObjModel buildingModel in friendlyLevelObjList)
        {
            AITowerValueData data = buildingValueDataDict[buildingModel];
            // Example: an object at 0.5 on both friendly metrics and nearest to the enemy (0)
            // scores 0.1*0.5 + 0.1*0.5 + 0.8*1 = 0.9, cubed to 0.729. The same object farthest
            // from the enemy scores 0.1, cubed to 0.001.
            FixedPoint distToMBRemaped = MathFixed.InverseLerp(minValueData.DistanceToMainBuilding, maxValueData.DistanceToMainBuilding, data.DistanceToMainBuilding);
            FixedPoint distToFBRemaped = MathFixed.InverseLerp(minValueData.DistanceToFriendlyBuildings, maxValueData.DistanceToFriendlyBuildings, data.DistanceToFriendlyBuildings);
            FixedPoint distToEBRemaped = MathFixed.InverseLerp(minValueData.DistanceToEnemyBuildings, maxValueData.DistanceToEnemyBuildings, data.DistanceToEnemyBuildings);

            // Killer formula
            buildingModel.AITowerValue = MathFixed.Clamp01(0.1f * (1 - distToMBRemaped) + 0.1f * (1 - distToFBRemaped) + 0.8f * (1 - distToEBRemaped));
            // Make it exponential, to make distribution of warriors more clear (~50% of warriors go to 90% AITowerValue buildings., the rest going to the others 10%
            buildingModel.AITowerValue = MathFixed.Pow(buildingModel.AITowerValue, (FixedPoint)3);

            // Finding minimum value of all buildings
            minTowerValue = MathFixed.Min(buildingModel.AITowerValue, minTowerValue);
            maxTowerValue = MathFixed.Max(buildingModel.AITowerValue, maxTowerValue);
        }

        // Remapping of data into 0-1 range
        foreach (LevelObjModel buildingModel in friendlyLevelObjList)
        {
            // Re-mapping
            buildingModel.AITowerValue = MathFixed.InverseLerp(minTowerValue, maxTowerValue, buildingModel.AITowerValue);
        }
    }

    /// <summary>
    /// Weighted pick among the side's building places. A defence weights each place by its
    /// AITowerValue, and any other type weights it by 1 - AITowerValue. The summed weights are
    /// scaled by one NetRandom draw, and the weights are then subtracted in list order until the
    /// remainder reaches 0. Example: weights 0.2, 0.5 and 0.3 with a draw of 0.6 give 0.4, then
    /// -0.1, which selects the second place. If the side has no places, the result is null; if
    /// every weight is 0, the first place is returned.
    /// </summary>
    public LevelObjModel FindNiceBuildingPlaceFor(ELevelObj eBuilding, ESide eSide)
    {
        ELevelObjType buildingType = ItemDataManager.GetLevelObjType(eBuilding);
        if (buildingType == ELevelObjType.Unknown)
        {
            return null;
        }

        bool isTypeDefense = buildingType == ELevelObjType.Defense;

        FixedPoint random = 0;
        List<LevelObjModel> niceLevelObjList = new List<LevelObjModel>();
        foreach (LevelObjModel buildingSiteModel in List(ELevelObj.BuildingPlace))
        {
            if (buildingSiteModel.Side == eSide)
            {
                niceLevelObjList.Add(buildingSiteModel);
                random += !isTypeDefense ? 1 - buildingSiteModel.AITowerValue : buildingSiteModel.AITowerValue;
            }
        }

        // Multiplying by random value
        random *= Global.NetRandom.GetValue("WorldLevelObjManager(292).FindNiceBuildingPlaceFor()");

        // Now we need to track from random value down to find our target level obj
        foreach (LevelObjModel buildingSiteModel in niceLevelObjList)
        {
            random -= !isTypeDefense ? 1 - buildingSiteModel.AITowerValue : buildingSiteModel.AITowerValue;
            if (random <= 0)
            {
                return buildingSiteModel;
            }
        }

        // If everything goes wrong, then just return nothing
        return null;
    }

    /// <summary>
    /// The first matching object seeds the search, and later ones replace it only when
    /// IsPos1CloserToTargetPos reports them closer. Alive state is not checked, and the result is
    /// null when no object matches.
    /// </summary>
    public LevelObjModel FindNearestLevelObjToPos(FixedVector2 vPosition, ELevelObj eNeededLevelObj, ESide eSide)
    {
        LevelObjModel nearestModel = null;

        foreach (LevelObjModel model in List(eNeededLevelObj))
        {
            if (model.Side == eSide)
            {
                if (nearestModel == null)
                {
                    nearestModel = model;
                    continue;
                }

                if (Global.Math.IsPos1CloserToTargetPos(model.Position, nearestModel.Position, vPosition))
                {
                    nearestModel = model;
                }
            }
        }
        return nearestModel;
    }
	
	public LevelObjModel FindAnyNearestLevelObjToPos (FixedVector2 vPosition, ESide eSide) {
		LevelObjModel nearestModel = null;

		foreach (LevelObjModel model in List(eSide)) {
            if (nearestModel == null)
            {
                nearestModel = model;
                continue;
            }

            if (Global.Math.IsPos1CloserToTargetPos(model.Position, nearestModel.Position, vPosition))
            {
                nearestModel = model;
            }
		}
		return nearestModel;
	}
	
	/// <summary>
	/// Keeps the two objects of the side nearest to vPosition, skipping any sitting exactly on it,
	/// and returns the centroid of the three points. Example: vPosition (0,0,0) with (3,0,0) and
	/// (0,6,0) gives (1,2,0). With fewer than two usable objects, vPosition is returned unchanged.
	/// </summary>
	public FixedVector3 FindPosBetweenTargetAndNearestObjs (FixedVector3 vPosition, ESide eSide){

		LevelObjModel nearestModel = null;
		LevelObjModel nextToNearestModel = null;

		if (this.List(eSide).Count > 1) {
			
			foreach (LevelObjModel model in this.List(eSide)) {
				if(model.Position != vPosition){
					if (nearestModel == null) {
						nearestModel = model;
						continue;
					}
					if (nextToNearestModel == null){
						// Orders the first two candidates, so nearestModel always holds the closer
						// one.
						if(Global.Math.IsPos1CloserToTargetPos(nearestModel.Position, model.Position, vPosition)){
							nextToNearestModel = model;
						}
						else{
							nextToNearestModel = nearestModel;
							nearestModel = model;						
						}
						continue;
					}
					
					// A new closest object pushes the previous closest to second place; otherwise
					// the new object may still replace the second.
					if (Global.Math.IsPos1CloserToTargetPos(model.Position, nearestModel.Position, vPosition)) {
						nextToNearestModel = nearestModel;
						nearestModel = model;
					}
					else if (Global.Math.IsPos1CloserToTargetPos(model.Position, nextToNearestModel.Position, vPosition)) {
						nextToNearestModel = model;
					}
				}
			}
			if (nextToNearestModel == null) {
				return vPosition;
			}
			return ((vPosition + nearestModel.Position + nextToNearestModel.Position)/3);
		}		
		return vPosition;
	}

    public LevelObjModel FindNearestBuilding(FixedVector2 vPosition, ESide eGameSide)
    {
        return m_world.FindNearestModel<LevelObjModel>(vPosition, List(eGameSide));
    }
    
    /// <summary>
    /// True as soon as any object of the side is neither a building place nor Unknown; alive state
    /// is ignored.
    /// </summary>
    public bool HasBuildingsLeft(ESide eSide)
    {
        bool hasBuildings = false;

        foreach (LevelObjModel building in List(eSide))
        {
            ELevelObj eLevelObj = building.LevelObj;
            if (eLevelObj != ELevelObj.BuildingPlace
                && eLevelObj != ELevelObj.Unknown)
            {
                hasBuildings = true;
                break;
            }
        }

        return hasBuildings;
    }
    

    /// <summary>
    /// Candidates are the side's alive, destructable objects other than building places and
    /// Unknown; their smallest and largest distances become the range that CalculateAttackValue
    /// normalises against. The choice is random and proportional to AttackValue, and the result is
    /// null when there are no candidates.
    /// </summary>
    public LevelObjModel ChooseTargetBuilding(FixedVector3 vWarriorPosition, ESide eValidSide, LevelObjModel badBuilding, bool bFocusOnTargeted)
    {
        List<TargetBuildingData> dataList = new List<TargetBuildingData>(List(eValidSide).Count);
        FixedPoint fMinDistance = FixedPoint.MaxValue;
        FixedPoint fMaxDistance = FixedPoint.MinValue;

        LevelObjModel selectedBuilding = null;
        float fTotalAttackValue = 0;

        foreach (LevelObjModel buildingModel in List(eValidSide))
        {
            ELevelObj eLevelObj = buildingModel.LevelObj;
            // Skipping unacceptable buildings
            if (eLevelObj == ELevelObj.BuildingPlace
                || eLevelObj == ELevelObj.Unknown 
                || !buildingModel.Destructable
                || !buildingModel.IsAlive)
            {
                continue;
            }

            // Adding our building to all other stuff
            TargetBuildingData data = new TargetBuildingData();
            data.BuildingModel = buildingModel;

            // Filling data with needed values
            data.Health = buildingModel.HealthNow / buildingModel.HealthMax;
            data.Distance = (buildingModel.Position - vWarriorPosition).Magnitude();
            data.Priority = buildingModel.EffectiveTargeted && bFocusOnTargeted;

            dataList.Add(data);

            fMinDistance = MathFixed.Min(fMinDistance, data.Distance);
            fMaxDistance = MathFixed.Max(fMaxDistance, data.Distance);
        }

        // badBuilding is dropped only when at least two candidates exist, and its distance still
        // counts in the min/max range. The loop breaks right after Remove, because continuing a
        // foreach over a modified List throws.
        if (dataList.Count >= 2)
        {
            foreach (var targetBuildingData in dataList)
            {
                if (targetBuildingData.BuildingModel == badBuilding)
                {
                    dataList.Remove(targetBuildingData);
                    break;
                }
            }
        }

        // Ok, now we have all buildings in list, but without AttackValue, so now let's calculate AttackValue and 
        //  totalAttackValue

        foreach (TargetBuildingData data in dataList)
        {
            fTotalAttackValue += data.CalculateAttackValue(fMinDistance, fMaxDistance);
        }

        if (dataList.Count > 0)
        {
            // Now let's calculate random and return selectedBuilding

            float fRandomValue = Global.NetRandom.GetValue("WorldLevelObjManager(810).ChooseTargetBuilding()").ToFloat() * fTotalAttackValue;
            foreach (TargetBuildingData data in dataList)
            {
                // selectedBuilding is assigned before the check, so if rounding leaves the
                // remainder above 0, the last candidate is returned.
                selectedBuilding = data.BuildingModel;
                fRandomValue -= data.AttackValue;

                if (fRandomValue <= 0)
                {
                    break;
                }
            }
        }
        return selectedBuilding;
    }

    /// <summary>
    /// Building places count here too; an object still in the Building state does not count as
    /// standing.
    /// </summary>
    public bool AnyBuildingsStanding(ESide eSide)
    {
        var buildingList = List(eSide);

        foreach (var building in buildingList)
        {
            // player just build his first building, game is running before new building is alive
            if (building.IsAlive && building.Soul.LevelObjState != ELevelObjState.Building)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every object except building places must reach the global LevelCap, not the side's tier; a
    /// side with no objects counts as fully levelled.
    /// </summary>
    public bool AllBuildingsMaxLevel(ESide eSide){

        var buildingList = List(eSide);
        foreach (var building in buildingList){
            // Skipping building places
            if (building.Soul.Level < Global.Consts.Battle.LevelObjs.LevelUp.LevelCap && building.LevelObj != ELevelObj.BuildingPlace){
                return false;
            }
        }
        return true;
    }
    #endregion
}
