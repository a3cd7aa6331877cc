/// <summary>
/// Animates an item picture moving from a start to an end position while it shrinks and fades over
/// ItemConsumptionTime. The caller runs Update each frame, checks FinishedAnimation, and then calls
/// DestroyPic with the world that owns the sprite.
/// </summary>
public class ConsumedItem
{
	protected Sprite2D
		m_itemPic;

	protected FixedVector2
		m_vConsumedStartPos,
		m_vConsumedEndPos;

	protected Phase
		m_animationPhase = new Phase(Phase.MIN);

	// ------------------------------------------------------------------------

	public ConsumedItem(Sprite2D itemPic, FixedVector2 vConsumedStartPos, FixedVector2 vConsumedEndPos)
	{
		m_itemPic = itemPic;

		m_vConsumedStartPos = vConsumedStartPos;
		m_vConsumedEndPos   = vConsumedEndPos;
	}

	// ------------------------------------------------------------------------

	public void DestroyPic(World world)
	{
		world.Sprites.Destroy(m_itemPic);
		m_itemPic = null;
	}

	// ------------------------------------------------------------------------

	public void Update(FixedPoint fDeltaTime)
	{
		m_animationPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.ItemConsumptionTime);
		m_itemPic.CenterPos = m_animationPhase.BlendFromTo(m_vConsumedStartPos, m_vConsumedEndPos);
		m_itemPic.Scale 	= m_animationPhase.BlendFromTo(1.0f, Global.Consts.UI.Marketplace.ItemPicConsumedScale);
		// Squaring the blended scale makes the shrink speed up toward the end. For example,
		// blending halfway toward 0.5 gives 0.75, which is shown as 0.5625.
		m_itemPic.Scale 	*= m_itemPic.Scale;
		m_itemPic.Alpha 	= m_animationPhase.BlendFromTo(1.0f, 0.0f);
	}

	// ------------------------------------------------------------------------

	public bool FinishedAnimation()
	{
		return m_animationPhase.IsAtMax();
	}
}
