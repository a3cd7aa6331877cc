using Engine;

/// <summary>
/// Drops in battle that waited for a resource purchase. Each is kept here until the purchase
/// panel succeeds (MakePurchases), then BattleInput carries it out.
/// </summary>
public class InGamePurchaseStates
{
	public class BuildingPurchase
	{
		public readonly MarketplaceItem MarketplaceItem;
		public readonly LevelObjModel ClosestGoodModel;
		public readonly ELevelObj PickedLevelObj;

		public BuildingPurchase( MarketplaceItem marketplaceItem, LevelObjModel closestGoodModel, ELevelObj ePickedLevelObj )
		{
			MarketplaceItem = marketplaceItem;
			ClosestGoodModel = closestGoodModel;
			PickedLevelObj = ePickedLevelObj;
		}
	}

	public class WarriorPurchase
	{
		public readonly MarketplaceItem MarketplaceItem;
		public readonly FixedVector3 GroundPos;
		public readonly LevelObjModel MainBuilding;

		public WarriorPurchase( MarketplaceItem marketplaceItem, FixedVector3 vGroundPos, LevelObjModel mainBuilding )
		{
			MarketplaceItem = marketplaceItem;
			GroundPos = vGroundPos;
			MainBuilding = mainBuilding;
		}
	}

	public class EnchantmentPurchase
	{
		public readonly MarketplaceItem MarketplaceItem;
		public readonly EEnchantment Enchantment;
		public readonly FixedVector3 GroundPoint;

		public EnchantmentPurchase( MarketplaceItem marketplaceItem, EEnchantment eEnchantment, FixedVector3 vGroundPoint )
		{
			MarketplaceItem = marketplaceItem;
			Enchantment = eEnchantment;
			GroundPoint = vGroundPoint;
		}
	}

	public class SpellPurchase
	{
		public readonly MarketplaceItem MarketplaceItem;
		public readonly ESpell Spell;
		public readonly FixedVector3 GroundPoint;

		public SpellPurchase( MarketplaceItem marketplaceItem, ESpell eSpell, FixedVector3 vGroundPoint )
		{
			MarketplaceItem = marketplaceItem;
			Spell = eSpell;
			GroundPoint = vGroundPoint;
		}
	}

	protected BuildingPurchase m_building;
	protected WarriorPurchase m_warrior;
	protected EnchantmentPurchase m_enchantment;
	protected SpellPurchase m_spell;

	/// <summary>
	/// Set when a purchase is recorded; cleared by BattleInput once it has carried them out.
	/// </summary>
	public bool HasStatesReady = false;

	/// <summary>
	/// Set by the purchase panel after a successful purchase, so the next input update carries
	/// out the recorded drops.
	/// </summary>
	public bool MakePurchases = false;

	public BuildingPurchase Building
	{
		get { return m_building; }
		set { m_building = value; HasStatesReady |= value != null; }
	}

	public WarriorPurchase Warrior
	{
		get { return m_warrior; }
		set { m_warrior = value; HasStatesReady |= value != null; }
	}

	public EnchantmentPurchase Enchantment
	{
		get { return m_enchantment; }
		set { m_enchantment = value; HasStatesReady |= value != null; }
	}

	public SpellPurchase Spell
	{
		get { return m_spell; }
		set { m_spell = value; HasStatesReady |= value != null; }
	}
}
