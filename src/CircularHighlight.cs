/*
 * Animates a glint across a circle. Each cycle of TotalAnimationTime opens with a ShiningTime-long
 * pass in which the sprite slides along a fixed-angle line through the centre, growing from zero
 * to full scale and back.
 */
using UnityEngine;

public class CircularHighlight
{
	private readonly FixedPoint m_fTotalAnimationTime;

	private readonly FixedPoint m_fShiningTime;

	private readonly FixedPoint m_fAngle;

	private readonly FixedPoint m_fRadiusMult;

	private readonly Phase m_animationPhase = new Phase();

	private readonly Phase m_shiningPhase = new Phase();

	private readonly Sprite2D m_highlightSprite;

	public FixedPoint CurrentScale { get; private set; }

	public CircularHighlight(World world, FastTexture texture, int nDepth)
	{
		m_fTotalAnimationTime = Global.Consts.Campaign.ShopButton.Shining.TotalAnimationTime;
		m_fShiningTime = Global.Consts.Campaign.ShopButton.Shining.ShiningTime;
		m_fAngle = Global.Consts.Campaign.ShopButton.Shining.Angle;
		m_fRadiusMult = Global.Consts.Campaign.ShopButton.Shining.RadiusMult;
		// A random start phase keeps several highlights from shining in step.
		m_animationPhase.Value = (FixedPoint)Random.value;
		m_highlightSprite = world.Sprites.Create();
		m_highlightSprite.Texture = texture;
		m_highlightSprite.Depth = nDepth;
		m_highlightSprite.ResizeToTextureFixNoStretch();
		m_highlightSprite.Height *= 2f;
	}

	public void Update(FixedPoint fDeltaTime, FixedVector2 vCenterPos, FixedPoint fRadius)
	{
		m_animationPhase.IncrementCycled(fDeltaTime, m_fTotalAnimationTime);
		// Maps the first ShiningTime seconds of a cycle to 0..1; e.g. with total 4 and shining 1,
		// phase 0.1 gives 0.4. Values at or past 1 hide the sprite.
		m_shiningPhase.Value = m_animationPhase.Value * m_fTotalAnimationTime / m_fShiningTime;
		FixedPoint fShining = m_shiningPhase.Value;
		if (fShining > 0f && fShining < 1f)
		{
			// The offset eases from -1 to 1, and the scale goes 0, 1, 0, largest at the centre.
			FixedPoint fOffset = MathFixed.Cos((1f + fShining) * MathFixed.PI);
			CurrentScale = MathFixed.Cos(fOffset * MathFixed.PI * 0.5f);
			m_highlightSprite.CenterPos = vCenterPos + new FixedVector2(MathFixed.Sin(m_fAngle), 0f - MathFixed.Cos(m_fAngle)) * fRadius * fOffset * m_fRadiusMult;
			m_highlightSprite.Rotation = m_fAngle;
			m_highlightSprite.Scale = CurrentScale;
			m_highlightSprite.Alpha = 1f;
		}
		else
		{
			m_highlightSprite.Alpha = 0f;
		}
	}
}
