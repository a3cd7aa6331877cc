using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary>
/// The end screen of an Order campaign battle (stage "EndGameOrder{Result}"), started with the state a
/// finished battle leaves (Battle.InitEndGame: LastGame, CheckMissionCompletion, TotalSecondsPlayed,
/// the damage done); input is tapped on the buttons' screen places.
/// </summary>
[Collection( "Engine" )]
public class EndGameTests
{
	/// <summary> A player with 2 stars and nWonMaps won (Order counts the tutorial) ends a battle on map nMap. </summary>
	static SharedState Finish( ELastGame eResult, int nMap, int nWonMaps, params int[] anMissions )
	{
		PlayerTests.Boot( "EndGameOrder" );
		SharedState state = GameObject.Find( "NewSharedState" ).GetComponent<SharedState>();
		state.NextStageName = "EndGameOrder" + eResult;
		state.LastGame = eResult;
		state.MapNumber = nMap;
		state.WonOrderMaps = nWonMaps;
		state.PlayerStars.Set( 2 );
		state.CompletedMissionsList.AddRange( anMissions );
		state.DamageDoneByPlayerWarriors = 1000;
		state.TotalSecondsPlayed = 600;
		Wait( 600 );
		return state;
	}

	[Fact]
	public void AVictoryPaysTheRewardsCountsTheMapUnlocksSpellsTellsTheServerAndDoneSavesAndGoesToTheMap()
	{
		Server server = StartServer();
		SharedState state = Finish( ELastGame.Victory, 2, 3, 0, 2 );
		for( int n = 0; n < 300 && !server.Messages.Contains( "type=Battle" ); ++n )
			Thread.Sleep( 10 );
		server.Stop();
		Assert.Contains( server.Messages.Split( '\n' ), s => s.EndsWith( "type=Battle&side=Order&game=Campaign&mode=Unknown&result=Victory&map=2&country=&city=" ) );

		Tap( 670, 401, 200, 5 );	// Done
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
		Game game = Player.Program.Game;
		game.SharedState = new GameObject( "Saved" ).AddComponent<SharedState>();
		game.SharedStateManager.LoadSharedState();
		foreach( SharedState s in new[] { state, game.SharedState } )
		{
			Assert.Equal( 646, s.PlayerGold.Get() );	// (1000 * 8)^0.72
			Assert.Equal( 2, s.PlayerDiamonds.Get() );
			Assert.Equal( 4, s.PlayerStars.Get() );
			Assert.Equal( 4, s.WonOrderMaps );
			Assert.Equal( new[] { true, false, true }, s.OrderMissionLists[2].AllMissionsList.Take( 3 ).Select( m => m.Completed ) );
			Assert.True( s.ItemManager.GetItemData( EMarketplaceItem.Spell_Sprint ).Available );	// 3 stars
		}
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void ADefeatPaysAQuarterAndRetryGoesThroughThePreparationBackToTheSameMap()
	{
		SharedState state = Finish( ELastGame.Defeat, 4, 5 );
		Player.Program.Game.LastGameplaySceneName = "StoryOrderMap4";
		Assert.Equal( 162, state.PlayerGold.Get() );
		Assert.Equal( 0, state.PlayerDiamonds.Get() );
		Assert.Equal( 5, state.WonOrderMaps );
		Tap( 670, 401, 60, 5 );	// Retry
		Assert.True( ( (EndGame)Player.Program.Game.StageManager.StageCurrent ).SharedPanels.PowerupsPanelForCampaign.Visible );
		Tap( 190, 435, 200, 5 );	// Play
		Assert.Equal( "StoryOrderMap4", Application.loadedLevelName );
		Assert.Equal( "GameplayOrder", state.NextStageName );
	}

	[Fact]
	public void WinningTheLastMapShowsTheEndOfTheCampaignWhoseButtonGoesToTheMap()
	{
		SharedState state = Finish( ELastGame.Victory, 19, 20 );
		Tap( 670, 401, 60, 5 );	// Done
		Tap( 562, 180, 0, 5 );	// closes "Are you enjoying the game?"
		Assert.True( PlayerTests.RunUntilStage( "EndCampaignScreenOrder", 300 ) );
		Assert.True( state.CompletedLastOrderBattle );
		Assert.False( state.DontAskToRateAgain );
		Wait( 1500 );
		Tap( 400, 402, 200, 5 );	// Great
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void OnAPhoneAVictoryFromMapThreeAsksToRateAndRatingOpensTheStorePageOnce()
	{
		SharedState state = Finish( ELastGame.Victory, 3, 10 );
		Tap( 670, 401, 60, 5 );	// Done: "Are you enjoying the game?"
		Tap( 295, 300, 60, 5 );	// Yes: "Would you like to rate the game?"
		Tap( 400, 300, 200, 5 );	// Sure
		Assert.StartsWith( "https://play.google.com/store/apps/details?id=", Application.LastOpenedURL );
		Assert.True( state.DontAskToRateAgain );
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
		Assert.Equal( 10, state.WonOrderMaps );	// an earlier map won again

		state.LastAskedToRateTime = 0;
		state.LastGame = ELastGame.Victory;
		state.NextStageName = "EndGameOrderVictory";
		Application.LoadLevel( "EndGameOrder" );
		Wait( 600 );
		Tap( 670, 401, 200, 5 );
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void NotEnjoyingTheGameOffersTheFeedbackEmailAndStopsTheQuestion()
	{
		SharedState state = Finish( ELastGame.Victory, 3, 4 );
		Tap( 670, 401, 60, 5 );	// Done
		Tap( 505, 300, 60, 5 );	// No: "Would you like to send us your feedback?"
		Tap( 400, 300, 200, 5 );	// Sure
		Assert.StartsWith( "mailto:feedback@", Application.LastOpenedURL );
		Assert.True( state.DontAskToRateAgain );
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
	}
}
