/// <summary>
/// Three virality pictures: Facebook is 0, Twitter 1 and Check 2.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EViralityPic
{
  Facebook,
  Twitter,
  Check,
}
