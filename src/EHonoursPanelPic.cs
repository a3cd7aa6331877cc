/// <summary>
/// Eight honours panel pictures, numbered implicitly 0 through 7 in declared order.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EHonoursPanelPic
{
  BannerLeft,
  BannerMain,
  BannerRight,
  Frame,
  Gold,
  Diamonds,
  BannerBox,
  Complete,
}
