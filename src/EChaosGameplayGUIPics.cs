/// <summary>
/// Names ten gameplay GUI pictures, numbered implicitly 0 through 9 in declared order.
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public enum EChaosGameplayGUIPics
{
  ResourcesPanel,
  TroopsPanel,
  MissionsBtn,
  TimeIndicatorArrow,
  AttackBtn,
  DefenseBtn,
  AttackBtnInactive,
  DefenseBtnInactive,
  TimeIndicator,
  BtnSurrender,
}
