/// <summary>
/// Four currency pictures; DiamondEnabled is 0 but DiamondDisabled is 3, so they are not adjacent.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum ECurrencyPic
{
  DiamondEnabled,
  GoldEnabled,
  GoldDisabled,
  DiamondDisabled,
}
