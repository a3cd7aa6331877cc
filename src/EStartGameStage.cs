/// <summary>
/// Start stages are valued 0-3 in declared order; InitialWait is the zero default.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EStartGameStage
{
  InitialWait,
  FadeInSplashScreen,
  DisplaySplashSceen,
  FadeOutSplashScreen,
}
