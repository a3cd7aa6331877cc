/*
 * Checks the game's traffic with the main server: messages queued while no server answers survive
 * a save and relaunch and are sent once one listens, the UDP client connection resends an
 * unacknowledged datagram and hands over data in sequence order, and an iOS purchase whose receipt
 * the server refuses grants nothing. Launch and Quit bracket each game run: Launch drops any
 * leftover shared state, then creates a Game and a NewSharedState, and Quit destroys both, each
 * running a frame so the change takes hold.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Prime31;
using Servers;
using UnityEngine;
using Xunit;
using static StartTests;

[Collection( "Engine" )]
public class MainServerCommunicationsTests
{
	/// <summary>
	/// Starts the game as the engine does (Game.Start finds or loads the shared state); a restart
	/// first drops the shared state an earlier run kept.
	/// </summary>
	static Game Launch()
	{
		UnityEngine.Object.Destroy( GameObject.Find( "SharedState" ) );
		// The frame lets the old SharedState go before the new Game looks for one.
		FrameLoop.RunFrame();
		Game game = new GameObject( "Game" ).AddComponent<Game>();
		new GameObject( "NewSharedState" ).AddComponent<SharedState>();
		FrameLoop.RunFrame();
		return game;
	}

	static void Quit( Game game )
	{
		UnityEngine.Object.Destroy( game.gameObject );
		UnityEngine.Object.Destroy( game.SharedState.gameObject );
		FrameLoop.RunFrame();
	}

	[Fact]
	public void MessagesQueuedWhileTheServerIsDownSurviveARestartAndGoOnceReceived()
	{
		// The game's messages go to this port, where nothing listens until the server below
		// starts.
		int nPort = UseFreePort();
		// An empty save makes the first launch a new player.
		PlayerPrefs.SetString( "Save", "" );
		Game game = Launch();
		game.MainServerCommunications.SendTutorialStepMessage( "01.Intro" );
		game.MainServerCommunications.SendIngameTransactionMessage( "Shop", "Upgrade", "Tower", "Range upgrade 2", -100, "Gold" );
		int nFrames = 0;
		// About 30 frames with no server answering, so both messages stay queued.
		RunUntil( () => ++nFrames > 30, 500, 10 );
		// The queue is saved here; the relaunch must find it in the save.
		game.WriteSharedState();
		Quit( game );

		MainServer server = new Server( nPort );
		game = Launch();
		Assert.Equal( 2, game.SharedState.UnsentServerMessagesList.Count );
		RunUntil( () => game.SharedState.UnsentServerMessagesList.Count == 0, 500, 10 );
		Assert.Empty( game.SharedState.UnsentServerMessagesList );
		// Once sent, the saved string form of the queue is emptied too, not just the list.
		Assert.Equal( string.Empty, game.SharedState.UnsentServerMessages );
		Assert.Equal( 2, game.SharedState.ServerReceivedMessagesCount );
		// Contact with the server gives the player an ID.
		Assert.NotEqual( string.Empty, game.SharedState.PlayerID );
		server.Stop();
		Quit( game );
	}

	[Fact]
	public void ALostDatagramIsResentAndDataArriveInOrder()
	{
		using UdpClient peer = new UdpClient( new IPEndPoint( IPAddress.Loopback, 0 ) );
		// The 50 ms timeout makes receive return null rather than block when nothing was sent.
		peer.Client.ReceiveTimeout = 50;
		IPEndPoint peerEndPoint = (IPEndPoint)peer.Client.LocalEndPoint;
		UdpClient udpClient = new UdpClient();
		udpClient.Connect( peerEndPoint );
		ClientConnectionUDP connection = new ClientConnectionUDP( "c", udpClient, peerEndPoint );
		IPEndPoint clientEndPoint = null;
		Func<string> receive = () =>
		{
			try
			{
				return Encoding.ASCII.GetString( peer.Receive( ref clientEndPoint ) );
			}
			catch( SocketException )
			{
				return null;
			}
		};
		// ASCII has one byte per character, so the string's length is the byte count.
		Action<string> send = strDatagram => peer.Send( Encoding.ASCII.GetBytes( strDatagram ), strDatagram.Length, clientEndPoint );

		// The first datagram is lost: only the second is acknowledged, and the first comes again.
		connection.WriteLine( "first" );
		connection.WriteLine( "second" );
		// Outgoing datagrams read sender|M<sequence>|text, numbered from 1.
		Assert.Equal( "c|M1|first", receive() );
		Assert.Equal( "c|M2|second", receive() );
		send( "c|R2" );
		string strResent = null;
		// Each short BlockToReadLine gives the connection a turn to resend; up to 100 turns before
		// giving up.
		for( int i = 0; i < 100 && strResent != "c|M1|first"; i++ )
		{
			connection.BlockToReadLine( 10 );
			strResent = receive();
		}
		Assert.Equal( "c|M1|first", strResent );

		// Data sent out of order are read in order, each acknowledged.
		send( "s|M2|world" );
		send( "s|M1|hello" );
		Assert.Equal( "hello", connection.BlockToReadLine( 1000 ) );
		Assert.Equal( "world", connection.BlockToReadLine( 1000 ) );
		// Acknowledgements go out in arrival order, R2 before R1.
		Assert.Equal( "c|R2", receive() );
		Assert.Equal( "c|R1", receive() );
		connection.Disconnect();
	}

	[Fact]
	public void AnIOSPurchaseGrantsNothingWhileTheServerRefusesTheReceipt()
	{
		MainServer server = StartServer();
		PlayerPrefs.SetString( "Save", "" );
		// The iPhone platform takes the receipt-validation path.
		Environment.SetEnvironmentVariable( "PLATFORM", "IPhonePlayer" );
		Game game = Launch();
		StoreKitBinding.PurchasesSucceed = true;
		InAppPurchases purchases = game.InAppPurchases;
		RunUntil( purchases.HaveAllPrices, 500, 10 );

		purchases.Purchase( ECurrency.Diamonds, false, 0, 1, 100, 100 );
		// Validation starts as soon as the purchase succeeds.
		Assert.True( game.MainServerCommunications.IsPurchaseValidationInProgress() );
		// The pending item is cleared once the server's answer is handled.
		RunUntil( () => game.SharedState.PendingPurchaseItem.Length == 0, 500, 10 );
		Assert.Equal( MainServerCommunications.EPurchaseValidationResult.Invalid, game.MainServerCommunications.GetLastPurchaseValidationResult() );
		Assert.Equal( string.Empty, game.SharedState.PendingPurchaseNotifications );
		Assert.False( game.SharedState.PurchasedAnything );
		Assert.Empty( StoreKitBinding.PendingTransactions );
		// These are process-wide settings, restored so later tests start clean.
		StoreKitBinding.PurchasesSucceed = false;
		Environment.SetEnvironmentVariable( "PLATFORM", null );
		server.Stop();
		Quit( game );
	}
}
