/*
 * Turns clicks on the side-specific top-bar regions into help topics and shows a popup text box
 * for them, clamped to stay on screen. The constructor fixes the clickable regions once, using the
 * side from shared game state. ClickedOnHelperArea maps a click to the first region in that list
 * that contains it. HelperStrings then turns a marketplace item, level object or topic into a
 * localized description, using the viewer's side. Show hands that text to the message box and
 * keeps the box inside computed bounds, and Hide closes it; both end with a zero-time Update so
 * the box state is applied immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Owns one popup message box and the list of clickable help regions; m_bVisible gates whether Show
/// and Hide actually change the box.
/// </summary>
public class Helper{
	#region members
	// der HilfsMessageBox
	protected Shop m_shop;
	protected World m_world;
	/// <summary>
	/// Created by the constructor and used by Show, Update and Hide; nothing else replaces it.
	/// </summary>
	protected HelperMessageBox m_messageBox;
	
	// alle relevanten bereiche zum anzeigen
	protected List<HelperArea> m_HelperAreas;
	/// <summary>
	/// Recomputed only when Show switches the box from hidden to visible; it holds the allowed
	/// range for the box centre, not for its edges.
	/// </summary>
	protected FixedRect m_rectHelperBounds;
	
	// seite der ansicht
	protected ESide m_eSide;
	protected FixedVector2 m_vHeaderOffset;
	
	// sichtbar bool
	protected bool m_bVisible;
	#endregion
	
	/// <summary>
	/// The region coordinates below are in reference units; each HelperArea converts them to screen
	/// units as it is built, so Stage scale factors must be valid before this runs.
	/// </summary>
	public Helper( World world, Stage stage, FastTexture texPanelBackground, AudioClip sndPopUp, AngelFont fontSmall, int nDepth )
	{
		m_messageBox = new HelperMessageBox( stage, texPanelBackground, sndPopUp, fontSmall, nDepth );
		m_world = world;
		m_eSide = stage.Game.SharedState.Side;

		// alle Hilfsbereiche anlegen
		m_HelperAreas = new List<HelperArea>();
		m_vHeaderOffset = m_eSide != ESide.Order ? new FixedVector2( 0, -35 * Stage.FixNoStretch ) : new FixedVector2( 0, -37 * Stage.FixNoStretch );
		// Order gets six regions and any other side gets the six Chaos regions, with Clock in both
		// sets.
		if( m_eSide == ESide.Order )
		{
			// Order regions are measured from the left edge, and EFix.Order stretches x with FixX
			// while y uses FixNoStretch.
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 175, 0, 289, 50 ) ), EHelper.OrderFood, EFix.Order ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 22,  0, 150, 54 ) ), EHelper.Faith, EFix.Order ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 714, 0, 795, 64 ) ), EHelper.Mercenaries, EFix.Order ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 604, 0, 697, 53 ) ), EHelper.Knights, EFix.Order ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 510, 0, 592, 50 ) ), EHelper.Paladins, EFix.Order ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 449, 0, 504, 55 ) ), EHelper.Clock, EFix.Order ) );
		}
		else
		{
			// ChaosLeft regions are measured from the left edge and scaled uniformly by
			// FixNoStretch.
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 130,   0, 240,  42 ) ), EHelper.ChaosFood, EFix.ChaosLeft ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 0,     0, 120,  42 ) ), EHelper.Rage, EFix.ChaosLeft ) );
			// For ChaosRight the x values are distances from the right edge, so the larger value
			// is listed first: with ScreenWidth 1024 and FixNoStretch 1, 150 and 105 become xMin
			// 874 and xMax 919.
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 150,   5, 105,  80 ) ), EHelper.Goblins, EFix.ChaosRight ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 205,   5, 155,  80 ) ), EHelper.Orcs, EFix.ChaosRight ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 260,   5, 210,  80 ) ), EHelper.Mutants, EFix.ChaosRight ) );
			m_HelperAreas.Add( new HelperArea( new FixedRect( FixedRect.MinMaxRect( 317,   0, 264,  53 ) ), EHelper.Clock, EFix.ChaosRight ) );
		}
		
	}
	
	#region properties
	/// <summary>
	/// Setting this directly changes only the flag and not the message box, so a later Show or Hide
	/// may then skip its work.
	/// </summary>
	public bool Visible
	{
		get { return m_bVisible; }
		set { m_bVisible = value; }
	}
	#endregion
	
	/// <summary>
	/// Returns the first region in list order whose scaled rectangle contains the click, or null
	/// when none does or the list is null.
	/// </summary>
	public HelperArea ClickedOnHelperArea( FixedVector2 vClickPos )
	{
		if( m_HelperAreas != null )
		{
			foreach( HelperArea area in m_HelperAreas )
			{	
				if( area.RectArea.Contains( vClickPos ) )
				{
					return area; // Helper band zurück geben
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Works only from the sprite's centre and size and uses no Helper state: centre (100, 50) with
	/// width 40 and height 20 gives a rectangle from (80, 40) to (120, 60).
	/// </summary>
	public bool ClickedOn3dFrame( Sprite2D spriteFrame, FixedVector2 vClickPos )
	{
		FixedPoint xMin, yMin;
		
		// Rechteck von Frame-Sprite abfragen
		FixedVector2 vSpritePos = spriteFrame.CenterPos;
		xMin = vSpritePos.x - (spriteFrame.Width / 2);
		yMin = spriteFrame.CenterPos.y - (spriteFrame.Height / 2);
		
		// jetzt wirklich nachprüfen, ob in Frame geklickt
		FixedRect rectButton = new FixedRect( xMin, yMin, spriteFrame.Width, spriteFrame.Height );
		// The test uses the click converted to a Unity Vector2.
		return rectButton.Contains( vClickPos.ToVector2() ) ? true : false;
	}

	#region show, update, hide
	/// <summary>
	/// Does nothing new while the box is already visible, so new text or a new position is ignored
	/// until Hide has been called.
	/// </summary>
	public void Show( HelperStrings helperStr, FixedVector2 vHelpPos, bool bCanBeOverGui )
	{
		if( !m_bVisible )
		{
			m_bVisible = true;
			m_messageBox.ShowInfo( vHelpPos, helperStr.StrDescription );
			
			// Bildschrimrand ausrechnen
			FixedPoint currGuiHeight = Global.Consts.UI.Helper.BottomGUIHeight * Stage.FixY;
			// The bounds limit the box centre, so half the box width is kept clear at both sides.
			FixedPoint xHalf = m_messageBox.SpriteBackground.Width * 0.50f;
			// With bCanBeOverGui the box may use the full screen height; otherwise it stays
			// between 100 scaled units from the top and the top of the bottom interface strip.
			if( bCanBeOverGui )
			{
				// minX and maxX are the same in both branches: the box edge stays SideOffset
				// scaled units from each screen edge.
				FixedPoint minX = xHalf + Global.Consts.UI.Helper.SideOffset * Stage.FixX;
				FixedPoint maxX = Stage.ScreenWidth - xHalf - Global.Consts.UI.Helper.SideOffset * Stage.FixX;
				m_rectHelperBounds = new FixedRect( FixedRect.MinMaxRect( minX, 0, maxX, Stage.ScreenHeight ) );
			}
			else
			{
				FixedPoint minX = xHalf + Global.Consts.UI.Helper.SideOffset * Stage.FixX;
				FixedPoint maxX = Stage.ScreenWidth - xHalf - Global.Consts.UI.Helper.SideOffset * Stage.FixX;
				FixedPoint minY = 100 * Stage.FixNoStretch;
				FixedPoint maxY = Stage.ScreenHeight - currGuiHeight;
				m_rectHelperBounds = new FixedRect( FixedRect.MinMaxRect( minX, minY, maxX, maxY ) );
			}
			
			// text mittig setzen
			FixedPoint newPosX = MathFixed.Clamp( vHelpPos.x, m_rectHelperBounds.xMin, m_rectHelperBounds.xMax );
			FixedPoint newPosY = MathFixed.Clamp( vHelpPos.y, m_rectHelperBounds.yMin, m_rectHelperBounds.yMax );
			FixedVector2 newPos = new FixedVector2( newPosX, newPosY );
			m_messageBox.SetCenterPos( newPos );
		}
		
		// Runs in every case, so the message box is updated with a zero time step even when Show
		// changed nothing.
		Update( 0 );
	}
	
	public void Update( FixedPoint fDeltaTime )
	{
		m_messageBox.Update( fDeltaTime );
	}
	
	/// <summary>
	/// Only a visible box is hidden; the trailing zero-time Update runs either way.
	/// </summary>
	public void Hide()
	{
		if( m_bVisible )
		{
			m_bVisible = false;
			m_messageBox.Hide();
		}
		
		Update( 0 );
	}
	#endregion
		
	/// <summary>
	/// One clickable help region: a rectangle converted to screen units in its constructor and the
	/// topic it stands for.
	/// </summary>
	public class HelperArea
	{
		protected FixedRect m_rectArea;
		protected EHelper m_eHelper;
		
		public HelperArea( FixedRect rectArea, EHelper eHelperName, EFix eFix )
		{
			m_rectArea = rectArea;
			m_eHelper = eHelperName;
			// eine skalierung nach oben ist erforderlich
			switch( eFix )
			{
			// Each case turns reference coordinates into screen coordinates; an EFix value without
			// a case keeps the raw values.
			case EFix.Order:
				m_rectArea.xMin *= Stage.FixX;
				m_rectArea.yMin *= Stage.FixNoStretch;
				m_rectArea.xMax *= Stage.FixX;
				m_rectArea.yMax *= Stage.FixNoStretch;
				break;
			case EFix.ChaosLeft:
				m_rectArea.xMin *= Stage.FixNoStretch;
				m_rectArea.yMin *= Stage.FixNoStretch;
				m_rectArea.xMax *= Stage.FixNoStretch;
				m_rectArea.yMax *= Stage.FixNoStretch;
				break;
			case EFix.ChaosRight:
				// Mirrors from the right screen edge, so xMin and xMax come out in increasing
				// order only when the raw xMin is the larger value.
				m_rectArea.xMin = Stage.ScreenWidth - m_rectArea.xMin * Stage.FixNoStretch;
				m_rectArea.yMin *= Stage.FixNoStretch;
				m_rectArea.xMax = Stage.ScreenWidth - m_rectArea.xMax * Stage.FixNoStretch;
				m_rectArea.yMax *= Stage.FixNoStretch;
				break;
			}
		}
		
		#region properties
		/// <summary>
		/// Replacing the rectangle through this setter does no scaling, so a value assigned here
		/// must already be in screen units.
		/// </summary>
		public FixedRect RectArea
		{
			get { return m_rectArea; }
			set { m_rectArea = value; }
		}
		
		public EHelper EHelper
		{
			get { return m_eHelper; }
			set { m_eHelper = value; }
		}
		#endregion
	}
	
	/// <summary>
	/// Looks up a localized description for a help topic; the three constructors only differ in how
	/// they pick the EHelper value.
	/// </summary>
	public class HelperStrings
	{
		protected string m_strDescription;
		protected Texts m_texts;
		
		/// <summary>
		/// Maps a marketplace item to its EHelper topic; an item without a case leaves the
		/// description unset.
		/// </summary>
		public HelperStrings( Texts texts, ESide eSide, EMarketplaceItem eMarketItem )
		{
			m_texts = texts;
			switch( eMarketItem )
			{
			case EMarketplaceItem.Warrior_Mercenary:
				SetStrings( eSide, EHelper.Mercenary );
				break;
			case EMarketplaceItem.Warrior_Knight:
				SetStrings( eSide, EHelper.Knight );
				break;
			case EMarketplaceItem.Warrior_Paladin:
				SetStrings( eSide, EHelper.Paladin );
				break;
			case EMarketplaceItem.Warrior_ChiefPaladin:
				SetStrings( eSide, EHelper.ChiefPaladin );
				break;
			case EMarketplaceItem.Building_Castle:
				SetStrings( eSide, EHelper.MarketCastle );
				break;
			case EMarketplaceItem.Building_Cottage:
				SetStrings( eSide, EHelper.MarketCottage );
				break;
			case EMarketplaceItem.Building_Temple:
				SetStrings( eSide, EHelper.MarketTemple );
				break;
			case EMarketplaceItem.Building_GuardTower:
				SetStrings( eSide, EHelper.MarketGuardTower );
				break;
			case EMarketplaceItem.Building_CannonTower:
				SetStrings( eSide, EHelper.MarketCannonTower );
				break;
			case EMarketplaceItem.Enchantment_Armour:
				SetStrings( eSide, EHelper.Armour );
				break;
			case EMarketplaceItem.Enchantment_Repair:
				SetStrings( eSide, EHelper.Repair );
				break;
			case EMarketplaceItem.Enchantment_Explosives:
				SetStrings( eSide, EHelper.Explosives );
				break;
			case EMarketplaceItem.Enchantment_DoubleEffort:
				SetStrings( eSide, EHelper.DoubleEffort );
				break;
			case EMarketplaceItem.Warrior_Goblin:
				SetStrings( eSide, EHelper.Goblin );
				break;
			case EMarketplaceItem.Warrior_Orc:
				SetStrings( eSide, EHelper.Orc );
				break;
			case EMarketplaceItem.Warrior_Mutant:
				SetStrings( eSide, EHelper.Mutant );
				break;
			case EMarketplaceItem.Warrior_SuperMutant:
				SetStrings( eSide, EHelper.SuperMutant );
				break;
			case EMarketplaceItem.Building_MainCamp:
				SetStrings( eSide, EHelper.MarketMainCamp );
				break;
			case EMarketplaceItem.Building_Butchery:
				SetStrings( eSide, EHelper.MarketSlaughterhouse );
				break;
			case EMarketplaceItem.Building_Trap:
				SetStrings( eSide, EHelper.MarketSlavesCage );
				break;
			case EMarketplaceItem.Building_ScoutTower:
				SetStrings( eSide, EHelper.MarketScoutTower );
				break;
			case EMarketplaceItem.Building_PoisonTower:
				SetStrings( eSide, EHelper.MarketPoisonTower );
				break;
			case EMarketplaceItem.Enchantment_Fear:
				SetStrings( eSide, EHelper.Fear );
				break;
			case EMarketplaceItem.Enchantment_Overwork:
				SetStrings( eSide, EHelper.Overwork );
				break;
			case EMarketplaceItem.Enchantment_PatchUp:
				SetStrings( eSide, EHelper.PatchUp );
				break;
			case EMarketplaceItem.Enchantment_Spikes:
				SetStrings( eSide, EHelper.Spikes );
				break;
			case EMarketplaceItem.Spell_Heal:
				SetStrings( eSide, EHelper.Heal );
				break;
			case EMarketplaceItem.Spell_Sprint:
				SetStrings( eSide, EHelper.Sprint );
				break;
			case EMarketplaceItem.Spell_Might:
				SetStrings( eSide, EHelper.Might );
				break;
			case EMarketplaceItem.Spell_Duplicate:
				SetStrings( eSide, EHelper.Duplicate );
				break;
			case EMarketplaceItem.Spell_Berserker:
				SetStrings( eSide, EHelper.Berserker );
				break;
			case EMarketplaceItem.Spell_StoneSkin:
				SetStrings( eSide, EHelper.StoneSkin );
				break;
			case EMarketplaceItem.Spell_Reanimate:
				SetStrings( eSide, EHelper.Reanimate );
				break;
			case EMarketplaceItem.Spell_Invisibility:
				SetStrings( eSide, EHelper.Invisibility );
				break;
			}
		}
		
		/// <summary>
		/// Maps a level object to its topic and then inserts the object's level into the text.
		/// </summary>
		public HelperStrings( Texts texts, ESide eSide, LevelObjModel levelObj )
		{
			m_texts = texts;
			switch( levelObj.LevelObj )
			{
			case ELevelObj.Castle:
				SetStrings( eSide, EHelper.Castle );
				break;
			case ELevelObj.Cottage:
				SetStrings( eSide, EHelper.Cottage );
				break;
			case ELevelObj.Temple:
				SetStrings( eSide, EHelper.Temple );
				break;
			case ELevelObj.GuardTower:
				SetStrings( eSide, EHelper.GuardTower );
				break;
			case ELevelObj.CannonTower:
				SetStrings( eSide, EHelper.CannonTower );
				break;
			case ELevelObj.MainCamp:
				SetStrings( eSide, EHelper.MainCamp );
				break;
			case ELevelObj.Slaughterhouse:
				SetStrings( eSide, EHelper.Slaughterhouse );
				break;
			case ELevelObj.SlavesCage:
				SetStrings( eSide, EHelper.SlavesCage );
				break;
			case ELevelObj.ScoutTower:
				SetStrings( eSide, EHelper.ScoutTower );
				break;
			case ELevelObj.PoisonTower:
				SetStrings( eSide, EHelper.PoisonTower );
				break;
			case ELevelObj.BuildingPlace:
				// The topic depends on who owns the building place, and SetStrings then picks the
				// wording by the viewer's side: an Order place seen by Order gives
				// PlayerBuildingPlaceDescription, seen by Chaos gives
				// EnemyBuildingPlaceDescription.
				if( levelObj.Side == ESide.Order )
				{
					SetStrings( eSide, EHelper.BuildingPlaceOrder );
				}
				else
				{
					SetStrings( eSide, EHelper.BuildingPlaceChaos );
				}
				break;
			}
			
			// Building place texts get no level; for all other objects one of the cases above must
			// have set the description, because Replace is called on it directly.
			if( ELevelObj.BuildingPlace != levelObj.LevelObj )
			{
				m_strDescription = m_strDescription.Replace( "{0}", levelObj.Soul.Level.ToString() );
			}
		}
		
		/// <summary>
		/// For topics that come from clicks or tips rather than from items or objects.
		/// </summary>
		public HelperStrings( Texts texts, ESide eSide, EHelper eHelper )
		{
			m_texts = texts;
			SetStrings( eSide, eHelper );
		}
		
		#region properties
		public string StrDescription
		{
			get { return m_strDescription; }
			set { m_strDescription = value; }
		}
		#endregion
		
		/// <summary>
		/// Runs in two passes: a switch shared by both sides, then a switch for the given side that
		/// can override it; a topic that no case matches keeps the previous description.
		/// </summary>
		public void SetStrings( ESide eSide, EHelper eHelper )
		{
			switch( eHelper )
			{
			case EHelper.Gold:
				m_strDescription = m_texts.GetText( "GoldDescription" );
				break;
			case EHelper.Diamonds:
				m_strDescription = m_texts.GetText( "DiamondsDescription" );
				break;
			case EHelper.Stars:
				m_strDescription = m_texts.GetText( "StarsDescription" );
				break;
			case EHelper.TipBuildingLevelMax:
				m_strDescription = m_texts.GetText( "CantUpgradeMaxLevel" );
				break;
			case EHelper.TipBuildingToBuildingPlaces:
				m_strDescription = m_texts.GetText( "DragOnBuildingPlace" );
				break;
			case EHelper.TipDontUseEnemyBuildingPlaces:
				m_strDescription = m_texts.GetText( "CantUseEnemyBuildingPlaces" );
				break;
			case EHelper.TipBuildingSpellOnBuildings:
				m_strDescription = m_texts.GetText( "UseOnBuildings" );
				break;
			case EHelper.TipTowerSpellOnTowers:
				m_strDescription = m_texts.GetText( "UseOnTowers" );
				break;
			case EHelper.TipWarriorSpellOnWarriors:
				m_strDescription = m_texts.GetText( "UseOnLiveWarriors" );
				break;
			case EHelper.TipWarriorSpellOnDeadWarriors:
				m_strDescription = m_texts.GetText( "UseOnDeadWarriors" );
				break;
			case EHelper.TipTappingMarketplace:
				m_strDescription = m_texts.GetText( "DragToUse" );
				break;
			case EHelper.LockedItem:
				m_strDescription = m_texts.GetText( "UnlockInShop" );
				break;
			// The clock region has no text, so its description becomes an empty string instead of
			// a looked-up key.
			case EHelper.Clock:
				m_strDescription = string.Empty;
				break;
			case EHelper.MainCamp:
				m_strDescription = m_texts.GetText( "MainCampLevel" );
				break;
			case EHelper.Slaughterhouse:
				m_strDescription = m_texts.GetText( "ButcheryLevel" );
				break;
			case EHelper.SlavesCage:
				m_strDescription = m_texts.GetText( "TrapLevel" );
				break;
			case EHelper.ScoutTower:
				m_strDescription = m_texts.GetText( "ScoutTowerLevel" );
				break;
			case EHelper.PoisonTower:
				m_strDescription = m_texts.GetText( "PoisonTowerLevel" );
				break;
			case EHelper.Castle:
				m_strDescription = m_texts.GetText( "CastleLevel" );
				break;
			case EHelper.Cottage:
				m_strDescription = m_texts.GetText( "CottageLevel" );
				break;
			case EHelper.Temple:
				m_strDescription = m_texts.GetText( "TempleLevel" );
				break;
			case EHelper.GuardTower:
				m_strDescription = m_texts.GetText( "GuardTowerLevel" );
				break;
			case EHelper.CannonTower:
				m_strDescription = m_texts.GetText( "CannonTowerLevel" );
				break;
			case EHelper.MarketMainCamp:
				m_strDescription = m_texts.GetText( "MainCampHelperDescription" );
				break;
			case EHelper.MarketSlaughterhouse:
				m_strDescription = m_texts.GetText( "ButcheryHelperDescription" );
				break;
			case EHelper.MarketSlavesCage:
				m_strDescription = m_texts.GetText( "TrapHelperDescription" );
				break;
			case EHelper.MarketScoutTower:
				m_strDescription = m_texts.GetText( "ScoutTowerHelperDescription" );
				break;
			case EHelper.MarketPoisonTower:
				m_strDescription = m_texts.GetText( "PoisonTowerHelperDescription" );
				break;
			case EHelper.MarketCastle:
				m_strDescription = m_texts.GetText( "CastleHelperDescription" );
				break;
			case EHelper.MarketCottage:
				m_strDescription = m_texts.GetText( "CottageHelperDescription" );
				break;
			case EHelper.MarketTemple:
				m_strDescription = m_texts.GetText( "TempleHelperDescription" );
				break;
			case EHelper.MarketGuardTower:
				m_strDescription = m_texts.GetText( "GuardTowerHelperDescription" );
				break;
			case EHelper.MarketCannonTower:
				m_strDescription = m_texts.GetText( "CannonTowerHelperDescription" );
				break;
			}
			// Unit, enchantment, spell and resource topics exist only for their own side; for
			// example, asking for Mercenary while eSide is Chaos matches no case and leaves the
			// description unchanged.
			if( eSide == ESide.Order )
			{
				switch( eHelper )
				{
				case EHelper.Mercenary:
					m_strDescription = m_texts.GetText( "MercenaryHelperDescription" );
					break;
				case EHelper.Knight:
					m_strDescription = m_texts.GetText( "KnightHelperDescription" );
					break;
				case EHelper.Paladin:
					m_strDescription = m_texts.GetText( "PaladinHelperDescription" );
					break;
				case EHelper.ChiefPaladin:
					m_strDescription = m_texts.GetText( "ChiefPaladinHelperDescription" );
					break;
				case EHelper.Armour:
					m_strDescription = m_texts.GetText( "ArmourDescription" );
					break;
				case EHelper.Repair:
					m_strDescription = m_texts.GetText( "RepairDescription" );
					break;
				case EHelper.Explosives:
					m_strDescription = m_texts.GetText( "ExplosivesDescription" );
					break;
				case EHelper.DoubleEffort:
					m_strDescription = m_texts.GetText( "DoubleEffortDescription" );
					break;
				// Building place wording is relative to the viewer, so the Order place is the
				// player's own here.
				case EHelper.BuildingPlaceOrder:
					m_strDescription = m_texts.GetText( "PlayerBuildingPlaceDescription" );
					break;
				case EHelper.BuildingPlaceChaos:
					m_strDescription = m_texts.GetText( "EnemyBuildingPlaceDescription" );
					break;
				case EHelper.OrderFood:
					m_strDescription = m_texts.GetText( "FoodDescription" );
					break;
				case EHelper.Faith:
					m_strDescription = m_texts.GetText( "FaithDescription" );
					break;
				case EHelper.Mercenaries:
					m_strDescription = m_texts.GetText( "MercenariesQuantityDescription" );
					break;
				case EHelper.Knights:
					m_strDescription = m_texts.GetText( "KnightsQuantityDescription" );
					break;
				case EHelper.Paladins:
					m_strDescription = m_texts.GetText( "PaladinsQuantityDescription" );
					break;
				case EHelper.Heal:
					m_strDescription = m_texts.GetText( "HealDescription" );
					break;
				case EHelper.Sprint:
					m_strDescription = m_texts.GetText( "SprintDescription" );
					break;
				case EHelper.Might:
					m_strDescription = m_texts.GetText( "MightDescription" );
					break;
				case EHelper.Duplicate:
					m_strDescription = m_texts.GetText( "DuplicateDescription" );
					break;
				case EHelper.TipUpgradeMainBuilding:
					m_strDescription = m_texts.GetText( "UpgradeCastleBeforeUpgrading" );
					break;
				case EHelper.TipOneMainBuilding:
					m_strDescription = m_texts.GetText( "OnlyOneCastle" );
					break;
				}
			}
			else
			{
				// Every side other than Order is handled by this branch.
				switch( eHelper )
				{
				case EHelper.Goblin:
					m_strDescription = m_texts.GetText( "GoblinHelperDescription" );
					break;
				case EHelper.Orc:
					m_strDescription = m_texts.GetText( "OrcHelperDescription" );
					break;
				case EHelper.Mutant:
					m_strDescription = m_texts.GetText( "MutantHelperDescription" );
					break;
				case EHelper.SuperMutant:
					m_strDescription = m_texts.GetText( "SuperMutantHelperDescription" );
					break;
				case EHelper.Overwork:
					m_strDescription = m_texts.GetText( "OverworkDescription" );
					break;
				case EHelper.Spikes:
					m_strDescription = m_texts.GetText( "SpikesDescription" );
					break;
				case EHelper.Fear:
					m_strDescription = m_texts.GetText( "FearDescription" );
					break;
				case EHelper.PatchUp:
					m_strDescription = m_texts.GetText( "PatchUpDescription" );
					break;
				// Seen from Chaos, an Order place is the enemy's and a Chaos place is the player's
				// own.
				case EHelper.BuildingPlaceOrder:
					m_strDescription = m_texts.GetText( "EnemyBuildingPlaceDescription" );
					break;
				case EHelper.BuildingPlaceChaos:
					m_strDescription = m_texts.GetText( "PlayerBuildingPlaceDescription" );
					break;
				// Both sides use the same food text, reached through their own topic values.
				case EHelper.ChaosFood:
					m_strDescription = m_texts.GetText( "FoodDescription" );
					break;
				case EHelper.Rage:
					m_strDescription = m_texts.GetText( "RageDescription" );
					break;
				case EHelper.Goblins:
					m_strDescription = m_texts.GetText( "GoblinsQuantityDescription" );
					break;
				case EHelper.Orcs:
					m_strDescription = m_texts.GetText( "OrcsQuantityDescription" );
					break;
				case EHelper.Mutants:
					m_strDescription = m_texts.GetText( "MutantsQuantityDescription" );
					break;
				case EHelper.Berserker:
					m_strDescription = m_texts.GetText( "BerserkDescription" );
					break;
				case EHelper.StoneSkin:
					m_strDescription = m_texts.GetText( "StoneSkinDescription" );
					break;
				case EHelper.Reanimate:
					m_strDescription = m_texts.GetText( "ReanimateDescription" );
					break;
				case EHelper.Invisibility:
					m_strDescription = m_texts.GetText( "InvisibilityDescription" );
					break;
				// The two tip topics share an EHelper value but use different text keys on each
				// side.
				case EHelper.TipUpgradeMainBuilding:
					m_strDescription = m_texts.GetText( "UpgradeMainCampBeforeUpgrading" );
					break;
				case EHelper.TipOneMainBuilding:
					m_strDescription = m_texts.GetText( "OnlyOneMainCamp" );
					break;
				}
			}
		}
	}
}
