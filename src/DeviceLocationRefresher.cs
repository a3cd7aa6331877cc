/*
 * Chains device coordinate detection and reverse geocoding into one location refresh, and passes
 * their start and progress events on to listeners. TryStartLocationRefresh begins detection. When
 * coordinates arrive, they are geocoded only if no country is stored yet or the device has moved
 * more than 5 km from the stored coordinates; otherwise the stored location is reported as
 * unchanged. New coordinates wait in m_lastFoundWorldCoordinates and are written to the shared
 * state together with the resolved location, so the next refresh compares against them. An error
 * from either stage ends with a fixed location in the Unity editor, the stored location if one is
 * known, or ErrorOccured.
 */
using System;
using UnityEngine;


public class DeviceLocationRefresher
{
	private static readonly Location[] DebugLocations = new[]
	{
		Location.CreateWithTruncation("Japan", "Tokyo"),
		Location.CreateWithTruncation("Germany", "Munich"),
		Location.CreateWithTruncation("USA", "New York"),
		Location.CreateWithTruncation("United Kingdom", "London"),
		Location.CreateWithTruncation("Czech", "Prague"),
		Location.CreateWithTruncation("Austria", "Vienna"),
		Location.CreateWithTruncation("Lithuania", "Vilnius"),
		Location.CreateWithTruncation("Lithuania", "Kaunas"),
		Location.CreateWithTruncation("Poland", "Warsaw"),
		Location.CreateWithTruncation("Poland", "Cracow"),
		Location.CreateWithTruncation("Russia", "Moscow"),
		Location.CreateWithTruncation("Russia", "Saint Petersburg"),
		Location.CreateWithTruncation("France", "Paris"),
		Location.CreateWithTruncation("France", "Avignon"),
		Location.CreateWithTruncation("China", "Shanghai"),
		Location.CreateWithTruncation("China", "Beijing"),
		Location.CreateWithTruncation("Italy", "Rome"),
		Location.CreateWithTruncation("Italy", "Lucca"),
		Location.CreateWithTruncation("Italy", "Florence"),
		Location.CreateWithTruncation("Italy", "Verona"),
	};

	private readonly Game m_game;
	/// <summary>
	/// Holds the last known location and coordinates that are read and written here. The same
	/// object is the MonoBehaviour handed to both helpers to run their coroutines.
	/// </summary>
	private readonly SharedState m_sharedState;

	private readonly DeviceWorldCoordinateDetector m_coordinateDetector;
	private readonly ReverseGeocoder m_reverseGeocoder;

	/// <summary>
	/// Coordinates from the current detection, kept until resolution succeeds so they are stored
	/// together with the resolved location.
	/// </summary>
	private WorldCoordinates m_lastFoundWorldCoordinates;

	//--------------------------------------------------------------------
	private static readonly ILogger Logger = Loggers.Null;
	//--------------------------------------------------------------------
	public DeviceLocationRefresher(Game game)
	{
		m_game = game;
		m_sharedState = game.SharedState;

		// Handlers are attached once, so the same detector and geocoder serve every later refresh.
		m_coordinateDetector = new DeviceWorldCoordinateDetector(game.SharedState);
		m_coordinateDetector.CoordinateDetectionStarted += OnCoordinateDetectionStarted;
		m_coordinateDetector.CoordinateDetectionProgressTick += OnCoordinateDetectionProgressTick;
		m_coordinateDetector.CoordinatesDetected += OnCoordinatesDetected;
		m_coordinateDetector.ErrorOccured += OnCoordinateDetectorErrorOccured;

		m_reverseGeocoder = new GeoNamesReverseGeocoder(game.SharedState);
		m_reverseGeocoder.LocationResolutionStarted += OnLocationResolutionStarted;
		m_reverseGeocoder.LocationResolutionProgressTick += OnLocationResolutionProgressTick;
		m_reverseGeocoder.LocationResolved += OnLocationResolved;
		m_reverseGeocoder.ErrorOccured += OnReverseGeocoderErrorOccured;
	}

	public event Action<FixedPoint> CoordinateDetectionStarted;
	public event Action<FixedPoint> CoordinateDetectionProgressTick;
	public event Action<FixedPoint> LocationResolutionStarted;
	public event Action<FixedPoint> LocationResolutionProgressTick;

	public event Action<Location, ERefreshedLocationState> LocationRefreshEnded;
	public event Action<EDeviceLocationRefreshError, string> ErrorOccured;

	//--------------------------------------------------------------------
	public void TryStartLocationRefresh(FixedPoint fDelayBeforeStart)
	{
		// Has no effect if the detector marks a detection as already running.
		m_coordinateDetector.TryStartCoordinateDetection(fDelayBeforeStart);
	}

	private void ImitateLocationDetected()
	{
		int nIndex = GetDebugLocationIndex();
		Location imitatedLocation = DebugLocations[nIndex];
		m_lastFoundWorldCoordinates = new WorldCoordinates(0, 0);
		OnLocationResolved(imitatedLocation);
	}

	private int GetDebugLocationIndex()
	{
		string strDeviceId = m_game.GetDeviceUniqueID();
		int nIndex = strDeviceId.Length > 0 ? strDeviceId[0] % DebugLocations.Length : 0;
		return nIndex;
	}

