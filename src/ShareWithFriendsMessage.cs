/*
 * Draws a pulsing bubble with the localized share-with-friends text next to a panel, fading both
 * in or out as Visible changes. The constructor starts them transparent. Each Update advances a
 * visibility phase for alpha and a cycling animation phase for scale, then places both from the
 * panel position plus a fixed offset. Text colour follows the player's side.
 */
using UnityEngine;

public class ShareWithFriendsMessage
{
    public ShareWithFriendsMessage(EndGame stage, FixedVector2 vOffsetFromCenterPos, FastTexture texBackground, AngelFont fontSmall, int nDepth)
    {
        m_spriteBubble = stage.Game.World.Sprites.Create();
        m_spriteBubble.Texture = texBackground;
        m_spriteBubble.ResizeToTextureFixNoStretch();
        m_spriteBubble.Depth = nDepth;
        m_spriteBubble.Alpha = 0;

        FixedVector2 vSize = new FixedVector2(m_spriteBubble.Width, m_spriteBubble.Height);
        m_message = new InfoText(stage.Game.World, fontSmall, 0.75f, nDepth + 1, EHorizontalAlignment.Center);
        m_message.SetText((FixedVector2)Vector2.zero, vSize, stage.Game.SharedState.Texts.GetText("ShareWithFriends"));
        m_message.SetColour(stage.Game.SharedState.Side == ESide.Order ?
            Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);
        m_message.RowSpacingMult = FixedPoint.One;
        m_message.SetAlpha(0);

        m_vOffsetFromCenterPos = vOffsetFromCenterPos;
    }

    public bool Visible { get; set; }

    public void Update(FixedVector2 vPanelPos, FixedPoint fDeltaTime)
    {
        if (Visible)
        {
            // Fade timings are taken from the tap-here message constants.
            m_phaseVisibility.Increment(fDeltaTime, Global.Consts.Campaign.TapHere.ShowDuration);
        }
        else
        {
            m_phaseVisibility.Decrement(fDeltaTime, Global.Consts.Campaign.TapHere.HideDuration);
        }
        FixedPoint fVisibility = m_phaseVisibility.Value;
        m_spriteBubble.Alpha = fVisibility;
        m_message.SetAlpha(fVisibility);

        m_phaseAnimation.IncrementCycled(fDeltaTime, Global.Consts.Campaign.TapHere.FlashDuration);

        FixedPoint fOverallScaleMin = FixedPoint.One * 0.95f;
        FixedPoint fOverallScaleRange = FixedPoint.One - fOverallScaleMin;
        // Scale pulses between 0.95 and 1: a phase value of 0.5 gives sin(PI/2) = 1 and scale 1.0,
        // while 0 gives 0.95.
        FixedPoint fOverallScale = fOverallScaleMin + fOverallScaleRange * MathFixed.Sin(m_phaseAnimation.Value * MathFixed.PI);
        m_spriteBubble.Scale = fOverallScale;
        m_message.OverallScale = fOverallScale;

        // Shifting by 0.6 bubble widths times (1 - scale) moves the bubble along x as it shrinks,
        // 0.03 widths at scale 0.95.
        FixedVector2 vPos = vPanelPos + m_vOffsetFromCenterPos + new FixedVector2(m_spriteBubble.Width * 0.6f, FixedPoint.Zero) * (FixedPoint.One - fOverallScale);
        m_spriteBubble.CenterPos = vPos;
        m_message.CenterPos = vPos + new FixedVector2(-5 * Stage.FixX, 7 * Stage.FixY);
    }

    private readonly Sprite2D m_spriteBubble;
    private readonly InfoText m_message;
    private readonly FixedVector2 m_vOffsetFromCenterPos;

    private readonly Phase m_phaseAnimation = new Phase();
    private readonly Phase m_phaseVisibility = new Phase();
}
