// Stand-in for the Unity engine API (UnityEngine.LocationService, LocationInfo, LocationServiceStatus): the device position from env LOCATION="lat,lng".
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary> The device's location service: enabled by the user only when LOCATION is set; Start gives the fix at once. </summary>
	public class LocationService
	{
		LocationServiceStatus m_eStatus = LocationServiceStatus.Stopped;
		LocationInfo m_lastData;

		public bool isEnabledByUser { get { return !string.IsNullOrEmpty( Environment.GetEnvironmentVariable( "LOCATION" ) ); } }
		public LocationServiceStatus status { get { return m_eStatus; } }
		public LocationInfo lastData { get { return m_lastData; } }

		public void Start( float desiredAccuracyInMeters )
		{
			if( !isEnabledByUser )
			{
				m_eStatus = LocationServiceStatus.Failed;
				return;
			}
			string[] aParts = Environment.GetEnvironmentVariable( "LOCATION" ).Split( ',' );
			m_lastData = new LocationInfo( float.Parse( aParts[0], CultureInfo.InvariantCulture ), float.Parse( aParts[1], CultureInfo.InvariantCulture ) );
			m_eStatus = LocationServiceStatus.Running;
		}

		public void Stop()
		{
			m_eStatus = LocationServiceStatus.Stopped;
		}
	}

	public struct LocationInfo
	{
		public LocationInfo( float fLatitude, float fLongitude )
		{
			latitude = fLatitude;
			longitude = fLongitude;
		}

		public float latitude { get; }
		public float longitude { get; }
	}

	public enum LocationServiceStatus
	{
		Stopped,
		Initializing,
		Running,
		Failed
	}
}
