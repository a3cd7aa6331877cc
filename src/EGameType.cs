/// <summary>
/// Game types; Unknown, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EGameType
{
  Unknown,
  Campaign,
  QuickGame,
  Multiplayer,
  AIAutomatch,
}
