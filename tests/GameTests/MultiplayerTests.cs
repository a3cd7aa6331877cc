using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Duels. The player under test (Order) runs in this process; the server stand-ins run
/// in a process of their own (so that killing it loses the connection) and the opponent (Chaos, a
/// new player) in a second player process, each driven by its own taps and drags.
/// </summary>
[Collection( "Engine" )]
public class MultiplayerTests : IDisposable
{
	/// <summary> A child process (the servers or a player) and what it printed. </summary>
	class Child : IDisposable
	{
		readonly Process m_process;
		readonly StringBuilder m_strbOut = new StringBuilder();

		public Child( Type type, params string[] astrArgs )
		{
			ProcessStartInfo info = new ProcessStartInfo( "dotnet" ) { RedirectStandardOutput = true, RedirectStandardError = true };
			info.ArgumentList.Add( type.Assembly.Location );
			foreach( string strArg in astrArgs )
				info.ArgumentList.Add( strArg );
			info.Environment["DATA_DIR"] = Path.Combine( Path.GetTempPath(), "PlayerTest" + Guid.NewGuid() );
			m_process = Process.Start( info );
			m_process.OutputDataReceived += ( sender, e ) => { lock( m_strbOut ) m_strbOut.AppendLine( e.Data ); };
			m_process.ErrorDataReceived += ( sender, e ) => { lock( m_strbOut ) m_strbOut.AppendLine( e.Data ); };
			m_process.BeginOutputReadLine();
			m_process.BeginErrorReadLine();
		}

		public string Out { get { lock( m_strbOut ) return m_strbOut.ToString(); } }

		/// <summary> Waits up to 20 s for the text in what it printed. </summary>
		public bool Prints( string strText )
		{
			for( int n = 0; n < 200 && !Out.Contains( strText ); ++n )
				Thread.Sleep( 100 );
			return Out.Contains( strText );
		}

		public void Dispose()
		{
			if( !m_process.HasExited )
				m_process.Kill();
			m_process.WaitForExit();
		}
	}

	// The action server's port is read once per process (Global.Consts.ActionServer.PortUDP).
	static readonly int ms_nActionPort = FreePort();

	// A duel seeds the battles' shared random numbers (Global.NetRandom); the tests after get it back as it was.
	readonly int m_nNetRandomSeed = Global.NetRandom.Seed;

	public void Dispose()
	{
		Environment.SetEnvironmentVariable( "LOCATION", null );
		Environment.SetEnvironmentVariable( "GAME_VARIANT", null );
		Global.NetRandom.Seed = m_nNetRandomSeed;
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
		listener.Start();
		int nPort = ( (IPEndPoint)listener.LocalEndpoint ).Port;
		listener.Stop();
		return nPort;
	}

	/// <summary> The servers, and the settings that send this game and the players started next there. </summary>
	static Child StartServers()
	{
		int nMainPort = FreePort(), nGeocoderPort = FreePort();
		Environment.SetEnvironmentVariable( "MAIN_SERVER_URL", "http://127.0.0.1:" + nMainPort + "/" );
		Environment.SetEnvironmentVariable( "ACTION_SERVER_PORT_UDP", ms_nActionPort.ToString() );
		Environment.SetEnvironmentVariable( "HOSTS", "ws.geonames.org=127.0.0.1:" + nGeocoderPort );
		Child servers = new Child( typeof( Servers.MainServer ), nMainPort.ToString(), ms_nActionPort.ToString(), nGeocoderPort.ToString() );
		bool bStarted = servers.Prints( "Main server" );
		if( !bStarted )
			servers.Dispose();
		Assert.True( bStarted, servers.Out );
		return servers;
	}

	/// <summary> A new player (the one-time offer closed with the back key) changes to Chaos, opens the multiplayer panel and goes on with the script. </summary>
	static Child StartOpponent( string strScript )
	{
		return new Child( typeof( Player.Program ), "--no-servers", "--scene", "CampaignMapOrder", "--frames", "20000", "--sleep", "1", "--script", "160 key Escape; 200 tap 75 420; 400 tap 400 402; " + strScript );
	}

