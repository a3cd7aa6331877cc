/// <summary>
/// A line-based connection to the action server. ActionServer writes and reads lines through it
/// and watches its State; ConnectionUDP and ConnectionTCP carry the lines.
/// </summary>
public abstract class Connection
{
	public enum EState
	{
		Connected,
		Reconnecting,
		Disconnected
	}

	protected static int ms_nNextUniqueConnectionID = 1;

	protected EState m_eState = EState.Disconnected;
	protected int m_nUniqueConnectionID = ms_nNextUniqueConnectionID++;

	public EState State
	{
		get { return m_eState; }
	}

	public int UniqueConnectionID
	{
		get { return m_nUniqueConnectionID; }
	}

	public abstract string GetUniqueConnectionName();
	public abstract void Reconnect();
	/// <summary>
	/// Waits up to nMiliseconds for the next whole line; an empty string when none came.
	/// </summary>
	public abstract string BlockToReadLine(int nMiliseconds);
	public abstract void WriteLine(string strLine);
	public abstract void Disconnect();
}
