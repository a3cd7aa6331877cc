// Stand-in for the game's main server (HTTP): keeps what each player sends; answers player ids, the server time, gifts added by a test, the action server and the scores summed from battle results; refuses every purchase receipt.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Servers
{
	/// <summary>
	/// Requests (answers are "key=value" lines; names in score answers are URL-escaped):
	/// POST /messages?player=ID  body: one message a line, "id=N&amp;type=T&amp;key=value..." (values
	///   URL-escaped); answers PlayerID, Received (the highest message id kept), ServerTime (Unix
	///   seconds), Gifts ("G:100;D:5;"), NewestVersion, NewestVersionURL.
	/// GET /actionserver?player=ID&amp;password=P  answers PublicIP, CompatiblePassword, OrderWaitTime, ChaosWaitTime.
	/// GET /scores?side=S[&amp;country=C]  answers country=score (or city=score) lines: Global multiplayer victories.
	/// POST /validate?sandbox=0|1  body: the receipt; answers Result=Invalid.
	/// GET /gift?player=ID&amp;gift=G:100  (for tests) adds a gift to the player.
	/// </summary>
	public class MainServer : HttpPart
	{
		protected class Player
		{
			public int m_nLastMessageID;
			public List<string> m_astrMessages = new List<string>();
			public string m_strGifts = string.Empty;
		}

		protected Dictionary<string, Player> m_players = new Dictionary<string, Player>();
		// key "side|country|city" -> victories
		protected Dictionary<string, int> m_scores = new Dictionary<string, int>();
		protected int m_nNextPlayerID = 1000;
		protected ActionServer m_actionServer;

		public string NewestVersion = Environment.GetEnvironmentVariable( "NEWEST_VERSION" ) ?? string.Empty;
		public string NewestVersionURL = Environment.GetEnvironmentVariable( "NEWEST_VERSION_URL" ) ?? string.Empty;

		public MainServer( int nPort, ActionServer actionServer ) : base( nPort )
		{
			m_actionServer = actionServer;
		}

		protected Player GetPlayer( ref string strPlayerID )
		{
			if( string.IsNullOrEmpty( strPlayerID ) )
				strPlayerID = ( m_nNextPlayerID++ ).ToString();
			int nID;
			// An id handed out before a restart is kept, and new ids go past it.
			if( int.TryParse( strPlayerID, out nID ) && nID >= m_nNextPlayerID )
				m_nNextPlayerID = nID + 1;
			if( !m_players.ContainsKey( strPlayerID ) )
				m_players[strPlayerID] = new Player();
			return m_players[strPlayerID];
		}

		protected override string Answer( string strPath, NameValueCollection query, string strBody )
		{
			string strPlayerID = query["player"];
			switch( strPath )
			{
				case "/messages":
				{
					Player player = GetPlayer( ref strPlayerID );
					foreach( string strLine in strBody.Split( '\n', StringSplitOptions.RemoveEmptyEntries ) )
					{
						NameValueCollection message = HttpUtility.ParseQueryString( strLine );
						int nID = int.Parse( message["id"] );
						if( nID <= player.m_nLastMessageID )
							continue;
						player.m_nLastMessageID = nID;
						player.m_astrMessages.Add( strLine );
						Console.WriteLine( "main server: player " + strPlayerID + ": " + strLine );
						if( message["type"] == "Battle" && message["game"] == "Multiplayer" && message["mode"] == "Global" && message["result"] == "Victory" )
						{
							string strKey = message["side"] + "|" + message["country"] + "|" + message["city"];
							m_scores[strKey] = ( m_scores.ContainsKey( strKey ) ? m_scores[strKey] : 0 ) + 1;
						}
					}
					return "PlayerID=" + strPlayerID + "\nReceived=" + player.m_nLastMessageID + "\nServerTime=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() +
						"\nGifts=" + player.m_strGifts + "\nNewestVersion=" + NewestVersion + "\nNewestVersionURL=" + NewestVersionURL + "\n";
				}
				case "/actionserver":
					return "PublicIP=127.0.0.1\nCompatiblePassword=" + query["password"] + "\nOrderWaitTime=" + m_actionServer.GetWaitSeconds( "Order" ) +
						"\nChaosWaitTime=" + m_actionServer.GetWaitSeconds( "Chaos" ) + "\n";
				case "/scores":
				{
					// Countries sum their cities; with a country given, its cities.
					string strCountry = query["country"];
					SortedDictionary<string, int> sums = new SortedDictionary<string, int>();
					foreach( KeyValuePair<string, int> score in m_scores )
					{
						string[] astrKey = score.Key.Split( '|' );
						if( astrKey[0] != query["side"] || ( strCountry != null && astrKey[1] != strCountry ) )
							continue;
						string strName = strCountry == null ? astrKey[1] : astrKey[2];
						sums[strName] = ( sums.ContainsKey( strName ) ? sums[strName] : 0 ) + score.Value;
					}
					StringBuilder strbAnswer = new StringBuilder();
					foreach( KeyValuePair<string, int> sum in sums )
						strbAnswer.Append( Uri.EscapeDataString( sum.Key ) + "=" + sum.Value + "\n" );
					return strbAnswer.ToString();
				}
				case "/validate":
					Console.WriteLine( "main server: receipt refused (sandbox=" + query["sandbox"] + ")" );
					return "Result=Invalid\n";
				case "/gift":
					GetPlayer( ref strPlayerID ).m_strGifts += query["gift"] + ";";
					return "OK\n";
			}
			return null;
		}
	}
}
