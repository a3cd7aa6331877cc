/*
 * Holds the warriors stationed in a building, each with health, experience, level and multipliers.
 * The container keeps a list and a count per warrior type in step. Add, RemoveAtIndex and
 * TakeRandom update both together.
 */
using System.Collections.Generic;

public class WarriorInBuilding
{
	public EWarrior Warrior { get; set; }

	public FixedPoint HealthNow {get;set;}
	public FixedPoint HealthMax { get; set; }

	public int ExperienceNow { get; set; }
	public int ExperienceMax { get; set; }

	public int Level { get; set; }
	
	public LevelObjModel Home { get; set; }

	public FixedPoint PoisonDamage { get; set; }
	public bool Summoned { get; set; }

	/// <summary>
	/// A warrior at zero or negative health counts as dead.
	/// </summary>
	public bool IsAlive { get { return HealthNow > 0; } }

	public FixedPoint CustomScaleMult { get; set; }
	public FixedPoint CustomDamageMult { get; set; }
	public FixedPoint CustomHealthMult { get; set; }
	public FixedPoint HealAtHome { get; set; }

	/// <summary>
	/// Multipliers start at 1 so they leave values unchanged until set.
	/// </summary>
	public WarriorInBuilding()
	{
		Warrior = EWarrior.Unknown;
		Level = 1;
		CustomScaleMult = 1;
		CustomDamageMult = 1;
		CustomHealthMult = 1;
		HealAtHome = (FixedPoint)Global.Consts.Battle.Warriors.AllWarriorsHealHP;
	}
}


public class WarriorsInBuildingContainer
{
	protected List<WarriorInBuilding> m_allWarriors = new List<WarriorInBuilding>();
	protected Dictionary<EWarrior, int> m_allWarriorsCount = new Dictionary<EWarrior, int>((int) (EWarrior.MAX));

	public WarriorsInBuildingContainer()
	{
		// Pre-fills a zero count for each value from 0 up to MAX, so Add, GetCount and
		// RemoveAtIndex find a key for those types.
		for (int i = 0; i < (int)EWarrior.MAX; i++)
			m_allWarriorsCount[(EWarrior)i] = 0;
	}

	/// <summary>
	/// This is the live list; changes made through it skip the per-type counts.
	/// </summary>
	public List<WarriorInBuilding> List
	{
		get { return m_allWarriors; }
	}

	public int GetCount(EWarrior eWarrior)
	{
		return m_allWarriorsCount[eWarrior];
	}

	public void Add(WarriorInBuilding warriorInBuilding)
	{
		m_allWarriors.Add(warriorInBuilding);
		m_allWarriorsCount[warriorInBuilding.Warrior]++;
	}

	protected WarriorInBuilding RemoveAtIndex(int nWarriorIndex)
	{
		WarriorInBuilding warrior = m_allWarriors[nWarriorIndex];
		m_allWarriorsCount[warrior.Warrior]--;
		m_allWarriors.RemoveAt(nWarriorIndex);

		return warrior;
	}

	public WarriorInBuilding TakeRandom()
	{
		if (m_allWarriors.Count == 0)
		{
			return null;
		}

		// Index range is 0 to Count exclusive, as the remove needs a valid index; the string
		// labels the draw.
		int nIndex = Global.NetRandom.Range(0, m_allWarriors.Count, "WarriorsInBuildingContainer(61).TakeRandom()");		
		WarriorInBuilding warrior = RemoveAtIndex(nIndex);
		return warrior;		
	}
}
