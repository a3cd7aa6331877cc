/// <summary>
/// Seven powerups panel pictures, numbered implicitly 0 through 6 in declared order.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EPowerupsPanelPic
{
  BannerDisabled,
  Lock,
  BannerFront,
  BannerRear,
  Check,
  SelectionGlowyOutline,
  SelectionParticle,
}
