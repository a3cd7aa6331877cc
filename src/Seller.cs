/// <summary>
/// Periodically picks one of its own side's buildings to sell, weighted by importance, and sells at
/// most one per think cycle.
/// </summary>
public class Seller
{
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
		// Think interval grows with strength: 0 gives 10, 1 gives 20, 0.5 gives 15 (assuming Lerp
		// interpolates linearly).
		FixedPoint fixedPoint = MathFixed.Lerp((FixedPoint)10f, (FixedPoint)20f, fAIStrength);
		m_fThinkDelay = fixedPoint;
	}

	protected void ConsiderSellingSomeBuilding()
	{
		FixedPoint fixedPoint = 0;
		m_battle.GetLevelObjTotalCount(ELevelObj.BuildingPlace, m_eSide, ref fixedPoint);
		// Selling is only considered when the side's building place count is exactly one; any
		// other count skips the cycle.
		if (!(fixedPoint == 1))
		{
			return;
		}
		FixedPoint fixedPoint2 = 0;
		System.Collections.Generic.List<BuildingForDemolition> list = new System.Collections.Generic.List<BuildingForDemolition>();
		WorldLevelObjManager levelObjs = m_battle.Game.World.LevelObjs;
		System.Collections.Generic.LinkedList<LevelObjModel>.Enumerator enumerator = levelObjs.List(m_eSide).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				LevelObjModel current = enumerator.Current;
				// Skips the main castle, dead or non-Normal buildings, enchanted ones and any with
				// warriors spawning or waiting.
				if (current.LevelObj == ELevelObj.Unknown || current.LevelObj == m_eMainBuilding || !current.IsAlive || current.Soul.LevelObjState != ELevelObjState.Normal || current.Soul.Enchantment != EEnchantment.Unknown || current.Soul.AllWarriorsSpawning.List.Count + current.Soul.AllWarriorsWaiting.List.Count != 0)
				{
					continue;
				}
				FixedPoint x = (FixedPoint)0.3f;
				// With the 0.3 threshold, a building at 15% health gets importance 3 - 0.5*3 =
				// 1.5, and one at 0% gets 3.
				FixedPoint y = current.HealthNow / current.HealthMax;
				if (current.LevelObj == m_eProductionBuilding || y <= x)
				{
					BuildingForDemolition buildingForDemolition = new BuildingForDemolition();
					buildingForDemolition.m_building = current;
					// Production buildings always weigh 1; other buildings only qualify at or
					// below 30% health, and weigh up to 3.
					buildingForDemolition.m_fImportance = ((current.LevelObj != m_eProductionBuilding) ? ((FixedPoint)3 - y / x * (FixedPoint)3) : 1);
					list.Add(buildingForDemolition);
					fixedPoint2 += buildingForDemolition.m_fImportance;
				}
			}
		}
		finally
		{
			((System.IDisposable)enumerator).Dispose();
		}
		if (!(fixedPoint2 > 0))
		{
			return;
		}
		// Roulette pick: the scaled total lands inside one candidate's share, so heavier
		// candidates are sold more often.
		fixedPoint2 *= (FixedPoint)UnityEngine.Random.value;
		System.Collections.Generic.List<BuildingForDemolition>.Enumerator enumerator2 = list.GetEnumerator();
		try
		{
			while (enumerator2.MoveNext())
			{
				BuildingForDemolition current2 = enumerator2.Current;
				fixedPoint2 -= current2.m_fImportance;
				if (fixedPoint2 <= 0)
				{
					m_battle.SellBuilding(current2.m_building);
					break;
				}
			}
		}
		finally
		{
			((System.IDisposable)enumerator2).Dispose();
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
