/// <summary>
/// Three coordinate detection failure kinds, valued 0-2; zero is LocationServiceDisabledByUser.
/// </summary>
public enum EDeviceWorldCoordinateDetectionError
{
  LocationServiceDisabledByUser,
  DetectionTimedOut,
  LocationServiceStoppedOrFailed,
}
