using System;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Prime31;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary>
/// The daily reward, pending income in the reward box, the new-version prompt, buying
/// gold from the campaign map and the one-time offer.
/// </summary>
[Collection( "Engine" )]
public class IncomeTests
{
	/// <summary> The wrappers, with an offer-wall reward pending until the game says it was received. </summary>
	public class OfferWall : OptionsTests.Wrappers
	{
		public static string Reward = "";

		protected override object Invoke( MethodInfo method, object[] args )
		{
			if( method.Name == "OnOfferWallRewardReceived" )
				Reward = "";
			return method.Name == "GetPendingOfferWallReward" ? Reward : base.Invoke( method, args );
		}
	}

	/// <summary> Waits (with the server's answers) for the text, then for its panel to settle. </summary>
	static bool Appears( string strText )
	{
		bool bShown = RunUntil( () => Shows( strText ), 300 );
		Wait( 30 );
		return bShown;
	}

	/// <summary> A new player on the map; with more than 5 diamonds no one-time offer starts. </summary>
	static SharedState BootMap( int nDiamonds, string strPlayerID = "" )
	{
		PlayerTests.Boot( "CampaignMapOrder" );
		SharedState state = GameObject.Find( "NewSharedState" ).GetComponent<SharedState>();
		state.PlayerDiamonds.Set( nDiamonds );
		state.PlayerID = strPlayerID;
		Player.Program.Step();
		// the first answer of the main server comes before the map's fade has ended
		Thread.Sleep( 300 );
		return state;
	}

	/// <summary> The player starts again, the last daily reward (local and server time) the given hours ago. </summary>
	static void NextStart( double fLocalHours, double fServerHours, bool bPlayedSeriously )
	{
		Player.Program.Game.WriteSharedState();
		Restart( "CampaignMapOrder" );
		Player.Program.Step();
		State.DailyRewardStartLocalTime -= TimeSpan.FromHours( fLocalHours );
		State.DailyRewardStartServerTime -= TimeSpan.FromHours( fServerHours );
		State.PlayedSeriouslySinceLastBonus = bPlayedSeriously;
	}

	/// <summary> The daily reward panel shows the day's sum (waiting for the server's time), and Great takes it. </summary>
	static void TakeDailyReward( string strSum )
	{
		Assert.True( Appears( "Today's reward:" ) );
		Assert.True( Shows( strSum ) );
		Tap( 450, 402, 40 );
	}

	/// <summary> After a purchase the billing prepares again (consuming it) for the next tests. </summary>
	static void WaitForBillingReady()
	{
		Assert.True( RunUntil( Player.Program.Game.InAppPurchases.HaveAllPrices, 600 ) );
		Wait( 2 );
	}

