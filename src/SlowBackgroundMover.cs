/// <summary>
/// Pans a background wider than the screen back and forth horizontally along a cosine around the
/// screen centre, advancing a cyclic phase on each call.
/// </summary>
public class SlowBackgroundMover
{
	private readonly Phase m_phase = new Phase();

	public SlowBackgroundMover()
	{
	}

	public void SlowlyMoveBackground(Sprite2D spriteBackground, FixedPoint fDeltaTime)
	{
		m_phase.IncrementCycled(fDeltaTime, (FixedPoint)200);
		FixedPoint fX = MathFixed.Cos(m_phase.Value * MathFixed.PI * (FixedPoint)2) * (spriteBackground.Width - (FixedPoint)Stage.ScreenWidth) * (FixedPoint)0.5f;
		spriteBackground.CenterPos = new FixedVector2((FixedPoint)(Stage.ScreenWidth / 2) + fX, (FixedPoint)(Stage.ScreenHeight / 2));
	}
}
