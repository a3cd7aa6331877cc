/*
 * Auto-scroller that moves only along Y. The X range is fixed at 0 to 0, and the Y limits stay
 * zero until SetYValueRange stores them.
 */
using UnityEngine;


public class YCoordinateAutoScroller : AutoScroller
{
	private FixedPoint m_fMinYValue;
	private FixedPoint m_fMaxYValue;

	protected override FixedPoint MinXValue
	{
		get { return 0; }
	}
	protected override FixedPoint MaxXValue
	{
		get { return 0; }
	}
	protected override FixedPoint MinYValue
	{
		get { return m_fMinYValue; }
	}
	protected override FixedPoint MaxYValue
	{
		get { return m_fMaxYValue; }
	}

	public void SetYValueRange(FixedPoint fMinYValue, FixedPoint fMaxYValue)
	{
		m_fMinYValue = fMinYValue;
		m_fMaxYValue = fMaxYValue;
	}
}
