/// <summary>
/// Names currency bar pictures, numbered implicitly 0 through 8 in declared order.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ECurrencyBarPic
{
  Gradient,
  EmptyBar,
  BtnShop1,
  Star,
  BtnPlus,
  BtnGI,
  Btn3x,
  Btn3xSparkle,
  BtnGradient,
}
