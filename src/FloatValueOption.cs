/// <summary>
/// This is an option box (on the options panel) where the value modifies a FixedPoint value.
/// </summary>
public abstract class FloatValueOption : Option
{
  /// <summary>
  /// Each option type gives its state as a FixedPoint, so the options panel can read all of them
  /// the same way.
  /// </summary>
  public abstract FixedPoint Value { get; }

  protected FloatValueOption(World world, AngelFont font, int nDepth, FixedVector2 vPosOffset, string strOption)
    : base(world, font, nDepth, vPosOffset, strOption)
  {
  }
}
