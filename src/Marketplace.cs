/*
 * Keeps a horizontally scrolling strip of marketplace items plus a queue of holes, which are gaps
 * that open or close over an animated contraction phase and push the items apart as they change
 * size. Each UpdateMarketplace call advances every hole and shifts items and the other holes by
 * that hole's size change. It then drops finished holes from the front, destroys items queued by
 * ReplaceWithShrinkingHole, and animates and disposes consumed items in the order they were added.
 * Dragging uses a stored grab point: MoveItemWithoutOffset or MoveAnItem updates it, and
 * ReleaseGrabbedItem clears the selection. Static switches convert between EMarketplaceItem and
 * the side, category and per-kind enums.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Reflection.ObfuscationAttribute(ApplyToMembers=false)]
public class Marketplace
{
	public Game Game
	{
		get { return m_game; }
	}

	public Phase HidingPhase
	{
		get { return m_hidingPhase; }
		set { m_hidingPhase = value; }
	}

	public List<MarketplaceItem> AllItems
	{
		get { return m_allItems; }
	}

	/// <summary>
	/// Opens a full-width hole where the item stood and takes one spacing off ItemSpacingSum. The
	/// item is only queued here; UpdateMarketplace destroys and removes it after the hole loop, so
	/// m_allItems is not changed while other code may be iterating it.
	/// </summary>
	public void ReplaceWithShrinkingHole(MarketplaceItem item)
	{
		AddHole(item.HorizontalPosition);
		ItemSpacingSum -= Global.Consts.UI.Marketplace.ItemSpacing;
		m_allItemsToRemove.Add(item);
	}

	public FixedPoint MarketplaceScrollMult
	{
		get { return m_fMarketplaceScrollMult; }
	}

	public  Sprite2D MarketplacePanel
	{
		get { return m_MarketplacePanel; }
		set { m_MarketplacePanel = value; }
	}

	public  bool    LockMarketplaceItems
	{
		get { return m_bLockMarketplaceItems; }
		set { m_bLockMarketplaceItems = value; }
	}

	public MarketplaceItem SelectedItem
	{
		get { return m_selectedItem; }
		set { m_selectedItem = value; }
	}

	public float ItemSpacingSum
	{
		get { return m_fItemSpacingSum; }
		set { m_fItemSpacingSum = value; }
	}

	public List<EMarketplaceItem> AllValidItemTypes
	{
		get { return m_allValidItemTypes; }
		set { m_allValidItemTypes = value; }
	}

	public List<EMarketplaceItem> AvailableItemTypes
	{
		get { return m_allAvailableItemTypes; }
		set { m_allAvailableItemTypes = value; }
	}

	public void AddConsumedItem(ConsumedItem item)
	{
		m_allConsumedItems.AddLast(item);
	}

	/// <summary>
	/// Linear scan for the largest HorizontalPosition. Returns null when there are no items, and
	/// because the comparison is strict, the first of several equal positions wins.
	/// </summary>
	public MarketplaceItem GetRightmostItem()
	{
		MarketplaceItem result = null;
		FixedPoint maxX = FixedPoint.MinValue;
		foreach (MarketplaceItem item in m_allItems) 
		{
			if ((FixedPoint)item.HorizontalPosition > maxX) 
			{
				maxX = (FixedPoint)item.HorizontalPosition;
				result = item;
			}
		}
		return result;
	}

	/// <summary>
	/// Mirror of GetRightmostItem using the smallest position; null on an empty list, first item
	/// wins on ties.
	/// </summary>
	public MarketplaceItem GetLeftmostItem()
	{
		MarketplaceItem result = null;
		FixedPoint minX = FixedPoint.MaxValue;
		foreach (MarketplaceItem item in m_allItems) {
			if ((FixedPoint)item.HorizontalPosition < minX) {
				minX = (FixedPoint)item.HorizontalPosition;
				result = item;
			}
		}
		return result;
	}

	/// <summary>
	/// Wraps any integer, negative ones included, onto an index of the valid type list. With 5
	/// types, -7 % 5 = -2 and adding 5 gives index 3, while 12 gives index 2. An empty list throws
	/// DivideByZeroException at the first modulo.
	/// </summary>
	public EMarketplaceItem GetItemByItemTypeID(int nItemTypeID)
	{
		nItemTypeID %=  m_allValidItemTypes.Count;
		if (nItemTypeID < 0) 
		{
			nItemTypeID +=  m_allValidItemTypes.Count;
		}
		return m_allValidItemTypes[nItemTypeID % m_allValidItemTypes.Count];
	}

	/// <summary>
	/// New holes start at full ItemSpacing with their contraction phase at Phase.MIN, and are
	/// appended so that the list stays in creation order.
	/// </summary>
	public void AddHole(float fPosition)
	{
		Hole newHole = new Hole();
		newHole.Size = Global.Consts.UI.Marketplace.ItemSpacing;
		newHole.Position = fPosition;
		m_allHoles.AddLast(newHole);
	}

	/// <summary>
	/// Sum of the current sizes of all holes, which shrink or grow as they animate; 0 when there
	/// are none.
	/// </summary>
	public float GetTotalHolesSize()
	{
		float fResult = 0.0f;
		foreach (var item in m_allHoles)
		{
			fResult += item.Size;
		}
		return fResult;
	}

	/// <summary>
	/// Pushes everything away from fPosition. Items strictly left of it move left and all others
	/// move right, each by fChange scaled into pixels by the ItemPosFromX..ItemPosToX distance.
	/// Holes move by the unscaled fChange, so hole positions are kept in units of that distance.
	/// Each side moves by fChange, so the gap widens by twice fChange. ignoreHole is skipped so the
	/// hole that caused the change stays put.
	/// </summary>
	protected void AdjustItemsAndHoles(FixedPoint fPosition, float fChange, Hole ignoreHole)
	{
		float fDist = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float fMovePixels = fChange * fDist;
		foreach (MarketplaceItem item in m_allItems) 
		{
			float horzMove = ((FixedPoint)item.HorizontalPosition < fPosition) ? -fMovePixels : fMovePixels;
			item.HorizontalMove(horzMove);
		}
		foreach (var item in m_allHoles) 
		{
			if (item == ignoreHole) 
			{
				continue;
			}
			item.Position += ((FixedPoint)item.Position < fPosition) ? -fChange : fChange;
		}
	}

	/// <summary>
	/// Maps each item to the side that can use it. Anything not listed, including Unknown, returns
	/// ESide.Unknown.
	/// </summary>
	public static ESide GetMarketplaceItemSide(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Building_Castle:
		case EMarketplaceItem.Building_Cottage:
		case EMarketplaceItem.Building_Temple:
		case EMarketplaceItem.Building_GuardTower:
		case EMarketplaceItem.Building_CannonTower:
		case EMarketplaceItem.Warrior_Mercenary:
		case EMarketplaceItem.Warrior_Knight:
		case EMarketplaceItem.Warrior_Paladin:
		case EMarketplaceItem.Enchantment_Armour:
		case EMarketplaceItem.Enchantment_Repair:
		case EMarketplaceItem.Enchantment_Explosives:
		case EMarketplaceItem.Enchantment_DoubleEffort:
		case EMarketplaceItem.Spell_Heal:
		case EMarketplaceItem.Spell_Sprint:
		case EMarketplaceItem.Spell_Might:
		case EMarketplaceItem.Spell_Duplicate:
		case EMarketplaceItem.Warrior_ChiefPaladin:
			return ESide.Order;
		case EMarketplaceItem.Building_MainCamp:
		case EMarketplaceItem.Building_Butchery:
		case EMarketplaceItem.Building_Trap:
		case EMarketplaceItem.Building_ScoutTower:
		case EMarketplaceItem.Building_PoisonTower:
		case EMarketplaceItem.Warrior_Goblin:
		case EMarketplaceItem.Warrior_Orc:
		case EMarketplaceItem.Warrior_Mutant:
		case EMarketplaceItem.Enchantment_PatchUp:
		case EMarketplaceItem.Enchantment_Fear:
		case EMarketplaceItem.Enchantment_Overwork:
		case EMarketplaceItem.Enchantment_Spikes:
		case EMarketplaceItem.Spell_Berserker:
		case EMarketplaceItem.Spell_StoneSkin:
		case EMarketplaceItem.Spell_Reanimate:
		case EMarketplaceItem.Spell_Invisibility:
		case EMarketplaceItem.Warrior_SuperMutant:
			return ESide.Chaos;
		default:
			return ESide.Unknown;
		}
	}

	/// <summary>
	/// Groups items into warrior, building, enchantment or spell. Unlisted values return
	/// EMarketplaceItemType.Unknown.
	/// </summary>
	public static EMarketplaceItemType GetMarketplaceItemType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Warrior_Mercenary:
		case EMarketplaceItem.Warrior_Knight:
		case EMarketplaceItem.Warrior_Paladin:
		case EMarketplaceItem.Warrior_Goblin:
		case EMarketplaceItem.Warrior_Orc:
		case EMarketplaceItem.Warrior_Mutant:
		case EMarketplaceItem.Warrior_ChiefPaladin:
		case EMarketplaceItem.Warrior_SuperMutant:
			return EMarketplaceItemType.Warrior;
		case EMarketplaceItem.Building_Castle:
		case EMarketplaceItem.Building_Cottage:
		case EMarketplaceItem.Building_Temple:
		case EMarketplaceItem.Building_GuardTower:
		case EMarketplaceItem.Building_CannonTower:
		case EMarketplaceItem.Building_MainCamp:
		case EMarketplaceItem.Building_Butchery:
		case EMarketplaceItem.Building_Trap:
		case EMarketplaceItem.Building_ScoutTower:
		case EMarketplaceItem.Building_PoisonTower:
			return EMarketplaceItemType.Building;
		case EMarketplaceItem.Enchantment_Armour:
		case EMarketplaceItem.Enchantment_Repair:
		case EMarketplaceItem.Enchantment_Explosives:
		case EMarketplaceItem.Enchantment_DoubleEffort:
		case EMarketplaceItem.Enchantment_PatchUp:
		case EMarketplaceItem.Enchantment_Fear:
		case EMarketplaceItem.Enchantment_Overwork:
		case EMarketplaceItem.Enchantment_Spikes:
			return EMarketplaceItemType.Enchantment;
		case EMarketplaceItem.Spell_Heal:
		case EMarketplaceItem.Spell_Sprint:
		case EMarketplaceItem.Spell_Might:
		case EMarketplaceItem.Spell_Duplicate:
		case EMarketplaceItem.Spell_Berserker:
		case EMarketplaceItem.Spell_StoneSkin:
		case EMarketplaceItem.Spell_Reanimate:
		case EMarketplaceItem.Spell_Invisibility:
			return EMarketplaceItemType.Spell;
		default:
			return EMarketplaceItemType.Unknown;
		}
	}

	/// <summary>
	/// Building lookup from a level object. Slaughterhouse maps to Building_Butchery and SlavesCage
	/// to Building_Trap, and GetLevelObjType performs the reverse mapping.
	/// </summary>
	public static EMarketplaceItem GetMarketplaceItem(ELevelObj eLevelObj)
	{
		switch (eLevelObj) 
		{
		case ELevelObj.Castle:
			return EMarketplaceItem.Building_Castle;
		case ELevelObj.CannonTower:
			return EMarketplaceItem.Building_CannonTower;
		case ELevelObj.GuardTower:
			return EMarketplaceItem.Building_GuardTower;
		case ELevelObj.Cottage:
			return EMarketplaceItem.Building_Cottage;
		case ELevelObj.Temple:
			return EMarketplaceItem.Building_Temple;
		case ELevelObj.MainCamp:
			return EMarketplaceItem.Building_MainCamp;
		case ELevelObj.ScoutTower:
			return EMarketplaceItem.Building_ScoutTower;
		case ELevelObj.PoisonTower:
			return EMarketplaceItem.Building_PoisonTower;
		case ELevelObj.Slaughterhouse:
			return EMarketplaceItem.Building_Butchery;
		case ELevelObj.SlavesCage:
			return EMarketplaceItem.Building_Trap;
		default:
			return EMarketplaceItem.Unknown;
		}
	}

	public static EMarketplaceItem GetMarketplaceItem(EEnchantment eEnchant)
	{
		switch (eEnchant) 
		{
		case EEnchantment.Armour:
			return EMarketplaceItem.Enchantment_Armour;
		case EEnchantment.Repair:
			return EMarketplaceItem.Enchantment_Repair;
		case EEnchantment.Explosives:
			return EMarketplaceItem.Enchantment_Explosives;
		case EEnchantment.DoubleEffort:
			return EMarketplaceItem.Enchantment_DoubleEffort;
		case EEnchantment.Fear:
			return EMarketplaceItem.Enchantment_Fear;
		case EEnchantment.Overwork:
			return EMarketplaceItem.Enchantment_Overwork;
		case EEnchantment.PatchUp:
			return EMarketplaceItem.Enchantment_PatchUp;
		case EEnchantment.Spikes:
			return EMarketplaceItem.Enchantment_Spikes;
		default:
			return EMarketplaceItem.Unknown;
		}
	}

	public static EMarketplaceItem GetMarketplaceItem(ESpell eSpell)
	{
		switch (eSpell) 
		{
		case ESpell.Heal:
			return EMarketplaceItem.Spell_Heal;
		case ESpell.Sprint:
			return EMarketplaceItem.Spell_Sprint;
		case ESpell.Might:
			return EMarketplaceItem.Spell_Might;
		case ESpell.Duplicate:
			return EMarketplaceItem.Spell_Duplicate;
		case ESpell.Berserker:
			return EMarketplaceItem.Spell_Berserker;
		case ESpell.StoneSkin:
			return EMarketplaceItem.Spell_StoneSkin;
		case ESpell.Reanimate:
			return EMarketplaceItem.Spell_Reanimate;
		case ESpell.Invisibility:
			return EMarketplaceItem.Spell_Invisibility;
		default:
			return EMarketplaceItem.Unknown;
		}
	}

	public static EMarketplaceItem GetMarketplaceItem(EWarrior eWarrior)
	{
		switch (eWarrior) 
		{
		case EWarrior.Mercenary:
			return EMarketplaceItem.Warrior_Mercenary;
		case EWarrior.Knight:
			return EMarketplaceItem.Warrior_Knight;
		case EWarrior.Paladin:
			return EMarketplaceItem.Warrior_Paladin;
		case EWarrior.ChiefPaladin:
			return EMarketplaceItem.Warrior_ChiefPaladin;
		case EWarrior.Goblin:
			return EMarketplaceItem.Warrior_Goblin;
		case EWarrior.Orc:
			return EMarketplaceItem.Warrior_Orc;
		case EWarrior.Mutant:
			return EMarketplaceItem.Warrior_Mutant;
		case EWarrior.SuperMutant:
			return EMarketplaceItem.Warrior_SuperMutant;
		default:
			return EMarketplaceItem.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetMarketplaceItem(ESpell); items that are not spells give ESpell.Unknown.
	/// </summary>
	public static ESpell GetSpellType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Spell_Heal:
			return ESpell.Heal;
		case EMarketplaceItem.Spell_Sprint:
			return ESpell.Sprint;
		case EMarketplaceItem.Spell_Might:
			return ESpell.Might;
		case EMarketplaceItem.Spell_Duplicate:
			return ESpell.Duplicate;
		case EMarketplaceItem.Spell_Berserker:
			return ESpell.Berserker;
		case EMarketplaceItem.Spell_StoneSkin:
			return ESpell.StoneSkin;
		case EMarketplaceItem.Spell_Reanimate:
			return ESpell.Reanimate;
		case EMarketplaceItem.Spell_Invisibility:
			return ESpell.Invisibility;
		default:
			return ESpell.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetMarketplaceItem(EEnchantment); items that are not enchantments give
	/// EEnchantment.Unknown.
	/// </summary>
	public static EEnchantment GetEnchantmentType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Enchantment_Armour:
			return EEnchantment.Armour;
		case EMarketplaceItem.Enchantment_Repair:
			return EEnchantment.Repair;
		case EMarketplaceItem.Enchantment_Explosives:
			return EEnchantment.Explosives;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			return EEnchantment.DoubleEffort;
		case EMarketplaceItem.Enchantment_Fear:
			return EEnchantment.Fear;
		case EMarketplaceItem.Enchantment_Overwork:
			return EEnchantment.Overwork;
		case EMarketplaceItem.Enchantment_PatchUp:
			return EEnchantment.PatchUp;
		case EMarketplaceItem.Enchantment_Spikes:
			return EEnchantment.Spikes;
		default:
			return EEnchantment.Unknown;
		}
	}

	/// <summary>
	/// Inverse of GetMarketplaceItem(EWarrior); items that are not warriors give EWarrior.Unknown.
	/// </summary>
	public static EWarrior GetWarriorType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Warrior_Mercenary:
			return EWarrior.Mercenary;
		case EMarketplaceItem.Warrior_Knight:
			return EWarrior.Knight;
		case EMarketplaceItem.Warrior_Paladin:
			return EWarrior.Paladin;
		case EMarketplaceItem.Warrior_ChiefPaladin:
			return EWarrior.ChiefPaladin;
		case EMarketplaceItem.Warrior_Goblin:
			return EWarrior.Goblin;
		case EMarketplaceItem.Warrior_Orc:
			return EWarrior.Orc;
		case EMarketplaceItem.Warrior_Mutant:
			return EWarrior.Mutant;
		case EMarketplaceItem.Warrior_SuperMutant:
			return EWarrior.SuperMutant;
		default:
			return EWarrior.Unknown;
		}
	}

	public static ELevelObj GetLevelObjType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Building_Castle:
			return ELevelObj.Castle;
		case EMarketplaceItem.Building_Cottage:
			return ELevelObj.Cottage;
		case EMarketplaceItem.Building_Temple:
			return ELevelObj.Temple;
		case EMarketplaceItem.Building_GuardTower:
			return ELevelObj.GuardTower;
		case EMarketplaceItem.Building_CannonTower:
			return ELevelObj.CannonTower;
		case EMarketplaceItem.Building_MainCamp:
			return ELevelObj.MainCamp;
		case EMarketplaceItem.Building_Butchery:
			return ELevelObj.Slaughterhouse;
		case EMarketplaceItem.Building_Trap:
			return ELevelObj.SlavesCage;
		case EMarketplaceItem.Building_ScoutTower:
			return ELevelObj.ScoutTower;
		case EMarketplaceItem.Building_PoisonTower:
			return ELevelObj.PoisonTower;
		default:
			return ELevelObj.Unknown;
		}
	}

	/// <summary>
	/// Only the Order enchantments and spells have a powerup; Order warriors and buildings, and
	/// every Chaos item, return EOrderPowerup.Unknown.
	/// </summary>
	public static EOrderPowerup GetOrderPowerupType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Enchantment_Armour:
			return EOrderPowerup.Armour;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			return EOrderPowerup.DoubleEffort;
		case EMarketplaceItem.Enchantment_Explosives:
			return EOrderPowerup.Explosives;
		case EMarketplaceItem.Enchantment_Repair:
			return EOrderPowerup.Repair;
		case EMarketplaceItem.Spell_Heal:
			return EOrderPowerup.Heal;
		case EMarketplaceItem.Spell_Might:
			return EOrderPowerup.Might;
		case EMarketplaceItem.Spell_Sprint:
			return EOrderPowerup.Sprint;
		case EMarketplaceItem.Spell_Duplicate:
			return EOrderPowerup.Duplicate;
		default:
			return EOrderPowerup.Unknown;
		}
	}

	/// <summary>
	/// Only the four Chaos enchantments map to a powerup. Chaos spells and every other item return
	/// EChaosPowerup.Unknown.
	/// </summary>
	public static EChaosPowerup GetChaosPowerupType(EMarketplaceItem eItem)
	{
		switch (eItem) 
		{
		case EMarketplaceItem.Enchantment_Fear:
			return EChaosPowerup.Fear;
		case EMarketplaceItem.Enchantment_Overwork:
			return EChaosPowerup.Overwork;
		case EMarketplaceItem.Enchantment_PatchUp:
			return EChaosPowerup.PatchUp;
		case EMarketplaceItem.Enchantment_Spikes:
			return EChaosPowerup.Spikes;
		default:
			return EChaosPowerup.Unknown;
		}
	}

	/// <summary>
	/// Eases from fToY at fToTime to fFromY at fFromTime using ratio r mapped to 1-(1-r)^2. At r =
	/// 0.5 that gives 0.75 of the way, so the value moves fast near fToTime and slows toward
	/// fFromTime. The two times must differ.
	/// </summary>
	protected FixedPoint AcceleratedMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
	{
		FixedPoint moveRatio = (fTime - fToTime) / (fFromTime - fToTime);
		moveRatio = (FixedPoint)1f - ((FixedPoint)1f - moveRatio) * ((FixedPoint)1f - moveRatio);
		FixedPoint result = fToY + (fFromY - fToY)*moveRatio;
		return result;
	}

	/// <summary>
	/// Straight linear interpolation between the same endpoints as AcceleratedMove, with r used as
	/// is.
	/// </summary>
	protected FixedPoint NormalMove(FixedPoint fTime, FixedPoint fFromTime, FixedPoint fToTime, FixedPoint fFromY, FixedPoint fToY)
	{
		FixedPoint moveRatio = (fTime - fToTime) / (fFromTime - fToTime);
		FixedPoint result = fToY + (fFromY - fToY)*moveRatio;
		return result;
	}

	/// <summary>
	/// Only stores the flag.
	/// </summary>
	public void Show(bool bShow)
	{
		m_bShow = bShow;
	}
	
	/// <summary>
	/// Shifts every item by fMovePixels and every hole by the same amount converted to hole units.
	/// With a distance of 400 pixels, 20 pixels moves holes by 0.05. The wrap width is
	/// ItemSpacingSum plus the current hole sizes.
	/// </summary>
	public void HorizontalMove(float fMovePixels)
	{
		foreach (MarketplaceItem item in m_allItems)
		{
			item.HorizontalMove(fMovePixels);
		}
		float fDist = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float fMove = fMovePixels / fDist;

		float fAllHolesWidth = ItemSpacingSum + GetTotalHolesSize();
		foreach (var item in m_allHoles)
		{
			item.Position += fMove;
			// A hole pushed outside 0..width is wrapped back into range and forced to a finished,
			// zero-size state. It is dropped only once every hole ahead of it in the list has also
			// finished.
			if ((item.Position < 0) || (item.Position > fAllHolesWidth))
			{
				item.Position = Mathf.Repeat(item.Position, fAllHolesWidth);
				item.ContractionPhase.Value = Phase.MAX;
				item.Size = 0;
			}
		}
	}

	/// <summary>
	/// Moves the selected item by the touch delta since the stored grab point, then caps its y at
	/// the GetItemPicPosY value for its x, rounded to an integer. Any capping is added into the
	/// stored grab y, so it carries into the next delta. For example, with an item at y 80, a grab
	/// at y 50 and a touch at y 70, the item goes to 100; a cap of 95 gives a yChange of -5, and
	/// the grab is stored as 65.
	/// </summary>
	public void MoveAnItem(int nX, int nY)
	{
		if (null == m_selectedItem) 
		{
			return;
		}
		FixedVector2 newTouchPos = (FixedVector2)new Vector2( nX, nY);
		m_selectedItem.Position += newTouchPos - m_vSelectedItemGrabPos;

		FixedPoint minY = MarketplaceItem.GetItemPicPosY(m_selectedItem.Position.x, (FixedPoint)0f, m_game.SharedState.Side == ESide.Chaos);
		FixedPoint newY = (FixedPoint)MathFixed.RoundToInt(MathFixed.Min(m_selectedItem.Position.y, minY));
		FixedPoint yChange = newY - m_selectedItem.Position.y;
		m_selectedItem.Position += new FixedVector2((FixedPoint)0f, yChange);

		m_vSelectedItemGrabPos.x = newTouchPos.x;
		m_vSelectedItemGrabPos.y = newTouchPos.y + yChange;
	}

	/// <summary>
	/// Puts the selected item exactly at the touch point and resets the grab point there, so later
	/// MoveAnItem deltas start from this position. Does nothing when no item is selected.
	/// </summary>
	public void MoveItemWithoutOffset(int nX, int nY)
	{
		if (m_selectedItem == null) 
		{
			return;
		}
		FixedVector2 newTouchPos = new FixedVector2((FixedPoint)nX, (FixedPoint)nY);
		m_selectedItem.Position = newTouchPos;
		m_vSelectedItemGrabPos.x = newTouchPos.x;
		m_vSelectedItemGrabPos.y = newTouchPos.y;
	}

	public void ReleaseGrabbedItem()
	{
		m_selectedItem = null;
	}

	public MarketplaceItem GetSelectedItem()
	{
		return m_selectedItem;
	}

	/// <summary>
	/// Forwards the level limit to every item so each one updates its own building availability.
	/// </summary>
	public void UpdateCanUseBuildingItemsInMap(int nMaxLevel)
	{
		foreach (MarketplaceItem item in m_allItems) 
		{
			item.UpdateCanUseBuildingItemInMap(nMaxLevel);
		}
	}

	public void UpdateCanUseWarriorsSpellInMap()
	{
		foreach (MarketplaceItem item in m_allItems) 
		{
			item.UpdateCanUseWarriorsSpellItemInMap();
		}
	}

	/// <summary>
	/// Takes a type out of the valid list, so GetItemByItemTypeID stops returning it, and fades out
	/// every shown item of that type. List.Remove drops only the first occurrence. A type that is
	/// not present returns early.
	/// </summary>
	public void Remove(EMarketplaceItem eItem)
	{
		if (!AllValidItemTypes.Contains(eItem)) 
		{
			return;
		}
		AllValidItemTypes.Remove(eItem);
		foreach (MarketplaceItem item in AllItems) 
		{
			if (item.Item == eItem) 
			{
				item.FadeOut();
			}
		}
	}

	/// <summary>
	/// Per-frame step; the order of the phases matters.
	/// </summary>
	protected void UpdateMarketplace(FixedPoint fDeltaTime)
	{
		// Each hole advances its phase and then spreads items and the other holes by its Change.
		// After that, HorizontalMove shifts everything, this hole included, by half of Change.
		// With Change c in pixels, items left of the hole end up moving -c/2 and items right of it
		// +3c/2.
		foreach (var item in m_allHoles) 
		{
			item.Update(this, fDeltaTime);
			AdjustItemsAndHoles((FixedPoint)item.Position, item.Change, item);
			float fDist = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
			HorizontalMove(item.Change * fDist * 0.5f);
		}
		// Finished holes are removed only from the front, so one that has finished behind an
		// unfinished hole stays until the holes ahead of it are gone.
		while (m_allHoles.Count > 0) 
		{
			if (!m_allHoles.First.Value.ContractionPhase.IsAtMax()) 
			{
				break;
			}
			m_allHoles.RemoveFirst();
		}

		// Deferred removals from ReplaceWithShrinkingHole happen here, after the hole loops, which
		// keeps m_allItems unchanged while it is being enumerated.
		if (m_allItemsToRemove.Count > 0) 
		{
			foreach (var item in m_allItemsToRemove)
			{
				item.DestroyImages();
				AllItems.Remove(item);
			}
			m_allItemsToRemove.Clear();
		}

		// Every consumed item animates each frame, but the same front-only rule applies to
		// disposal: an item is destroyed only once all items ahead of it in the list have
		// finished.
		foreach (ConsumedItem item in m_allConsumedItems) 
		{
			item.Update(fDeltaTime);
		}
		while (m_allConsumedItems.Count > 0) 
		{
			ConsumedItem item = m_allConsumedItems.First.Value;
			if (!item.FinishedAnimation()) 
			{
				break;
			}
			item.DestroyPic(m_game.World);
			m_allConsumedItems.RemoveFirst();
		}
	}

	/// <summary>
	/// A gap in the item strip. Position is in units of the item travel distance, Size is its
	/// current width, and Change is half of the last size delta, which AdjustItemsAndHoles applies
	/// to each side.
	/// </summary>
	protected class Hole
	{
		public Hole()
		{
			m_contractionPhase = new Phase(Phase.MIN);
		}

		public Phase ContractionPhase
		{
			get { return m_contractionPhase; }
			set { m_contractionPhase = value; }
		}

		public float Position
		{
			get { return m_fPosition; }
			set { m_fPosition = value; }
		}

		public float Size
		{
			get { return m_fSize; }
			set { m_fSize = value; }
		}

		public float Change
		{
			get { return m_fChange; }
			set { m_fChange = value; }
		}

		/// <summary>
		/// Float copy of the outer eased interpolation: ratio r becomes 1-(1-r)^2, so r = 0.5 gives
		/// 0.75.
		/// </summary>
		protected float AcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
		{
			float moveRatio = (fTime - fToTime) / (fFromTime - fToTime);
			moveRatio = 1.0f - (1.0f - moveRatio) * (1.0f - moveRatio);
			float result = fToY + (fFromY - fToY)*moveRatio;
			return result;
		}

		/// <summary>
		/// Opposite easing: r becomes r^2, so r = 0.5 gives 0.25, starting slow near fToTime.
		/// </summary>
		protected float InvAcceleratedMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
		{
			float moveRatio = (fTime - fToTime) / (fFromTime - fToTime);
			moveRatio = moveRatio * moveRatio;
			float result = fToY + (fFromY - fToY)*moveRatio;
			return result;
		}

		protected float NormalMove(float fTime, float fFromTime, float fToTime, float fFromY, float fToY)
		{
			float moveRatio = (fTime - fToTime) / (fFromTime - fToTime);
			float result = fToY + (fFromY - fToY)*moveRatio;
			return result;
		}

		/// <summary>
		/// Piecewise curve over the phase value y, tested from the highest breakpoint down. Each
		/// segment runs from its fToY at its lower breakpoint to its fFromY at its upper one. As y
		/// rises from 0, the curve goes 0, -0.1 at 0.08, 1 at 0.5, 0.9 at 5/8, 1 at 6/8, 0.98 at
		/// 7/8 and 1 at 1. Values of y below 0 return 0.
		/// </summary>
		protected float GetChaosSizeFromPhase()
		{
			float y0 = 1.0f;
			float y1 = 0.98f;
			float y2 = 1.0f;
			float y3 = 0.9f;
			float y4 = 1.0f;
			float y5 = -0.1f;
			float y6 = 0.0f;
			float y7 = 1.0f;
			float yp1 = 7.0f/8.0f;
			float yp2 = 6.0f/8.0f;
			float yp3 = 5.0f/8.0f;
			float yp4 = 4.0f/8.0f;
			float yp5 = 0.08f;
			float yp6  = 0.0f/8.0f;
			float y = m_contractionPhase.Value.ToFloat();
			if (y >= yp1) 
			{
				return NormalMove(y, y7, yp1, y0, y1);
			}
			if (y >= yp2)
			{
				return AcceleratedMove(y, yp1, yp2, y1, y2);
			}
			if (y >= yp3) 
			{
				return InvAcceleratedMove(y, yp2, yp3, y2, y3);
			}
			if (y >= yp4)
			{
				return AcceleratedMove(y, yp3, yp4, y3, y4);
			}
			if (y >= yp5)
			{
				return InvAcceleratedMove(y, yp4, yp5, y4, y5);
			}
			if (y >= yp6) 
			{
				return AcceleratedMove(y, yp5, yp6, y5, y6);
			}
			return 0.0f;
		}

		/// <summary>
		/// Advances the phase with a side-specific animation time, recomputes Size from it, and
		/// stores half of the size delta as Change.
		/// </summary>
		public void Update(Marketplace marketplace, FixedPoint fDeltaTime)
		{
			float oldSize = m_fSize;
			bool isOrder = marketplace.Game.SharedState.Side == ESide.Order;
			FixedPoint contractionTime = !isOrder ? Global.Consts.UI.Marketplace.Contraction.AnimationTime.Chaos : Global.Consts.UI.Marketplace.Contraction.AnimationTime.Order;
			m_contractionPhase.Increment(fDeltaTime, contractionTime);
			float fSpacing = Global.Consts.UI.Marketplace.ItemSpacing;
			m_fSize = 0;
			if (isOrder) 
			{
				// Order curve from InvValue v: take s = 2v-1, ease |s| as 1-(1-|s|)^2, restore the
				// sign, and map back to 0..1. Thus v = 1 gives full spacing, v = 0.75 gives 0.875,
				// v = 0.5 gives 0.5 (Mathf.Sign(0) is 1), and v = 0 gives 0.
				m_fSize = m_contractionPhase.InvValue.ToFloat() * 2.0f - 1.0f;
				float signal = Mathf.Sign(m_fSize);
				m_fSize = Mathf.Abs(m_fSize);
				m_fSize = 1.0f - (1.0f - m_fSize) * (1.0f - m_fSize);
				m_fSize *= signal;
				m_fSize = (m_fSize + 1.0f)/2.0f;
				m_fSize = fSpacing * m_fSize;
			}
			else  //chaos
			{
				// Chaos size is the spacing times one minus the curve. It overshoots to 1.1
				// spacing where the curve reaches -0.1, and falls to 0 where the curve reaches 1.
				m_fSize = fSpacing * (1.0f - GetChaosSizeFromPhase());
			}
			// Halved because AdjustItemsAndHoles moves each side of the hole by this amount, so
			// the two sides together add up to the full size delta.
			m_fChange = (m_fSize - oldSize) / 2.0f;
		}
		protected Phase m_contractionPhase;
		protected float m_fPosition;
		protected float m_fSize;
		protected float m_fChange;
	}

	protected Phase m_hidingPhase = new Phase();

	protected Game m_game;
	protected BattleResources m_currentResources;
	protected MarketplaceElements m_elements;
	/// <summary>
	/// Items currently shown in the strip; entries leave through the deferred removal in
	/// UpdateMarketplace.
	/// </summary>
	protected List<MarketplaceItem> m_allItems = new List<MarketplaceItem>();
	/// <summary>
	/// Items waiting to be destroyed at the next UpdateMarketplace; cleared after each pass.
	/// </summary>
	protected List<MarketplaceItem> m_allItemsToRemove = new List<MarketplaceItem>();
	protected FixedPoint m_fMarketplaceScrollMult = (FixedPoint)1.0f;
	protected bool m_bShow = true;
	protected Sprite2D m_MarketplacePanel;
	/// <summary>
	/// Last touch point, adjusted for y capping, that MoveAnItem measures its drag delta from.
	/// </summary>
	protected FixedVector2 m_vSelectedItemGrabPos = FixedVector2.zero;
	protected List<EMarketplaceItem> m_allValidItemTypes = new List<EMarketplaceItem>(34);
	protected List<EMarketplaceItem> m_allAvailableItemTypes = new List<EMarketplaceItem>(34);
	protected List<FixedPoint> m_allItemWeights = new List<FixedPoint>(34);
	protected bool  m_bLockMarketplaceItems;
	/// <summary>
	/// Consumed items in insertion order; disposed from the front once their animation finishes.
	/// </summary>
	protected LinkedList<ConsumedItem> m_allConsumedItems = new LinkedList<ConsumedItem>();
	protected MarketplaceItem m_selectedItem;
	protected int m_nItemsBought;
	/// <summary>
	/// Holes in creation order; the front-only removal in UpdateMarketplace depends on this order.
	/// </summary>
	protected LinkedList<Hole> m_allHoles = new LinkedList<Hole>();
	/// <summary>
	/// Combined with GetTotalHolesSize to give the wrap width for hole positions;
	/// ReplaceWithShrinkingHole takes one spacing off it.
	/// </summary>
	protected float m_fItemSpacingSum;

	protected FastTexture m_texMarketplacePanel;
	protected int nDepth;
}
