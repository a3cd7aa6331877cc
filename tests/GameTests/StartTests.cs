using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 12: the splash tells the main server, a tap shortens a fade, a later start goes to the
/// campaign map, and the variant with the choose-side screen.
/// </summary>
[Collection( "Engine" )]
public class StartTests
{
	/// <summary> The main server stand-in, keeping the bodies of the messages it was sent. </summary>
	public class Server : MainServer
	{
		public string Messages = "";

		public Server( int nPort ) : base( nPort, new Servers.ActionServer( 0 ) )
		{
		}

		protected override string Answer( string strPath, NameValueCollection query, string strBody )
		{
			if( strPath == "/messages" )
				lock( this )
					Messages += strBody + "\n";
			return base.Answer( strPath, query, strBody );
		}
	}

	/// <summary> A main server on a free port, where the game is told to send. </summary>
	public static Server StartServer()
	{
		TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
		listener.Start();
		int nPort = ( (IPEndPoint)listener.LocalEndpoint ).Port;
		listener.Stop();
		Environment.SetEnvironmentVariable( "MAIN_SERVER_URL", "http://127.0.0.1:" + nPort + "/" );
		return new Server( nPort );
	}

	/// <summary> Runs frames (in real time, for the server's answers) until the condition holds. </summary>
	public static bool RunUntil( Func<bool> isDone, int nMaxFrames )
	{
		for( int n = 0; n < nMaxFrames && !isDone(); ++n )
		{
			Player.Program.Step();
			Thread.Sleep( 5 );
		}
		return isDone();
	}

	public static void Tap( int nX, int nY, int nFramesAfter )
	{
		Player.Program.Touch( nX, nY, nX, nY, 1 );
		Wait( nFramesAfter );
	}

	public static void Wait( int nFrames )
	{
		for( int n = 0; n < nFrames; ++n )
			Player.Program.Step();
	}

	/// <summary> The same player starts again: a fresh engine on the same data folder. </summary>
	public static void Restart( string strScene )
	{
		FrameLoop.Reset();
		Player.Program.Boot( strScene );
	}

	[Fact]
	public void TheSplashTellsTheMainServerAndATapShortensItsFade()
	{
		Server server = StartServer();
		PlayerTests.Boot( "OSLogo" );
		Assert.True( PlayerTests.RunUntilStage( "LogoFadeIn", 5 ) );
		// The fade-in takes a second (30 frames); a tap cuts it short.
		Wait( 3 );
		Tap( 400, 240, 0 );
		int nFrames = 0;
		while( Application.loadedLevelName != "TutorialOrderMap" && ++nFrames < 100 )
			Player.Program.Step();
		Assert.InRange( nFrames, 1, 15 );
		Assert.True( RunUntil( () => server.Messages.Contains( "type=Started" ), 500 ) );
		Assert.Contains( "platform=Android", server.Messages );
		server.Stop();
		Assert.Empty( FrameLoop.Exceptions );
	}

	[Fact]
	public void ALaterStartAfterTheTutorialGoesToTheCampaignMapOfTheSide()
	{
		PlayerTests.Boot( "OSLogo" );
		Player.Program.Step();
		Player.Program.Game.SharedState.CompletedTutorial = true;
		Player.Program.Game.SharedState.Side = ESide.Chaos;
		Player.Program.Game.WriteSharedState();

		Restart( "OSLogo" );
		Assert.True( PlayerTests.RunUntilStage( "CampaignMapChaos", 300 ) );
		Assert.Equal( "CampaignMapChaos", Application.loadedLevelName );
	}

	[Fact]
	public void TheChosenSideLoadsItsCampaignMapAndIsKeptForTheNextStart()
	{
		Environment.SetEnvironmentVariable( "GAME_VARIANT", "2" );
		try
		{
			PlayerTests.Boot( "Intro" );
			Assert.True( PlayerTests.RunUntilStage( "ChooseSide", 1000 ) );
			Wait( 30 );
			Tap( 600, 400, 0 );
			Assert.True( PlayerTests.RunUntilStage( "CampaignMapChaos", 10 ) );
			Assert.Equal( "CampaignMapChaos", Application.loadedLevelName );

			Restart( "Intro" );
			Assert.True( PlayerTests.RunUntilStage( "ChooseSide", 1000 ) );
			Assert.Equal( ESide.Chaos, Player.Program.Game.SharedState.Side );
			Assert.Empty( FrameLoop.Exceptions );
		}
		finally
		{
			Environment.SetEnvironmentVariable( "GAME_VARIANT", null );
		}
	}
}
