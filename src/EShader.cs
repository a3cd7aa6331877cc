/// <summary>
/// Two shaders; Default is 0, so unset fields pick it.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EShader
{
  Default,
  AlphaShift,
}
