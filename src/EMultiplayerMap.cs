[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMultiplayerMap
{
  /// <summary>
  /// The one map duels are played on; its value is the MapNumber they run with.
  /// </summary>
  Battle1,
}
