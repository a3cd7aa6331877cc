/// <summary>
/// Names the map panels; None, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ECampaignMapPanels
{
  None,
  BattleDescriptionPanel,
  PowerupPanel,
  PurchasePanel,
  HonoursPanel,
}
