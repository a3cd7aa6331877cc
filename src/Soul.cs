/// <summary>
/// Base for objects moved forward by Update with a fixed-point time step.
/// </summary>
public abstract class Soul
{
    public Game Game { get; set; }
    public abstract void Update(FixedPoint fDeltaTime);

    public God God { get; set; }
}
