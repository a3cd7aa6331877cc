/*
 * A pop-up info box made of a background sprite and a centered InfoText, which fade and scale
 * together with a visibility phase. ShowInfo plays a sound, sets the text, positions the box,
 * sizes the background and marks it visible. Hide only clears the flag. Update must run each frame
 * to move the phase toward full or zero and apply alpha and scale. The box starts hidden with zero
 * alpha.
 */
using UnityEngine;

public class HelperMessageBox
{
    #region readonly variables
    readonly Stage m_stage;
    readonly AudioClip m_sndPopUp;
    #endregion

    #region instance variables
    readonly Phase m_visibilityPhase = new Phase();
    #endregion

    #region construct\destruct
    public HelperMessageBox(Stage stage, FastTexture texPanelBackground, AudioClip sndPopUp, AngelFont fontSmall, int nDepth)
    {
        Visible = false;
        m_stage = stage;
        m_sndPopUp = sndPopUp;

        SpriteBackground = stage.Game.World.Sprites.Create();
        SpriteBackground.Texture = texPanelBackground;
        SpriteBackground.Depth = nDepth + 1;
        SpriteBackground.Alpha = 0;

        // The message wraps inside at most 300 by 70 units.
        FixedVector2 vMaxWidth = new FixedVector2(300 * Stage.FixX, 70 * Stage.FixY);

        Message = new InfoText(stage.Game.World, fontSmall, 0.75f, nDepth + 2, EHorizontalAlignment.Center);
        Message.SetText(Vector2.zero, vMaxWidth, string.Empty);
        Message.SetColour((stage.Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour);
        Message.RowSpacingMult = 1.1f;
        Message.SetAlpha(0);
    }
    #endregion

    #region properties
    public Sprite2D SpriteBackground { get; private set; }

    public InfoText Message { get; private set; }

    public bool Visible { get; set; }
    #endregion properties

    #region methods
    public void SetCenterPos(FixedVector2 vCenterPos)
    {
        SpriteBackground.CenterPos = vCenterPos;
        Message.CenterPos = vCenterPos;
    }

    public void ShowInfo(FixedVector2 vCenterPos, string strDescription)
    {
        m_stage.Game.SoundPlayer.PlayOneShot(m_sndPopUp);

        Message.SetText(strDescription);
        SetCenterPos(vCenterPos);
        AdjustBackgroundSize();

        Visible = true;
    }

    protected FixedPoint GetBackgroundWidth()
    {
        Message.OverallScale = 1;    // To recalculate internals
        Message.OverallScale = Message.OverallScale;    // Required by inner logic
        // The background is measured at scale 1 with a 50-unit margin. UpdatePanel then scales
        // sprite and text by the same factor.
        FixedPoint fMessageWidth = Message.GetScaledWidth();
        FixedPoint fWidth = fMessageWidth + 50 * Stage.FixNoStretch;
        return fWidth;
    }

    protected void AdjustBackgroundSize()
    {
        SpriteBackground.Width = GetBackgroundWidth();
        // The height grows per row of text: 20 units per row on the Order side and 23 otherwise.
        // For example, 3 rows on Order give 105.
        SpriteBackground.Height = (m_stage.Game.SharedState.Side == ESide.Order) ? (45 + 20 * Message.RowCount) * Stage.FixNoStretch : (45 + 23 * Message.RowCount) * Stage.FixNoStretch;
    }

    public void Hide()
    {
        Visible = false;
    }

    protected void UpdatePanel()
    {
        FixedPoint fPhaseValue = m_visibilityPhase.Value;

        // At phase 0 both parts are forced fully transparent and their scale is left as it was.
        if (fPhaseValue > 0)
        {
            FixedPoint fAlpha = GetAlpha(fPhaseValue);
            SpriteBackground.Alpha = fAlpha;
            Message.SetAlpha(fAlpha);

            // Because sin(π·p²) is 0 at p = 0 and p = 1, the fully shown scale is LinearMax *
            // BoxFinal, with an overshoot peaking near p ≈ 0.707.
            FixedPoint fScale = GetScale(fPhaseValue) * Global.Consts.UI.Helper.Scale.BoxFinal;
            SpriteBackground.Scale = fScale;
            Message.OverallScale = fScale;
        }
        else
        {
            SpriteBackground.Alpha = 0;
            Message.SetAlpha(0);
        }
    }

    protected FixedPoint GetScale(FixedPoint fPhase)
    {
        FixedPoint f1 = MathFixed.Lerp(Global.Consts.UI.Helper.Scale.LinearMin, Global.Consts.UI.Helper.Scale.LinearMax, fPhase);
        FixedPoint f2 = MathFixed.Sin(fPhase * fPhase * MathFixed.PI) * Global.Consts.UI.Helper.Scale.SinMult;
        return f1 + f2;
    }

    protected FixedPoint GetAlpha(FixedPoint phaseValue)
    {
        FixedPoint fAlpha = MathFixed.Lerp(Global.Consts.UI.Helper.Alpha.LinearMin, Global.Consts.UI.Helper.Alpha.LinearMax, phaseValue);
        // Squaring makes the fade slow near the low end and faster near the top.
        return fAlpha * fAlpha;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        // Hiding runs the same phase backward over the same duration, so a box hidden part-way
        // fades out from where it was.
        if (Visible)
            m_visibilityPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.AnimationDuration);
        else
            m_visibilityPhase.Decrement(fDeltaTime, Global.Consts.UI.Helper.AnimationDuration);

        UpdatePanel();
    }
    #endregion methods
}
