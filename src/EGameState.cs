/// <summary>
/// Game states; Unknown, value 0, is the default before any state is assigned.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EGameState
{
  Unknown,
  Playing,
  Paused,
  GoToCampaignMap,
  GoToRestart,
  EndGame,
  Frozen,
}
