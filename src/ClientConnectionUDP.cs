using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The game's end of a UDP connection to the action server: a background thread receives the
/// datagrams and hands them to ConnectionUDP, which acknowledges them and puts them in order.
/// The server sends a Ping each second while waiting and a Frame tick while playing, so a longer
/// silence than MaxTimeBetweenPings means the connection is lost: it is disconnected.
/// </summary>
public class ClientConnectionUDP : ConnectionUDP
{
	protected Thread m_threadReceive;
	protected DateTime m_lastReceiveTime = DateTime.UtcNow;

	public ClientConnectionUDP(string strUniqueClientID, UdpClient udpClient, IPEndPoint serverEndPoint)
		: base(strUniqueClientID, udpClient, serverEndPoint)
	{
		m_threadReceive = new Thread(ReceiveLoop);
		m_threadReceive.IsBackground = true;
		m_threadReceive.Start();
	}

	public override string BlockToReadLine(int nMiliseconds)
	{
		if ((DateTime.UtcNow - m_lastReceiveTime).TotalSeconds > Global.Consts.ActionServer.MaxTimeBetweenPings)
			Disconnect();
		return base.BlockToReadLine(nMiliseconds);
	}

	protected void ReceiveLoop()
	{
		while (m_eState != EState.Disconnected)
		{
			// Reconnect replaces the client, so it is read again for every datagram.
			UdpClient udpClient = m_udpClient;
			try
			{
				if (udpClient == null)
				{
					Thread.Sleep(10);
					continue;
				}
				IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
				byte[] aBytes = udpClient.Receive(ref endPoint);
				// A client closed by a reconnect returns nothing, from no address.
				if (aBytes.Length == 0)
					continue;
				m_lastReceiveTime = DateTime.UtcNow;
				Received(new MessageUDP(Encoding.ASCII.GetString(aBytes)), endPoint);
			}
			catch (Exception exception)
			{
				// A closed client (disconnect, reconnect) or an unreachable server lands here.
				if (Global.Consts.DetailedLogs)
					Global.LogExceptionInfo(exception, "ClientConnectionUDP.ReceiveLoop");
				Thread.Sleep(10);
			}
		}
	}
}
