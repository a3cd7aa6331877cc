// Stand-in for the game's UDP action server: pairs two players of opposite sides with the same password and relays their command batches with the Frame<N> ticks of a lockstep duel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
	/// <summary>
	/// One player's end, with the datagram framing of src/MessageUDP.cs: "id|M&lt;n&gt;|data", or
	/// "id|M&lt;n&gt;-&lt;f&gt;/&lt;count&gt;|data" for parts of 500 characters; acks "id|R&lt;n&gt;" and
	/// "id|R&lt;n&gt;-&lt;f&gt;/&lt;count&gt;". Messages are numbered from 1 each way, handed on in order,
	/// and resent after a growing delay until acknowledged.
	/// </summary>
	public class UdpPeer
	{
		public string m_strID;
		public IPEndPoint m_endPoint;
		public DateTime m_lastHeard = DateTime.UtcNow, m_lastPing = DateTime.UtcNow, m_waitingSince;
		public string m_strSide = string.Empty, m_strVersion = string.Empty, m_strPassword, m_strShopData = string.Empty;
		public bool m_bLocked;
		public Match m_match;

		protected int m_nNextSendID = 1, m_nNextExpectedID = 1;
		protected Dictionary<int, SortedDictionary<int, string>> m_received = new Dictionary<int, SortedDictionary<int, string>>();
		protected Dictionary<int, int> m_receivedCounts = new Dictionary<int, int>();
		// Unacknowledged datagrams by message number, then by part (0 = not split).
		protected Dictionary<int, Dictionary<int, string>> m_unconfirmed = new Dictionary<int, Dictionary<int, string>>();
		protected Dictionary<int, DateTime> m_resendTimes = new Dictionary<int, DateTime>();
		protected Dictionary<int, int> m_sentTimes = new Dictionary<int, int>();

		public UdpPeer( string strID )
		{
			m_strID = strID;
		}

		/// <summary> Takes one datagram; returns the lines that are now complete, in order. </summary>
		public List<string> Receive( string strDatagram, UdpClient udp )
		{
			List<string> astrLines = new List<string>();
			string strBody = strDatagram.Substring( strDatagram.IndexOf( '|' ) + 1 );
			int nDataSeparator = strBody[0] == 'M' ? strBody.IndexOf( '|' ) : strBody.Length;
			string strNumber = strBody.Substring( 1, nDataSeparator - 1 );
			int nDash = strNumber.IndexOf( '-' ), nSlash = strNumber.IndexOf( '/' );
			int nMessage = int.Parse( nDash < 0 ? strNumber : strNumber.Substring( 0, nDash ) );
			int nPart = nDash < 0 ? 0 : int.Parse( strNumber.Substring( nDash + 1, nSlash - nDash - 1 ) );
			if( strBody[0] == 'R' )
			{
				if( m_unconfirmed.ContainsKey( nMessage ) )
				{
					if( nPart == 0 )
						m_unconfirmed[nMessage].Clear();
					m_unconfirmed[nMessage].Remove( nPart );
					if( m_unconfirmed[nMessage].Count == 0 )
						m_unconfirmed.Remove( nMessage );
				}
				return astrLines;
			}
			if( strBody[0] != 'M' )
				return astrLines;

			Transmit( udp, m_strID + "|R" + strNumber );
			if( nMessage >= m_nNextExpectedID )
			{
				if( !m_received.ContainsKey( nMessage ) )
					m_received[nMessage] = new SortedDictionary<int, string>();
				m_received[nMessage][nPart] = strBody.Substring( nDataSeparator + 1 );
				m_receivedCounts[nMessage] = nDash < 0 ? 1 : int.Parse( strNumber.Substring( nSlash + 1 ) );
			}
			while( m_received.ContainsKey( m_nNextExpectedID ) && m_received[m_nNextExpectedID].Count == m_receivedCounts[m_nNextExpectedID] )
			{
				astrLines.Add( string.Concat( m_received[m_nNextExpectedID].Values ) );
				m_received.Remove( m_nNextExpectedID++ );
			}
			return astrLines;
		}

		public void Send( UdpClient udp, string strData )
		{
			int nMessage = m_nNextSendID++;
			int nParts = Math.Max( 1, ( strData.Length + 499 ) / 500 );
			Dictionary<int, string> datagrams = new Dictionary<int, string>();
			if( nParts == 1 )
				datagrams[0] = m_strID + "|M" + nMessage + "|" + strData;
			for( int nPart = 1; nParts > 1 && nPart <= nParts; nPart++ )
				datagrams[nPart] = m_strID + "|M" + nMessage + "-" + nPart + "/" + nParts + "|" + strData.Substring( ( nPart - 1 ) * 500, Math.Min( 500, strData.Length - ( nPart - 1 ) * 500 ) );
			m_unconfirmed[nMessage] = datagrams;
			m_sentTimes[nMessage] = 0;
			m_resendTimes[nMessage] = DateTime.UtcNow;
			Resend( udp );
		}

		/// <summary> Sends again what is due: after 0.2 s, then 0.4 s, 0.6 s, ... </summary>
		public void Resend( UdpClient udp )
		{
			foreach( int nMessage in m_unconfirmed.Keys )
			{
				if( DateTime.UtcNow < m_resendTimes[nMessage] )
					continue;
				foreach( string strDatagram in m_unconfirmed[nMessage].Values )
					Transmit( udp, strDatagram );
				m_resendTimes[nMessage] = DateTime.UtcNow.AddSeconds( 0.2 * ++m_sentTimes[nMessage] );
			}
		}

		protected void Transmit( UdpClient udp, string strDatagram )
		{
			byte[] aBytes = Encoding.ASCII.GetBytes( strDatagram );
			udp.Send( aBytes, aBytes.Length, m_endPoint );
		}
	}

	/// <summary> Two paired players; once started, both get the same Frame&lt;N&gt; ticks and commands. </summary>
	public class Match
	{
		public UdpPeer[] m_aPeers;
		public bool m_bStarted;
		public DateTime m_startTime;
		public int m_nLastFrame;
		public List<string> m_astrCommands = new List<string>();
	}

	/// <summary>
	/// Handshake (lines from the player): PublicID=, Order|Chaos, ShopData&lt;Side&gt;=, Version=,
	/// [Country=, City=], Password= and the server answers OK. Waiting players get Ping each second
	/// (answer Pong). Two waiting players of opposite sides with the same password and version are
	/// paired: LockCancel to both, and once both answered CancelIsLocked, Start, then
	/// "Frame0]![Random&lt;seed&gt;]![ShopDataOrder=..]![ShopDataChaos=..". From then on every tick
	/// sends both "Frame&lt;N&gt;" (N grows with the time played, a few frames ahead) followed by the
	/// commands both sent since the last tick. A player silent for PeerTimeout seconds is dropped;
	/// in a started match the other gets "&lt;Side&gt;Disconnect]![&lt;Side&gt;Surrender" for it.
	/// </summary>
	public class ActionServer
	{
		public static readonly double FrameSeconds = double.Parse( Environment.GetEnvironmentVariable( "ACTION_SERVER_FRAME_SECONDS" ) ?? "0.08", CultureInfo.InvariantCulture );
		protected const int LeadFrames = 3;
		protected const double PeerTimeout = 10;
		protected const string Separator = "]![";

		protected UdpClient m_udp;
		protected Dictionary<string, UdpPeer> m_peers = new Dictionary<string, UdpPeer>();
		protected Random m_random = new Random();

		public int Port { get; private set; }

		public ActionServer( int nPort )
		{
			m_udp = new UdpClient( new IPEndPoint( IPAddress.Loopback, nPort ) );
			Port = ( (IPEndPoint)m_udp.Client.LocalEndPoint ).Port;
			new Thread( ReceiveLoop ) { IsBackground = true }.Start();
			new Thread( TickLoop ) { IsBackground = true }.Start();
		}

		/// <summary> How long the longest waiting player of the side has waited, in seconds. </summary>
		public int GetWaitSeconds( string strSide )
		{
			int nSeconds = 0;
			lock( m_peers )
				foreach( UdpPeer peer in m_peers.Values )
					if( peer.m_strSide == strSide && peer.m_strPassword != null && peer.m_match == null )
						nSeconds = Math.Max( nSeconds, (int)( DateTime.UtcNow - peer.m_waitingSince ).TotalSeconds );
			return nSeconds;
		}

		protected void ReceiveLoop()
		{
			while( true )
			{
				try
				{
					IPEndPoint endPoint = new IPEndPoint( IPAddress.Any, 0 );
					string strDatagram = Encoding.ASCII.GetString( m_udp.Receive( ref endPoint ) );
					string strID = strDatagram.Substring( 0, Math.Max( 0, strDatagram.IndexOf( '|' ) ) );
					if( strID.Length == 0 )
						continue;
					lock( m_peers )
					{
						if( !m_peers.ContainsKey( strID ) )
							m_peers[strID] = new UdpPeer( strID );
						UdpPeer peer = m_peers[strID];
						// A reconnecting player comes from a new port.
						peer.m_endPoint = endPoint;
						peer.m_lastHeard = DateTime.UtcNow;
						foreach( string strLine in peer.Receive( strDatagram, m_udp ) )
							OnLine( peer, strLine );
					}
				}
				catch( ObjectDisposedException )
				{
					return;
				}
				catch( Exception exception )
				{
					Console.WriteLine( "action server: " + exception.Message );
				}
			}
		}

		protected void OnLine( UdpPeer peer, string strLine )
		{
			if( peer.m_match != null && peer.m_match.m_bStarted )
			{
				if( strLine != "Pong" )
					peer.m_match.m_astrCommands.AddRange( strLine.Split( Separator ) );
			}
			else if( strLine == "Order" || strLine == "Chaos" )
				peer.m_strSide = strLine;
			else if( strLine.StartsWith( "ShopData" ) )
				peer.m_strShopData = strLine;
			else if( strLine.StartsWith( "Version=" ) )
				peer.m_strVersion = strLine.Substring( 8 );
			else if( strLine.StartsWith( "Password=" ) )
			{
				peer.m_strPassword = strLine.Substring( 9 );
				peer.m_waitingSince = DateTime.UtcNow;
				peer.Send( m_udp, "OK" );
				Console.WriteLine( "action server: " + peer.m_strSide + " player waits (password '" + peer.m_strPassword + "')" );
				Pair( peer );
			}
			else if( strLine == "CancelIsLocked" && peer.m_match != null )
			{
				peer.m_bLocked = true;
				if( peer.m_match.m_aPeers[0].m_bLocked && peer.m_match.m_aPeers[1].m_bLocked )
					StartMatch( peer.m_match );
			}
		}

		protected void Pair( UdpPeer peer )
		{
			foreach( UdpPeer other in m_peers.Values )
			{
				if( other.m_match == null && other.m_strPassword == peer.m_strPassword && other.m_strVersion == peer.m_strVersion && other.m_strSide != peer.m_strSide && other.m_strSide.Length > 0 )
				{
					Match match = new Match { m_aPeers = new UdpPeer[] { peer, other } };
					foreach( UdpPeer p in match.m_aPeers )
					{
						p.m_match = match;
						p.m_bLocked = false;
						p.Send( m_udp, "LockCancel" );
					}
					return;
				}
			}
		}

		protected void StartMatch( Match match )
		{
			match.m_bStarted = true;
			match.m_startTime = DateTime.UtcNow;
			string strFirst = "Frame0" + Separator + "Random" + m_random.Next( 1, int.MaxValue ) + Separator + match.m_aPeers[0].m_strShopData + Separator + match.m_aPeers[1].m_strShopData;
			foreach( UdpPeer peer in match.m_aPeers )
			{
				peer.Send( m_udp, "Start" );
				peer.Send( m_udp, strFirst );
			}
			Console.WriteLine( "action server: match started" );
		}

		protected void TickLoop()
		{
			while( true )
			{
				Thread.Sleep( 20 );
				lock( m_peers )
				{
					foreach( UdpPeer peer in new List<UdpPeer>( m_peers.Values ) )
					{
						Match match = peer.m_match;
						if( ( DateTime.UtcNow - peer.m_lastHeard ).TotalSeconds > PeerTimeout )
						{
							m_peers.Remove( peer.m_strID );
							if( match != null && match.m_bStarted )
								match.m_astrCommands.AddRange( new string[] { peer.m_strSide + "Disconnect", peer.m_strSide + "Surrender" } );
							else if( match != null )
							{
								// The partner waits again.
								foreach( UdpPeer p in match.m_aPeers )
									p.m_match = null;
							}
							continue;
						}
						if( peer.m_strPassword != null && ( match == null || !match.m_bStarted ) && ( DateTime.UtcNow - peer.m_lastPing ).TotalSeconds >= 1 )
						{
							peer.m_lastPing = DateTime.UtcNow;
							peer.Send( m_udp, "Ping" );
						}
						peer.Resend( m_udp );
					}
					foreach( Match match in m_peers.Values.Select( peer => peer.m_match ).Distinct().ToList() )
						if( match != null && match.m_bStarted )
							Tick( match );
					foreach( UdpPeer peer in m_peers.Values )
						if( peer.m_match == null && peer.m_strPassword != null )
							Pair( peer );
				}
			}
		}

		protected void Tick( Match match )
		{
			int nFrame = (int)( ( DateTime.UtcNow - match.m_startTime ).TotalSeconds / FrameSeconds ) + LeadFrames;
			if( nFrame <= match.m_nLastFrame )
				return;
			match.m_nLastFrame = nFrame;
			match.m_astrCommands.Insert( 0, "Frame" + nFrame );
			string strBatch = string.Join( Separator, match.m_astrCommands );
			match.m_astrCommands.Clear();
			foreach( UdpPeer peer in match.m_aPeers )
				if( m_peers.ContainsKey( peer.m_strID ) )
					peer.Send( m_udp, strBatch );
		}
	}
}
