/*
 * Builds a GeoNames nearby-place query for the given coordinates and turns the XML reply into a
 * Location or an error. ReverseGeocoder calls BuildReverseGeocodingUrl before sending the request
 * and ExtractLocationFromXml once a parsed document is available. This class then ends the search
 * through the base class's EndSearchWithSuccess or EndSearchWithError.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;


public class GeoNamesReverseGeocoder : ReverseGeocoder
{
	private const string UserName = "GEONAMES_USERNAME";
	private const string Language = "en";
	
	public GeoNamesReverseGeocoder(MonoBehaviour coroutineRunner) : base(coroutineRunner)
	{
	}

	protected override string BuildReverseGeocodingUrl(WorldCoordinates worldCoordinates)
	{
		// A '.' decimal separator keeps the numbers in the same form whatever the device culture,
		// e.g. 54.6872 rather than 54,6872.
		NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
		numberFormatInfo.NumberDecimalSeparator = ".";

		string strLongitude = worldCoordinates.Longitude.ToDouble().ToString(numberFormatInfo);
		string strLatitude = worldCoordinates.Latitude.ToDouble().ToString(numberFormatInfo);

		// Latitude fills the first placeholder even though longitude was formatted first. Place
		// names are requested in English through the lang parameter.
		return string.Format("http://ws.geonames.org/findNearbyPlaceName?lat={0}&lng={1}&username={2}&lang={3}&cities=cities15000", strLatitude, strLongitude, UserName, Language);
	}

	protected override void ExtractLocationFromXml(XmlDocument xmlDocument)
	{
		// A status element marks an error reply. It is checked before geoname, so an error reply
		// never yields a location.
		XmlElement statusElement = xmlDocument.DocumentElement["status"];
		if (statusElement != null)
		{
			string strErrorCode = statusElement.Attributes["value"].InnerText;
			string strErrorDetails = statusElement.Attributes["message"].InnerText;

			// The numeric code selects the short message and also appears in the full message
			// beside the service's own details.
			int nErrorCode = int.Parse(strErrorCode);
			string strErrorMessage = GetShortErrorMessageByErrorCode(nErrorCode);

			EndSearchWithError(strErrorMessage, nErrorCode, strErrorDetails);
		}
		else
		{
			XmlElement geonameElement = xmlDocument.DocumentElement["geoname"];
			if (geonameElement != null)
			{
				string strCountryName = geonameElement["countryName"].InnerText;
				string strName = geonameElement["name"].InnerText;

				// Both names must be non-empty; a reply with only one of them becomes an error,
				// not a partial location.
				if (string.IsNullOrEmpty(strCountryName) == false && string.IsNullOrEmpty(strName) == false)
				{
					EndSearchWithSuccess(Location.CreateWithTruncation(strCountryName, strName));
				}
				else
				{
					EndSearchWithError("Country and/or city name fields are empty.");
				}
			}
			else
			{
				EndSearchWithError("Could not extract location from XML.", "XML had neither the \"geoname\" nor the \"status\" tags.");
			}
		}
	}

	/// <summary>
	/// Codes outside 10 to 23 map to a placeholder message; the code itself still appears in the
	/// full message.
	/// </summary>
	private string GetShortErrorMessageByErrorCode(int nErrorCode)
	{
		switch(nErrorCode)
		{
			case 10: return "Authorization exception.";
			case 11: return "Record does not exist.";
			case 12: return "Other error.";
			case 13: return "Database timeout.";
			case 14: return "Invalid parameter.";
			case 15: return "No result found.";
			case 16: return "Duplicate exception.";
			case 17: return "Postal code not found.";
			case 18: return "Daily limit of credits exceeded.";
			case 19: return "Hourly limit of credits exceeded.";
			case 20: return "Weekly limit of credits exceeded.";
			case 21: return "Invalid input.";
			case 22: return "Server overloaded exception.";
			case 23: return "Service not implemented.";
			default: return "???";
		}
	}
}
