using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Prime31;

/// <summary>
/// The game's link to its main server: HTTP over WWW to the address in env MAIN_SERVER_URL
/// (default http://127.0.0.1:8080/). Outgoing messages wait in SharedState, and so in the save,
/// until the server has confirmed them. The answers bring the player id, the server time, the
/// gifts, the newest version, where the action server is, the scores and purchase validations.
/// Messages are lines "id=N&amp;type=T&amp;key=value..." (values URL-escaped), posted together to
/// "messages"; answers are "key=value" lines (see stubs/Servers/MainServer.cs).
/// </summary>
public class MainServerCommunications
{
	/// <summary>
	/// Where the action server is, for which private password it was given, and how many seconds
	/// players of each side wait there for an opponent now.
	/// </summary>
	public class ActionServerInfo
	{
		public string PublicIP;
		public string CompatiblePassword;
		public int OrderWaitTime;
		public int ChaosWaitTime;
	}

	public enum EPurchaseValidationResult
	{
		Valid,
		Invalid,
		Error
	}

	/// <summary>
	/// Set by OpenGraph when the post of the message sent last has ended.
	/// </summary>
	public static bool ms_bOpenGraphMessageDelivered = false;

	// What the server told is kept across scenes, as each scene's Game makes a new instance.
	protected static string ms_strGifts = string.Empty;
	protected static DateTime ms_serverTime = DateTime.MinValue;
	protected static DateTime ms_serverTimeReceivedAt;
	protected static string ms_strNewestVersion = string.Empty;
	protected static string ms_strNewestVersionURL = string.Empty;
	protected static ActionServerInfo ms_actionServerInfo = null;

	// Seconds to the next sending after a failed one, and between sendings when nothing is queued.
	protected const float RetryDelay = 5f;
	protected const float RefreshDelay = 60f;

	protected Game m_game;
	protected string m_strServerURL = Environment.GetEnvironmentVariable( "MAIN_SERVER_URL" ) ?? "http://127.0.0.1:8080/";
	protected bool m_bSendNow = false;
	protected bool m_bStopSending = false;
	protected bool m_bOpenGraphMessageSent = false;
	protected DateTime m_nextActionServerInfoRequest = DateTime.MinValue;
	protected bool m_bPurchaseValidationInProgress = false;
	protected EPurchaseValidationResult m_ePurchaseValidationResult = EPurchaseValidationResult.Error;
	protected string m_strPurchaseValidationError = string.Empty;

	/// <summary>
	/// The Facebook session (set by Game from PlatformSpecifics).
	/// </summary>
	public IFacebookBinding FacebookBinding;

	public event EventHandler<CountriesWithScoresRetrievedEventArgs> CountriesWithScoresRetrieved;
	public event EventHandler<CountriesWithScoresRetrievalErrorOccuredEventArgs> CountriesWithScoresRetrievalErrorOccured;
	public event EventHandler<CountryCitiesWithScoresRetrievedEventArgs> CountryCitiesWithScoresRetrieved;
	public event EventHandler<CountryCitiesWithScoresRetrievalErrorOccuredEventArgs> CountryCitiesWithScoresRetrievalErrorOccured;

	public MainServerCommunications( Game game )
	{
		m_game = game;
		m_game.StartCoroutine( SendMessagesCoroutine() );
	}

	//--------------------------------------------------------------------
	// Queued messages

	public void NotifyGameStarted()
	{
		QueueMessage( "Started", "version", Global.Consts.Version, "platform", Application.platform, "device", m_game.GetDeviceUniqueID() );
	}

	public void SendProgressUpdate()
	{
		QueueMessage( "Progress", "data", m_game.SharedStateManager.GetSharedStateDataForSending() );
	}

	/// <summary>
	/// A negative amount is spent, a positive one earned.
	/// </summary>
	public void SendIngameTransactionMessage( string strScreen, string strAction, string strItem, string strDetail, int nAmount, string strCurrency )
	{
		QueueMessage( "Ingame", "screen", strScreen, "action", strAction, "item", strItem, "detail", strDetail, "amount", nAmount, "currency", strCurrency );
	}

