/// <summary>
/// An int kept in memory XOR-masked with a key of its own, so a memory scan for the plain
/// value (gold, diamonds, battle resources) does not find it.
/// </summary>
public class MaskedInt
{
	private static readonly System.Random ms_random = new System.Random();

	private readonly int m_nKey;
	private int m_nMasked;

	public MaskedInt()
	{
		m_nKey = ms_random.Next();
		m_nMasked = m_nKey;
	}

	public int Get()
	{
		return m_nMasked ^ m_nKey;
	}

	public void Set( int nValue )
	{
		m_nMasked = nValue ^ m_nKey;
	}

	public void Inc( int nAmount )
	{
		Set( Get() + nAmount );
	}

	public void Dec( int nAmount )
	{
		Set( Get() - nAmount );
	}
}
