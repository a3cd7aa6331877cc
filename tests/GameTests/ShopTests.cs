using System;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary> The shop (both variants) and the achievements, played through the campaign map and the battle. </summary>
[Collection( "Engine" )]
public class ShopTests
{
	/// <summary> The campaign map of a player with 20000 gold and 100 diamonds, the one-time offer closed. </summary>
	static void BootRichPlayerOnMap( ShopOffer offer = null )
	{
		PlayerTests.Boot( "CampaignMapOrder" );
		if( offer != null )
			GameObject.Find( "NewSharedState" ).GetComponent<SharedState>().ShopOffers.Add( offer );
		Wait( 100 );
		Tap( 642, 160, 40 );
		State.PlayerGold.Inc( 20000 );
		State.PlayerDiamonds.Inc( 100 );
	}

	[Fact]
	public void ShopUpgradeAndUnlockAreSentSavedAndUsedInTheNextBattle()
	{
		Server server = StartServer();
		BootRichPlayerOnMap();
		Tap( 57, 39, 100 );								// the upgrades button: the shop at the castle
		Tap( 400, 341, 40 );							// the Price row
		Assert.True( Shows( "200" ) && Shows( "Price, level 1" ) );
		Tap( 676, 405, 40 );							// buy with gold
		Assert.Equal( 19800, State.PlayerGold.Get() );
		Assert.True( RunUntil( () => server.Messages.Contains( "type=Ingame&screen=Shop&action=Upgrade&item=Building_Castle&detail=Price%20upgrade%201&amount=-200&currency=Gold" ), 300, 10 ) );
		Player.Program.Touch( 600, 250, 200, 250, 10 );	// two items on: the locked temple
		Wait( 60 );
		Player.Program.Touch( 600, 250, 200, 250, 10 );
		Wait( 60 );
		Assert.True( Shows( "Locked" ) && Shows( "2000" ) && Shows( "20" ) );
		Tap( 115, 405, 40 );							// unlock with diamonds
		Assert.True( State.ItemManager.GetItemData( EMarketplaceItem.Building_Temple ).Available );
		Assert.Equal( 80, State.PlayerDiamonds.Get() );
		Assert.True( RunUntil( () => server.Messages.Contains( "action=Unlock&item=Building_Temple&detail=-&amount=-20&currency=Diamonds" ), 300, 10 ) );
		server.Stop();

		// The map saves before it loads a battle; the next battle's marketplace asks 368 for the castle, not 400.
		Player.Program.Game.WriteSharedState();
		Restart( "StoryOrderMap1" );
		Wait( 60 );
		Assert.Equal( 1, ( (UpgradableItemData)State.ItemManager.GetItemData( EMarketplaceItem.Building_Castle ) ).GetStat( EStatType.Price ).Level );
		Assert.True( Shows( "368" ) && !Shows( "400" ) );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void UpgradesPanelOpensTheShopAtTheItemChosen()
	{
		Environment.SetEnvironmentVariable( "GAME_VARIANT", "2" );
		try
		{
			BootRichPlayerOnMap();
			Tap( 57, 39, 100 );
			Assert.True( Shows( "Warriors" ) );
			Tap( 692, 85, 100 );						// closed with X, the button opens it again
			Tap( 57, 39, 100 );
			Assert.True( Shows( "Warriors" ) );
			Tap( 265, 270, 100 );						// the first warrior: the mercenary
			Tap( 564, 405, 40 );						// its health, with diamonds
			Assert.Equal( 1, ( (UpgradableItemData)State.ItemManager.GetItemData( EMarketplaceItem.Warrior_Mercenary ) ).GetStat( EStatType.WarriorHealth ).Level );
			Assert.Equal( 98, State.PlayerDiamonds.Get() );
			Assert.Empty( FrameLoop.Exceptions );
		}
		finally
		{
			Environment.SetEnvironmentVariable( "GAME_VARIANT", null );
		}
	}

	[Fact]
	public void ShopKeepsToStarsDiscountsTopLevelAndTheMoneyThePlayerHas()
	{
		BootRichPlayerOnMap( new ShopOffer( 50, DateTime.Now.AddHours( 1 ), EMarketplaceItem.Building_Castle, EShopOfferCurrency.Gold ) );
		Tap( 57, 39, 100 );
		Assert.True( Shows( "-50%" ) && Shows( "100" ) );	// the health's first level at half its gold price
		Tap( 676, 405, 40 );
		Assert.Equal( 19900, State.PlayerGold.Get() );
		Tap( 676, 405, 40 );							// the second level needs 3 stars: the gold button does nothing
		Assert.Equal( 19900, State.PlayerGold.Get() );
		Assert.True( Shows( "3" ) );
		for( int n = 0; n < 5; n++ )					// diamonds need no stars: 4 + 8 + 16 + 32, then the top level
			Tap( 564, 405, 40 );
		UpgradableItemData castle = (UpgradableItemData)State.ItemManager.GetItemData( EMarketplaceItem.Building_Castle );
		Assert.Equal( 5, castle.GetStat( EStatType.BuildingHealth ).Level );
		Assert.Equal( 40, State.PlayerDiamonds.Get() );
		Assert.False( Shows( "64" ) );					// no price past the top level

		State.PlayerGold.Dec( State.PlayerGold.Get() - 10 );
		Tap( 400, 235, 40 );							// production: 100 gold, only 10 there
		Tap( 676, 405, 40 );
		Assert.Equal( 10, State.PlayerGold.Get() );
		Assert.Equal( 0, castle.GetStat( EStatType.ProductionQuantity ).Level );
		Assert.True( Shows( "Not enough gold!" ) );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void AchievementsUnlockInBattleAndAtItsEndPayAndShowByGroup()
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut( log );
		Server server = StartServer();
		try
		{
			PlayerTests.Boot( "StoryOrderMap1" );
			Wait( 100 );
			Tap( 690, 415, 100 );						// Play
			Player.Program.Touch( 600, 426, 400, 250, 20 );	// a mercenary dragged from the marketplace
			Wait( 40 );
			Assert.True( Shows( "Achievement unlocked: Recruiter" ) );
			Assert.Equal( 500, State.PlayerGold.Get() );
			Assert.True( RunUntil( () => server.Messages.Contains( "type=Ingame&screen=Game&action=Unlock&item=Achievement&detail=Recruiter&amount=500&currency=Gold" ), 300, 10 ) );

			LevelObjModel camp = Player.Program.Game.World.LevelObjs.FindFirstLevelObj( ELevelObj.MainCamp );
			camp.Soul.TakeDamage( camp.Position, 100000 );	// victory, no warrior lost
			Assert.True( PlayerTests.RunUntilStage( "EndGameOrderVictory", 1000 ) );
			Assert.True( State.Achievements.Find( EOrderAchievementType.SafetyFirst ).IsCompleted() );
			Assert.Equal( 1500, State.PlayerGold.Get() );
			Assert.Contains( ".safetyf 100%", log.ToString() );
		}
		finally
		{
			Console.SetOut( console );
			server.Stop();
		}

		Player.Program.Game.WriteSharedState();
		Restart( "CampaignMapOrder" );
		Wait( 100 );
		Tap( 642, 160, 40 );
		Tap( 660, 430, 100 );							// the achievements button
		Assert.True( Shows( "Novice" ) && Shows( "Recruiter" ) && Shows( "Safety First" ) );
		Player.Program.Touch( 600, 250, 200, 250, 10 );
		Wait( 60 );
		Assert.True( Shows( "Duke" ) && Shows( "One Man Army (+1000" ) );
		Tap( 692, 115, 40 );
		Tap( 75, 392, 400 );							// the other side
		Tap( 660, 430, 100 );
		Assert.True( Shows( "Greenhorn" ) && Shows( "Demolisher (+1000" ) );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void RewardForPreviousAchievementsIsPaidOnce()
	{
		PlayerTests.Boot( "CampaignMapOrder" );
		Wait( 2 );
		State.Achievements.Find( EOrderAchievementType.Broker ).ForceSilentProgressUpdate( 1 );	// unlocked before the reward existed
		State.RewardForPreviousAchievements = true;
		for( int nLaunch = 0; nLaunch < 2; nLaunch++ )
		{
			Player.Program.Game.WriteSharedState();
			Restart( "CampaignMapOrder" );
			Wait( 2 );
			Assert.Equal( "G:500", State.PendingPurchaseNotifications );
			Assert.False( State.RewardForPreviousAchievements );
		}
	}
}
