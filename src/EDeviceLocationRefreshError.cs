/// <summary>
/// Two refresh failure kinds; the zero default is FailedToDetermineDeviceCoordinates.
/// </summary>
public enum EDeviceLocationRefreshError
{
  FailedToDetermineDeviceCoordinates,
  FailedToResolveDeviceLocation,
}