	/// <summary> A new Order player on the map, with 10 diamonds (so no one-time offer), at Paris when bLocation. </summary>
	static SharedState BootMap( bool bLocation )
	{
		Environment.SetEnvironmentVariable( "LOCATION", bLocation ? "48.85,2.35" : null );
		PlayerTests.Boot( "CampaignMapOrder" );
		SharedState state = GameObject.Find( "NewSharedState" ).GetComponent<SharedState>();
		state.PlayerDiamonds.Set( 10 );
		return state;
	}

	static Stage Current { get { return Player.Program.Game?.StageManager?.StageCurrent; } }

	static Battle Battle { get { return Current as Battle; } }

	static bool Playing { get { return Battle != null && Battle.NetworkManager != null && Battle.NetworkManager.CurrentFrame > 0; } }

	/// <summary> Runs frames in real time (the servers answer meanwhile), with the script's input at frames counted from now, until the condition holds. </summary>
	static bool Play( string strScript, Func<bool> isDone, int nMaxFrames = 3000 )
	{
		for( int n = 1; n <= nMaxFrames && !isDone(); ++n )
		{
			foreach( string strLine in strScript.Split( ';' ) )
				Player.Program.Apply( strLine, n );
			Player.Program.Step();
			Thread.Sleep( 2 );
		}
		return isDone();
	}

	static int Waiting( ELevelObj eMainBuilding, EWarrior eWarrior )
	{
		return Player.Program.Game.World.LevelObjs.FindFirstLevelObj( eMainBuilding ).Soul.AllWarriorsWaiting.List.Count( w => w.Warrior == eWarrior );
	}

	[Fact]
	public void APublicDuelRelaysBothPlayersCommandsAndEndsWithOneWinnerBothRewarded()
	{
		using Child servers = StartServers();
		// Chaos hires a goblin (a drag from the marketplace onto the map), then surrenders.
		using Child chaos = StartOpponent( "600 tap 400 435; 1500 drag 600 421 600 200 20; 2500 tap 139 31; 2600 tap 400 300" );
		SharedState state = BootMap( false );
		Assert.True( Play( "200 tap 400 402; 400 tap 400 435", () => Playing ) );
		Assert.Equal( "DuelOrderMapPrivateOrAutomatch", Application.loadedLevelName );
		MarketplaceItem knight = Battle.GUI.Marketplace.AllItems.First( item => item.Item == EMarketplaceItem.Warrior_Knight );
		Player.Program.Touch( knight.Position.x.ToInt(), knight.Position.y.ToInt(), knight.Position.x.ToInt(), 200, 20 );
		// Each hire is relayed to both games and runs there at the frame the server gave it.
		Assert.True( Play( "", () => Waiting( ELevelObj.Castle, EWarrior.Knight ) == 1 && Waiting( ELevelObj.MainCamp, EWarrior.Goblin ) == 1 ) );
		Assert.True( Play( "", () => Player.Program.CurrentStage() == "EndGameOrderVictory" ) );
		Assert.True( chaos.Prints( "Stage EndGameChaosDefeat" ) );
		Assert.Equal( 1, state.TotalAutomatchVictories );
		Assert.True( servers.Prints( "side=Chaos&game=Multiplayer&mode=Public&result=Defeat" ) );
		// The end screen pays the reward (3 diamonds for an automatch victory) and tells the server.
		Assert.True( Play( "", () => state.PlayerDiamonds.Get() >= 13 && servers.Out.Contains( "side=Order&game=Multiplayer&mode=Public&result=Victory" ) &&
			servers.Out.Contains( "action=Reward&item=Multiplayer&detail=-&amount=3&currency=Diamonds" ) ) );
	}

