/// <summary>
/// Names twenty ordered depth values, numbered implicitly from 0 upward; MAX follows them, so its
/// value, 20, counts them for sizing or looping.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ECampaignDepth
{
  D00_Default,
  D01_Background,
  D02_MissionPaths,
  D03_MissionMarker,
  D04_MissionStars,
  D05_Buttons,
  D06_PanelD1,
  D07_PanelD2,
  D08_PanelButtons,
  D09_Unused1,
  D10_Unused2,
  D11_Unused3,
  D12_Unused4,
  D13_Unused5,
  D14_Unused6,
  D15_Unused7,
  D16_Unused8,
  D17_Unused9,
  D18_Unused10,
  D18_Unused11,
  MAX,
}