	/// <summary>
	/// A purchase with real money; the first and fourth numbers are the player id and the
	/// transaction number on Android, the maps completed and the bonus count on iOS.
	/// </summary>
	public void SendRealTransactionMessage( int nNumber1, FixedPoint fRevenue, int nCount, int nNumber2, string strCurrency, string strTransactionID, string strReceipt, string strSignature )
	{
		QueueMessage( "Real", "number1", nNumber1, "revenue", fRevenue, "count", nCount, "number2", nNumber2, "currency", strCurrency,
			"transaction", strTransactionID, "receipt", strReceipt, "signature", strSignature );
	}

	public void SendTutorialStepMessage( string strStep )
	{
		QueueMessage( "Tutorial", "step", strStep );
	}

	public void SendLocationMessage()
	{
		QueueMessage( "Location", "country", m_game.SharedState.LastKnownDeviceLocationCountry, "city", m_game.SharedState.LastKnownDeviceLocationCity );
	}

	public void SendBattleFinishedMessage()
	{
		SharedState sharedState = m_game.SharedState;
		QueueMessage( "Battle", "side", sharedState.Side, "game", sharedState.GameType, "mode", sharedState.MultiplayerGameType, "result", sharedState.LastGame,
			"map", sharedState.MapNumber, "country", sharedState.LastKnownDeviceLocationCountry, "city", sharedState.LastKnownDeviceLocationCity );
	}

	/// <summary>
	/// Sends what is queued once more, then no more.
	/// </summary>
	public void StopSending()
	{
		m_bStopSending = true;
	}

	protected void QueueMessage( string strType, params object[] aKeysAndValues )
	{
		SharedState sharedState = m_game.SharedState;
		StringBuilder strbMessage = new StringBuilder( "id=" + sharedState.NextSendMessageID++ + "&type=" + strType );
		for( int i = 0; i < aKeysAndValues.Length; i += 2 )
			strbMessage.Append( "&" + aKeysAndValues[i] + "=" + Uri.EscapeDataString( Convert.ToString( aKeysAndValues[i + 1], CultureInfo.InvariantCulture ) ?? string.Empty ) );
		sharedState.UnsentServerMessagesList.AddLast( strbMessage.ToString() );
		UpdateUnsentServerMessages();
		m_bSendNow = true;
	}

	protected void UpdateUnsentServerMessages()
	{
		m_game.SharedState.UnsentServerMessages = string.Join( Global.Consts.MainServerCommunications.MessagesSeparator, m_game.SharedState.UnsentServerMessagesList );
	}

	/// <summary>
	/// Posts all queued messages, drops those the server confirms and keeps what it answers; again
	/// as soon as a message is queued, after RetryDelay when the server could not be reached, or
	/// after RefreshDelay. OpenGraph messages go out in between.
	/// </summary>
	protected IEnumerator SendMessagesCoroutine()
	{
		bool bLastRound = false;
		while( !bLastRound )
		{
			bLastRound = m_bStopSending;
			m_bSendNow = false;
			SharedState sharedState = m_game.SharedState;
			WWW www = new WWW( GetURL( "messages", "player", sharedState.PlayerID ), Encoding.UTF8.GetBytes( string.Join( "\n", sharedState.UnsentServerMessagesList ) ) );
			while( !www.isDone )
				yield return null;

			if( www.error == null )
			{
				Dictionary<string, string> answer = ParseAnswer( www.text );
				sharedState.PlayerID = answer["PlayerID"];
				sharedState.ServerReceivedMessagesCount = int.Parse( answer["Received"] );
				LinkedList<string> unsentMessages = sharedState.UnsentServerMessagesList;
				while( unsentMessages.Count > 0 && int.Parse( unsentMessages.First.Value.Substring( 3, unsentMessages.First.Value.IndexOf( '&' ) - 3 ) ) <= sharedState.ServerReceivedMessagesCount )
					unsentMessages.RemoveFirst();
				UpdateUnsentServerMessages();

				ms_serverTime = DateTimeOffset.FromUnixTimeSeconds( long.Parse( answer["ServerTime"] ) ).UtcDateTime;
				ms_serverTimeReceivedAt = DateTime.UtcNow;
				ms_strGifts = answer["Gifts"];
				ms_strNewestVersion = answer["NewestVersion"];
				ms_strNewestVersionURL = answer["NewestVersionURL"];
			}

			DateTime nextTime = DateTime.UtcNow.AddSeconds( www.error == null ? RefreshDelay : RetryDelay );
			while( !m_bSendNow && !m_bStopSending && DateTime.UtcNow < nextTime )
			{
				SendOpenGraphMessages();
				yield return null;
			}
		}
	}

