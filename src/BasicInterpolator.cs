/*
 * Maps a Phase to a FixedPoint by walking a list of steps, each holding a phase point, a target
 * value and a curve multiplier. It blends from the previous step's value toward the first step at
 * or beyond the phase. AddInterpolation appends to the list, and GetValue relies on steps having
 * been added in ascending phase order.
 */
using System.Collections.Generic;

public class BasicInterpolator
{
    #region members

    protected class InterpolationStep
    {
        public FixedPoint m_fPhaseValue;
        public FixedPoint m_fReturnValue;
        public FixedPoint m_fMult;

        public InterpolationStep(FixedPoint fPhaseValue, FixedPoint fReturnValue, FixedPoint fMult)
        {
            m_fPhaseValue = fPhaseValue;
            m_fReturnValue = fReturnValue;
            m_fMult = fMult;
        }
    }

    protected FixedPoint m_fDefaultValue;
    protected List<InterpolationStep> m_allSteps = new List<InterpolationStep>();
    #endregion

    #region constructor

    public BasicInterpolator(FixedPoint fDefaultValue)
    {
        m_fDefaultValue = fDefaultValue;
    }

    #endregion

    #region methods

    public void AddInterpolation(FixedPoint fPhaseValue, FixedPoint fReturnValue, FixedPoint fMult)
    {
        var step = new InterpolationStep(fPhaseValue, fReturnValue, fMult);
        m_allSteps.Add(step);
    }

    public FixedPoint GetValue(Phase phase)
    {
        // find appropriate values
        FixedPoint returnValue = m_fDefaultValue;
        // The first segment runs from phase 0 and from the default value. With no steps, or a
        // phase past every step, the loop never breaks and the result is the default or the last
        // step's value.
        FixedPoint previousPhaseValue = (FixedPoint)0;
        FixedPoint phaseValue = phase.Value;
        foreach (var iStep in m_allSteps)
        {
            if (iStep.m_fPhaseValue >= phaseValue)
            {
                // A phase at the step itself (including a zero distance) gives a ratio of 1.
                FixedPoint totalDistance = iStep.m_fPhaseValue - previousPhaseValue;
                FixedPoint phaseDistance = phaseValue - previousPhaseValue;

                // Example: previous 0, step at 0.5 and phase 0.25 give a ratio of 0.5. The >= test
                // also avoids dividing by zero when two steps share a phase.
                FixedPoint phaseRatio = phaseDistance >= totalDistance ? (FixedPoint)1 : phaseDistance / totalDistance;

                FixedPoint phaseMult = iStep.m_fMult;
                // A non-negative mult bends the ratio as 1 - (1 - r)^(1 + mult), a negative one as
                // r^(1 - mult). A mult of 0 takes this branch and leaves the ratio unchanged.
                if (phaseMult >= (FixedPoint)0) {
                    phaseRatio = (FixedPoint)1 - phaseRatio;
                    phaseRatio = (FixedPoint)1 - MathFixed.Pow(phaseRatio, (FixedPoint)1 + phaseMult);
                    returnValue = MathFixed.Lerp(returnValue, iStep.m_fReturnValue, phaseRatio);
                } else {
                    phaseRatio = MathFixed.Pow(phaseRatio, (FixedPoint)1 - phaseMult);
                    returnValue = MathFixed.Lerp(returnValue, iStep.m_fReturnValue, phaseRatio);
                }
                break;
            }

            previousPhaseValue = iStep.m_fPhaseValue;
            returnValue = iStep.m_fReturnValue;
        }

        return returnValue;
    }

    #endregion
}
