/*
 * Computes, each frame, the size, opacity and rotation of two overlaid glow layers drawn around a
 * warrior while a spell lasts. Init or ReInit sets up a glow phase, which Update advances over the
 * spell duration, and a pulsing phase, which Update cycles over a short random period. Update then
 * mixes both phases into Scale, Alpha and Rotate pairs for a caller to read back. Init must run
 * before Update, because Update reads the warrior's radius.
 */
using UnityEngine;
using System;

public class SpellGlow
{
    protected WarriorModel     m_warriorModel;
    protected Phase            m_glowPhase    = new Phase();
         
    protected Phase            m_pulsingPhase = new Phase();  
    /// <summary>
    /// Chosen once in Init and never touched by ReInit, so a restarted glow keeps its pulse rate.
    /// </summary>
    protected FixedPoint       m_fPulsingDuration = 0;   
    protected FixedPoint       m_fSpellDuration   = 0;
         
    protected FixedPoint       m_fTotalRotationAngle = 0;
    protected FixedPoint       m_fScale1 = 0;
    protected FixedPoint       m_fScale2 = 0;
    protected FixedPoint       m_fRotate1 = 0;
    protected FixedPoint       m_fRotate2 = 0;
    protected FixedPoint       m_fAlpha1 = 0;
    protected FixedPoint       m_fAlpha2 = 0;

    //---------------------------

    public SpellGlow() {}

    public WarriorModel WarriorModel { get { return m_warriorModel; } }

    public FixedPoint Scale1  { get { return m_fScale1; } }
    public FixedPoint Scale2  { get { return m_fScale2; } }
    public FixedPoint Rotate1 { get { return m_fRotate1; } }
    public FixedPoint Rotate2 { get { return m_fRotate2; } }
    public FixedPoint Alpha1  { get { return m_fAlpha1; } }
    public FixedPoint Alpha2  { get { return m_fAlpha2; } }  
        
    public void Init(WarriorModel warriorModel, FixedPoint fDuration)
    {
        m_warriorModel = warriorModel;
        ReInit(fDuration);
        m_fPulsingDuration = UnityEngine.Random.Range(0.15f, 0.25f);
    }
        
    public void ReInit(FixedPoint fDuration)
    {
        m_glowPhase.Value = 0;
        m_fSpellDuration = fDuration;
        // Total turn over the whole spell: a duration of 2 and a rotation speed of 90 give 180.
        // Rotate1 is this angle times the glow phase.
        m_fTotalRotationAngle = fDuration * Global.Consts.Battle.Spells.Glow.RotationSpeed;
    }
        
    public void Update(FixedPoint fDeltaTime)
    {
        m_glowPhase.Increment(fDeltaTime, m_fSpellDuration);
        m_pulsingPhase.IncrementCycled(fDeltaTime, m_fPulsingDuration);
                
        var scale = MathFixed.Lerp(Global.Consts.Battle.Spells.Glow.ScaleStart,
                                   Global.Consts.Battle.Spells.Glow.ScaleFinish,
                                   m_glowPhase.Value);

        // The sine of phase times pi is zero at phase 0 and 1 and one at 0.5, so alpha starts and
        // ends at AlphaStart and reaches AlphaFinish midway.
        var alpha = MathFixed.Lerp(Global.Consts.Battle.Spells.Glow.AlphaStart,
                                   Global.Consts.Battle.Spells.Glow.AlphaFinish,
                                   MathFixed.Sin(m_glowPhase.Value * MathFixed.PI));
                
        var dynamicAlpha = MathFixed.Sin((1 - MathFixed.Pow(m_glowPhase.InvValue,
                                                            Global.Consts.Battle.Spells.Glow.SineShiftIntensity))
                                         * MathFixed.PI);

        // Pulsing Scale
        var phase1value = m_pulsingPhase.Value;
        FixedPoint sin1 = MathFixed.Sin(phase1value * MathFixed.PI);
                
        // Pulsing Alpha
        var phase2value = m_pulsingPhase.Value < 0.5f
                        ? m_pulsingPhase.Value + 0.5f
                        : m_pulsingPhase.Value - 0.5f;
        // Shifting the pulsing phase by half, e.g. 0.2 to 0.7 or 0.8 to 0.3, makes sin2 peak where
        // sin1 is near zero, so the two layers pulse in turn.
        var sin2 = MathFixed.Sin(phase2value * MathFixed.PI);         
                
        // Alpha is the sum of a main component and a sinusoidal component (so that it fades out as
        // scale reaches its maximum and viceversa)
        // Pulsing Alpha reaches its maximum out of phase w.r.t. Scale 
        var sumAlpha = MathFixed.Clamp01(alpha + dynamicAlpha *
                                        Global.Consts.Battle.Spells.Glow.CoreAlphaSineIntensity)
                        * Global.Consts.Battle.Spells.Glow.FinalAlphaMult;
        
        m_fScale1 = m_warriorModel.Radius
                    * Global.Consts.Battle.Spells.Glow.FinalScaleMult
                    * (scale + dynamicAlpha * Global.Consts.Battle.Spells.Glow.SineIntensityScaleMult);

        // AlphaPulseImportance sets how much the pulse dims the layer: at 0 the factor is 1, and
        // at 0.5 with sin1 at 0 it is 0.5.
        m_fAlpha1 = sumAlpha * MathFixed.Lerp(1, sin1, Global.Consts.Battle.Spells.Glow.AlphaPulseImportance);

        m_fRotate1 = m_glowPhase.Value * m_fTotalRotationAngle;

        m_fScale2 = m_fScale1;

        m_fAlpha2 = sumAlpha * MathFixed.Lerp(1, sin2, Global.Consts.Battle.Spells.Glow.AlphaPulseImportance);

        // The second layer turns the other way: with a total of 180 and Rotate1 at 45, Rotate2 is
        // 135.
        m_fRotate2 = m_fTotalRotationAngle - m_fRotate1;
    }
}
