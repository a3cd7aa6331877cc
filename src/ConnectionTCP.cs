/*
 * Sends and receives newline-ended ASCII lines with the action server over one TcpClient. Received
 * bytes pile up in m_strReceived until a '\n' arrives, so each BlockToReadLine call returns at
 * most one whole line and keeps the rest. Disconnect clears that buffer along with the client, and
 * Reconnect dials the end point the constructor saved.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// A connection to the action server over TCP: lines end with '\n'.
/// </summary>
public class ConnectionTCP : Connection
{
	protected TcpClient m_tcpClient;
	protected IPEndPoint m_serverEndPoint;
	protected string m_strReceived = string.Empty;
	protected byte[] m_aBuffer = new byte[4096];

	public ConnectionTCP(TcpClient tcpClient)
	{
		m_tcpClient = tcpClient;
		m_serverEndPoint = (IPEndPoint)tcpClient.Client.RemoteEndPoint;
		m_eState = EState.Connected;
	}

	public override string GetUniqueConnectionName()
	{
		return "ConnectionTCP[" + UniqueConnectionID + "]";
	}

	public override void Reconnect()
	{
		Disconnect();
		try
		{
			m_tcpClient = new TcpClient();
			m_tcpClient.Connect(m_serverEndPoint);
			m_eState = EState.Connected;
		}
		catch (Exception)
		{
			m_tcpClient = null;
		}
	}

	public override string BlockToReadLine(int nMiliseconds)
	{
		// Reads at most once per call, and only when no whole line is buffered yet; Poll takes
		// microseconds, hence the × 1000. One read can bring several lines, and later calls return
		// them without waiting.
		if (m_strReceived.IndexOf('\n') < 0 && m_tcpClient.Client.Poll(nMiliseconds * 1000, SelectMode.SelectRead))
		{
			int nRead = m_tcpClient.GetStream().Read(m_aBuffer, 0, m_aBuffer.Length);
			// Readable with nothing to read: the server closed the connection.
			if (nRead == 0)
			{
				Disconnect();
				return string.Empty;
			}
			m_strReceived += Encoding.ASCII.GetString(m_aBuffer, 0, nRead);
		}

		int nEnd = m_strReceived.IndexOf('\n');
		if (nEnd < 0)
			return string.Empty;

		// Also accepts "\r\n" line ends: a buffer of "ok\r\nnext" yields "ok" and keeps "next".
		string strLine = m_strReceived.Substring(0, nEnd).TrimEnd('\r');
		m_strReceived = m_strReceived.Substring(nEnd + 1);
		return strLine;
	}

	public override void WriteLine(string strLine)
	{
		byte[] aBytes = Encoding.ASCII.GetBytes(strLine + "\n");
		m_tcpClient.GetStream().Write(aBytes, 0, aBytes.Length);
	}

	public override void Disconnect()
	{
		if (m_tcpClient != null)
		{
			m_tcpClient.Close();
			m_tcpClient = null;
		}
		m_strReceived = string.Empty;
		m_eState = EState.Disconnected;
	}
}
