/*
 * A ProgressBar that shows a model's health as a fraction of its maximum. The colour is chosen by
 * the model's side, and the bar is hidden while health is full.
 */
using UnityEngine;

public class HealthBar : ProgressBar
{

    #region construct\destruct
    public HealthBar(ModelGUI modelGUI)
        :
        base(modelGUI)
    {
        FrontAlpha = Global.Consts.UI.HealthBar.FrontAlpha;
        BackAlpha = Global.Consts.UI.HealthBar.BackAlpha;
    }
    #endregion

    #region methods
    public override void UpdateOverride(FixedPoint fDeltaTime, FixedVector3 vScreenPos, FixedPoint fTotalBarWidth)
    {
        if (!IsVisible())
            return;

        UpdateColour();

        base.UpdateOverride(fDeltaTime, vScreenPos, fTotalBarWidth);
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        if (!IsVisible())
            return;

        // Both values are rounded before dividing, so 49.6 of 100 shows 0.5. A zero maximum gives
        // 0.
        FixedPoint fHealthNow = MathFixed.RoundToInt(m_modelGUI.Model.HealthNow);
        FixedPoint fHealthMax = MathFixed.RoundToInt(m_modelGUI.Model.HealthMax);
        Progress = fHealthMax > 0 ? MathFixed.Clamp01(fHealthNow / fHealthMax) : 0;

        UpdateColour();

        base.Update(fDeltaTime);

        // Set after base.Update so these zero alphas are what the bar ends the frame with.
        if (Progress >= 1.0f)
        {
            m_rectBar.Alpha = 0.0f;
            m_rectBarBack.Alpha = 0.0f;
        }
    }

    private void UpdateColour()
    {
        // Any side other than Order gets the Chaos colour.
        Colour = (m_modelGUI.Model.Side != ESide.Order) ? Global.Consts.UI.HealthBar.ChaosHealthColour : Global.Consts.UI.HealthBar.OrderHealthColour;
    }
    #endregion
}
