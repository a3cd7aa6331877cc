/// <summary>
/// Warrior states valued 0-5; Home, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EWarriorState
{
  Home,
  Moving,
  Attacking,
  Prisoner,
  Dying,
  Dead,
}
