/*
 * Carries text lines over UDP with numbered messages, acknowledgements, resends and in-order
 * delivery. WriteLine numbers each line, sends it at once and keeps it until Received sees
 * Confirming replies covering it. BlockToReadLine resends one pending message, waits on an event,
 * then returns only the message whose number is next expected. Received acknowledges every Sending
 * message, stores those at or above the expected number, and merges later fragments into the
 * stored copy. Separate locks guard the socket and endpoint, the unconfirmed map and the received
 * map; a failed send marks the connection Reconnecting so the next send calls Reconnect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

using System.Net;
using System.Net.Sockets;
using System.Text;

public class ConnectionUDP : Connection
{
	protected string m_strUniqueClientID;
	protected UdpClient m_udpClient;
	protected IPEndPoint m_serverEndPoint;
	protected object m_lockConnection = new object();

	/// <summary>
	/// Sent messages keyed by message number, kept until IsCompletelySent holds;
	/// ResendOneUndeliveredMessage picks candidates from here.
	/// </summary>
	protected Dictionary<int, MessageUDP> m_allSentUnconfirmedMessages = new Dictionary<int, MessageUDP>();
	protected object m_lockSentUnconfirmedMessages = new object();

	/// <summary>
	/// Incoming messages keyed by number, held until complete and next in order.
	/// </summary>
	protected Dictionary<int, MessageUDP> m_allReceivedMessages = new Dictionary<int, MessageUDP>();
	protected object m_lockReceivedMessages = new object();

	/// <summary>
	/// Set by Received when the next expected message completes, so BlockToReadLine can stop
	/// waiting early.
	/// </summary>
	protected AutoResetEvent m_waitForReadyMessage = new AutoResetEvent(false);
	protected DateTime m_disconnectTime = DateTime.UtcNow;
	
	/// <summary>
	/// Outgoing and incoming numbering are independent counters, both starting at 1.
	/// </summary>
	protected int m_nNextMessageSendID = 1;
	protected int m_nNextExpectedMessageID = 1;

	public ConnectionUDP(string strUniqueClientID, UdpClient udpClient, IPEndPoint serverEndPoint)
	{
		m_strUniqueClientID = strUniqueClientID;
		m_udpClient = udpClient;
		m_serverEndPoint = serverEndPoint;
		m_eState = EState.Connected;
	}

	public string UniqueClientID
	{
		get { return m_strUniqueClientID; }
	}

	public override string GetUniqueConnectionName()
	{
		return "ConnectionUDP[" + UniqueConnectionID + "]";
	}

	/// <summary>
	/// With a live client it first closes it, which sets Disconnected, so the state is then forced
	/// to Reconnecting and the timeout clock restarts. If attempts keep failing for more than
	/// MaxTimeBetweenPings seconds after that disconnect, the state drops to Disconnected and later
	/// calls do nothing.
	/// </summary>
	public override void Reconnect()
	{
		lock (m_lockConnection)
		{
			if (m_udpClient != null)
			{
				Disconnect();
				m_disconnectTime = DateTime.UtcNow;
				m_eState = EState.Reconnecting;
			}

			if (m_eState == EState.Reconnecting)
			{
				try
				{
					if (Global.Consts.DetailedLogs)
						Global.Log("Reconnecting...");
					m_udpClient = new UdpClient();
					m_udpClient.Connect(m_serverEndPoint);
					m_eState = EState.Connected;
				}
				catch (Exception exception)
				{
					if (Global.Consts.DetailedLogs)
						Global.LogExceptionInfo(exception, "ConnectionUDP.Reconnect");
					// A null client makes the next call skip the close step and keep the original
					// m_disconnectTime, so the timeout keeps running.
					m_udpClient = null;
				}
			}

			if (m_eState == EState.Reconnecting)
			{
				TimeSpan timeSpan = DateTime.UtcNow - m_disconnectTime;
				if (timeSpan.TotalSeconds > Global.Consts.ActionServer.MaxTimeBetweenPings)
					m_eState = EState.Disconnected;
			}
		}
	}

	protected bool HaveReadyMessages()
	{
		lock (m_lockReceivedMessages)
		{
			if (m_allReceivedMessages.ContainsKey(m_nNextExpectedMessageID))
			{
				return m_allReceivedMessages[m_nNextExpectedMessageID].IsCompletelyReceived();
			}
		}

		return false;
	}

	public void Received(MessageUDP message, IPEndPoint clientEndPoint)
	{
		if (m_serverEndPoint != clientEndPoint)
		{
			lock (m_lockConnection)
			{
				m_serverEndPoint = clientEndPoint;
			}
		}

		switch (message.MessageType)
		{
			case MessageUDP.EMessageType.Confirming:
				lock (m_lockSentUnconfirmedMessages)
				{
					if (m_allSentUnconfirmedMessages.ContainsKey(message.MessageNumber))
					{
						// A confirmation of a fragmented message covers one fragment; the entry
						// goes only once nothing is left to send.
						if (message.IsDataFragmented())
							m_allSentUnconfirmedMessages[message.MessageNumber].RemoveFragmentAfterConfirmation(message.FragmentConfirmed);

						if (m_allSentUnconfirmedMessages[message.MessageNumber].IsCompletelySent())
							m_allSentUnconfirmedMessages.Remove(message.MessageNumber);
					}
				}

				break;

			case MessageUDP.EMessageType.Sending:
				
				// The acknowledgement is sent before the duplicate check, so repeats and
				// already-delivered numbers are confirmed again and the peer can stop resending.
				MessageUDP response;
				if (message.IsDataFragmented())
					response = new MessageUDP(m_strUniqueClientID, message.MessageNumber, message.FragmentConfirmed, message.FragmentsCount);
				else
					response = new MessageUDP(m_strUniqueClientID, message.MessageNumber);

				SendUDPMessageNow(response);

				lock (m_lockReceivedMessages)
				{
					// Numbers below the expected one were already handed out and are dropped.
					if (message.MessageNumber >= m_nNextExpectedMessageID)
					{
						if (!m_allReceivedMessages.ContainsKey(message.MessageNumber))
						{
							m_allReceivedMessages.Add(message.MessageNumber, message);
						}
						else if (m_allReceivedMessages[message.MessageNumber].IsDataFragmented() && !m_allReceivedMessages[message.MessageNumber].IsCompletelyReceived())
						{
							int fragmentNumber = message.FragmentConfirmed;
							m_allReceivedMessages[message.MessageNumber].ReceivedNewFragment(fragmentNumber, message.GetMessageFragmentData(fragmentNumber));
						}

						// Only the next expected number wakes the reader. Example: expecting 3,
						// message 4 completes first and gives no signal; once 3 completes the
						// event is set, and 4 is returned on a later call.
						if (message.MessageNumber == m_nNextExpectedMessageID && m_allReceivedMessages[message.MessageNumber].IsCompletelyReceived())
							m_waitForReadyMessage.Set();
					}
				}

				break;
		}
	}

	/// <summary>
	/// Resends at most one message per call, the first that NeedsResending, and sends it outside
	/// the lock.
	/// </summary>
	protected void ResendOneUndeliveredMessage()
	{
		MessageUDP messageToResend = null;
		lock (m_lockSentUnconfirmedMessages)
		{
			foreach (var message in m_allSentUnconfirmedMessages.Values)
			{
				if (message.NeedsResending())
				{
					messageToResend = message;
					break;
				}
			}
		}

		if (messageToResend != null)
			SendUDPMessageNow(messageToResend);
	}

	public override string BlockToReadLine(int nMiliseconds)
	{
		ResendOneUndeliveredMessage();

		// The event may still be set from an earlier signal, so the map is checked again below; an
		// empty string means nothing in order arrived within nMiliseconds.
		if (!HaveReadyMessages())
			m_waitForReadyMessage.WaitOne(nMiliseconds);

		lock (m_lockReceivedMessages)
		{
			if (m_allReceivedMessages.ContainsKey(m_nNextExpectedMessageID) && m_allReceivedMessages[m_nNextExpectedMessageID].IsCompletelyReceived())
			{
				string decodedString = m_allReceivedMessages[m_nNextExpectedMessageID].Data;
				// The post-increment removes the current entry and advances the expected number by
				// one.
				m_allReceivedMessages.Remove(m_nNextExpectedMessageID++);
				return decodedString;
			}
		}

		return string.Empty;
	}

	protected void SendUDPMessageNow(MessageUDP message)
	{
		if (m_eState != EState.Connected)
			Reconnect();

		lock (m_lockConnection)
		{
			try
			{
				if (m_eState == EState.Connected)
				{
					// Only outgoing data is split into one datagram per fragment ID; confirmations
					// go as a single encoded datagram.
					if (message.IsDataFragmented() && message.MessageType == MessageUDP.EMessageType.Sending)
					{
						foreach (int fragmentNumber in message.AllFragmentIDs())
						{
							string encodedMessage = message.GetEncodedMessageFragment(fragmentNumber);
							Byte[] sendBytes = Encoding.ASCII.GetBytes(encodedMessage);
							int nSent = m_udpClient.Send(sendBytes, sendBytes.Length);
							if (Global.Consts.DetailedLogs)
								Global.Log("[" + Time.timeSinceLevelLoad + "] Send(" + nSent + " bytes): '" + encodedMessage + "'");
						}
					}
					else
					{
						string encodedMessage = message.GetFullEncodedMessage();
						Byte[] sendBytes = Encoding.ASCII.GetBytes(encodedMessage);
						int nSent = m_udpClient.Send(sendBytes, sendBytes.Length);
						if (Global.Consts.DetailedLogs)
							Global.Log("[" + Time.timeSinceLevelLoad + "] Send(" + nSent + " bytes): '" + encodedMessage + "'");
					}
				}
			}
			catch (Exception exception)
			{
				if (Global.Consts.DetailedLogs)
					Global.LogExceptionInfo(exception, "SendUDPMessageNow exception");
				// The message stays queued for resending; DelayResending runs in either case so
				// the retry timer restarts even after a failure.
				m_eState = EState.Reconnecting;
			}
			finally
			{
				message.DelayResending();
			}
		}
	}

	public override void WriteLine(string strLine)
	{
		// Each line takes the next send number and stays in the unconfirmed map until confirmed.
		MessageUDP message = new MessageUDP(m_strUniqueClientID, m_nNextMessageSendID++, strLine);
		SendUDPMessageNow(message);

		lock (m_lockSentUnconfirmedMessages)
		{
			m_allSentUnconfirmedMessages.Add(message.MessageNumber, message);
		}
	}

	/// <summary>
	/// The state becomes Disconnected only when a client existed; the client is nulled even if
	/// Close throws.
	/// </summary>
	public override void Disconnect()
	{
		if (Global.Consts.DetailedLogs)
			Global.Log("Disconnect UDP connection.");

		lock (m_lockConnection)
		{
			if (m_udpClient != null)
			{
				try
				{
					m_udpClient.Close();
				}
				catch (Exception exception)
				{
					if (Global.Consts.DetailedLogs)
						Global.LogExceptionInfo(exception, "Disconnect UDP connection exception");
				}
				finally
				{
					m_udpClient = null;
				}

				m_eState = EState.Disconnected;
			}
		}
	}
}
