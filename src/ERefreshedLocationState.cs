/// <summary>
/// Two refresh outcomes; SameAsBeforeRefresh, value 0, is the default.
/// </summary>
public enum ERefreshedLocationState
{
  SameAsBeforeRefresh,
  DifferentThanBeforeRefresh,
}
