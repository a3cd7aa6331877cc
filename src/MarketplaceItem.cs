/*
 * Models one buyable entry in the battle marketplace bar. It owns four display objects taken from
 * the world: the item sprite, the price tag, the lock sprite and the price text. It picks
 * textures, a paying resource and a price for its EMarketplaceItem, and moves through a small
 * state machine. The constructor runs SetupItem, which calls SetupItemType, then SetupItemPrice,
 * then UpdateItemAvailability, and reads a level object radius from the side's prefabs. Each frame
 * the owner calls Update, which lays the images on an arc from the normalised bar position and
 * refreshes their enabled look. PayAndConsumeAtScreenPos starts a respawn or a fade, and a
 * finished fade hands the item back to the marketplace as a shrinking hole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarketplaceItem
{
	/// <summary>
	/// Normal, FadeOut and Respawn each have a branch in Update. Dead is set when a fade finishes,
	/// and Update has no case for it, so a dead item is no longer moved or refreshed.
	/// </summary>
	public enum EState
	{
		Normal,
		FadeOut,
		Respawn,
		Dead
	}

	protected Marketplace m_marketplace;
	protected MarketplaceElements m_elements;
	protected Game m_game;
	protected ItemDataManager m_itemManager;
	/// <summary>
	/// Type, item, resource and the two price tag textures are written only by the two Setup
	/// switches. An item that matches no case keeps its earlier values.
	/// </summary>
	protected EMarketplaceItemType m_eItemType;
	protected EMarketplaceItem m_eItem;
	protected EBattleResource m_eResource;
	/// <summary>
	/// Comes from the item manager for buildings, warriors and enchantments, and from Global spell
	/// cost constants for spells; RecalculateFinalPrice rounds it into m_nFinalPrice.
	/// </summary>
	protected FixedPoint m_fBasePrice;
	protected FixedPoint m_fPriceMult;
	/// <summary>
	/// The integer shown on the price tag, compared against the player's resource and deducted on
	/// purchase.
	/// </summary>
	protected int m_nFinalPrice;
	protected MarketplaceItem.EState m_eState;
	/// <summary>
	/// Progress of the current FadeOut or Respawn animation. Every entry into one of these states
	/// resets it to Phase.MIN, so each animation starts from the beginning.
	/// </summary>
	protected Phase m_animationPhase = new Phase(Phase.MIN);
	protected Sprite2D m_itemPic;
	protected Sprite2D m_priceTagPic;
	protected Sprite2D m_lockedPic;
	protected FastTexture m_itemTexEnabled;
	protected FastTexture m_itemTexDisabled;
	protected FastTexture m_priceTagTexEnabled;
	protected FastTexture m_priceTagTexDisabled;
	protected Text m_priceText;
	/// <summary>
	/// Normalised position along the bar: 0 maps to ItemPosFromX and 1 to ItemPosToX.
	/// HorizontalMove may leave it above 1, up to the bar's wrap width, which puts the item past
	/// ItemPosToX.
	/// </summary>
	protected float m_fHorizontalPosition;
	protected Battle m_battle;
	protected Shop m_shop;
	protected World m_world;
	protected BattleResources m_currentResource;
	/// <summary>
	/// Copied from the radius of the side's level object prefab that matches this item. If no
	/// prefab matches it keeps its default.
	/// </summary>
	protected FixedPoint m_fLevelObjRadius;
	/// <summary>
	/// Starts true. Only UpdateCanUseBuildingItemInMap ever sets it false, and
	/// UpdateItemAvailability shows disabled textures while it is false.
	/// </summary>
	protected bool m_bCanUseInMap = true;
	/// <summary>
	/// When set, UpdateImages draws the item sprite at GrabbedItemAlpha and ignores the fade or
	/// respawn alpha it was given.
	/// </summary>
	protected bool m_bSemiTransparent;
	/// <summary>
	/// The caller's list is kept by reference; the constructor only uses it once, to set
	/// m_bAvailable.
	/// </summary>
	protected List<EMarketplaceItem> m_AvailableItems;
	/// <summary>
	/// Textures come in enabled/disabled pairs at indices 2k and 2k+1, chosen in SetupItemType.
	/// Order and Chaos items share the same slots.
	/// </summary>
	protected FastTexture[] m_texAllMarketplaceItems;
	protected FastTexture[] m_texAllMarketplacePriceTags;
	/// <summary>
	/// Whether this entry is unlocked in the marketplace. It decides whether the lock sprite or the
	/// price tag and text are shown.
	/// </summary>
	protected bool m_bAvailable;
	/// <summary>
	/// Lets the item ignore LockMarketplaceItems when grabbing and when choosing text alpha. Reset
	/// clears it when there is a battle, so callers must set it after construction.
	/// </summary>
	protected bool m_bAvailableForTutorial;
	/// <summary>
	/// Chooses Respawn over FadeOut after a purchase. It stays true until FadeOut() clears it, and
	/// nothing in this class sets it back.
	/// </summary>
	protected bool m_bRespawnAfterConsumption = true;
	/// <summary>
	/// True for a spell or enchantment that the item manager lists as available but that is not in
	/// this marketplace's list. Such an item shows neither price nor lock.
	/// </summary>
	protected bool m_bDisabledSpell;

	public EMarketplaceItemType ItemType
	{
		get
		{
			return this.m_eItemType;
		}
		set
		{
			this.m_eItemType = value;
		}
	}

	public EMarketplaceItem Item
	{
		get
		{
			return this.m_eItem;
		}
		set
		{
			this.m_eItem = value;
		}
	}

	public EBattleResource Resource
	{
		get
		{
			return this.m_eResource;
		}
	}

	public int FinalPrice
	{
		get
		{
			return this.m_nFinalPrice;
		}
	}

	public MarketplaceItem.EState State
	{
		get
		{
			return this.m_eState;
		}
		set
		{
			this.m_eState = value;
		}
	}

	public Sprite2D ItemPic
	{
		get
		{
			return this.m_itemPic;
		}
		set
		{
			this.m_itemPic = value;
		}
	}

	public Sprite2D PriceTagPic
	{
		get
		{
			return this.m_priceTagPic;
		}
		set
		{
			this.m_priceTagPic = value;
		}
	}

	public Sprite2D LockedPic
	{
		get
		{
			return this.m_lockedPic;
		}
		set
		{
			this.m_lockedPic = value;
		}
	}

	public FastTexture ItemTexEnabled
	{
		get
		{
			return this.m_itemTexEnabled;
		}
		set
		{
			this.m_itemTexEnabled = value;
		}
	}

	public Text PriceText
	{
		get
		{
			return this.m_priceText;
		}
		set
		{
			this.m_priceText = value;
		}
	}

	public float HorizontalPosition
	{
		get
		{
			return this.m_fHorizontalPosition;
		}
		set
		{
			this.m_fHorizontalPosition = value;
		}
	}

	public FixedPoint LevelObjRadius
	{
		get
		{
			return this.m_fLevelObjRadius;
		}
		set
		{
			this.m_fLevelObjRadius = value;
		}
	}

	public bool IsSemiTransparent
	{
		get
		{
			return this.m_bSemiTransparent;
		}
		set
		{
			this.m_bSemiTransparent = value;
		}
	}

	/// <summary>
	/// Setting this only changes a flag. Textures, lock and price visibility follow on the next
	/// UpdateItemAvailability or UpdateImages, which Update calls every frame in Normal and
	/// Respawn.
	/// </summary>
	public bool Available
	{
		get
		{
			return this.m_bAvailable;
		}
		set
		{
			this.m_bAvailable = value;
		}
	}

	public bool AvailableForTutorial
	{
		get
		{
			return this.m_bAvailableForTutorial;
		}
		set
		{
			this.m_bAvailableForTutorial = value;
		}
	}

	public bool CanUseInMap
	{
		get
		{
			return this.m_bCanUseInMap;
		}
	}

	/// <summary>
	/// Reads and writes the item sprite's centre directly. After DestroyImages the sprite is null
	/// and this property must not be used.
	/// </summary>
	public FixedVector2 Position
	{
		get
		{
			return this.m_itemPic.CenterPos;
		}
		set
		{
			this.m_itemPic.CenterPos = value;
		}
	}

	/// <summary>
	/// The order here matters. The sprites, m_bAvailable and both texture arrays must all be set
	/// before SetupItem runs, because SetupItem reads each of them. Depths stack as item nDepth,
	/// tag and lock nDepth+1, text nDepth+2. The tag, lock and text start fully transparent, and
	/// SetupItem makes visible only those that fit the availability.
	/// </summary>
	public MarketplaceItem(Battle battle, World world, Marketplace marketplace, BattleResources currentResource, float fHorisontalPos, EMarketplaceItem eItem, List<EMarketplaceItem> availableItems, int nDepth)
	{
		this.m_battle = battle;
		this.m_elements = battle.MarketElements;
		this.m_game = this.m_battle.Game;
		this.m_world = world;
		this.m_marketplace = marketplace;
		this.m_currentResource = currentResource;
		// The item manager supplies building, warrior and enchantment costs and the global
		// Available flag for each item.
		this.m_itemManager = this.m_game.SharedState.ItemManager;
		this.m_itemPic = this.m_world.Sprites.Create();
		this.m_itemPic.Depth = nDepth;
		this.m_priceTagPic = this.m_world.Sprites.Create();
		this.m_priceTagPic.Depth = nDepth + 1;
		this.m_priceTagPic.Alpha = FixedPoint.Zero;
		this.m_lockedPic = this.m_world.Sprites.Create();
		this.m_lockedPic.Texture = this.m_elements.m_texMarketplaceItemLocked;
		this.m_lockedPic.Depth = nDepth + 1;
		this.m_lockedPic.Alpha = FixedPoint.Zero;
		this.m_priceText = world.Texts.Create();
		this.m_priceText.Font = this.m_battle.CommonElements.FontResources;
		this.m_priceText.Depth = nDepth + 2;
		this.m_priceText.Alpha = FixedPoint.Zero;
		this.m_fHorizontalPosition = fHorisontalPos;
		this.m_AvailableItems = availableItems;
		// Availability is fixed here from the caller's list; a duplicate entry makes no difference
		// to Contains.
		this.m_bAvailable = this.m_AvailableItems.Contains(eItem);
		this.m_texAllMarketplaceItems = this.m_elements.m_texAllMarketplaceItems;
		this.m_texAllMarketplacePriceTags = this.m_elements.m_texAllMarketplacePriceTags;
		// Runs last, because it needs every field assigned above.
		this.SetupItem(eItem);
	}

	/// <summary>
	/// Horizontal gap between the item and price tag centres, divided by Stage.FixX to undo screen
	/// scaling. For example, a gap of 32 with FixX 1.6 gives 20. UpdateImages moves only the tag
	/// while this item is selected, so the gap is zero except when the selected item's sprite has
	/// been moved away from the bar.
	/// </summary>
	public float GetItemPicAndTagOffetXIn800()
	{
		return (m_itemPic.CenterPos.x - m_priceTagPic.CenterPos.x).ToFloat() / Stage.FixX.ToFloat();
	}

	/// <summary>
	/// Does not check affordability itself, so callers should test
	/// DoesPlayerHaveEnoughResourceToBuy first. It restarts the phase and switches to Respawn, or
	/// to FadeOut once FadeOut() has been called. It then records and pays the price, and sends a
	/// copy of the sprite flying to vScreenPos.
	/// </summary>
	public void PayAndConsumeAtScreenPos(FixedVector2 vScreenPos)
	{
		this.m_animationPhase.Value = Phase.MIN;
		this.m_eState = ((!this.m_bRespawnAfterConsumption) ? MarketplaceItem.EState.FadeOut : MarketplaceItem.EState.Respawn);
		// The shared spent total grows by the same rounded price that Pay deducts just below, so
		// the two stay in step.
		this.m_battle.Game.SharedState.ResourcesSpent += this.m_nFinalPrice;
		this.m_currentResource.Pay(this.m_eResource, this.m_nFinalPrice);
		// A separate sprite is created so that the marketplace sprite can restart its fade-in at
		// once while the copy travels. After AddConsumedItem the marketplace holds the copy, and
		// DestroyImages does not touch it.
		Sprite2D spriteConsumedItem = this.m_world.Sprites.Create();
		spriteConsumedItem.Texture = this.m_itemPic.Texture;
		spriteConsumedItem.ResizeToTextureFixNoStretch();
		spriteConsumedItem.Depth = this.m_itemPic.Depth;
		spriteConsumedItem.CenterPos = this.m_itemPic.CenterPos;
		ConsumedItem consumedItem = new ConsumedItem(spriteConsumedItem, this.m_itemPic.CenterPos, vScreenPos);
		this.m_marketplace.AddConsumedItem(consumedItem);
	}

	/// <summary>
	/// Because | binds tighter than &amp;&amp;, this reads: a battle exists, and (the marketplace
	/// is not locked or the item is tutorial-enabled), and the state is Normal or Respawn, and the
	/// item is available. A respawning item can be grabbed while it fades in. Affordability is not
	/// part of this test.
	/// </summary>
	public bool CanBeGrabbed()
	{
		return !(null == this.m_battle) && !this.m_battle.GUI.Marketplace.LockMarketplaceItems | this.AvailableForTutorial && (this.m_eState == MarketplaceItem.EState.Normal || this.m_eState == MarketplaceItem.EState.Respawn) && (this.m_bAvailable);
	}

	/// <summary>
	/// An exact match counts as enough: holding 50 of the resource for a price of 50 returns true.
	/// The resource read is the one SetupItemPrice chose, so SetupItemPrice must have run first.
	/// </summary>
	public bool DoesPlayerHaveEnoughResourceToBuy()
	{
		bool bHasEnoughResource = true;
		FixedPoint fCurrentResource = (FixedPoint)this.m_currentResource.GetResource(this.m_eResource);
		bHasEnoughResource = (fCurrentResource >= (FixedPoint)this.m_nFinalPrice);
		return bHasEnoughResource;
	}

	public int GetCurrentResource()
	{
		return this.m_currentResource.GetResource(this.m_eResource);
	}

	/// <summary>
	/// Returns the item to Normal with a fully opaque sprite. Without a battle, the tag and text
	/// alphas are left untouched, so they stay at the zero set in the constructor.
	/// </summary>
	protected void Reset()
	{
		this.m_eState = MarketplaceItem.EState.Normal;
		this.m_animationPhase.Value = Phase.MIN;
		this.m_itemPic.Alpha = FixedPoint.One;
		if (null != this.m_battle)
		{
			this.m_bAvailableForTutorial = false;
			if (this.m_bAvailable)
			{
				this.m_priceTagPic.Alpha = FixedPoint.One;
				// Visible text may still be dimmed, since GetTextAlpha lowers alpha while the
				// marketplace is locked.
				this.m_priceText.Alpha = this.GetTextAlpha();
			}
			else
			{
				this.m_priceTagPic.Alpha = FixedPoint.Zero;
				this.m_priceText.Alpha = FixedPoint.Zero;
			}
		}
	}

	/// <summary>
	/// Re-runs the price switch for the current Item and rewrites the text, so later cost values
	/// from the item manager or a changed Item become visible.
	/// </summary>
	public void UpdateItemPrice()
	{
		this.SetupItemPrice(this.Item);
		this.UpdatePriceValueText();
	}

	/// <summary>
	/// The scale is applied after resizing to the text, so the 0.575 factor shrinks the already
	/// fitted label.
	/// </summary>
	public void UpdatePriceValueText()
	{
		this.RecalculateFinalPrice();
		this.m_priceText.Value = this.m_nFinalPrice.ToString();
		this.m_priceText.ResizeToFitTextFixNoStretch();
		this.m_priceText.Scale = (FixedPoint)0.575f;
	}

	/// <summary>
	/// Steps run in a fixed order. Reset comes first, then textures, then price, then availability.
	/// UpdateItemAvailability reads m_eResource through DoesPlayerHaveEnoughResourceToBuy and the
	/// textures chosen by SetupItemType, so it must follow both.
	/// </summary>
	protected void SetupItem(EMarketplaceItem eItem)
	{
		this.Reset();
		this.SetupItemType(eItem);
		if (null != this.m_battle)
		{
			this.SetupItemPrice(eItem);
		}
		this.UpdateItemAvailability();
		// The lock is centred on the item sprite's position at this moment. UpdateImages keeps it
		// there afterwards.
		if (!this.m_bAvailable)
		{
			this.m_lockedPic.Alpha = FixedPoint.One;
			this.m_lockedPic.CenterPos = this.Position;
		}
		// The rest needs a battle for the price UI, the side and the prefab lists; without one,
		// only the lock and item sprites are resized at the end.
		if (null != this.m_battle)
		{
			if (this.m_bAvailable)
			{
				this.m_priceTagPic.Alpha = FixedPoint.One;
				this.m_priceText.Alpha = this.GetTextAlpha();
			}
			else
			{
				this.m_priceTagPic.Alpha = FixedPoint.Zero;
				this.m_priceText.Alpha = FixedPoint.Zero;
			}
			// Resized here because SetupItemPrice and UpdateItemAvailability have by now set the
			// tag texture.
			this.m_priceTagPic.ResizeToTextureFixNoStretch();
			this.UpdatePriceValueText();
			// Searches the player's own side's prefab list for a level object matching this item.
			// The loop never breaks, so if several prefabs match, the last one's radius is kept.
			if (this.m_battle.Game.SharedState.Side == ESide.Order)
			{
				foreach (GameObject prfbLevelObj in this.m_battle.m_prfbOrderLevelObjs)
				{
					LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
					// Prefabs without a LevelObjData component are skipped. The comparison uses
					// Unity's object equality, so a destroyed component also counts as null.
					if (!(null == levelObjData))
					{
						ELevelObj levelObj = levelObjData.m_levelObj;
						if (levelObj == Marketplace.GetLevelObjType(eItem))
						{
							this.m_fLevelObjRadius = (FixedPoint)levelObjData.m_radius;
						}
					}
				}
			}
			else
			{
				foreach (GameObject prfbLevelObj in this.m_battle.m_prfbChaosLevelObjs)
				{
					LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
					if (!(null == levelObjData))
					{
						ELevelObj levelObj = levelObjData.m_levelObj;
						if (levelObj == Marketplace.GetLevelObjType(eItem))
						{
							this.m_fLevelObjRadius = (FixedPoint)levelObjData.m_radius;
						}
					}
				}
			}
		}
		// Runs even without a battle, so the item and lock sprites always take their texture's
		// native size.
		this.m_lockedPic.ResizeToTextureFixNoStretch();
		this.m_itemPic.ResizeToTextureFixNoStretch();
	}

	/// <summary>
	/// Maps each item to its category and its enabled/disabled texture pair. Paired Order and Chaos
	/// items use the same slots; for example, Castle and MainCamp both use 0 and 1. Indices follow
	/// the array layout, not the case order: Repair takes 22/23 while Explosives takes 20/21. There
	/// is no default case, so an unknown item keeps the previous values.
	/// </summary>
	protected void SetupItemType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
		case EMarketplaceItem.Building_Castle:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_Castle;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[0];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[1];
			break;
		case EMarketplaceItem.Building_Cottage:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_Cottage;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[2];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[3];
			break;
		case EMarketplaceItem.Building_Temple:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_Temple;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[4];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[5];
			break;
		case EMarketplaceItem.Building_GuardTower:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_GuardTower;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[6];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[7];
			break;
		case EMarketplaceItem.Building_CannonTower:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_CannonTower;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[8];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[9];
			break;
		case EMarketplaceItem.Warrior_Mercenary:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_Mercenary;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[10];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[11];
			break;
		case EMarketplaceItem.Warrior_Knight:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_Knight;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[12];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[13];
			break;
		case EMarketplaceItem.Warrior_Paladin:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_Paladin;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[14];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[15];
			break;
		case EMarketplaceItem.Warrior_ChiefPaladin:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_ChiefPaladin;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[16];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[17];
			break;
		case EMarketplaceItem.Enchantment_Armour:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_Armour;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[18];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[19];
			break;
		case EMarketplaceItem.Enchantment_Repair:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_Repair;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[22];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[23];
			break;
		case EMarketplaceItem.Enchantment_Explosives:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_Explosives;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[20];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[21];
			break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_DoubleEffort;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[24];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[25];
			break;
		case EMarketplaceItem.Spell_Heal:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Heal;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[26];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[27];
			break;
		case EMarketplaceItem.Spell_Sprint:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Sprint;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[28];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[29];
			break;
		case EMarketplaceItem.Spell_Might:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Might;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[30];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[31];
			break;
		case EMarketplaceItem.Spell_Duplicate:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Duplicate;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[32];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[33];
			break;
		case EMarketplaceItem.Building_MainCamp:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_MainCamp;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[0];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[1];
			break;
		case EMarketplaceItem.Building_Trap:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_Trap;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[4];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[5];
			break;
		case EMarketplaceItem.Building_Butchery:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_Butchery;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[2];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[3];
			break;
		case EMarketplaceItem.Building_ScoutTower:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_ScoutTower;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[6];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[7];
			break;
		case EMarketplaceItem.Building_PoisonTower:
			this.m_eItemType = EMarketplaceItemType.Building;
			this.m_eItem = EMarketplaceItem.Building_PoisonTower;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[8];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[9];
			break;
		case EMarketplaceItem.Warrior_Goblin:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_Goblin;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[10];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[11];
			break;
		case EMarketplaceItem.Warrior_Orc:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_Orc;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[12];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[13];
			break;
		case EMarketplaceItem.Warrior_Mutant:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_Mutant;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[14];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[15];
			break;
		case EMarketplaceItem.Warrior_SuperMutant:
			this.m_eItemType = EMarketplaceItemType.Warrior;
			this.m_eItem = EMarketplaceItem.Warrior_SuperMutant;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[16];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[17];
			break;
		case EMarketplaceItem.Enchantment_PatchUp:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_PatchUp;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[18];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[19];
			break;
		case EMarketplaceItem.Enchantment_Fear:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_Fear;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[20];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[21];
			break;
		case EMarketplaceItem.Enchantment_Overwork:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_Overwork;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[22];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[23];
			break;
		case EMarketplaceItem.Enchantment_Spikes:
			this.m_eItemType = EMarketplaceItemType.Enchantment;
			this.m_eItem = EMarketplaceItem.Enchantment_Spikes;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[24];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[25];
			break;
		case EMarketplaceItem.Spell_Berserker:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Berserker;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[26];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[27];
			break;
		case EMarketplaceItem.Spell_StoneSkin:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_StoneSkin;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[28];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[29];
			break;
		case EMarketplaceItem.Spell_Reanimate:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Reanimate;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[30];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[31];
			break;
		case EMarketplaceItem.Spell_Invisibility:
			this.m_eItemType = EMarketplaceItemType.Spell;
			this.m_eItem = EMarketplaceItem.Spell_Invisibility;
			this.m_itemTexEnabled = this.m_texAllMarketplaceItems[32];
			this.m_itemTexDisabled = this.m_texAllMarketplaceItems[33];
			break;
		}
	}

	/// <summary>
	/// Decides which resource pays and which tag textures show. Order buildings and ordinary
	/// warriors pay OrderFood, while ChiefPaladin, enchantments and spells pay Faith. Chaos
	/// buildings and ordinary warriors pay ChaosFood, while SuperMutant, enchantments and spells
	/// pay Rage. Tags 0/1 are for buildings, 4 with disabled 1 for ordinary warriors, 5/6 for the
	/// top warrior, and 2/3 for enchantments and spells.
	/// </summary>
	protected void SetupItemPrice(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
		case EMarketplaceItem.Building_Castle:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			// Building prices are looked up by level object type, not by marketplace item, so
			// items that map to the same level object get the same cost.
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Cottage:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Temple:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_GuardTower:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_CannonTower:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		// Ordinary warriors have their own enabled tag but reuse the buildings' disabled tag at
		// index 1.
		case EMarketplaceItem.Warrior_Mercenary:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[4];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Knight:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[4];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Paladin:
			this.m_eResource = EBattleResource.OrderFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[4];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		// The top Order warrior is the one warrior that pays Faith, with its own tag pair 5/6.
		case EMarketplaceItem.Warrior_ChiefPaladin:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[5];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[6];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Armour:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Repair:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Explosives:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_DoubleEffort:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		// Spell prices come from fixed Global constants, not from the item manager.
		case EMarketplaceItem.Spell_Heal:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Heal;
			break;
		case EMarketplaceItem.Spell_Sprint:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Sprint;
			break;
		case EMarketplaceItem.Spell_Might:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Might;
			break;
		case EMarketplaceItem.Spell_Duplicate:
			this.m_eResource = EBattleResource.Faith;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Duplicate;
			break;
		case EMarketplaceItem.Building_MainCamp:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Trap:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_Butchery:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_ScoutTower:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Building_PoisonTower:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[0];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetBuildingCost(Marketplace.GetLevelObjType(eItem));
			break;
		case EMarketplaceItem.Warrior_Goblin:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[4];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Orc:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[4];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Warrior_Mutant:
			this.m_eResource = EBattleResource.ChaosFood;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[4];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[1];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		// The top Chaos warrior mirrors ChiefPaladin: it pays Rage and uses tags 5/6.
		case EMarketplaceItem.Warrior_SuperMutant:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[5];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[6];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetWarriorCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_PatchUp:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Fear:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Overwork:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Enchantment_Spikes:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)this.m_itemManager.GetEnchantmentCost(eItem);
			break;
		case EMarketplaceItem.Spell_Berserker:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Berserker;
			break;
		case EMarketplaceItem.Spell_StoneSkin:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.StoneSkin;
			break;
		case EMarketplaceItem.Spell_Reanimate:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Reanimate;
			break;
		case EMarketplaceItem.Spell_Invisibility:
			this.m_eResource = EBattleResource.Rage;
			this.m_priceTagTexEnabled = this.m_texAllMarketplacePriceTags[2];
			this.m_priceTagTexDisabled = this.m_texAllMarketplacePriceTags[3];
			this.m_fBasePrice = (FixedPoint)Global.Consts.Battle.Spells.Cost.Invisibility;
			break;
		}
	}

	/// <summary>
	/// Rounds the base price to the nearest integer; for example, 12.4 becomes 12 and 12.6 becomes
	/// 13.
	/// </summary>
	public void RecalculateFinalPrice()
	{
		this.m_nFinalPrice = MathFixed.RoundToInt(this.m_fBasePrice);
	}

	/// <summary>
	/// Turns a move into normalised bar units by dividing by the bar span. For example, with FromX
	/// 100 and ToX 700 a move of 60 adds 0.1. The result wraps over ItemSpacingSum plus the total
	/// hole size.
	/// </summary>
	public void HorizontalMove(float fMovePx)
	{
		float fDist = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float fMove = fMovePx / fDist;
		this.m_fHorizontalPosition += fMove;
		float fAllHolesWidth = this.m_marketplace.ItemSpacingSum + this.m_marketplace.GetTotalHolesSize();
		// Values inside [0, width] are left as they are, including exactly the width. Outside,
		// Mathf.Repeat wraps them: with width 1.2, 1.3 becomes 0.1 and −0.1 becomes 1.1.
		if (this.m_fHorizontalPosition < 0f || this.m_fHorizontalPosition > fAllHolesWidth)
		{
			this.m_fHorizontalPosition = Mathf.Repeat(this.m_fHorizontalPosition, fAllHolesWidth);
		}
	}

	/// <summary>
	/// Interpolates from FromX towards ToX by the normalised position, then scales to the screen.
	/// With FromX 100, ToX 700 and position 0.5 this gives 400 × FixX; positions above 1 land past
	/// ToX.
	/// </summary>
	public float GetItemPosX()
	{
		float fDist = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float fPosX = Global.Consts.UI.Marketplace.ItemPosFromX + fDist * this.m_fHorizontalPosition;
		return fPosX * Stage.FixX.ToFloat();
	}

	/// <summary>
	/// Same interpolation in FixedPoint without the FixX scaling. The 0.5 example gives 400.
	/// </summary>
	public FixedPoint GetItemPosXUnscaled()
	{
		FixedPoint fDist = (FixedPoint)(Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX);
		FixedPoint fPosX = (FixedPoint)Global.Consts.UI.Marketplace.ItemPosFromX + fDist * (FixedPoint)this.m_fHorizontalPosition;
		return fPosX;
	}

	/// <summary>
	/// fPosX is a screen X already scaled by FixX, as GetItemPosX returns; it is divided back
	/// before the bar position is found. The result is a Y measured from ScreenHeight plus the
	/// marketplace offset.
	/// </summary>
	public static FixedPoint GetItemPicPosY(FixedPoint fPosX, FixedPoint fMarketplaceOffsetY, bool bChaos)
	{
		FixedPoint fDist = (FixedPoint)(Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX);
		// fBarPos is the item's normalised position along the bar: 0 at ItemPosFromX and 1 at
		// ItemPosToX. For Chaos it is shifted by a fixed phase offset, so that side's arc peaks at
		// a different point.
		FixedPoint fBarPos = (fPosX / Stage.FixX - (FixedPoint)Global.Consts.UI.Marketplace.ItemPosFromX) / fDist;
		if (bChaos)
		{
			fBarPos -= Global.Consts.UI.Marketplace.ChaosMarketplaceHorizontalPhaseOffset;
		}
		// A triangle wave over fBarPos. It is 0 at either end, 1 in the middle, and goes negative
		// outside 0..1. For example, fBarPos = 0.25 gives (0.5 - 0.25) * 2 = 0.5.
		FixedPoint fTriangle = (FixedPoint.Half - MathFixed.Abs(fBarPos - FixedPoint.Half)) * (FixedPoint)2f;
		FixedPoint fLiftShare = (FixedPoint)0.85f;
		// This keeps 15% of the lift even at the ends. With fTriangle = 0, fLift = 0.15; with
		// fTriangle = 1, fLift = 1.
		// The sine of fLift·π/2 then scales the height to at most 68 units at the centre, so items
		// form a curved arc.
		FixedPoint fLift = FixedPoint.One - fLiftShare + fLiftShare * fTriangle;
		FixedPoint fArcHeight = MathFixed.Sin(fLift * MathFixed.PI / (FixedPoint)2) * (FixedPoint)68f;
		// Subtracting the arc height lifts the item from the bottom edge. At the ends
		// sin(0.15·π/2) ≈ 0.233 gives about 15.9, so items rise from roughly 16 units at the edges
		// to 68 at the peak, each times FixNoStretch.
		FixedPoint fPosY = (FixedPoint)Stage.ScreenHeight + fMarketplaceOffsetY - fArcHeight * Stage.FixNoStretch;
		return fPosY;
	}

	/// <summary>
	/// The Chaos phase offset is applied only when the local player's side is Chaos, so both sides
	/// use the same formula.
	/// </summary>
	protected FixedVector2 GetItemPicPos(FixedPoint fMarketplaceOffsetY)
	{
		FixedPoint fPosX = (FixedPoint)this.GetItemPosX();
		FixedPoint fPosY = MarketplaceItem.GetItemPicPosY(fPosX, fMarketplaceOffsetY, this.m_game.SharedState.Side == ESide.Chaos);
		return new FixedVector2(fPosX, fPosY);
	}

	/// <summary>
	/// Hit test against the bar position computed here, not the sprite's current centre, so a
	/// dragged sprite still hits where its slot is. For example, with ItemSensitiveAreaMult 1 and
	/// FixNoStretch 1, any touch closer than 48 units counts. The price tag's own area also counts.
	/// </summary>
	public bool IsPointWithinItem(FixedPoint fMarketplaceOffsetY, int nX, int nY)
	{
		FixedVector2 vItemPicPos = this.GetItemPicPos(fMarketplaceOffsetY);
		FixedVector2 vTouchPos = new FixedVector2((FixedPoint)nX, (FixedPoint)nY);
		FixedPoint fDistance = (vItemPicPos - vTouchPos).Magnitude();
		FixedPoint fHitRadius = (FixedPoint)48 * Global.Consts.UI.Marketplace.ItemSensitiveAreaMult * Stage.FixNoStretch;
		return fDistance < fHitRadius || this.PriceTagPic.IsPointWithinArea(nX, nY);
	}

	/// <summary>
	/// The tag shares the item's X but does not follow the arc. It sits a fixed 17 units, times
	/// FixNoStretch, above the bottom plus offset.
	/// </summary>
	protected FixedVector2 GetPriceTagPos(FixedPoint fMarketplaceOffsetY)
	{
		return new FixedVector2((FixedPoint)this.GetItemPosX(), (FixedPoint)Stage.ScreenHeight + fMarketplaceOffsetY - (FixedPoint)17f * Stage.FixNoStretch);
	}

	protected FixedVector2 GetPriceTextPos(FixedPoint fMarketplaceOffsetY)
	{
		FixedVector2 vTextOffset = FixedVector2.zero;
		// The text is placed relative to the tag by side: 12 to the right for Order, and 11 left
		// and 5 down for Chaos, both scaled by FixNoStretch.
		vTextOffset = ((this.m_battle.Game.SharedState.Side != ESide.Order) ? new FixedVector2((FixedPoint)(-11f), (FixedPoint)5f) : new FixedVector2((FixedPoint)12f, (FixedPoint)0f)) * Stage.FixNoStretch;
		return this.GetPriceTagPos(fMarketplaceOffsetY) + vTextOffset;
	}

	/// <summary>
	/// Full alpha unless the marketplace is locked and the item is not tutorial-enabled. In that
	/// case it uses only the alpha channel of the side's can't-afford colour.
	/// </summary>
	public FixedPoint GetTextAlpha()
	{
		if (!this.m_battle.GUI.Marketplace.LockMarketplaceItems || (this.m_battle.GUI.Marketplace.LockMarketplaceItems && this.m_bAvailableForTutorial))
		{
			return FixedPoint.One;
		}
		return (FixedPoint)((this.m_battle.Game.SharedState.Side != ESide.Order) ? Global.Consts.UI.FontColour.CantAffordChaos : Global.Consts.UI.FontColour.CantAffordOrder).a;
	}

	/// <summary>
	/// Returns 1 for every item; eItem is not read.
	/// </summary>
	public static int GetTier(EMarketplaceItem eItem)
	{
		int nTier = 1;
		return nTier;
	}

	/// <summary>
	/// Affects Spell items only and sets them usable. Every other type returns without changing the
	/// flag.
	/// </summary>
	public void UpdateCanUseWarriorsSpellItemInMap()
	{
		EMarketplaceItemType marketplaceItemType = Marketplace.GetMarketplaceItemType(this.m_eItem);
		if (marketplaceItemType != EMarketplaceItemType.Spell)
		{
			return;
		}
		this.m_bCanUseInMap = true;
	}

	/// <summary>
	/// Affects Building items only. Apart from Castle and MainCamp, a building is usable at once if
	/// any BuildingPlace on its side exists. Otherwise it is usable only if an existing object of
	/// its type is below nMaxLevel. For example, with no free place, two towers at level 3 and
	/// nMaxLevel 3 give false, while one tower at level 2 gives true.
	/// </summary>
	public void UpdateCanUseBuildingItemInMap(int nMaxLevel)
	{
		EMarketplaceItemType marketplaceItemType = Marketplace.GetMarketplaceItemType(this.m_eItem);
		if (marketplaceItemType != EMarketplaceItemType.Building)
		{
			return;
		}
		ELevelObj levelObjType = Marketplace.GetLevelObjType(this.m_eItem);
		switch (levelObjType)
		{
		case ELevelObj.Castle:
		case ELevelObj.MainCamp:
			break;
		default:
		{
			ESide marketplaceItemSide = Marketplace.GetMarketplaceItemSide(this.m_eItem);
			// The LinkedList enumerator is a struct, so it is disposed through the using block.
			// Returning from inside the loop still disposes it.
			using (LinkedList<LevelObjModel>.Enumerator buildingPlaceEnumerator = this.m_game.World.LevelObjs.List(ELevelObj.BuildingPlace).GetEnumerator())
			{
				while (buildingPlaceEnumerator.MoveNext())
				{
					LevelObjModel buildingPlace = buildingPlaceEnumerator.Current;
					if (buildingPlace.Side == marketplaceItemSide)
					{
						this.m_bCanUseInMap = true;
						return;
					}
				}
			}
			// No BuildingPlace on this side was found, so the building falls through to the
			// level-up check below.
			break;
		}
		}
		// Castle and MainCamp ignore the caller's limit and use the global level cap instead.
		if (levelObjType == ELevelObj.Castle || levelObjType == ELevelObj.MainCamp)
		{
			nMaxLevel = Global.Consts.Battle.LevelObjs.LevelUp.LevelCap;
		}
		using (LinkedList<LevelObjModel>.Enumerator levelObjEnumerator = this.m_game.World.LevelObjs.List(levelObjType).GetEnumerator())
		{
			while (levelObjEnumerator.MoveNext())
			{
				LevelObjModel levelObj = levelObjEnumerator.Current;
				if (levelObj.Soul.Level < nMaxLevel)
				{
					this.m_bCanUseInMap = true;
					return;
				}
			}
		}
		// Reached when there are no objects of this type or all of them are at the limit.
		this.m_bCanUseInMap = false;
	}

	/// <summary>
	/// Recomputes how the item looks: enabled or disabled textures, price colour, and whether the
	/// tag, text or lock show. Update calls it every frame in Normal and Respawn, so affordability
	/// changes appear straight away.
	/// </summary>
	public void UpdateItemAvailability()
	{
		bool bIsSpell = this.m_eItemType == EMarketplaceItemType.Spell;
		bool bIsEnchantment = this.m_eItemType == EMarketplaceItemType.Enchantment;
		// This is the item manager's global flag, separate from m_bAvailable, which comes from
		// this marketplace's own list.
		bool available = this.m_game.SharedState.ItemManager.GetItemData(this.m_eItem).Available;
		this.m_bDisabledSpell = (available && !this.m_bAvailable && (bIsSpell || bIsEnchantment));
		if (null != this.m_battle)
		{
			// Buyable means available, affordable, and either unlocked or tutorial-enabled. The
			// enabled look also needs m_bCanUseInMap.
			bool bCanBuy = this.m_bAvailable && this.DoesPlayerHaveEnoughResourceToBuy() && (!this.m_battle.GUI.Marketplace.LockMarketplaceItems || this.m_bAvailableForTutorial);
			if (bCanBuy && this.m_bCanUseInMap)
			{
				this.m_itemPic.Texture = this.m_itemTexEnabled;
				this.m_priceTagPic.Texture = this.m_priceTagTexEnabled;
				this.m_priceText.Colour = ((this.m_battle.Game.SharedState.Side != ESide.Order) ? Global.Consts.UI.FontColour.DefaultChaos : Global.Consts.UI.FontColour.DefaultOrder);
				this.m_lockedPic.Alpha = FixedPoint.Zero;
			}
			else
			{
				this.m_itemPic.Texture = this.m_itemTexDisabled;
				this.m_priceTagPic.Texture = this.m_priceTagTexDisabled;
				// An available but unaffordable or unusable item keeps its lock hidden and shows
				// its price in the side's can't-afford colour.
				this.m_priceText.Colour = ((this.m_battle.Game.SharedState.Side != ESide.Order) ? Global.Consts.UI.FontColour.CantAffordChaos : Global.Consts.UI.FontColour.CantAffordOrder);
			}
			// m_bDisabledSpell requires m_bAvailable to be false, so bCanBuy was false and
			// disabled textures are already set. Only the bare item sprite remains visible.
			if (this.m_bDisabledSpell)
			{
				this.m_priceText.Alpha = (FixedPoint)0;
				this.m_priceTagPic.Alpha = FixedPoint.Zero;
				if (this.m_lockedPic != null)
				{
					this.m_lockedPic.Alpha = FixedPoint.Zero;
				}
			}
			else if (this.m_bAvailable)
			{
				// Refreshed after UpdateImages has set it, so locked-marketplace dimming from
				// GetTextAlpha wins over the plain alpha that UpdateImages passes in.
				this.m_priceText.Alpha = this.GetTextAlpha();
				this.m_priceTagPic.Alpha = FixedPoint.One;
				if (this.m_lockedPic != null)
				{
					this.m_lockedPic.Alpha = FixedPoint.Zero;
				}
			}
			else
			{
				// Textures are set again here because the branch above may have chosen enabled
				// textures from bCanBuy. An unavailable item must always look disabled and show the
				// lock.
				this.m_itemPic.Texture = this.m_itemTexDisabled;
				this.m_priceTagPic.Texture = this.m_priceTagTexDisabled;
				this.m_priceText.Alpha = FixedPoint.Zero;
				this.m_priceTagPic.Alpha = FixedPoint.Zero;
				this.m_lockedPic.Alpha = FixedPoint.One;
			}
		}
		else if (this.m_bAvailable)
		{
			// Without a battle there is no price UI to manage; only the texture and lock follow
			// m_bAvailable.
			this.m_itemPic.Texture = this.m_itemTexEnabled;
			this.m_lockedPic.Alpha = FixedPoint.Zero;
		}
		else
		{
			this.m_itemPic.Texture = this.m_itemTexDisabled;
			this.m_lockedPic.Alpha = FixedPoint.One;
		}
	}

	/// <summary>
	/// Returns all four display objects to the world and nulls the fields. After this, Update,
	/// Reset, Position and SetupItem would dereference null and must not be called.
	/// </summary>
	public void DestroyImages()
	{
		this.m_world.Sprites.Destroy(this.m_itemPic);
		this.m_itemPic = null;
		this.m_world.Sprites.Destroy(this.m_priceTagPic);
		this.m_priceTagPic = null;
		this.m_world.Sprites.Destroy(this.m_lockedPic);
		this.m_lockedPic = null;
		this.m_world.Texts.Destroy(this.m_priceText);
		this.m_priceText = null;
	}

	/// <summary>
	/// The owner calls this once per frame. FadeOut and Respawn advance m_animationPhase by
	/// fDeltaTime over their configured durations.
	/// </summary>
	public void Update(FixedPoint fDeltaTime, FixedPoint fMarketplaceOffsetY)
	{
		switch (this.m_eState)
		{
		case MarketplaceItem.EState.Normal:
			this.UpdateImages(fMarketplaceOffsetY, FixedPoint.One, FixedPoint.One);
			// Runs after UpdateImages, because UpdateImages sets the text alpha to 1 and this call
			// lowers it again when the marketplace is locked.
			this.UpdateItemAvailability();
			break;
		case MarketplaceItem.EState.FadeOut:
		{
			this.m_animationPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.ItemFadeOutTime);
			// Squaring makes the fade non-linear; for example, an InvValue of 0.5 gives alpha
			// 0.25. Price and item fade together, and availability is not refreshed while fading.
			FixedPoint fAlpha = this.m_animationPhase.InvValue * this.m_animationPhase.InvValue;
			this.UpdateImages(fMarketplaceOffsetY, fAlpha, fAlpha);
			if (this.m_animationPhase.IsAtMax())
			{
				// Dead is set before the marketplace replaces the item, and no Update branch runs
				// for it after that.
				this.State = MarketplaceItem.EState.Dead;
				this.m_marketplace.ReplaceWithShrinkingHole(this);
			}
			break;
		}
		case MarketplaceItem.EState.Respawn:
		{
			this.m_animationPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.ItemRespawnTime);
			// The item fades in along Value squared, so 0.5 gives 0.25, while the price stays
			// fully opaque throughout.
			FixedPoint fItemPicAlpha = this.m_animationPhase.Value * this.m_animationPhase.Value;
			this.UpdateImages(fMarketplaceOffsetY, fItemPicAlpha, FixedPoint.One);
			this.UpdateItemAvailability();
			if (this.m_animationPhase.IsAtMax())
			{
				this.m_eState = MarketplaceItem.EState.Normal;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Lays out the images for this frame and applies the given alphas. Semi-transparency overrides
	/// the item alpha. Unavailable items always hide the tag and text and keep the lock on the
	/// sprite.
	/// </summary>
	protected void UpdateImages(FixedPoint fMarketplaceOffsetY, FixedPoint fItemPicAlpha, FixedPoint fPriceAlpha)
	{
		this.m_itemPic.Alpha = (this.IsSemiTransparent ? Global.Consts.UI.Marketplace.GrabbedItemAlpha : fItemPicAlpha);
		// The selected item's sprite is not repositioned here, so any position set for it
		// elsewhere is kept. Its tag and text still snap to the bar.
		if (this.m_marketplace.SelectedItem != this)
		{
			this.m_itemPic.CenterPos = this.GetItemPicPos(fMarketplaceOffsetY);
		}
		this.m_priceTagPic.CenterPos = this.GetPriceTagPos(fMarketplaceOffsetY);
		this.m_priceText.CenterPos = this.GetPriceTextPos(fMarketplaceOffsetY);
		if (this.m_bAvailable)
		{
			this.m_priceTagPic.Alpha = fPriceAlpha;
			this.m_priceText.Alpha = fPriceAlpha;
		}
		else
		{
			this.m_priceTagPic.Alpha = FixedPoint.Zero;
			this.m_priceText.Alpha = FixedPoint.Zero;
		}
		// The lock follows the item sprite's actual centre, so it also stays on a selected sprite
		// that is away from the bar.
		if (!this.m_bAvailable)
		{
			this.m_lockedPic.CenterPos = this.m_itemPic.CenterPos;
		}
	}

	/// <summary>
	/// Makes this item fade out and never respawn, starting from zero even if a respawn was
	/// running. A later purchase through PayAndConsumeAtScreenPos would also choose FadeOut.
	/// </summary>
	public void FadeOut()
	{
		this.m_bRespawnAfterConsumption = false;
		this.m_animationPhase.Value = Phase.MIN;
		this.m_eState = MarketplaceItem.EState.FadeOut;
	}
}
