/// <summary>
/// Multiplayer game types; Unknown, value 0, is the default for unset fields.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMultiplayerGameType
{
  Unknown,
  Private,
  Public,
  Global,
}
