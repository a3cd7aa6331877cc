/// <summary>
/// Seven locales valued 0-6 in declared order; EN is the default.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EGameLocale
{
  EN,
  LT,
  RU,
  FR,
  DE,
  IT,
  ES,
}
