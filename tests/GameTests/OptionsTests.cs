using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartTests;

/// <summary>
/// The options of both variants, quitting from the map with what it saves and sends,
/// the back key, and the reminders scheduled when the game loses the focus.
/// </summary>
[Collection( "Engine" )]
public class OptionsTests
{
	/// <summary>
	/// Stands in for the platform's wrappers (Android's swallow every call in the engine stand-in)
	/// and keeps each call the game makes on them.
	/// </summary>
	public class Wrappers : DispatchProxy
	{
		public static List<string> Calls = new List<string>();

		protected override object Invoke( MethodInfo method, object[] args )
		{
			Calls.Add( method.Name + "(" + string.Join( ",", args ) + ")" );
			return method.ReturnType == typeof( string ) ? "" : method.ReturnType.IsValueType && method.ReturnType != typeof( void ) ? Activator.CreateInstance( method.ReturnType ) : null;
		}

		public static void Use()
		{
			Calls.Clear();
			typeof( Game ).GetProperty( "Wrappers" ).SetValue( null, Create<IGeneralWrappers, Wrappers>() );
		}
	}

	/// <summary> A new player on the Order campaign map; the one-time offer it shows is closed with the back key. </summary>
	static Game BootMap()
	{
		Wrappers.Use();
		PlayerTests.Boot( "CampaignMapOrder" );
		Wait( 100 );
		Key( KeyCode.Escape, 40 );
		return Player.Program.Game;
	}

	static void Key( KeyCode key, int nFramesAfter )
	{
		Input.QueueKey( key );
		Wait( nFramesAfter );
	}

	static void Drag( int nX1, int nX2, int nY )
	{
		Player.Program.Touch( nX1, nY, nX2, nY, 10 );
		Wait( 20 );
	}

	[Fact]
	public void TheCheckboxesTellTheWrappersAndSetTheVolumesAndPrivacyPolicyShowsItsText()
	{
		Game game = BootMap();
		Tap( 740, 430, 60 );
		// Notifications, music and sound; the placeholder boxes overlap, so each tap is in the lower part of its box.
		Tap( 475, 175, 30 );
		Assert.False( game.SharedState.NotificationsEnabled );
		Assert.Contains( "OnNotificationsDisabled()", Wrappers.Calls );
		Tap( 475, 232, 30 );
		Tap( 475, 268, 30 );
		Assert.Equal( 0, game.SharedState.MasterMusicVolume.ToFloat() );
		Assert.Equal( 0, game.MusicPlayer.volume );
		Assert.Equal( 0, game.SoundPlayer.volume );
		Tap( 475, 175, 30 );
		Assert.True( game.SharedState.NotificationsEnabled );
		Assert.Contains( "OnNotificationsEnabled()", Wrappers.Calls );

		Tap( 290, 300, 60 );
		Assert.Contains( game.World.AllRenderableEntities2D(), e => e is Text text && text.Value.Contains( "Privacy Policy is designed" ) );
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void TheOtherVariantHasSlidersANameOf3To20CharactersAndAbout()
	{
		Environment.SetEnvironmentVariable( "GAME_VARIANT", "2" );
		try
		{
			Game game = BootMap();
			Tap( 740, 430, 60 );
			Drag( 500, 300, 240 );
			Assert.Equal( 0, game.SharedState.MasterMusicVolume.ToFloat() );
			Assert.Equal( 0, game.MusicPlayer.volume );
			Drag( 400, 500, 275 );
			Assert.InRange( game.SharedState.MasterSoundVolume.ToFloat(), 0.7f, 0.8f );

			Tap( 595, 310, 60 );
			Tap( 450, 187, 0 );
			Input.QueueText( "Ab" );
			Tap( 400, 242, 20 );
			Assert.Equal( "", game.SharedState.PlayerName );
			Tap( 450, 187, 0 );
			Input.QueueText( "c" + new string( 'x', 30 ) );
			Tap( 400, 242, 60 );
			Assert.Equal( "Abc" + new string( 'x', 17 ), game.SharedState.PlayerName );

			Tap( 400, 350, 60 );
			Tap( 250, 390, 20 );
			Assert.Equal( "http://www.gamemaker.example/", Application.LastOpenedURL );
			Assert.Empty( FrameLoop.Exceptions );
		}
		finally
		{
			Environment.SetEnvironmentVariable( "GAME_VARIANT", null );
		}
	}

	[Fact]
	public void QuittingFromTheMapSavesSendsAndSchedulesAndTheNextStartLoadsTheSave()
	{
		Server server = StartServer();
		typeof( Game ).GetField( "ms_bCanQuit", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, true );
		Game game = BootMap();
		Tap( 740, 430, 60 );
		Tap( 475, 232, 30 );
		// The back key closes the options, then asks whether to quit.
		Key( KeyCode.Escape, 40 );
		Key( KeyCode.Escape, 40 );
		Tap( 280, 300, 20 );
		Assert.False( FrameLoop.HasQuit );
		Assert.True( RunUntil( () => FrameLoop.HasQuit, 30 ) );
		Assert.Contains( "ScheduleLocalNotification", string.Join( " ", Wrappers.Calls ) );
		Assert.Contains( "OnGameQuit()", Wrappers.Calls );
		Assert.True( RunUntil( () => server.Messages.Contains( "type=Progress" ), 200 ) );
		server.Stop();

		Restart( "CampaignMapOrder" );
		Player.Program.Step();
		Assert.Equal( 0, Player.Program.Game.SharedState.MasterMusicVolume.ToFloat() );
		Assert.Equal( 0, Player.Program.Game.MusicPlayer.volume );
	}

	[Fact]
	public void TheBackKeyTogglesThePauseOfABattle()
	{
		PlayerTests.Boot( "StoryOrderMap1" );
		Wait( 100 );
		Tap( 690, 415, 100 );
		Battle battle = (Battle)Player.Program.Game.StageManager.StageCurrent;
		Assert.Equal( EGameState.Playing, battle.GameState );
		Key( KeyCode.Escape, 40 );
		Assert.True( battle.IsPausedMenuVisible() );
		Key( KeyCode.Escape, 40 );
		Assert.False( battle.IsPausedMenuVisible() );
		Assert.Equal( EGameState.Playing, battle.GameState );
	}

	[Fact]
	public void LosingTheFocusSchedulesTheFourRemindersOnlyWithNotificationsOn()
	{
		Game game = BootMap();
		FrameLoop.Focus( false );
		List<string> listScheduled = Wrappers.Calls.FindAll( s => s.StartsWith( "ScheduleLocalNotification" ) );
		Assert.Equal( 4, listScheduled.Count );
		int nRecharge = int.Parse( listScheduled[0].Split( '(', ',' )[1] );
		for( int n = 0; n < 4; ++n )
			Assert.StartsWith( "ScheduleLocalNotification(" + ( nRecharge + new[] { 0, 1, 3, 7 }[n] * 86400 ) + ",", listScheduled[n] );
		Assert.Contains( "OnSessionStop()", Wrappers.Calls );

		FrameLoop.Focus( true );
		game.SharedState.NotificationsEnabled = false;
		Wrappers.Calls.Clear();
		FrameLoop.Focus( false );
		Assert.DoesNotContain( Wrappers.Calls, s => s.StartsWith( "Schedule" ) );
	}
}
