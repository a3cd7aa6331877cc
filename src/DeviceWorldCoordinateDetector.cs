/*
 * Reads the device position from Unity's location service inside a coroutine and reports the
 * result through events. TryStartCoordinateDetection starts the coroutine unless a detection is
 * marked as running. The coroutine waits the given delay, raises the start event, then polls every
 * 0.2 s for up to 30 s while the service is initializing. It ends by raising either
 * CoordinatesDetected with the last reading or ErrorOccured with an error kind and message, and
 * both endings clear the running flag.
 */
using System;
using System.Collections;
using UnityEngine;


public class DeviceWorldCoordinateDetector
{
	private const float DesiredAccuracyInMeters = 1000f;
	/// <summary>
	/// With 0.2 s steps this allows at most 150 progress ticks before the timeout branch is taken.
	/// </summary>
	private static readonly FixedPoint TimeoutInSeconds = 30f;
	private static readonly FixedPoint SingleWaitDurationInSeconds = 0.2f;

	private readonly MonoBehaviour m_coroutineRunner;

	/// <summary>
	/// Set in StartSearch, which runs only after the start delay, and cleared by both end methods.
	/// </summary>
	private bool m_detectionInProgress = false;

	//--------------------------------------------------------------------
	private static readonly ILogger Logger = Loggers.Null;
	//--------------------------------------------------------------------
	public DeviceWorldCoordinateDetector(MonoBehaviour coroutineRunner)
	{
		m_coroutineRunner = coroutineRunner;
	}

	public event Action<FixedPoint> CoordinateDetectionStarted;
	public event Action<FixedPoint> CoordinateDetectionProgressTick;
	public event Action<WorldCoordinates> CoordinatesDetected;

	public event Action<EDeviceWorldCoordinateDetectionError, string> ErrorOccured;

	//--------------------------------------------------------------------
	public void TryStartCoordinateDetection(FixedPoint fDelayBeforeStart)
	{
		if (m_detectionInProgress == false)
		{
			// Input.location is Unity's device location service; it is passed to the coroutine
			// when the coroutine is created.
			m_coroutineRunner.StartCoroutine(DetectCoordinatesCoroutine(fDelayBeforeStart, Input.location));
		}
	}

	private IEnumerator DetectCoordinatesCoroutine(FixedPoint fDelayBeforeStart, LocationService locationService)
	{
		yield return new WaitForSeconds(fDelayBeforeStart.ToFloat());

		FixedPoint fRemainingWaitTime = TimeoutInSeconds;

		StartSearch(fRemainingWaitTime);

		// Checked before Start, so a service switched off in the device settings fails at once
		// instead of waiting for the timeout.
		if (locationService.isEnabledByUser == false)
		{
			EndSearchWithError(EDeviceWorldCoordinateDetectionError.LocationServiceDisabledByUser);
			yield break;
		}

		locationService.Start(DesiredAccuracyInMeters);

		// Leaves the loop once the status is no longer Initializing or the time budget is used up.
		// The loop is skipped entirely if the service is already past initializing.
		while (locationService.status == LocationServiceStatus.Initializing && fRemainingWaitTime > 0)
		{
			Logger.Log("LocationService --> Waiting. Location service status: " + locationService.status);
			yield return new WaitForSeconds(SingleWaitDurationInSeconds.ToFloat());

			// Clamped at zero so the remaining time never goes negative and the == 0 test below
			// catches the timeout. Starting from 30 s, it takes 150 steps to reach zero.
			fRemainingWaitTime = MathFixed.Max(0, fRemainingWaitTime - SingleWaitDurationInSeconds);

			CoordinateDetectionProgressTick.SafeRaise(fRemainingWaitTime);
		}

		Logger.Log("LocationService --> Stopped waiting. Location service status: " + locationService.status);

		if (fRemainingWaitTime == 0)
		{
			locationService.Stop();
			EndSearchWithError(EDeviceWorldCoordinateDetectionError.DetectionTimedOut);
			yield break;
		}
		else if (locationService.status == LocationServiceStatus.Failed || locationService.status == LocationServiceStatus.Stopped)
		{
			EndSearchWithError(EDeviceWorldCoordinateDetectionError.LocationServiceStoppedOrFailed);
			yield break;
		}

		locationService.Stop();
		EndSearchWithSuccess(locationService.lastData);
	}

	private void StartSearch(FixedPoint fRemainingWaitTime)
	{
		m_detectionInProgress = true;
		CoordinateDetectionStarted.SafeRaise(fRemainingWaitTime);
	}

	private void EndSearchWithError(EDeviceWorldCoordinateDetectionError eError)
	{
		string strErrorMessage = GetErrorMessage(eError);

		m_detectionInProgress = false;
		Logger.LogError(strErrorMessage);
		ErrorOccured.SafeRaise(eError, strErrorMessage);
	}

	private string GetErrorMessage(EDeviceWorldCoordinateDetectionError eError)
	{
		switch(eError)
		{
			case EDeviceWorldCoordinateDetectionError.LocationServiceDisabledByUser: return "Device world coordinate detection service disabled by user.";
			case EDeviceWorldCoordinateDetectionError.DetectionTimedOut: return "Device world coordinate detection timed out.";
			case EDeviceWorldCoordinateDetectionError.LocationServiceStoppedOrFailed: return "Unable to determine device world coordinates.";
			default: return "Unknown error";
		}
	}

	private void EndSearchWithSuccess(LocationInfo locationInfo)
	{
		m_detectionInProgress = false;

		// Only the latitude and longitude of the reading are kept.
		WorldCoordinates coordinates = new WorldCoordinates(locationInfo.latitude, locationInfo.longitude);
		Logger.Log("Location coordinates detected: " + coordinates);

		CoordinatesDetected.SafeRaise(coordinates);
	}
}
