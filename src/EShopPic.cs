/// <summary>
/// Eighteen shop pictures valued 0-17; the three dot navigation selected entries (13-15) follow the
/// normal ones (10-12) in the same order, so selected = normal + 3.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EShopPic
{
  UpgradeSelection,
  UpgradeBarEmpty,
  UpgradeBarFull,
  UpgradePossible,
  ButtonDiamonds,
  ButtonGoldEnabled,
  ButtonGoldDisabled,
  StarsReq,
  DashedLine,
  UnlockNow,
  DotNavigationBuildingNormal,
  DotNavigationWarriorNormal,
  DotNavigationGhostNormal,
  DotNavigationBuildingSelected,
  DotNavigationWarriorSelected,
  DotNavigationGhostSelected,
  BannerMax,
  UpgradeBarHighlighted,
}
