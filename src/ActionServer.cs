/*
 * Runs the client side of a link to an action server as a Unity coroutine state machine hosted on
 * the game's shared-state object. Start launches StartNetworkCoRoutine once, and it moves the
 * static state through Connecting, Initializing, WaitingForOpponent, Playing and Finished. It
 * drives each phase's nested coroutine by hand and checks m_bStopCommunications between steps. Any
 * send, read or connect failure sets that flag, which makes the outer routine drop the connection,
 * reset the state to Undefined and let a later Start begin again. During play, incoming lines
 * collect in a locked buffer that GetReceivedData drains. SendData stamps each send so an idle
 * keep-alive can follow.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

using UnityEngine;

public class ActionServer 
{
	//--------------------------------
	protected static EState ms_eState = EState.Undefined;
	public   enum EState
	{
		Undefined = 0,
		Connecting,
		Initializing,
		WaitingForOpponent,
		Playing,
		Finished
	}
	public static EState State     {	get { return ms_eState; } }

	//--------------------------------
	protected Game 				m_game;
	protected Connection 		m_connection = null;
	protected System.IO.StreamWriter m_logStream = null;

	/// <summary>
	/// Guards m_strReceivedData so that appending in ReceivedMessage and read-and-clear in
	/// GetReceivedData each happen as one step.
	/// </summary>
	protected object 			m_lockReceivedData = new object();
	protected string 			m_strReceivedData = string.Empty;

	/// <summary>
	/// Two-step handshake: a LockCancel from the server sets the first flag, ConfirmCancelIsLocked
	/// turns it into the second, and WaitForOpponent then sends CancelIsLocked once and clears it.
	/// </summary>
	protected bool 				m_bAllowSendCancelLockConfirmation = false;
	protected bool 				m_bSendCancelLockConfirmation = false;
	protected DateTime			m_lastTimeSentData;

	protected bool 				m_bPlaying = false;
	/// <summary>
	/// Starts true so nothing counts as running until Start clears it; any failure sets it again
	/// and ends the coroutine.
	/// </summary>
	protected bool				m_bStopCommunications = true;
	protected DateTime			m_timeOfLastPing;

	// ------------------------------------------------------------------------
	public ActionServer(Game game)
	{
		m_game = game;
	}

	/// <summary>
	/// Cleared when the network coroutine starts and set back on each of its exit paths, so
	/// repeated Start calls cannot run two at once.
	/// </summary>
	protected static bool 		ms_bStartCoRoutime = true;
	protected static bool		ms_bStartDebugLogEverySecond = true;

	public static bool 	StartCoRoutime	{ get { return ms_bStartCoRoutime; } }

	public bool 		Playing			{ get { return m_bPlaying; } set { m_bPlaying = value; } }
	public bool 		StopCommunications
	{
		get { return m_bStopCommunications; } 
		set { m_bStopCommunications = value; }
	}

	public static bool	IsWaitingForOpponent () 
	{ 
		return ms_eState == EState.WaitingForOpponent; 
	}

	/// <summary>
	/// Tick zero makes the elapsed time in IsCancelEnabled huge, so cancel is enabled until a
	/// LockCancel arrives.
	/// </summary>
	protected DateTime	m_timeWhenCancelWasDisabled = new DateTime(0);

	public bool IsCancelEnabled() 
	{
		// E.g. with LockCancelDuration 5 and LockCancel received 3 s ago, 3 > 5 is false, so
		// cancel stays disabled for 2 more seconds.
		bool bIsEnabled = (DateTime.Now - m_timeWhenCancelWasDisabled).TotalSeconds > Global.Consts.ActionServer.LockCancelDuration;
		return bIsEnabled;
	}

	public void ConfirmCancelIsLocked() 
	{ 
		// Takes effect only once per LockCancel; calls before one arrives, or repeated calls after
		// it, change nothing.
		if (m_bAllowSendCancelLockConfirmation)
		{
			m_bAllowSendCancelLockConfirmation = false;
			m_bSendCancelLockConfirmation = true;
		}
	}

	// ------------------------------------------------------------------------
	public string GetReceivedData() 
	{
		string strReceivedData;
		lock(m_lockReceivedData)
		{
			strReceivedData = m_strReceivedData;
			m_strReceivedData = string.Empty;
		}

		return strReceivedData;
	}

	// ------------------------------------------------------------------------
	public void	SendData(string strData) 
	{
		if (IsConnectedToServer())
		{
			try
			{
				m_connection.WriteLine(strData);
			}
			catch (Exception e) 
			{
				if (Global.Consts.DetailedLogs) {
					Global.LogExceptionInfo(e, "SendData");
					Global.Log("StopCommunications...");
				}
				m_bStopCommunications = true;
			}
		}

		// Stamped even when nothing was written or the write failed, so the keep-alive in
		// PlayingMainLoop counts from the last attempt.
		m_lastTimeSentData = DateTime.Now;
	}

	// ------------------------------------------------------------------------
	protected IEnumerator DebugEverySecond()
	{
		while (true)
		{
			if (Global.Consts.DetailedLogs)	{
				Global.Log("[" + Time.timeSinceLevelLoad + "] =======================================================================");
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	// ------------------------------------------------------------------------
	public void Start() 
	{
		// CoRoutine that controls connection should be started only once...
		if (ms_bStartCoRoutime)
		{
			// Cleared before the coroutine starts so a second Start in the same frame cannot
			// launch another.
			ms_bStartCoRoutime = false;
			m_bStopCommunications = false;
			m_game.SharedState.StartCoroutine(StartNetworkCoRoutine());
		}

		if (ms_bStartDebugLogEverySecond && Global.Consts.DetailedLogs)
		{
			// Never reset, so the per-second log marker runs at most once for the life of the
			// process.
			m_game.SharedState.StartCoroutine(DebugEverySecond());
			ms_bStartDebugLogEverySecond = false;
		}
	}

	// ------------------------------------------------------------------------
	protected void	ReceivedMessage(string strMessage) 
	{
		lock(m_lockReceivedData)
		{
			// The first message is stored as is; later ones are joined, e.g. "A" then "B" gives
			// "A", separator, "B".
			if (0 == m_strReceivedData.Length) {
				m_strReceivedData = strMessage;
			}
			else {
				m_strReceivedData = m_strReceivedData + NetworkManager.COMMAND_SEPARATOR + strMessage;
			}
		}
	}

	// ------------------------------------------------------------------------
	protected UdpClient TryConnectingToServerViaUDP(IPEndPoint serverEndPoint)
	{
		UdpClient udpClient = null;
		try
		{
			if (Global.Consts.DetailedLogs) {
				Global.Log("Try to connect via UDP to: " + serverEndPoint);
			}
			udpClient = new UdpClient();
			// On failure the exception is logged and null returned, so the caller simply sees no
			// connection.
			udpClient.Connect(serverEndPoint);
		}
		catch( Exception e ) 
		{
			if (Global.Consts.DetailedLogs) {
				Global.LogExceptionInfo(e, "TryConnectingToServerViaUDP");
			}
			udpClient = null;
		}

		return udpClient;
	}

	// ------------------------------------------------------------------------
	protected void CreateConnectionToServerViaUDP(MainServerCommunications.ActionServerInfo actionServerInfo) 
	{
		string strIP = actionServerInfo.PublicIP;
		IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse(strIP), Global.Consts.ActionServer.PortUDP);

		UdpClient udpClient = TryConnectingToServerViaUDP(serverEndPoint);
		if (udpClient != null)
		{
			// Hashes the player ID with the current UTC time, so each connection attempt gets a
			// different salt.
			string strSalt = Global.Helper.GetMd5Sum(m_game.SharedState.PlayerID + DateTime.UtcNow.ToString());
			m_connection = new ClientConnectionUDP(strSalt, udpClient, serverEndPoint);
		}
	}

	// ------------------------------------------------------------------------
	protected TcpClient TryConnectingToServerViaTCP(string strServerIP)
	{
		TcpClient tcpClient = null;
		try
		{
			// This constructor connects at once; on failure tcpClient stays null and is returned
			// as such.
			tcpClient = new TcpClient(strServerIP, Global.Consts.ActionServer.PortTCP);
		}
		catch( Exception e ) 
		{
			if (Global.Consts.DetailedLogs) {
				Global.LogExceptionInfo(e, "TryConnectingToServerViaTCP");
			}
		}

		return tcpClient;
	}

	protected void CreateConnectionToServerViaTCP(MainServerCommunications.ActionServerInfo actionServerInfo) 
	{
		TcpClient tcpClient = null;
		// Connect to server for our challenge
		tcpClient = TryConnectingToServerViaTCP(actionServerInfo.PublicIP);

		if (tcpClient != null && tcpClient.Connected) 
			m_connection = new ConnectionTCP(tcpClient);
	}

	public IEnumerator ConnectToActionServer()
	{
		MainServerCommunications.ActionServerInfo actionServerInfo = null;

		// Request actionServerInfo until it is obtained...
		do {
			if (Global.Consts.DetailedLogs) {
				Global.Log("Trying to get ActionServerInfo...");
			}

			actionServerInfo = m_game.MainServerCommunications.GetActionServerInfo();
			if (actionServerInfo == null) {
				yield return new WaitForSeconds(Global.Consts.ActionServer.GetActionServerInfoDelay);
			}
		} while(actionServerInfo == null);

		// Try to connect via udp...
		for (int nAttempt=1; nAttempt<=Global.Consts.ActionServer.NumberOfConnectionAttempts; nAttempt++) {
			if (Global.Consts.DetailedLogs) {
				Global.Log("Connection attempt no.:" + nAttempt);
			}

			// Each attempt replaces m_connection; the loop stops early once one reports Connected.
			CreateConnectionToServerViaUDP(actionServerInfo);

			if (m_connection != null && m_connection.State == Connection.EState.Connected) {
				break;
			}

			yield return new WaitForSeconds(Global.Consts.ActionServer.DelayToRequestAgainActionServerInfo);
		}

		if (m_connection == null || m_connection.State != Connection.EState.Connected) {
			// Clears the cached info so the next run asks the main server again. The stop flag
			// then makes StartNetworkCoRoutine return to Undefined.
			m_game.MainServerCommunications.ForceResetActionServerInfo();
			if (Global.Consts.DetailedLogs) {
				Global.Log("ConnectToActionServer() failed...");
				Global.Log("StopCommunications...");
			}
			m_bStopCommunications = true;
			yield break; 
		}

		// Only success leaves Connecting, which ends the outer Connecting loop in
		// StartNetworkCoRoutine.
		ms_eState = EState.Initializing;
	}

	// ------------------------------------------------------------------------
	protected IEnumerator InitializeActionServer() 
	{
		try 
		{
			string strPublicID = m_game.SharedState.PlayerID;
			SendData("PublicID=" + strPublicID);

			string strOurSide = m_game.SharedState.Side == ESide.Order ? "Order" : "Chaos";
			SendData(strOurSide);

			string strShopData = m_game.SharedState.ItemManager.GetDataString();
			// The key carries the side name, e.g. "ShopDataOrder=", and the item data is sent
			// hex-encoded.
			SendData("ShopData" + strOurSide + "=" + Global.Helper.ConvertStringToHex(strShopData));

			SendData("Version=" + Global.Consts.Version);

			if (m_game.SharedState.MultiplayerGameType == EMultiplayerGameType.Global) {
				SendData("Country=" + m_game.SharedState.LastKnownDeviceLocationCountry);
				SendData("City=" + m_game.SharedState.LastKnownDeviceLocationCity);
			}

			// A player without a private password still sends "Password=" with an empty value.
			string strPassword = m_game.SharedState.UsePrivatePassword ? m_game.SharedState.PrivatePassword : string.Empty;
			SendData("Password=" + strPassword);
		}
		catch (Exception e) 
		{
			if (Global.Consts.DetailedLogs) {
				Global.LogExceptionInfo(e, "InitializeActionServer");
				Global.Log("StopCommunications...");
			}
			m_bStopCommunications = true;
			yield break; 
		}

		// Wait until the action server confirms that it is ready...
		do 
		{
			// Any line other than "OK", including an empty poll, is discarded while waiting, and
			// the routine yields a frame before polling again.
			string strReceived = NonBlockingReadLine();
			if (strReceived.Equals("OK")) {
				ms_eState = EState.WaitingForOpponent;
			}
			else {
				yield return null;
			}
		}
		while (ms_eState == EState.Initializing);
	}

	// ------------------------------------------------------------------------
	public string BlockToReadLine(int nMiliseconds) 
	{
		// An empty result means nothing pending, no connection or a caught error; callers cannot
		// tell these apart.
		string strMessage = string.Empty;
		try 
		{
			// A reconnecting connection is asked to reconnect before each read, so polling also
			// drives recovery.
			if (IsReconnectingToServer()) {
				m_connection.Reconnect();
			}

			if (IsConnectedToServer()) {
				strMessage = m_connection.BlockToReadLine(nMiliseconds);
			}
		}
		catch (Exception e) 
		{
			if (Global.Consts.DetailedLogs) {
				Global.LogExceptionInfo(e, "BlockToReadLine");
				Global.Log("StopCommunications...");
			}
			m_bStopCommunications = true;
		}

		return strMessage;
	}

	// ------------------------------------------------------------------------
	public bool IsConnectedToServer() 
	{
		bool isConnected;

		// An exception while reading the connection state is treated as disconnected.
		try 
		{
			if (m_connection != null) {
				isConnected = (m_connection.State == Connection.EState.Connected);
			}
			else {
				isConnected = false;
			}
		}
		catch {
			isConnected = false;
		}

		return isConnected;
	}

	public bool IsReconnectingToServer()
	{
		bool isReconnecting;

		try {
			isReconnecting = m_connection != null && m_connection.State == Connection.EState.Reconnecting;
		} catch {
			isReconnecting = false;
		}

		return isReconnecting;
	}

	// ------------------------------------------------------------------------
	protected string NonBlockingReadLine() 
	{
		// A zero timeout turns the blocking read into a poll.
		return BlockToReadLine(0);
	}

	// ------------------------------------------------------------------------
	protected IEnumerator WaitForOpponent() 
	{
		// Handles at most one line per call and yields once; StartNetworkCoRoutine calls it again
		// each frame while the state stays WaitingForOpponent.
		string strReceived = NonBlockingReadLine();
		if (strReceived.Equals("Start")) {
			if (Global.Consts.DetailedLogs) {
				Global.Log("Received Start from server.");
			}
			ms_eState = EState.Playing;
			yield break;
		}

		if (strReceived.Equals("Ping")) {
			// Feeds the ping timeout check in StartNetworkCoRoutine.
			m_timeOfLastPing = DateTime.Now;
			SendData("Pong");
		}

		if (strReceived.Equals("LockCancel")) {
			SendData("LockingCancel...");
			m_bAllowSendCancelLockConfirmation = true;
			// Starts the LockCancelDuration window that IsCancelEnabled measures.
			m_timeWhenCancelWasDisabled = DateTime.Now;
		}
	
		if (m_bSendCancelLockConfirmation) {
			SendData("CancelIsLocked");
			m_bSendCancelLockConfirmation = false;
		}

		yield return null;
	}

	// ------------------------------------------------------------------------
	protected IEnumerator PlayingMainLoop() 
	{
		m_bPlaying = true;
		// Ends when Playing is set false from outside or the connection is neither connected nor
		// reconnecting.
		while (m_bPlaying && (IsConnectedToServer() || IsReconnectingToServer()))
		{
			string strReceived = NonBlockingReadLine();

			// Empty reads and pings are dropped, so the buffer holds only game messages.
			if (strReceived.Length > 0 && !strReceived.StartsWith("Ping")) {
				ReceivedMessage(strReceived);
			}

			// E.g. with MaxDelayToSendPing 2 and the last send 2.5 s ago, a Pong goes out and
			// SendData resets the timer.
			float fSecondsSinceLastSending = (float)(DateTime.Now - m_lastTimeSentData).TotalSeconds;
			if (fSecondsSinceLastSending > Global.Consts.ActionServer.MaxDelayToSendPing) 
			{
				SendData("Pong");
			}

			yield return null;
		}

		m_bPlaying = false;
		ms_eState = EState.Finished;
	}

	// ------------------------------------------------------------------------
	protected IEnumerator StartNetworkCoRoutine()
	{
		m_connection = null;
	    ms_eState = EState.Connecting;

		//
		// 1. Find out where the action server is.
		while(ActionServer.ms_eState == EState.Connecting) {
			IEnumerator coroutineIP = ConnectToActionServer();
			while(coroutineIP.MoveNext()) {
				// No connection exists yet in this phase, so only the state and start flag are
				// reset.
				if (m_bStopCommunications) {
					ActionServer.ms_eState = EState.Undefined;
					ActionServer.ms_bStartCoRoutime = true;
					yield break;
				}
				yield return coroutineIP.Current;
			}
		}

		//
		// 2. Send id to the server and wait until it accepts us...
		while(ActionServer.ms_eState == EState.Initializing) {
			IEnumerator coroutineInitialize = InitializeActionServer();
			// The extra stop check catches a failure in the last step. For example, an exception
			// in the sends sets the flag and ends InitializeActionServer, so MoveNext returns
			// false, but teardown still happens.
			while(coroutineInitialize.MoveNext() || m_bStopCommunications) {
				if (m_bStopCommunications) {
					m_connection.Disconnect();
					m_connection = null;
					ActionServer.ms_eState = EState.Undefined;
					ActionServer.ms_bStartCoRoutime = true;
					yield break;
				}
				yield return coroutineInitialize.Current;
			}
		}

		// Without this reset, m_timeOfLastPing would still hold its default or an old game's
		// value, so the timeout would fire at once.
		m_timeOfLastPing = DateTime.Now;
		while(ActionServer.ms_eState == EState.WaitingForOpponent) 
		{
			IEnumerator coroutineWaitForOpponent = WaitForOpponent();
			while(coroutineWaitForOpponent.MoveNext()) 
			{
				float fTimeSinceLastPing = (float)(DateTime.Now - m_timeOfLastPing).TotalSeconds;
				// E.g. with MaxTimeBetweenPings 10 and no Ping for 11 s, the server info is reset
				// and communications stop.
				if (fTimeSinceLastPing > Global.Consts.ActionServer.MaxTimeBetweenPings) 
				{
					m_game.MainServerCommunications.ForceResetActionServerInfo();
					if (Global.Consts.DetailedLogs) {
						Global.Log("Time since last ping is too long...");
						Global.Log("StopCommunications...");
					}
					m_bStopCommunications = true;
				}

				if (m_bStopCommunications) {
					m_connection.Disconnect();
					m_connection = null;
					ActionServer.ms_eState = EState.Undefined;
					ActionServer.ms_bStartCoRoutime = true;
					yield break;
				}

				yield return coroutineWaitForOpponent.Current;
			}
		}

		//
		// 3. This will be the main loop that will receive action w/e responce from action server...		
		while (ActionServer.ms_eState == EState.Playing)
		{
			IEnumerator coroutineMainLoop = PlayingMainLoop();
			while(coroutineMainLoop.MoveNext()) {
				if (m_bStopCommunications) {
					m_connection.Disconnect();
					m_connection = null;
					ActionServer.ms_eState = EState.Undefined;
					ActionServer.ms_bStartCoRoutime = true;
					yield break;
				}
				yield return coroutineMainLoop.Current;
			}
		}

		// The finally block resets the state and start flag even if Disconnect throws.
		try {
			m_connection.Disconnect();
		}
		finally
		{
			ActionServer.ms_eState = EState.Finished;
			ActionServer.ms_bStartCoRoutime = true;
			m_connection = null;
		}
	}

} // public class ActionServer {

// ------------------------------------------------------------------------
