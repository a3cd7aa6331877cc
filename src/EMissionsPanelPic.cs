/// <summary>
/// Fourteen missions panel pictures numbered 0-13 in declared order; the star and respect pictures
/// each come as an empty/full pair.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMissionsPanelPic
{
  Highlight,
  StarEmpty,
  StarFull,
  BtnSurrender,
  BtnResume,
  BtnDifficulty,
  BtnNext,
  BtnGiveUp,
  BtnRetry,
  BtnReplay,
  BtnDone,
  RewardBar,
  RespectEmpty,
  RespectFull,
}
