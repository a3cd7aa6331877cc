/// <summary>
/// Immutable country and city pair that can only be built through CreateWithTruncation, which
/// passes each name through Global.Helper.Truncate with a 30-character limit.
/// </summary>
public class Location
{
	private const int MaxStringLength = 30;

	private readonly string m_strCountry;
	private readonly string m_strCity;

	private Location(string strCountry, string strCity)
	{
		m_strCountry = strCountry;
		m_strCity = strCity;
	}

	public string Country { get { return m_strCountry; } }
	public string City { get { return m_strCity; } }

	public static Location CreateWithTruncation(string strCountry, string strCity)
	{
		string strActualCountry = Global.Helper.Truncate(strCountry, MaxStringLength);
		string strActualCity = Global.Helper.Truncate(strCity, MaxStringLength);
		return new Location(strActualCountry, strActualCity);
	}

	public override string ToString()
	{
		return string.Format("Country: {0}, City: {1}", m_strCountry, m_strCity);
	}
}
