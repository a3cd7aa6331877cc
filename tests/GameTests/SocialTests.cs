using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary>
/// The Facebook and Twitter log-ins and their bonus, sharing a victory, the battle
/// screenshot and the maker's button, on Android.
/// </summary>
[Collection( "Engine" )]
public class SocialTests
{
	/// <summary> Both sign-in stand-ins refuse again and end their sessions; what they were sent is forgotten. </summary>
	static void LogOut()
	{
		Facebook.LoginSucceeds = TwitterAndroid.LoginSucceeds = false;
		Facebook.instance.login( null );
		TwitterAndroid.showLoginDialog( false );
		Facebook.Sent.Clear();
		TwitterAndroid.Sent.Clear();
	}

	[Fact]
	public void LoggingInFromTheOptionsPaysEachNetworksBonusOnceAndFollowsTheMaker()
	{
		LogOut();
		OptionsTests.Wrappers.Use();
		PlayerTests.Boot( "CampaignMapOrder" );
		Wait( 100 );
		Tap( 642, 160, 40 );
		// the maker's button in the currency boxes
		Tap( 742, 40, 40 );
		Assert.Contains( "OnShowInsightCenter()", OptionsTests.Wrappers.Calls );
		Tap( 740, 430, 60 );
		Tap( 300, 390, 40 );
		Tap( 500, 390, 40 );
		Assert.Equal( 0, State.PlayerGold.Get() );
		Assert.Equal( 0, State.PlayerDiamonds.Get() );
		Facebook.LoginSucceeds = TwitterAndroid.LoginSucceeds = true;
		for( int n = 0; n < 2; ++n )
		{
			Tap( 300, 390, 40 );
			Tap( 500, 390, 40 );
		}
		Assert.Equal( 10000, State.PlayerGold.Get() );
		Assert.Equal( 10, State.PlayerDiamonds.Get() );
		Assert.True( State.FacebookLoginRewarded && State.TwitterLoginRewarded );
		Assert.Contains( "POST /1.1/friendships/create.json screen_name=SamplePublisher&follow=true", TwitterAndroid.Sent );
		Assert.Contains( "POST /1.1/friendships/create.json screen_name=SamplePublisherMobile&follow=true", TwitterAndroid.Sent );
		LogOut();
	}

	[Fact]
	public void OnAnIPhoneAFacebookSessionCountsAsConnectedOnTheMapAndPaysTheBonusOnce()
	{
		LogOut();
		Facebook.LoginSucceeds = true;
		Facebook.instance.login( null );
		PlayerTests.Boot( "CampaignMapOrder" );
		Environment.SetEnvironmentVariable( "PLATFORM", "IPhonePlayer" );
		Wait( 10 );
		Assert.Equal( 5000, State.PlayerGold.Get() );
		Player.Program.Game.WriteSharedState();
		Restart( "CampaignMapOrder" );
		Wait( 10 );
		Assert.Equal( 5000, State.PlayerGold.Get() );
		Assert.Equal( 5, State.PlayerDiamonds.Get() );
		Environment.SetEnvironmentVariable( "PLATFORM", "Android" );
		LogOut();
	}

	[Fact]
	public void AWonBattleIsSharedWithTheGamesTextsAfterLoggingInAndTheQueuedStoriesAreSent()
	{
		LogOut();
		// the player is on Facebook already and recruited 3 mercenaries in the battle
		Facebook.LoginSucceeds = true;
		Facebook.instance.login( null );
		PlayerTests.Boot( "EndGameOrder" );
		SharedState state = GameObject.Find( "NewSharedState" ).GetComponent<SharedState>();
		state.LastGame = ELastGame.Victory;
		state.MapNumber = 0;
		state.LastBattleMarketItemUses[(int)EMarketplaceItem.Warrior_Mercenary] = 3;
		Wait( 200 );
		Assert.Contains( Facebook.Sent, sent => sent.Key.StartsWith( "me/" ) && sent.Key.EndsWith( ":recruit" ) );
		Assert.Empty( state.UnsentOpenGraphMessages );

		// both boxes ticked; Done asks to log in to Twitter
		Tap( 350, 320, 40 );
		Tap( 332, 425, 40 );
		Tap( 670, 445, 60 );
		TwitterAndroid.LoginSucceeds = true;
		Tap( 500, 395, 40 );
		Assert.Equal( 5000, state.PlayerGold.Get() );
		Assert.Contains( "POST /1.1/friendships/create.json screen_name=SamplePublisher&follow=true", TwitterAndroid.Sent );
		Tap( 677, 120, 5 );
		Dictionary<string, object> feed = (Dictionary<string, object>)Facebook.Sent.Single( sent => sent.Key == "me/feed" ).Value;
		Assert.Equal( "Our faithful warriors have liberated First Steps! The Order campaign is now 5% complete.", feed["description"] );
		Assert.Equal( "http://short.example/fbpost_tower", feed["link"] );
		Assert.Contains( "status: First Steps is conquered! Order campaign: 5% complete. #TwoSides http://short.example/twpost_tower", TwitterAndroid.Sent );
		Assert.True( state.OrderFacebookRewardedMapsArray[0] && state.OrderTwitterRewardedMapsArray[0] );
		LogOut();
	}

	[Fact]
	public void TheBattleScreenshotIsSavedAsAPngOrPostedToFacebookAfterLoggingIn()
	{
		LogOut();
		OptionsTests.Wrappers.Use();
		PlayerTests.Boot( "StoryOrderMap0" );
		for( int n = 0; n < 1000 && ( n == 0 || !Shows( "Play" ) ); ++n )
			Wait( 1 );
		Wait( 60 );
		Tap( 690, 415, 200 );
		// a close-up hides the battle's panels and shows the screenshot button
		Input.SetAxis( "Mouse ScrollWheel", 0.6f );
		Wait( 1 );
		Input.SetAxis( "Mouse ScrollWheel", 0 );
		Wait( 60 );
		Tap( 740, 420, 60 );
		Tap( 295, 300, 10 );
		string strFile = Directory.GetFiles( Application.persistentDataPath, "Screenshot_Order_*.png" ).Single();
		Assert.Equal( new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes( strFile ).Take( 4 ) );
		Assert.Contains( "OnForceScanGaleryPicture(" + strFile + ")", OptionsTests.Wrappers.Calls );

		// Facebook without a session asks to log in first; the log-in pays its bonus and posts the picture
		Tap( 740, 420, 60 );
		Tap( 505, 300, 60 );
		Facebook.LoginSucceeds = true;
		Tap( 300, 395, 10 );
		Assert.Equal( 5000, State.PlayerGold.Get() );
		Assert.Equal( new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ( (byte[])Facebook.Sent.Single( sent => sent.Key == "me/photos" ).Value ).Take( 4 ) );
		LogOut();
	}
}
