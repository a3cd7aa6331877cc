/// <summary>
/// Limits battle map scrolling to offsets from minus the zoomed map size plus 801 (x) or 481 (y) up
/// to zero: a 2000-wide map at zoom 1 allows x from -1199 to 0. Zoom is set before the first clamp
/// because the limits read it.
/// </summary>
public class BattleMapAutoScroller : AutoScroller
{
	public BattleMapAutoScroller(FixedVector2 vInitialOffset)
	{
        Zoom = 1;

        SetScrollPosWithClamping(FixedVector2.zero, vInitialOffset);
	}

    protected override FixedPoint MinXValue { get { return -Global.Consts.Campaign.BattleMap.Width * Zoom + 800 + 1; } }
    protected override FixedPoint MaxXValue { get { return 0; } }

    protected override FixedPoint MinYValue { get { return -Global.Consts.Campaign.BattleMap.Height * Zoom + 480 + 1; } }
    protected override FixedPoint MaxYValue { get { return 0; } }

    public FixedPoint Zoom { get; set; }
}
