/// <summary>
/// Base for AI buyers. A subclass picks an item and target, and this class waits until the price is
/// affordable.
/// </summary>
public abstract class Strategist
{
	protected int m_nNextItemPrice;

	protected EBattleResource m_eNextItemNeedsGameResource;

	protected EMarketplaceItem m_eNextItemToBuy = EMarketplaceItem.Unknown;

	protected Battle m_battle;

	protected LevelObjModel m_keyLevelObj;

	protected FixedPoint m_fThinkDelay = 0;

	protected Phase m_thinkPhase = new Phase();

	protected FixedPoint m_fStrengthOfAI;

	protected Strategist()
	{
	}

	protected abstract void ChooseWhatToBuyAndWhere();

	/// <summary>
	/// Call when a building goes away so a pending purchase never targets it; the choice is then
	/// redone on the next think.
	/// </summary>
	public void MakeSureNoOneTargets(LevelObjModel building)
	{
		if (m_keyLevelObj == building)
		{
			m_keyLevelObj = null;
			m_eNextItemToBuy = EMarketplaceItem.Unknown;
		}
	}

	protected bool ApplyEnchantAroundBuilding(LevelObjModel building, EEnchantment eEnchant)
	{
		ESide enchantmentSide = ItemDataManager.GetEnchantmentSide(eEnchant);
		FixedPoint enchantmentArea = m_battle.ItemManager.GetEnchantmentArea(eEnchant);
		// Buildings up to twice the enchant radius from the target (squared: 4r²) can fall inside
		// a circle centred within one radius of it.
		FixedPoint fixedPoint = enchantmentArea * enchantmentArea;
		FixedPoint fixedPoint2 = 4 * fixedPoint;
		// Probe points sit on a ring slightly inside the radius so the target building itself
		// stays covered.
		FixedPoint fixedPoint3 = enchantmentArea - Global.Consts.Battle.AI.Improver.ReduceEnchantRange;
		FixedVector3 position = building.Position;
		// Starts at 1, so a probe point replaces the building's own position only if it covers at
		// least two buildings.
		int num = 1;
		System.Collections.Generic.List<LevelObjModel> list = new System.Collections.Generic.List<LevelObjModel>();
		System.Collections.Generic.LinkedList<LevelObjModel>.Enumerator enumerator = m_battle.Game.World.LevelObjs.List(enchantmentSide).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				LevelObjModel current = enumerator.Current;
				if (current.Soul.CanApplyEnchantment(eEnchant) && (building.Position - current.Position).SqrMagnitude() <= fixedPoint2)
				{
					list.Add(current);
				}
			}
		}
		finally
		{
			((System.IDisposable)enumerator).Dispose();
		}
		// Random angle steps average half the configured step and vary each call, so probing
		// differs between calls.
		for (FixedPoint fixedPoint4 = (FixedPoint)UnityEngine.Random.value * Global.Consts.Battle.AI.Improver.EnchantProbingAngleStepDeg; fixedPoint4 < 360; fixedPoint4 += (FixedPoint)UnityEngine.Random.value * Global.Consts.Battle.AI.Improver.EnchantProbingAngleStepDeg)
		{
			FixedPoint a = fixedPoint4 * MathFixed.Deg2Rad;
			FixedVector3 fixedVector = building.Position + new FixedVector3(MathFixed.Sin(a) * fixedPoint3, MathFixed.Cos(a) * fixedPoint3, 0);
			int buildingsGoodForEnchant = GetBuildingsGoodForEnchant(list, fixedPoint, fixedVector, eEnchant);
			if (buildingsGoodForEnchant > num)
			{
				num = buildingsGoodForEnchant;
				position = fixedVector;
			}
		}
		bool result = m_battle.ApplyEnchantAtPosition(position, eEnchant);
		return result;
	}

	protected int GetBuildingsGoodForEnchant(System.Collections.Generic.List<LevelObjModel> allPotentialBuildings, FixedPoint fEnchantRangeSqr, FixedVector3 vTestPosition, EEnchantment eEnchant)
	{
		int num = 0;
		System.Collections.Generic.List<LevelObjModel>.Enumerator enumerator = allPotentialBuildings.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				// Strict less-than: a building exactly on the edge of the radius is not counted.
				if ((enumerator.Current.Position - vTestPosition).SqrMagnitude() < fEnchantRangeSqr)
				{
					num++;
				}
			}
		}
		finally
		{
			((System.IDisposable)enumerator).Dispose();
		}
		return num;
	}

	protected void TryToBuyNextItem()
	{
		// Waits without clearing the choice, so the same item is retried each think until it can
		// be paid for.
		if (m_battle.GameResourcesCurrent.GetResource(m_eNextItemNeedsGameResource) < m_nNextItemPrice)
		{
			return;
		}
		if (m_keyLevelObj != null)
		{
			bool flag = false;
			switch (Marketplace.GetMarketplaceItemType(m_eNextItemToBuy))
			{
			case EMarketplaceItemType.Building:
			{
				ELevelObj levelObjType = Marketplace.GetLevelObjType(m_eNextItemToBuy);
				flag = m_battle.TryBuild(m_battle.GetLevelObjPrefab(levelObjType), m_keyLevelObj);
				break;
			}
			case EMarketplaceItemType.Warrior:
				switch (m_eNextItemToBuy)
				{
				case EMarketplaceItem.Warrior_Mercenary:
					flag = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Mercenary);
					break;
				case EMarketplaceItem.Warrior_Knight:
					flag = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Knight);
					break;
				case EMarketplaceItem.Warrior_Paladin:
					flag = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Paladin);
					break;
				case EMarketplaceItem.Warrior_Goblin:
					flag = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Goblin);
					break;
				case EMarketplaceItem.Warrior_Orc:
					flag = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Orc);
					break;
				case EMarketplaceItem.Warrior_Mutant:
					flag = m_battle.TryPurchaseWarriorInBuilding(m_keyLevelObj, EWarrior.Mutant);
					break;
				}
				break;
			case EMarketplaceItemType.Enchantment:
				if (m_keyLevelObj.IsAlive)
				{
					switch (m_eNextItemToBuy)
					{
					case EMarketplaceItem.Enchantment_Armour:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Armour);
						break;
					case EMarketplaceItem.Enchantment_Repair:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Repair);
						break;
					case EMarketplaceItem.Enchantment_Explosives:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Explosives);
						break;
					case EMarketplaceItem.Enchantment_DoubleEffort:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.DoubleEffort);
						break;
					case EMarketplaceItem.Enchantment_Fear:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Fear);
						break;
					case EMarketplaceItem.Enchantment_Overwork:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Overwork);
						break;
					case EMarketplaceItem.Enchantment_PatchUp:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.PatchUp);
						break;
					case EMarketplaceItem.Enchantment_Spikes:
						flag = ApplyEnchantAroundBuilding(m_keyLevelObj, EEnchantment.Spikes);
						break;
					}
				}
				break;
			}
			if (flag)
			{
				// Resources are spent only after a purchase succeeds; a failed attempt costs
				// nothing.
				m_battle.GameResourcesCurrent.DecrementTowardsZero(m_eNextItemNeedsGameResource, m_nNextItemPrice);
			}
		}
		// The choice is cleared whether the purchase succeeded, failed, or had no target, so a
		// fresh choice follows.
		m_eNextItemToBuy = EMarketplaceItem.Unknown;
		m_keyLevelObj = null;
	}

	public void Init(Battle match, FixedPoint fStrengthOfAI, FixedPoint fThinkDelay)
	{
		m_battle = match;
		m_fStrengthOfAI = fStrengthOfAI;
		m_fThinkDelay = fThinkDelay;
	}

	public void Update(FixedPoint fDeltaTime)
	{
		if (!m_thinkPhase.IncrementCycled(fDeltaTime, m_fThinkDelay))
		{
			return;
		}
		if (m_eNextItemToBuy == EMarketplaceItem.Unknown)
		{
			// Price and resource are looked up once per new choice and kept while waiting for
			// funds.
			ChooseWhatToBuyAndWhere();
			if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
			{
				m_nNextItemPrice = m_battle.ItemManager.GetItemPriceForAI(m_eNextItemToBuy, ref m_eNextItemNeedsGameResource);
			}
		}
		if (m_eNextItemToBuy != EMarketplaceItem.Unknown)
		{
			TryToBuyNextItem();
		}
	}
}
