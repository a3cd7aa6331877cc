using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

/// <summary>
/// The splash tells the main server, a tap shortens a fade, a later start goes to the
/// campaign map, and the variant with the choose-side screen.
/// </summary>
[Collection( "Engine" )]
public class StartTests
{
	/// <summary> The main server stand-in, with the messages it has kept (one a line). </summary>
	public class Server : MainServer
	{
		public Server( int nPort ) : base( nPort, new Servers.ActionServer( 0 ) )
		{
		}

		public string Messages
		{
			get
			{
				lock( this )
					return string.Join( "\n", m_players.Values.SelectMany( p => p.m_astrMessages ) );
			}
		}
	}

	/// <summary> A free port, where the game is told to find the main server. </summary>
	public static int UseFreePort()
	{
		TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
		listener.Start();
		int nPort = ( (IPEndPoint)listener.LocalEndpoint ).Port;
		listener.Stop();
		Environment.SetEnvironmentVariable( "MAIN_SERVER_URL", "http://127.0.0.1:" + nPort + "/" );
		return nPort;
	}

	/// <summary> A main server on a free port, where the game is told to send. </summary>
	public static Server StartServer()
	{
		return new Server( UseFreePort() );
	}

	public static SharedState State { get { return Player.Program.Game.SharedState; } }

	public static bool Shows( string strText )
	{
		foreach( Entity2D entity in Player.Program.Game.World.AllRenderableEntities2D() )
			if( entity.Rendering && entity is Text text && text.Value == strText )
				return true;
		return false;
	}

	/// <summary> Runs frames (in real time, for the server's answers) until the condition holds. </summary>
	public static bool RunUntil( Func<bool> isDone, int nMaxFrames, int nSleep = 5 )
	{
		for( int n = 0; n < nMaxFrames && !isDone(); ++n )
		{
			Player.Program.Step();
			Thread.Sleep( nSleep );
		}
		return isDone();
	}

	/// <summary> A touch held for nHoldFrames, then nFramesAfter frames. </summary>
	public static void Tap( int nX, int nY, int nFramesAfter, int nHoldFrames = 1 )
	{
		Player.Program.Touch( nX, nY, nX, nY, nHoldFrames );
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