	private void OnCoordinateDetectionStarted(FixedPoint fRemainingWaitTime)
	{
		// Cleared so that coordinates from an earlier refresh are not left over once this one
		// starts.
		m_lastFoundWorldCoordinates = null;
		CoordinateDetectionStarted.SafeRaise(fRemainingWaitTime);
	}

	private void OnCoordinateDetectionProgressTick(FixedPoint fRemainingWaitTime)
	{
		CoordinateDetectionProgressTick.SafeRaise(fRemainingWaitTime);
	}

	private void OnCoordinatesDetected(WorldCoordinates worldCoordinates)
	{
		m_lastFoundWorldCoordinates = worldCoordinates;

		// Example: with a stored country, a move from (54.6872, 25.2797) to (54.7272, 25.2797) is
		// 0.04° of latitude, about 4.45 km, so no request is made and the stored location is
		// reported unchanged. A 0.05° move, about 5.56 km, starts resolution.
		if (IsPreviousLocationKnown() == false || IsCoordinateChangeSignificant(worldCoordinates))
		{
			m_reverseGeocoder.StartLocationResolution(worldCoordinates);
		}
		else
		{
			LocationRefreshEnded.SafeRaise(m_sharedState.LastKnownDeviceLocation, ERefreshedLocationState.SameAsBeforeRefresh);
		}
	}

	private bool IsPreviousLocationKnown()
	{
		Logger.Log("IsPreviousLocationKnown() (value: " + m_sharedState.LastKnownDeviceLocationCountry + "): " + !string.IsNullOrEmpty(m_sharedState.LastKnownDeviceLocationCountry));
		return !string.IsNullOrEmpty(m_sharedState.LastKnownDeviceLocationCountry);
	}

	private bool IsCoordinateChangeSignificant(WorldCoordinates newCoordinates)
	{
		// These are the coordinates written by OnLocationResolved, not those of a later detection
		// that found no significant change. Small moves are therefore always measured from the
		// last resolved point and can add up across refreshes.
		WorldCoordinates oldCoordinates = m_sharedState.LastKnownDeviceCoordinates;
		FixedPoint fDistance = WorldCoordinates.DistanceInKilometers(oldCoordinates, newCoordinates);

		// Only a move of strictly more than 5 km counts as significant.
		bool bChangeSignificant = fDistance > (FixedPoint)5f;

		Logger.Log("IsCoordChangeLarge => old: " + oldCoordinates + ", new: " + newCoordinates);
		Logger.Log("IsCoordChangeLarge => fDistance: " + fDistance + ", bChangeSignificant: " + bChangeSignificant);

		return bChangeSignificant;
	}

	private void OnCoordinateDetectorErrorOccured(EDeviceWorldCoordinateDetectionError eCoordinateDetectionError, string strError)
	{
		// The detector's specific error kind is dropped here.
		HandleError(EDeviceLocationRefreshError.FailedToDetermineDeviceCoordinates, strError);
	}

	private void OnReverseGeocoderErrorOccured(string strError)
	{
		HandleError(EDeviceLocationRefreshError.FailedToResolveDeviceLocation, strError);
	}

	private void HandleError(EDeviceLocationRefreshError eLocationRefreshError, string strError)
	{
		Logger.LogError("OnErrorOccured() ==> " + strError);

		// In the Unity editor, any error is replaced by a fixed location at coordinates (0, 0). It
		// goes through the normal success path, so it overwrites the stored location and is
		// reported as DifferentThanBeforeRefresh.
		if (Platform.IsUnityEditor)
		{
			m_lastFoundWorldCoordinates = new WorldCoordinates(0, 0);
			OnLocationResolved(Location.CreateWithTruncation("Lithuania", "Vilnius"));
		}
		else if (IsPreviousLocationKnown())
		{
			// On a device, a previously stored location is reported as unchanged, and listeners
			// receive no error.
			LocationRefreshEnded.SafeRaise(m_sharedState.LastKnownDeviceLocation, ERefreshedLocationState.SameAsBeforeRefresh);
		}
		else
		{
			// Reached only when no country has been stored yet.
			ErrorOccured.SafeRaise(eLocationRefreshError, strError);
		}
	}

	//--------------------------------------------------------------------
	private void OnLocationResolutionStarted(FixedPoint fRemainingWaitTime)
	{
		LocationResolutionStarted.SafeRaise(fRemainingWaitTime);
	}

	private void OnLocationResolutionProgressTick(FixedPoint fRemainingWaitTime)
	{
		LocationResolutionProgressTick.SafeRaise(fRemainingWaitTime);
	}

	private void OnLocationResolved(Location location)
	{
		// Both values are written before the event is raised, so a listener that reads the shared
		// state already sees the new location.
		m_sharedState.LastKnownDeviceCoordinates = m_lastFoundWorldCoordinates;
		m_sharedState.LastKnownDeviceLocation = location;
		LocationRefreshEnded.SafeRaise(location, ERefreshedLocationState.DifferentThanBeforeRefresh);
	}
}
