/// <summary>
/// Thirteen shop pictures: nine items at 0-8, then locked variants at 9-12 for four of them.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EShopItemPicOrder
{
  Castle,
  Cottage,
  Temple,
  GuardTower,
  CannonTower,
  Mercenary,
  Knight,
  Paladin,
  ChiefPaladin,
  TempleLocked,
  CannonTowerLocked,
  KnightLocked,
  PaladinLocked,
}