	/// <summary>
	/// One at a time: the first waiting message is dropped once its post has ended.
	/// </summary>
	protected void SendOpenGraphMessages()
	{
		List<OpenGraphMessage> messages = m_game.SharedState.UnsentOpenGraphMessages;
		if( m_bOpenGraphMessageSent && ms_bOpenGraphMessageDelivered )
		{
			messages.RemoveAt( 0 );
			m_bOpenGraphMessageSent = false;
		}
		if( !m_bOpenGraphMessageSent && messages.Count > 0 && CanPublishOnFacebook() )
		{
			m_bOpenGraphMessageSent = true;
			ms_bOpenGraphMessageDelivered = false;
			m_game.OpenGraph.SendMessage( messages[0] );
		}
	}

	//--------------------------------------------------------------------
	// Requests

	protected string GetURL( string strPath, params string[] astrKeysAndValues )
	{
		StringBuilder strbURL = new StringBuilder( m_strServerURL + strPath );
		for( int i = 0; i < astrKeysAndValues.Length; i += 2 )
			strbURL.Append( ( i == 0 ? "?" : "&" ) + astrKeysAndValues[i] + "=" + Uri.EscapeDataString( astrKeysAndValues[i + 1] ?? string.Empty ) );
		return strbURL.ToString();
	}

