/*
 * Drives whole campaign battles through simulated input (taps, queued touches and a key press) and
 * then checks battle and saved state. Each test boots a scene through Start, which attaches a
 * Before component carrying the seed, diamonds and spells, then waits 60 frames. Play taps the
 * start button and requires the Playing state. At converts map models and sprites to screen pixels
 * so taps and drags land on them. Battle, Food, Castle, MainCamp and Place are read again on every
 * use, so they follow the live stage, and Battle becomes null once the stage is no longer a
 * Battle.
 */
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary> Campaign battles of Order against the AI (maps 3 and 0, started directly as the campaign map starts them), played with taps and drags. </summary>
[Collection( "Engine" )]
public class BattleTests
{
	/// <summary> Runs after Game.Start, before the battle is set up: what earlier play left (diamonds, spells unlocked and chosen) and the seed. </summary>
	class Before : MonoBehaviour
	{
		public int m_nSeed, m_nDiamonds;
		public EMarketplaceItem[] m_aSpells;

		void Start()
		{
			// A seed of 0 leaves randomness untouched; any other seed resets both Unity's random
			// and Global.NetRandom, so a seeded run repeats.
			if( m_nSeed != 0 )
			{
				UnityEngine.Random.seed = m_nSeed;
				Global.NetRandom.Seed = 0;
			}
			State.PlayerDiamonds.Set( m_nDiamonds );
			// Start always passes the params array, which is empty when no spells are given. Each
			// spell is marked available and selected at a gold cost of 0.
			foreach( EMarketplaceItem eSpell in m_aSpells )
			{
				State.ItemManager.GetItemData( eSpell ).Available = true;
				State.SelectedSpellsWithCostsInGold[eSpell] = 0;
			}
		}
	}

	static void Start( int nSeed = 0, int nDiamonds = 0, params EMarketplaceItem[] aSpells ) { Start( "StoryOrderMap3", nSeed, nDiamonds, aSpells ); }

	static void Start( string strScene, int nSeed, int nDiamonds, params EMarketplaceItem[] aSpells )
	{
		PlayerTests.Boot( strScene );
		Before before = new GameObject( "Before" ).AddComponent<Before>();
		before.m_nSeed = nSeed;
		before.m_nDiamonds = nDiamonds;
		before.m_aSpells = aSpells;
		// These frames let Before.Start run and the battle finish setting up before any input
		// arrives.
		Wait( 60 );
	}

	static void TapOn( Entity entity ) { Vector2 v = At( entity ); Tap( (int)v.x, (int)v.y, 30 ); }

