// Stand-in for the GeoNames reverse geocoder: GET /findNearbyPlaceName?lat=..&lng=.. answers, as GeoNames XML, the nearest of a dozen world cities.
using System;
using System.Collections.Specialized;
using System.Globalization;

namespace Servers
{
	/// <summary>
	/// The place nearest to the coordinates, by the angle between them on the globe.
	/// </summary>
	public class Geocoder : HttpPart
	{
		/// <summary>
		/// Every answer is one of these twelve cities, however far the point is from all of them,
		/// whereas GeoNames searches its full place database near the point.
		/// </summary>
		protected static readonly string[] ms_astrPlaces =
		{
			"Lithuania|Vilnius|54.6872|25.2797", "United Kingdom|London|51.5085|-0.1257", "France|Paris|48.8534|2.3488",
			"Germany|Berlin|52.5244|13.4105", "Italy|Rome|41.8919|12.5113", "Spain|Madrid|40.4165|-3.7026",
			"Russia|Moscow|55.7522|37.6156", "United States|New York City|40.7143|-74.006", "Japan|Tokyo|35.6895|139.6917",
			"Australia|Sydney|-33.8679|151.2073", "Brazil|Sao Paulo|-23.5475|-46.6361", "Egypt|Cairo|30.0626|31.2497",
		};

		public Geocoder( int nPort ) : base( nPort )
		{
		}

		protected static double[] ToUnitVector( double fLat, double fLng )
		{
			double fLatRad = fLat * Math.PI / 180, fLngRad = fLng * Math.PI / 180;
			return new double[] { Math.Cos( fLatRad ) * Math.Cos( fLngRad ), Math.Cos( fLatRad ) * Math.Sin( fLngRad ), Math.Sin( fLatRad ) };
		}

		/// <summary>
		/// Query parameters other than lat and lng are ignored here, including the username that
		/// GeoNames requires.
		/// </summary>
		protected override string Answer( string strPath, NameValueCollection query, string strBody )
		{
			if( strPath != "/findNearbyPlaceName" )
				return null;
			double fLat, fLng;
			if( !double.TryParse( query["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out fLat ) ||
				!double.TryParse( query["lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out fLng ) )
				return "<geonames><status message=\"invalid lat/lng\" value=\"14\"/></geonames>";

			double[] vWanted = ToUnitVector( fLat, fLng );
			string[] astrBest = null;
			double fBestDot = -2;
			foreach( string strPlace in ms_astrPlaces )
			{
				string[] astrPlace = strPlace.Split( '|' );
				double[] v = ToUnitVector( double.Parse( astrPlace[2], CultureInfo.InvariantCulture ), double.Parse( astrPlace[3], CultureInfo.InvariantCulture ) );
				double fDot = v[0] * vWanted[0] + v[1] * vWanted[1] + v[2] * vWanted[2];
				if( fDot > fBestDot )
				{
					fBestDot = fDot;
					astrBest = astrPlace;
				}
			}
			return "<geonames><geoname><name>" + astrBest[1] + "</name><lat>" + astrBest[2] + "</lat><lng>" + astrBest[3] +
				"</lng><countryName>" + astrBest[0] + "</countryName></geoname></geonames>";
		}
	}
}
