/// <summary>
/// Five purchase panel pictures, numbered implicitly 0 through 4 in declared order.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EPurchasePanelPic
{
  Flag,
  BestValue,
  MostPopular,
  Cross,
  Free,
}
