/// <summary>
/// Periodically considers selling one building of its side, chosen at random with a chance weighted
/// by importance. Init sets the side's main and production building types. It also sets a think
/// delay interpolated between 10 and 20 by AI strength. Update advances the think phase by the
/// frame time and runs ConsiderSellingSomeBuilding each time the phase cycles past that delay.
/// ConsiderSellingSomeBuilding collects eligible buildings, weights them and passes the chosen one
/// to Battle.SellBuilding.
/// </summary>
public class Seller
{
	/// <summary>
	/// A sell candidate together with its weight in the random draw.
	/// </summary>
	protected class BuildingForDemolition
	{
		public LevelObjModel m_building;

		public FixedPoint m_fImportance;
	}

	protected Battle m_battle;

	protected ESide m_eSide;

	protected FixedPoint m_fThinkDelay = 0;

	protected Phase m_thinkPhase = new Phase();

	protected ELevelObj m_eMainBuilding = ELevelObj.Unknown;

	protected ELevelObj m_eProductionBuilding = ELevelObj.Unknown;

	public void Init(Battle match, ESide eSide, FixedPoint fAIStrength)
	{
		m_battle = match;
		m_eSide = eSide;
		m_eMainBuilding = ((eSide != ESide.Order) ? ELevelObj.MainCamp : ELevelObj.Castle);
		m_eProductionBuilding = ((eSide != ESide.Order) ? ELevelObj.Slaughterhouse : ELevelObj.Cottage);
		// Delay between think cycles, interpolated between 10 and 20 by the AI strength passed in.
		FixedPoint fThinkDelay = MathFixed.Lerp((FixedPoint)10f, (FixedPoint)20f, fAIStrength);
		m_fThinkDelay = fThinkDelay;
	}

	protected void ConsiderSellingSomeBuilding()
	{
		FixedPoint fUsedBuildingSlots = 0;
		m_battle.GetLevelObjTotalCount(ELevelObj.BuildingPlace, m_eSide, ref fUsedBuildingSlots);
		// Selling is only considered when every building place of the side is in use; with a
		// free place left the cycle is skipped.
		if (!(fUsedBuildingSlots == 1))
		{
			return;
		}
		FixedPoint fTotalImportance = 0;
		System.Collections.Generic.List<BuildingForDemolition> buildingsForDemolition = new System.Collections.Generic.List<BuildingForDemolition>();
		WorldLevelObjManager levelObjs = m_battle.Game.World.LevelObjs;
		System.Collections.Generic.LinkedList<LevelObjModel>.Enumerator buildingEnumerator = levelObjs.List(m_eSide).GetEnumerator();
		try
		{
			while (buildingEnumerator.MoveNext())
			{
				LevelObjModel building = buildingEnumerator.Current;
				// Excluded are unknown objects, the main building, dead buildings, buildings not
				// in the Normal state, enchanted buildings and buildings with any warriors
				// spawning or waiting.
				if (building.LevelObj == ELevelObj.Unknown || building.LevelObj == m_eMainBuilding || !building.IsAlive || building.Soul.LevelObjState != ELevelObjState.Normal || building.Soul.Enchantment != EEnchantment.Unknown || building.Soul.AllWarriorsSpawning.List.Count + building.Soul.AllWarriorsWaiting.List.Count != 0)
				{
					continue;
				}
				FixedPoint fHealthThreshold = (FixedPoint)0.3f;
				FixedPoint fHealthRatio = building.HealthNow / building.HealthMax;
				// Only production buildings and buildings at or below 30% health become
				// candidates.
				if (building.LevelObj == m_eProductionBuilding || fHealthRatio <= fHealthThreshold)
				{
					BuildingForDemolition buildingForDemolition = new BuildingForDemolition();
					buildingForDemolition.m_building = building;
					// A production building always weighs 1, even when damaged, because that check
					// comes first. A damaged building weighs 3 - ratio / 0.3 * 3: at 10% health
					// this is 3 - 1 = 2, at 0% it is 3 and at exactly 30% it is 0.
					buildingForDemolition.m_fImportance = ((building.LevelObj != m_eProductionBuilding) ? ((FixedPoint)3 - fHealthRatio / fHealthThreshold * (FixedPoint)3) : 1);
					buildingsForDemolition.Add(buildingForDemolition);
					fTotalImportance += buildingForDemolition.m_fImportance;
				}
			}
		}
		finally
		{
			((System.IDisposable)buildingEnumerator).Dispose();
		}
		// With no candidates, or only zero weights, nothing is sold this cycle.
		if (!(fTotalImportance > 0))
		{
			return;
		}
		// Scaling the total by a random fraction picks a point on the cumulative weights. The loop
		// below subtracts weights in list order, so for weights 1 and 2 with a fraction of 0.5 the
		// point is 1.5, which becomes 0.5 and then -1.5, and the second building is sold.
		fTotalImportance *= (FixedPoint)UnityEngine.Random.value;
		System.Collections.Generic.List<BuildingForDemolition>.Enumerator demolitionEnumerator = buildingsForDemolition.GetEnumerator();
		try
		{
			while (demolitionEnumerator.MoveNext())
			{
				BuildingForDemolition buildingForDemolition = demolitionEnumerator.Current;
				fTotalImportance -= buildingForDemolition.m_fImportance;
				if (fTotalImportance <= 0)
				{
					m_battle.SellBuilding(buildingForDemolition.m_building);
					// At most one building is sold per think cycle.
					break;
				}
			}
		}
		finally
		{
			((System.IDisposable)demolitionEnumerator).Dispose();
		}
	}

	public void Update(FixedPoint fDeltaTime)
	{
		if (m_thinkPhase.IncrementCycled(fDeltaTime, m_fThinkDelay))
		{
			ConsiderSellingSomeBuilding();
		}
	}
}
