/// <summary>
/// Seven tutorial narrators valued 0-6; OrderRecklessCommander is the default.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ETutorialNarrator
{
  OrderRecklessCommander,
  OrderExperiencedCommander,
  OrderSoldier,
  ChaosGoblin,
  ChaosCommander,
  OrderGirlScared,
  OrderGirlNormal,
}
