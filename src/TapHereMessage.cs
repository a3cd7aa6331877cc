/*
 * Draws a pulsing speech bubble with text next to a marker, fading in while Visible is true and
 * out while it is false. ShowNextTo sets the anchor and Visible. Callers then run either
 * UpdateForBattleMap, which scales and offsets the anchor by the map's zoom and scroll, or
 * UpdateBasic, which uses the anchor in screen space. Hide skips the fade and zeros alpha at once.
 * The bubble can be mirrored by negating its width or height.
 */
using UnityEngine;

public class TapHereMessage
{
    public TapHereMessage(Stage stage, FastTexture texBackground, AngelFont fontSmall, string strText, int nDepth)
    {
        m_spriteBubble = stage.Game.World.Sprites.Create();
        m_spriteBubble.Texture = texBackground;
        m_spriteBubble.ResizeToTextureFixNoStretch();
        m_spriteBubble.Depth = nDepth;
        m_spriteBubble.Alpha = 0;

        // Abs keeps the text box width positive if the bubble width is negative.
        FixedVector2 vSize = new FixedVector2(MathFixed.Abs(m_spriteBubble.Width), m_spriteBubble.Height);
        FixedPoint fRowSpacingMult = 0.6f;

        m_message = new InfoText(stage.Game.World, fontSmall, fRowSpacingMult, nDepth + 1, EHorizontalAlignment.Center);
        m_message.SetText((FixedVector2)Vector2.zero, vSize, strText);
        m_message.SetColour(stage.Game.SharedState.Side == ESide.Order ?
            Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);
        m_message.RowSpacingMult = FixedPoint.One;
        m_message.SetAlpha(0);
    }

    public bool Visible { get; set; }

    public void FlipBubbleVerticaly()
    {
        m_spriteBubble.Height = -m_spriteBubble.Height;
        m_bFlippedVerticaly = true;
    }

    public void FlipBubbleHorizontaly()
    {
        // A negative width also reverses the sign of the x shift used in both updates, so the
        // pulse drift follows the mirrored side.
        m_spriteBubble.Width = -m_spriteBubble.Width;
    }

    public void ShowNextTo(FixedVector2 vMarkerPos)
    {
        Visible = true;

        // The anchor is the marker plus an offset of (80, -80) scaled by FixNoStretch.
        m_vCenterPos = vMarkerPos + new FixedVector2(80 * Stage.FixNoStretch, -80 * Stage.FixNoStretch);
    }

    public void Hide()
    {
        Visible = false;

        m_message.SetAlpha(0);
        m_spriteBubble.Alpha = 0;
        // Resetting the phase makes the next show fade in from zero.
        m_phaseVisibility.Value = 0;
    }

    public void UpdateForBattleMap(FixedPoint fDeltaTime, FixedVector2 vOffset, FixedPoint fZoom)
    {
        m_phaseVisibility.IncrementOrDecrement(Visible, fDeltaTime, Global.Consts.Campaign.TapHere.ShowDuration, Global.Consts.Campaign.TapHere.HideDuration);
        FixedPoint fVisibility = m_phaseVisibility.Value;
        m_spriteBubble.Alpha = fVisibility;
        m_message.SetAlpha(fVisibility);

        m_phaseAnimation.IncrementCycled(fDeltaTime, Global.Consts.Campaign.TapHere.FlashDuration);

        FixedPoint fOverallScaleMin = FixedPoint.One * 0.95f;
        FixedPoint fOverallScaleRange = FixedPoint.One - fOverallScaleMin;
        FixedPoint fOverallScale = fOverallScaleMin + fOverallScaleRange * MathFixed.Sin(m_phaseAnimation.Value * MathFixed.PI);
        m_spriteBubble.Scale = fOverallScale * fZoom;
        m_message.OverallScale = fOverallScale * fZoom;

        // The anchor is in unzoomed map units, so it is multiplied by zoom before the scroll
        // offset is added; the pulse scale is also multiplied by zoom.
        FixedVector2 vPos = m_vCenterPos * fZoom + vOffset + new FixedVector2(-m_spriteBubble.Width * 0.6f, m_spriteBubble.Height * 0.6f) * (FixedPoint.One - fOverallScale);
        m_spriteBubble.CenterPos = vPos;
        m_message.CenterPos = vPos;
    }

    public void UpdateBasic(FixedPoint fDeltaTime)
    {
        m_phaseVisibility.IncrementOrDecrement(Visible, fDeltaTime, Global.Consts.Campaign.TapHere.ShowDuration, Global.Consts.Campaign.TapHere.HideDuration);
        FixedPoint fVisibility = m_phaseVisibility.Value;
        m_spriteBubble.Alpha = fVisibility;
        m_message.SetAlpha(fVisibility);

        m_phaseAnimation.IncrementCycled(fDeltaTime, Global.Consts.Campaign.TapHere.FlashDuration);

        FixedPoint fOverallScaleMin = FixedPoint.One * 0.95f;
        FixedPoint fOverallScaleRange = FixedPoint.One - fOverallScaleMin;
        FixedPoint fOverallScale = fOverallScaleMin + fOverallScaleRange * MathFixed.Sin(m_phaseAnimation.Value * MathFixed.PI);
        m_spriteBubble.Scale = fOverallScale;
        m_message.OverallScale = fOverallScale;

        // At scale 0.95 the bubble shifts by -0.03 widths in x and +0.03 heights in y, so it
        // drifts toward one corner as it shrinks.
        FixedVector2 vPos = m_vCenterPos + new FixedVector2(-m_spriteBubble.Width * 0.6f, m_spriteBubble.Height * 0.6f) * (FixedPoint.One - fOverallScale);
        m_spriteBubble.CenterPos = vPos;
        vPos = !m_bFlippedVerticaly ? vPos : vPos + new FixedVector2(FixedPoint.Zero, 10 * Stage.FixNoStretch); // Small tweak to center it vertically.
        m_message.CenterPos = vPos;
    }

    protected Sprite2D m_spriteBubble;
    protected InfoText m_message;
    protected FixedVector2 m_vCenterPos;
    protected bool m_bFlippedVerticaly;

    protected Phase m_phaseAnimation = new Phase();
    protected Phase m_phaseVisibility = new Phase();
}