	/// <summary>
	/// Null whenever the current stage is not a Battle; the AI test's loop checks for this.
	/// </summary>
	static Battle Battle { get { return Player.Program.Game.StageManager.StageCurrent as Battle; } }
	static int Food { get { return Battle.GameResourcesCurrent.GetResource( EBattleResource.OrderFood ); } }
	static LevelObjModel Castle { get { return Battle.World.LevelObjs.FindFirstLevelObj( ELevelObj.Castle ); } }
	static LevelObjModel MainCamp { get { return Battle.World.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp ); } }
	/// <summary> The free building place of the player highest on the screen (a drop lower than 40 pixels above the item puts it back). </summary>
	static LevelObjModel Place { get { return Battle.World.LevelObjs.List( ELevelObj.BuildingPlace ).Where( model => model.Side == ESide.Order ).OrderBy( model => At( model ).y ).First(); } }
	static Sprite2D Sprite( string strTexture ) { return Player.Program.Game.World.AllRenderableEntities2D().OfType<Sprite2D>().First( sprite => sprite.Rendering && sprite.Texture != null && sprite.Texture.Name == strTexture ); }

	/// <summary> Screen pixels (top left origin) of a sprite or of a model on the map. </summary>
	static Vector2 At( Entity entity )
	{
		// A model's world position goes through the active camera's GetWorldToScreen, and .Value
		// expects a point back. Any other entity is cast to Entity2D, which throws for other
		// types. The coordinates are then truncated to whole pixels.
		FixedVector2 v = entity is Model model ? (FixedVector2)Battle.World.ActiveCamera.GetWorldToScreen( model.Position ).Value : ( (Entity2D)entity ).CenterPos;
		return new Vector2( v.x.ToInt(), v.y.ToInt() );
	}

	/// <summary> A finger on the item in the marketplace, lifted straight up off the strip, moved onto the point and let go. </summary>
	static void Drag( EMarketplaceItem eItem, Entity target ) { Drag( eItem, At( target ) ); }

	static void Drag( EMarketplaceItem eItem, Vector2 v2 )
	{
		// Uses the item's icon only while it renders and its centre x lies between 32 and 768,
		// meaning it is on the visible strip; First throws if no such icon exists.
		Vector2 v1 = At( Battle.GUI.Marketplace.AllItems.First( item => item.Item == eItem && item.ItemPic.Rendering && item.ItemPic.CenterPos.x >= 32 && item.ItemPic.CenterPos.x <= 768 ).ItemPic );
		// Sends 14 touches: n=0 Began, 1–12 Moved, 13 Ended. Through n=4, f stays 0 and the finger
		// rises 15 px per step, reaching 60 px above the icon. From n=5, f=(n-4)/8 runs 0.125…1
		// and moves the finger linearly to the target, which it reaches at n=12. Y is computed
		// top-down and flipped with Screen.height.
		for( int n = 0; n <= 13; n++ )
		{
			float f = n <= 4 ? 0 : Mathf.Min( 1, ( n - 4 ) / 8f ), fY = n <= 4 ? v1.y - 15 * n : v1.y - 60;
			Input.QueueTouch( 0, n == 0 ? TouchPhase.Began : n == 13 ? TouchPhase.Ended : TouchPhase.Moved, new Vector2( v1.x + ( v2.x - v1.x ) * f, Screen.height - fY - ( v2.y - fY ) * f ) );
		}
		// Gives the queued touches frames in which to be processed.
		Wait( 20 );
	}

	static void Play()
	{
		Tap( 690, 415, 60 );
		Assert.Equal( EGameState.Playing, Battle.GameState );
	}

	[Fact]
	public void MarketplaceItemsBuildHireEnchantCastAndSellAndTheMapTargetsAndAttacks()
	{
		Start( 0, 0, EMarketplaceItem.Enchantment_Armour, EMarketplaceItem.Spell_Heal );
		Play();
		LevelObjModel place = Place;
		int nFood = Food;
		Drag( EMarketplaceItem.Building_Cottage, place );
		LevelObjModel cottage = Battle.World.LevelObjs.List( ELevelObj.Cottage ).Single();
		Assert.Equal( place.Position.x, cottage.Position.x );
		// The cottage costs between 90 and 100 food; the range allows for income during the drag.
		Assert.InRange( Food - nFood, -100, -90 );
		Drag( EMarketplaceItem.Warrior_Knight, Castle );
		// A single knight drag leaves 5 warriors waiting in the castle.
		Assert.Equal( 5, Castle.Soul.AllWarriorsWaiting.List.Count );
		// A horizontal swipe along the lower row before the enchantment drag, since Drag only uses
		// icons centred within x 32..768.
		Player.Program.Touch( 700, 470, 300, 470, 20 );
		Wait( 60 );
		Drag( EMarketplaceItem.Enchantment_Armour, Castle );
		Assert.Equal( EEnchantment.Armour, Castle.Soul.Enchantment );
		// Faith falls from 767 here to 747 after the heal, so the heal costs 20 faith.
		Assert.Equal( 767, Battle.GameResourcesCurrent.GetResource( EBattleResource.Faith ) );

		// The tap at the top sets SpawnOrderWarriors, and the 60 frames give the knights time to
		// come out.
		Tap( 400, 17, 30 );
		Assert.True( Battle.SpawnOrderWarriors );
		Wait( 60 );
		WarriorModel knight = Battle.Warriors.List( ESide.Order ).First();
		Drag( EMarketplaceItem.Spell_Heal, knight );
		Assert.Equal( 747, Battle.GameResourcesCurrent.GetResource( EBattleResource.Faith ) );
		Assert.True( knight.Soul.SpellsManager.GetSpellsEffect( ESpell.Heal ) > 0 );

		Wait( 300 );
		// Food is read again after the wait, so only the refund counts: selling returns 50 to 60
		// food.
		nFood = Food;
		TapOn( cottage );
		TapOn( Sprite( "m_texBtnSell" ) );
		Assert.Equal( ELevelObjState.Collapsing, cottage.Soul.LevelObjState );
		Assert.InRange( Food - nFood, 50, 60 );

		// A right-to-left swipe across the map before tapping the enemy camp to target it.
		Player.Program.Touch( 600, 250, 100, 250, 20 );
		Wait( 40 );
		TapOn( MainCamp );
		Assert.True( Battle.TargetingManager.IsVisuallyTargeted( MainCamp ) );
		// Fails if any frame threw an exception during the test.
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void TheAIBuildsHiresEnchantsAndAttacksUntilTheIdlePlayerLosesTheCastle()
	{
		// Seeded: whether the first attack at noon takes the castle is a matter of chance.
		Start( 1 );
		Play();
		bool bBuilt = false, bHired = false, bEnchanted = false, bAttacked = false, bNoon = false;
		// Up to 300 rounds of 30 frames, stopping early at EndGame or when the stage stops being a
		// Battle. The flags use |=, so each stays true once it has been seen.
		for( int n = 0; n < 300 && Battle != null && Battle.GameState != EGameState.EndGame; n++ )
		{
			// Counts as built once Chaos owns more than two level objects that are not building
			// places.
			bBuilt |= Battle.World.LevelObjs.List( ESide.Chaos ).Count( model => model.LevelObj != ELevelObj.BuildingPlace ) > 2;
			bHired |= MainCamp.Soul.AllWarriorsWaiting.List.Count > 4;
			bEnchanted |= Battle.World.LevelObjs.List( ESide.Chaos ).Any( model => model.Soul.Enchantment != EEnchantment.Unknown );
			bAttacked |= Castle.HealthNow < Castle.HealthMax && Battle.Warriors.List( ESide.Chaos ).Any( warrior => warrior.Soul.State == EWarriorState.Attacking );
			bNoon |= Battle.BattleTime.CurrentDayTime == EDayTime.Noon;
			Wait( 30 );
		}
		// Joining the flags into one string makes a failure show which are missing; for example,
		// "TTFTT" means no enchantment was seen.
		Assert.Equal( "TTTTT", string.Concat( new[] { bBuilt, bHired, bEnchanted, bAttacked, bNoon }.Select( b => b ? "T" : "F" ) ) );
		Assert.True( PlayerTests.RunUntilStage( "EndGameOrderDefeat", 600 ) );
		Assert.Equal( ELastGame.Defeat, State.LastGame );
		Assert.True( State.BuildingsLost >= 1 && State.TotalSecondsPlayed > 60 );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void DestroyingTheEnemyMainCampWinsAndCountsTheMission()
	{
		Start( "StoryOrderMap0", 1, 0 );
		Play();
		// The one mission of map 0 on Easy: build two cottages.
		Drag( EMarketplaceItem.Building_Cottage, Place );
		Drag( EMarketplaceItem.Building_Cottage, Place );
		Assert.Equal( 2, Battle.BattleStatistics.PurchasedCottages );
		// Hires knights until 10 are waiting or 30 rounds pass, waiting whenever food is below 70.
		for( int n = 0; n < 30 && Castle.Soul.AllWarriorsWaiting.List.Count < 10; n++ )
			if( Food >= 70 )
				Drag( EMarketplaceItem.Warrior_Knight, Castle );
			else
				Wait( 30 );
		Player.Program.Touch( 600, 250, 100, 250, 20 );
		Wait( 40 );
		TapOn( MainCamp );
		Tap( 400, 17, 30 );
		// Keeps sending knights during the assault; when not Playing or short of food, it only
		// waits.
		for( int n = 0; n < 200 && Battle.GameState != EGameState.EndGame; n++ )
			if( Battle.GameState == EGameState.Playing && Food >= 70 )
				Drag( EMarketplaceItem.Warrior_Knight, Castle );
			else
				Wait( 30 );
		Assert.Equal( ELastGame.Victory, State.LastGame );
		// Mission index 0 is recorded as completed.
		Assert.Equal( new[] { 0 }, State.CompletedMissionsList );
		Assert.True( PlayerTests.RunUntilStage( "EndGameOrderVictory", 300 ) );
		Assert.True( State.DamageDoneByPlayerWarriors > 0 && State.BuildingsLost == 0 );
	}

	[Fact]
	public void PauseButtonAndBackKeyPauseAndResumeAndSurrenderIsADefeat()
	{
		Start();
		Play();
		// Taps the pause button.
		Tap( 322, 9, 30 );
		Assert.True( Battle.IsGamePaused() && Battle.GUI.PauseMissionsPanel.Visible );
		// A purchase credited while paused: taking it from the reward box leaves the game paused.
		State.PendingPurchaseNotifications = "G:100";
		Wait( 120 );
		Tap( 400, 377, 60 );
		Assert.Equal( 100, State.PlayerGold.Get() );
		Assert.True( Battle.IsGamePaused() && Battle.GUI.PauseMissionsPanel.Visible );
		// Resumes the game; Escape then pauses it again.
		Tap( 495, 381, 30 );
		Assert.Equal( EGameState.Playing, Battle.GameState );
		Input.QueueKey( KeyCode.Escape );
		Wait( 30 );
		Assert.True( Battle.IsGamePaused() );
		// The first tap keeps the gameplay stage; the second leads to the defeat stage within 100
		// frames.
		Tap( 310, 381, 30 );
		Assert.Equal( "GameplayOrder", Player.Program.CurrentStage() );
		Tap( 400, 300, 30 );
		Assert.True( PlayerTests.RunUntilStage( "EndGameOrderDefeat", 100 ) );
		Assert.Equal( ELastGame.Defeat, State.LastGame );
	}

	[Fact]
	public void LockedItemsAndMissingFoodOpenThePurchasePanelWhichSpendsDiamonds()
	{
		Start();
		Play();
		State.PlayerDiamonds.Set( 50 );
		Tap( 144, 435, 30 );
		Tap( 509, 345, 30 );
		// Unlocking the temple costs 7 diamonds (50 → 43). Only the battle's marketplace item
		// becomes available; the saved item data stays locked.
		Assert.Equal( 43, State.PlayerDiamonds.Get() );
		Assert.True( Battle.GUI.Marketplace.AllItems.First( item => item.Item == EMarketplaceItem.Building_Temple ).Available );
		Assert.False( State.ItemManager.GetItemData( EMarketplaceItem.Building_Temple ).Available );
		Tap( 352, 412, 30 );
		Tap( 290, 345, 30 );
		// The cannon tower unlock is kept in the saved item data and costs more diamonds.
		Assert.True( State.ItemManager.GetItemData( EMarketplaceItem.Building_CannonTower ).Available );
		int nDiamonds = State.PlayerDiamonds.Get();
		Assert.True( nDiamonds < 43 );

		// Spends food until it is below 70, so the next knight drag lacks food and the game
		// freezes on the purchase panel.
		while( Food >= 70 )
			Drag( EMarketplaceItem.Warrior_Knight, Castle );
		int nKnights = Castle.Soul.AllWarriorsWaiting.List.Count, nFood = Food;
		Drag( EMarketplaceItem.Warrior_Knight, Castle );
		Wait( 30 );
		Assert.Equal( EGameState.Frozen, Battle.GameState );
		Tap( 297, 330, 30 );
		Assert.Equal( nDiamonds - 5, State.PlayerDiamonds.Get() );
		Assert.Equal( nKnights + 1, Castle.Soul.AllWarriorsWaiting.List.Count );
		// Five diamonds buy 150 food; the knight then costs 60 to 70 of it.
		Assert.InRange( Food, nFood + 150 - 70, nFood + 150 - 60 );
	}

	[Fact]
	public void TheSuperchargedOfferSellsAnItemUpgradedForThisBattle()
	{
		// The offer comes at random (3 in 10) to a player with 30 diamonds: the first seed that brings it.
		for( int nSeed = 1; nSeed < 30 && ( nSeed == 1 || Battle.GUI.SuperOfferPanel == null ); nSeed++ )
			Start( nSeed, 50 );
		Tap( 590, 435, 60 );
		// Buying the offer takes 30 of the 50 diamonds.
		Assert.Equal( 20, State.PlayerDiamonds.Get() );
		Assert.Equal( Battle.GUI.OfferItem, ItemDataManager.ms_eSuperchargedItem );
		Assert.Equal( EGameState.Playing, Battle.GameState );
	}

	[Fact]
	public void MistakesChangeNothing()
	{
		Start();
		Play();
		// A drop on an empty point builds nothing and shows the helper.
		Drag( EMarketplaceItem.Building_Cottage, new Vector2( 300, 300 ) );
		Assert.Empty( Battle.World.LevelObjs.List( ELevelObj.Cottage ) );
		Assert.True( Battle.Helper.Visible );
		while( Food >= 70 )
			Drag( EMarketplaceItem.Warrior_Knight, Castle );
		int nKnights = Castle.Soul.AllWarriorsWaiting.List.Count, nFood = Food;
		Drag( EMarketplaceItem.Warrior_Knight, Castle );
		Wait( 30 );
		// This tap declines the food purchase, so no knight is added and food grows only by
		// income.
		Tap( 556, 160, 30 );
		Assert.Equal( EGameState.Playing, Battle.GameState );
		Assert.Equal( nKnights, Castle.Soul.AllWarriorsWaiting.List.Count );
		Assert.InRange( Food, nFood, nFood + 10 );
		// The same temple unlock with no diamonds leaves it locked and the diamonds at 0.
		Tap( 144, 435, 30 );
		Tap( 290, 345, 30 );
		Assert.False( State.ItemManager.GetItemData( EMarketplaceItem.Building_Temple ).Available );
		Assert.Equal( 0, State.PlayerDiamonds.Get() );
	}
}
