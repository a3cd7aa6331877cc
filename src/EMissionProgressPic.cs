/// <summary>
/// Three mission progress pictures: Failed is 0, Doable 1 and Success 2.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMissionProgressPic
{
  Failed,
  Doable,
  Success,
}