	[Fact]
	public void APrivateDuelTakesAPasswordOf3To12CharactersAndPairsOnlyTheSamePassword()
	{
		using Child servers = StartServers();
		using Child chaosPublic = StartOpponent( "600 tap 400 435" );
		using Child chaosPrivate = StartOpponent( "600 tap 185 435; 800 tap 440 144; 810 type abc; 900 tap 400 282" );
		SharedState state = BootMap( false );
		// The dialog's field is tapped and typed into; "ab" is refused, "abc" starts the duel.
		Assert.False( Play( "200 tap 400 402; 400 tap 185 435; 600 tap 440 144; 610 type ab; 700 tap 400 282", () => Battle != null, 800 ) );
		Assert.True( Play( "1 tap 440 144; 10 type c; 100 tap 400 282", () => Playing ) );
		Assert.Equal( "abc", state.PrivatePassword );
		Assert.True( servers.Prints( "Chaos player waits (password '')" ) );
		// Order surrenders: a private defeat here, a victory there.
		Assert.True( Play( "100 tap 322 9; 200 tap 400 300", () => Player.Program.CurrentStage() == "EndGameOrderDefeat" ) );
		Assert.Equal( 1, state.TotalPrivateDefeats );
		Assert.True( chaosPrivate.Prints( "Stage EndGameChaosVictory" ) );
		Assert.DoesNotContain( "EndGame", chaosPublic.Out );
	}

	[Fact]
	public void InTheOtherVariantTheBattlePanelsMultiplayerButtonStartsAPublicDuel()
	{
		using Child servers = StartServers();
		using Child chaos = StartOpponent( "600 tap 400 435" );
		Environment.SetEnvironmentVariable( "GAME_VARIANT", "2" );
		SharedState state = BootMap( false );
		Assert.True( Play( "200 tap 400 402; 400 tap 510 420", () => Playing ) );
		Assert.Equal( EMultiplayerGameType.Public, state.MultiplayerGameType );
		// Order surrenders: the duel ends for both.
		Assert.True( Play( "100 tap 322 9; 200 tap 400 300", () => Player.Program.CurrentStage() == "EndGameOrderDefeat" ) );
		Assert.True( chaos.Prints( "Stage EndGameChaosVictory" ) );
	}

	[Fact]
	public void CancellingTheWaitRefundsTheSpellsGoldAndTheGlobalGamesDiamonds()
	{
		using Child servers = StartServers();
		SharedState state = BootMap( true );
		state.PlayerGold.Set( 1000 );
		// The player bought a spell and used it just now (its full price again): saved, and the game started again.
		Play( "", () => false, 1 );
		SpellItemData sprint = (SpellItemData)state.ItemManager.GetItemData( EMarketplaceItem.Spell_Sprint );
		sprint.Available = true;
		sprint.LastUseDateTime = DateTime.Now;
		Player.Program.Game.WriteSharedState();
		StartTests.Restart( "CampaignMapOrder" );
		state = GameObject.Find( "NewSharedState" ).GetComponent<SharedState>();
		Assert.True( Play( "200 tap 400 402; 400 tap 174 214; 600 tap 615 435; 900 tap 400 444", () => ActionServer.IsWaitingForOpponent() ) );
		Assert.InRange( state.PlayerGold.Get(), 500, 510 );	// the price falls as the time since its use grows
		Assert.Equal( 5, state.PlayerDiamonds.Get() );
		Assert.True( Play( "300 tap 90 415", () => Application.loadedLevelName == "CampaignMapOrder" ) );
		Assert.Equal( 1000, state.PlayerGold.Get() );
		Assert.Equal( 10, state.PlayerDiamonds.Get() );
		Assert.True( Play( "", () => servers.Out.Contains( "action=Refund&item=Global&detail=-&amount=5&currency=Diamonds" ) ) );
	}