	/// <summary>
	/// Lines "key=value"; keys are URL-escaped (they are names in the score answers).
	/// </summary>
	protected static Dictionary<string, string> ParseAnswer( string strText )
	{
		Dictionary<string, string> answer = new Dictionary<string, string>();
		foreach( string strLine in strText.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ) )
		{
			int nEquals = strLine.IndexOf( '=' );
			if( nEquals > 0 )
				answer[Uri.UnescapeDataString( strLine.Substring( 0, nEquals ) )] = strLine.Substring( nEquals + 1 );
		}
		return answer;
	}

	protected void StartRequest( string strURL, byte[] aPostData, Action<Dictionary<string, string>> onAnswer, Action<string> onError )
	{
		m_game.StartCoroutine( RequestCoroutine( strURL, aPostData, onAnswer, onError ) );
	}

	protected IEnumerator RequestCoroutine( string strURL, byte[] aPostData, Action<Dictionary<string, string>> onAnswer, Action<string> onError )
	{
		WWW www = aPostData == null ? new WWW( strURL ) : new WWW( strURL, aPostData );
		while( !www.isDone )
			yield return null;

		if( www.error == null )
			onAnswer( ParseAnswer( www.text ) );
		else
			onError( www.error );
	}

	public bool HaveValidServerTime()
	{
		return ms_serverTime != DateTime.MinValue;
	}

	/// <summary>
	/// The server's time (UTC) when it last answered, moved on by the local clock since.
	/// </summary>
	public DateTime GetServerTime()
	{
		return ms_serverTime + ( DateTime.UtcNow - ms_serverTimeReceivedAt );
	}

	/// <summary>
	/// Every gift the player was given, e.g. "G:100;D:5;"; SharedState.ReceivedGifts holds those
	/// already handed out.
	/// </summary>
	public string GetGifts()
	{
		return ms_strGifts;
	}

	public bool IsNewVersionAvailable()
	{
		return ms_strNewestVersion.Length > 0 && ms_strNewestVersion != "" + Global.Consts.Version;
	}

	public string GetNewVersionURL()
	{
		return ms_strNewestVersionURL;
	}

	/// <summary>
	/// Null until the main server has told; asks it while none is known, at most every RetryDelay.
	/// </summary>
	public ActionServerInfo GetActionServerInfo()
	{
		if( ms_actionServerInfo == null && DateTime.UtcNow >= m_nextActionServerInfoRequest )
			RequestUpdateActionServerInfo();
		return ms_actionServerInfo;
	}

	public void RequestUpdateActionServerInfo()
	{
		m_nextActionServerInfoRequest = DateTime.UtcNow.AddSeconds( RetryDelay );
		StartRequest( GetURL( "actionserver", "player", m_game.SharedState.PlayerID, "password", m_game.SharedState.PrivatePassword ), null,
			answer => ms_actionServerInfo = new ActionServerInfo
			{
				PublicIP = answer["PublicIP"],
				CompatiblePassword = answer["CompatiblePassword"],
				OrderWaitTime = int.Parse( answer["OrderWaitTime"] ),
				ChaosWaitTime = int.Parse( answer["ChaosWaitTime"] )
			},
			strError => { } );
	}

	public void ForceResetActionServerInfo()
	{
		ms_actionServerInfo = null;
		m_nextActionServerInfoRequest = DateTime.MinValue;
	}

	public void StartGetCountriesWithScores( ESide eSide )
	{
		StartRequest( GetURL( "scores", "side", eSide.ToString() ), null,
			answer => CountriesWithScoresRetrieved.SafeRaise( this, new CountriesWithScoresRetrievedEventArgs( new List<string>( answer.Keys ).ToArray(), GetScores( answer ), eSide ) ),
			strError => CountriesWithScoresRetrievalErrorOccured.SafeRaise( this, new CountriesWithScoresRetrievalErrorOccuredEventArgs( strError, eSide ) ) );
	}

	public void StartGetCountryCitiesWithScores( string strCountry, ESide eSide )
	{
		StartRequest( GetURL( "scores", "side", eSide.ToString(), "country", strCountry ), null,
			answer => CountryCitiesWithScoresRetrieved.SafeRaise( this, new CountryCitiesWithScoresRetrievedEventArgs( strCountry, new List<string>( answer.Keys ).ToArray(), GetScores( answer ), eSide ) ),
			strError => CountryCitiesWithScoresRetrievalErrorOccured.SafeRaise( this, new CountryCitiesWithScoresRetrievalErrorOccuredEventArgs( strError, strCountry, eSide ) ) );
	}

	protected static int[] GetScores( Dictionary<string, string> answer )
	{
		return new List<string>( answer.Values ).ConvertAll( int.Parse ).ToArray();
	}

	public void StartNewPurchaseValidation( string strReceipt, bool bSandbox )
	{
		m_bPurchaseValidationInProgress = true;
		StartRequest( GetURL( "validate", "player", m_game.SharedState.PlayerID, "sandbox", bSandbox ? "1" : "0" ), Encoding.UTF8.GetBytes( strReceipt ),
			answer =>
			{
				m_ePurchaseValidationResult = answer.ContainsKey( "Result" ) && answer["Result"] == "Valid" ? EPurchaseValidationResult.Valid : EPurchaseValidationResult.Invalid;
				m_bPurchaseValidationInProgress = false;
			},
			strError =>
			{
				m_ePurchaseValidationResult = EPurchaseValidationResult.Error;
				m_strPurchaseValidationError = strError;
				m_bPurchaseValidationInProgress = false;
			} );
	}

	public bool IsPurchaseValidationInProgress()
	{
		return m_bPurchaseValidationInProgress;
	}

	public EPurchaseValidationResult GetLastPurchaseValidationResult()
	{
		return m_ePurchaseValidationResult;
	}

	public string GetLastPurchaseValidationError()
	{
		return m_strPurchaseValidationError;
	}

	//--------------------------------------------------------------------
	// Facebook

	public bool CanPublishOnFacebook()
	{
		return FacebookBinding != null && FacebookBinding.isSessionValid();
	}

	/// <summary>
	/// onDone is called when the log-in has ended, whether it succeeded or not.
	/// </summary>
	public void ConnectToFacebook( Action onDone )
	{
		FacebookBinding.login( onDone );
	}

	/// <summary>
	/// With a session, asks Facebook for the player's id and e-mail, keeps them and tells the server
	/// when they change.
	/// </summary>
	public void CheckFacebookIDandEmail()
	{
		if( !CanPublishOnFacebook() )
			return;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add( "fields", "id,email" );
		Facebook.instance.graphRequest( "me", HTTPVerb.GET, parameters, ( strError, result ) =>
		{
			Dictionary<string, object> me = result as Dictionary<string, object>;
			if( strError != null || me == null )
				return;
			SharedState sharedState = m_game.SharedState;
			string strEmail = me.ContainsKey( "email" ) ? me["email"].ToString() : string.Empty;
			if( me["id"].ToString() != sharedState.FacebookID || strEmail != sharedState.FacebookEmail )
			{
				sharedState.FacebookID = me["id"].ToString();
				sharedState.FacebookEmail = strEmail;
				QueueMessage( "Facebook", "facebookid", sharedState.FacebookID, "email", strEmail );
			}
		} );
	}
}
