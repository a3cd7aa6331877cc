/// <summary>
/// Four message box strings: Title is 0, Description 1, Cancel 2 and Confirm 3.
/// </summary>
[System.Reflection.ObfuscationAttribute(Exclude=true)]
public enum EmsgBoxString
{
  Title,
  Description,
  Cancel,
  Confirm,
}
