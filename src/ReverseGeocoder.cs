/*
 * Runs one reverse-geocoding web request per StartLocationResolution call inside a coroutine, and
 * reports the start, progress, a resolved Location or an error message through events. The
 * coroutine asks the subclass for the URL, polls the request every 0.2 s for up to 5 s, parses the
 * reply as XML and hands the document to the subclass. The subclass must finish by calling
 * EndSearchWithSuccess or one of the EndSearchWithError overloads. Timeouts, request errors and
 * unparseable replies are ended here.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;


public abstract class ReverseGeocoder
{
	private static readonly FixedPoint TimeoutInSeconds = 5f;
	private static readonly FixedPoint SingleWaitDurationInSeconds = 0.2f;

	private readonly MonoBehaviour m_coroutineRunner;

	//--------------------------------------------------------------------
	private static readonly ILogger Logger = Loggers.Null;
	//--------------------------------------------------------------------
	protected ReverseGeocoder(MonoBehaviour coroutineRunner)
	{
		m_coroutineRunner = coroutineRunner;
	}

	public event Action<FixedPoint> LocationResolutionStarted;
	public event Action<FixedPoint> LocationResolutionProgressTick;
	public event Action<Location> LocationResolved;

	public event Action<string> ErrorOccured;

	protected abstract string BuildReverseGeocodingUrl(WorldCoordinates worldCoordinates);
	protected abstract void ExtractLocationFromXml(XmlDocument xmlDocument);
	//--------------------------------------------------------------------
	public void StartLocationResolution(WorldCoordinates coordinates)
	{
		// Each call starts its own coroutine and request, and their events reach the same
		// subscribers.
		m_coroutineRunner.StartCoroutine(FindLocationAtCoordinatesCoroutine(coordinates));
	}

	private IEnumerator FindLocationAtCoordinatesCoroutine(WorldCoordinates worldCoordinates)
	{
		string strUrl = BuildReverseGeocodingUrl(worldCoordinates);
		// The request starts when the WWW object is constructed, before the start event is raised.
		WWW www = new WWW(strUrl);

		FixedPoint fRemainingWaitTime = TimeoutInSeconds;

		StartSearch(fRemainingWaitTime);

		// Allows up to 25 polls of 0.2 s. A request that finishes between polls is noticed at the
		// next poll.
		while (!www.isDone && fRemainingWaitTime > 0)
		{
			yield return new WaitForSeconds(SingleWaitDurationInSeconds.ToFloat());
			fRemainingWaitTime = MathFixed.Max(0, fRemainingWaitTime - SingleWaitDurationInSeconds);

			LocationResolutionProgressTick.SafeRaise(fRemainingWaitTime);
		}

		// The timeout is checked first, so an unfinished request is never read for its error or
		// text.
		if (fRemainingWaitTime == 0)
		{
			EndSearchWithError("WWW request timed out.");
		}
		else if (www.error != null)
		{
			EndSearchWithError("Could not retrieve XML from the URL.", www.error);
		}
		else
		{
			XmlDocument xmlDocument = CreateXmlDocument(www.text);
			// CreateXmlDocument ignores parse exceptions and leaves DocumentElement null, so a
			// null root is the failure signal.
			if (xmlDocument.DocumentElement == null)
			{
				EndSearchWithError("Could not load or parse XML.");
				yield break;
			}

			ExtractLocationFromXml(xmlDocument);
		}
	}

	private void StartSearch(FixedPoint fRemainingWaitTime)
	{
		LocationResolutionStarted.SafeRaise(fRemainingWaitTime);
	}

	protected void EndSearchWithSuccess(Location location)
	{
		LocationResolved.SafeRaise(location);
	}

	protected void EndSearchWithError(string strErrorMessage)
	{
		Logger.LogError(strErrorMessage);
		ErrorOccured.SafeRaise(strErrorMessage);
	}

	/// <summary>
	/// Both detailed overloads combine their parts into one string and go through the single-string
	/// overload, so listeners always receive a single message.
	/// </summary>
	protected void EndSearchWithError(string strShortErrorMessage, string strLongErrorMessage)
	{
		string strErrorMessage = string.Format("{0}. Error details: {1}", strShortErrorMessage, strLongErrorMessage);
		EndSearchWithError(strErrorMessage);
	}

	protected void EndSearchWithError(string strShortErrorMessage, int nErrorCode, string strLongErrorMessage)
	{
		string strErrorMessage = string.Format("{0}. Error code: {1}. Error details: {2}", strShortErrorMessage, nErrorCode, strLongErrorMessage);
		EndSearchWithError(strErrorMessage);
	}

	private XmlDocument CreateXmlDocument(string strXml)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, LoadXml does not fetch external DTDs or entities that the reply refers
		// to.
		xmlDocument.XmlResolver = null;
		try
		{
			xmlDocument.LoadXml(strXml);
		}
		catch(System.Exception)
		{
		}
		return xmlDocument;
	}
}
