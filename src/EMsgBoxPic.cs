/// <summary>
/// Two message box button pictures; BtnCancel is 0 and BtnConfirm is 1.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EMsgBoxPic
{
  BtnCancel,
  BtnConfirm,
}