	[Fact]
	public void AGlobalGameCostsFiveDiamondsThatAPlayedGameKeepsAndAWinAddsToThePlayersCountryAndCity()
	{
		using Child servers = StartServers();
		using Child chaos = StartOpponent( "600 tap 400 435; 2000 tap 139 31; 2100 tap 400 300" );
		SharedState state = BootMap( true );
		Assert.True( Play( "200 tap 400 402; 600 tap 615 435", () => state.LastKnownDeviceLocationCity == "Paris" && ( Current as CampaignMap )?.SharedPanels.GlobalGamePanel.Visible == true &&
			Player.Program.Game.GlobalScoreTracker.AreCountriesAvailable() ) );
		Assert.Equal( "France", state.LastKnownDeviceLocationCountry );
		Assert.Equal( 0, Player.Program.Game.GlobalScoreTracker.GetCountryScore( "France" ) );
		Assert.True( Play( "100 tap 400 444", () => Playing ) );
		Assert.Equal( "DuelOrderMapGlobalGame", Application.loadedLevelName );
		Assert.Equal( 5, state.PlayerDiamonds.Get() );
		Assert.True( Play( "", () => Player.Program.CurrentStage() == "EndGameOrderVictory" ) );
		Assert.True( Play( "", () => servers.Out.Contains( "side=Order&game=Multiplayer&mode=Global&result=Victory&map=0&country=France&city=Paris" ) && state.RewardDiamonds.Get() == 0 ) );
		int nDiamonds = state.PlayerDiamonds.Get();
		// Done, then the global game's panel again: the map refunds no fee of a game that was played.
		Assert.True( Play( "600 tap 670 401; 1000 tap 400 402; 1200 tap 615 435", () => ( Current as CampaignMap )?.SharedPanels.GlobalGamePanel.Visible == true ) );
		Assert.Equal( nDiamonds, state.PlayerDiamonds.Get() );
		Assert.Equal( 1, Player.Program.Game.GlobalScoreTracker.GetCountryScore( "France" ) );
		Assert.Equal( 1, Player.Program.Game.GlobalScoreTracker.GetCityScore( "France", "Paris" ) );
	}

	[Fact]
	public void AMoveOfMoreThan5KmIsLookedUpAgainWhenTheMapOpens()
	{
		using Child servers = StartServers();
		SharedState state = BootMap( true );
		Assert.True( Play( "", () => state.LastKnownDeviceLocationCity == "Paris" ) );
		Environment.SetEnvironmentVariable( "LOCATION", "51.51,-0.13" );	// London, 340 km away
		state.NextStageName = "CampaignMapOrder";
		Player.Program.Game.LoadLevel( "CampaignMapOrder" );
		Assert.True( Play( "", () => state.LastKnownDeviceLocationCity == "London" ) );
		Assert.Equal( "United Kingdom", state.LastKnownDeviceLocationCountry );
	}

	[Fact]
	public void WithTheLocationOffTheWrappersShowTheLocationSettingsAndNoGlobalGameStarts()
	{
		using Child servers = StartServers();
		OptionsTests.Wrappers.Use();
		SharedState state = BootMap( false );
		Assert.True( Play( "200 tap 400 402; 400 tap 615 435", () => OptionsTests.Wrappers.Calls.Any( s => s.StartsWith( "ShowLocationSettingsDialog(" ) ) ) );
		Play( "100 tap 400 444", () => false, 300 );
		Assert.Equal( "CampaignMapOrder", Application.loadedLevelName );
		Assert.Equal( 10, state.PlayerDiamonds.Get() );
	}

	[Fact]
	public void ALostConnectionWhilePlayingIsADefeat()
	{
		using Child servers = StartServers();
		using Child chaos = StartOpponent( "600 tap 400 435" );
		SharedState state = BootMap( false );
		Assert.True( Play( "200 tap 400 402; 400 tap 400 435", () => Playing ) );
		servers.Dispose();
		// Silent for longer than MaxTimeBetweenPings, the connection is dropped.
		Assert.True( Play( "", () => Player.Program.CurrentStage() == "EndGameOrderDefeat", 6000 ) );
		Assert.Equal( 1, state.TotalAutomatchDefeats );
	}
}
