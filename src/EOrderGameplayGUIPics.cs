/// <summary>
/// Ten GUI pictures valued 0-9; from MissionsBtn (2) onward, the names and values match
/// EChaosGameplayGUIPics.
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public enum EOrderGameplayGUIPics
{
  TopPanelLeft,
  TopPanelRight,
  MissionsBtn,
  TimeIndicatorArrow,
  AttackBtn,
  DefenseBtn,
  AttackBtnInactive,
  DefenseBtnInactive,
  TimeIndicator,
  BtnSurrender,
}
