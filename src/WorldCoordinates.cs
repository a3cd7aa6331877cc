public class WorldCoordinates
{
	private static readonly FixedPoint EarthRadiusInKilometers = 6371f;

	private readonly FixedPoint m_latitude;
	private readonly FixedPoint m_longitude;

	public WorldCoordinates(FixedPoint latitude, FixedPoint longitude)
	{
		m_latitude = latitude;
		m_longitude = longitude;
	}

	public FixedPoint Latitude { get { return m_latitude; } }
	public FixedPoint Longitude { get { return m_longitude; } }

	/// <summary>
	/// Haversine great-circle distance on a sphere of radius EarthRadiusInKilometers. The result
	/// scales with that radius. Example: (0, 0) to (0, 1) gives c ≈ 0.017453 rad, and 6371 ×
	/// 0.017453 ≈ 111.19. Kilometres, since a FixedPoint holds at most 524,287: metres would
	/// overflow past 524 km.
	/// </summary>
	public static FixedPoint DistanceInKilometers(WorldCoordinates coordinates1, WorldCoordinates coordinates2)
	{
		FixedPoint fLat1 = MathFixed.Deg2Rad * coordinates1.Latitude;
		FixedPoint fLat2 = MathFixed.Deg2Rad * coordinates2.Latitude;
			
		FixedPoint fLon1 = MathFixed.Deg2Rad * coordinates1.Longitude;
		FixedPoint fLon2 = MathFixed.Deg2Rad * coordinates2.Longitude;
		
		FixedPoint fDeltaLon = fLon2 - fLon1;
		FixedPoint fDeltaLat = fLat2 - fLat1;
			 
		FixedPoint a = MathFixed.Sin(fDeltaLat / 2f) * MathFixed.Sin(fDeltaLat / 2f) +
			MathFixed.Cos(fLat1) * MathFixed.Cos(fLat2) * 
			MathFixed.Sin(fDeltaLon / 2f) * MathFixed.Sin(fDeltaLon / 2f);
		// Atan2 of sqrt(a) and sqrt(1 - a) keeps c in the range 0..π.
		FixedPoint c = 2f * MathFixed.Atan2(MathFixed.Sqrt(a), MathFixed.Sqrt(1f - a));

		FixedPoint d = EarthRadiusInKilometers * c; 

		return d;
	}

	public override string ToString()
	{
		return string.Format("Latitude: {0}, Longitude: {1}", m_latitude, m_longitude);
	}
}