	[Fact]
	public void TheDailyRewardComesOnTheSecondStartThenAfter12HoursAndPaysDiamondsOnTheFifthDay()
	{
		Server server = StartServer();
		BootMap( 10 );
		Wait( 100 );
		Assert.False( Shows( "Today's reward:" ) );
		Assert.False( State.OneTimeOfferStarted );
		NextStart( 0, 0, false );
		TakeDailyReward( "1000" );
		// 13 hours on the device without a serious battle, and none by the server: nothing
		NextStart( 13, 0, false );
		Assert.False( RunUntil( () => Shows( "Today's reward:" ), 250 ) );
		NextStart( 13, 0, true );
		TakeDailyReward( "2000" );
		NextStart( 0, 13, false );
		TakeDailyReward( "3000" );
		NextStart( 13, 0, true );
		TakeDailyReward( "5000" );
		NextStart( 13, 0, true );
		TakeDailyReward( "5" );
		Assert.Equal( 11000, State.PlayerGold.Get() );
		Assert.Equal( 15, State.PlayerDiamonds.Get() );
		// after day 5, and after more than 48 hours, the days begin again
		NextStart( 13, 0, true );
		TakeDailyReward( "1000" );
		NextStart( 50, 0, true );
		TakeDailyReward( "1000" );
		Assert.Equal( 1, State.DailyRewardDaysCompleted );
		Assert.Equal( 13000, State.PlayerGold.Get() );
		Assert.True( RunUntil( () => server.Messages.Contains( "item=Daily&detail=Day%205&amount=5&currency=Diamonds" ), 200 ) );
		server.Stop();
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void AnOfferWallRewardAndAServerGiftAreEachCreditedOnceFromTheRewardBox()
	{
		Server server = StartServer();
		BootMap( 10 );
		Assert.True( RunUntil( () => State.PlayerID != "", 100 ) );
		new HttpClient().GetStringAsync( Environment.GetEnvironmentVariable( "MAIN_SERVER_URL" ) + "gift?player=" + State.PlayerID + "&gift=G:100" ).Wait();
		typeof( Game ).GetProperty( "Wrappers" ).SetValue( null, DispatchProxy.Create<IGeneralWrappers, OfferWall>() );
		OfferWall.Reward = "D:7";
		NextStart( 0, 0, false );
		Assert.True( Appears( "You have received" ) );
		Tap( 400, 377, 40 );
		Assert.Equal( 17, State.PlayerDiamonds.Get() );
		Assert.Contains( "OnOfferWallRewardReceived()", OptionsTests.Wrappers.Calls );
		Assert.True( Appears( "Thank you for playing!" ) );
		Tap( 400, 377, 40 );
		Wait( 200 );
		Assert.False( Shows( "You have received" ) );
		Assert.Equal( 100, State.PlayerGold.Get() );
		Assert.Equal( 17, State.PlayerDiamonds.Get() );
		Assert.Equal( "G:100;", State.ReceivedGifts );
		server.Stop();
		// the next tests' players have no gift
		typeof( MainServerCommunications ).GetField( "ms_strGifts", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, "" );
	}

	[Fact]
	public void ANewerVersionIsPromptedOnceADayAndItsButtonOpensItsAddress()
	{
		Server server = StartServer();
		server.NewestVersion = "9.9";
		server.NewestVersionURL = "http://127.0.0.1/newest";
		BootMap( 10 );
		Assert.True( Appears( "A new version of the game is available." ) );
		Tap( 400, 300, 40 );
		Assert.Equal( "http://127.0.0.1/newest", Application.LastOpenedURL );
		// the next start, within a day, shows only the daily reward
		NextStart( 0, 0, false );
		TakeDailyReward( "1000" );
		Assert.False( RunUntil( () => Shows( "A new version of the game is available." ), 100 ) );
		NextStart( 0, 0, false );
		State.LastVersionCheckTime = DateTime.Now.AddHours( -25 ).ToBinary();
		Assert.True( Appears( "A new version of the game is available." ) );
		server.Stop();
		typeof( MainServerCommunications ).GetField( "ms_strNewestVersion", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, "" );
	}

	[Fact]
	public void APaidPurchaseFromThePlusButtonIsReportedAndCreditedThroughTheRewardBox()
	{
		Server server = StartServer();
		BootMap( 10 );
		Wait( 100 );
		Tap( 190, 21, 40 );
		Assert.True( Shows( "Buy gold" ) );
		Assert.True( Shows( "1.99 USD" ) );
		GoogleIAB.PurchasesSucceed = true;
		Tap( 584, 158, 2 );
		GoogleIAB.PurchasesSucceed = false;
		Assert.Equal( "G:2000000", State.PendingPurchaseNotifications );
		Assert.True( RunUntil( () => server.Messages.Contains( "type=Real" ) && server.Messages.Contains( "count=2000000" ), 200 ) );
		Assert.Equal( 0, State.PlayerGold.Get() );
		Assert.True( Appears( "Thank you for your purchase!" ) );
		Tap( 400, 377, 40 );
		Assert.Equal( 2000000, State.PlayerGold.Get() );
		Assert.Equal( "", State.PendingPurchaseNotifications );
		server.Stop();
		WaitForBillingReady();
	}

	[Fact]
	public void TheOneTimeOfferStartsWithFewDiamondsCountsDownAndItsTimerButtonBuysIt()
	{
		BootMap( 5 );
		Wait( 100 );
		Assert.True( Shows( "One-time offer" ) );
		Tap( 642, 160, 40 );
		State.OneTimeOfferStartLocalTime -= TimeSpan.FromMinutes( 10 );
		Wait( 2 );
		Assert.True( Shows( "49:59" ) );
		Tap( 55, 120, 40 );
		GoogleIAB.PurchasesSucceed = true;
		Tap( 400, 380, 2 );
		GoogleIAB.PurchasesSucceed = false;
		Assert.Equal( "D:100", State.PendingPurchaseNotifications );
		Assert.True( State.OneTimeOfferEnded );
		Assert.True( Appears( "Thank you for your purchase!" ) );
		Tap( 400, 377, 40 );
		Assert.Equal( 105, State.PlayerDiamonds.Get() );
		WaitForBillingReady();
	}
}
