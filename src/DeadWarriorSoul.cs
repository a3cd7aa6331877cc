/*
 * Animates a dead warrior's soul flying from where it fell back to its home building, using
 * fixed-point math and Global.NetRandom. Init must run before Update. Update advances the fly-up,
 * travel, orbit and shake phases, then resamples position and size only at fixed intervals.
 * Position and Size interpolate between the last two samples. When travel completes, the home's
 * soul is added to the caller's list and this soul starts orbiting the home.
 */
using System.Collections.Generic;

public class DeadWarriorSoul
{
  /// <summary>
  /// A single random wobble along a random unit direction with a random period and amplitude; four
  /// are summed into each position sample.
  /// </summary>
  protected class ShakeData
  {
    private readonly FixedVector3 m_vDirection;
    private readonly Phase m_phase;
    private readonly FixedPoint m_fDuration;
    private readonly FixedPoint m_fAmplitude;

    public ShakeData()
    {
      m_vDirection = Global.NetRandom.GetVector3OnUnitSphere("DeadWarriorSoul(111).ShakeData()");
      m_phase = new Phase(Global.NetRandom.GetValue("DeadWarriorSoul(112).ShakeData()"));
      m_fDuration = Global.NetRandom.Range(Global.Consts.Battle.Warriors.Souls.ShakeDurationMin, Global.Consts.Battle.Warriors.Souls.ShakeDurationMax, "DeadWarriorSoul(113).ShakeData()");
      m_fAmplitude = Global.NetRandom.Range(Global.Consts.Battle.Warriors.Souls.ShakeAmplitudeMin, Global.Consts.Battle.Warriors.Souls.ShakeAmplitudeMax, "DeadWarriorSoul(114).ShakeData()");
    }

    public FixedVector3 GetEffect()
    {
      // The sine makes the offset zero at the start and end of each cycle and largest at a quarter
      // of the way through.
      return m_vDirection * MathFixed.Sin(m_phase.Value * MathFixed.PI * 2) * m_fAmplitude;
    }

    public void Update(FixedPoint fDeltaTime)
    {
      m_phase.IncrementCycled(fDeltaTime, m_fDuration);
    }
  }

  private FixedVector3 m_vInitialPos;
  private FixedVector3 m_vDestinationPos;
  private FixedVector3 m_vDirection;

  private FixedVector3 m_vPrevPos;
  private FixedVector3 m_vNextPos;
  private FixedPoint m_nPhysicalTravelDistance;
  private FixedPoint m_fFlyingHeight = 1.0f;
  private readonly Phase m_phaseUpdatePos = new Phase();

  private readonly Phase m_scalePhase1 = new Phase();
  private readonly Phase m_scalePhase2 = new Phase();
  private FixedPoint m_fScaleMin = Global.Consts.Battle.Warriors.Souls.ScalePulsingScaleMin;
  private FixedPoint m_fScaleMax = Global.Consts.Battle.Warriors.Souls.ScalePulsingScaleMax;

  private FixedPoint m_fPrevSize = 1;
  private FixedPoint m_fNextSize = 1;
  private readonly Phase m_phaseSizeUpdate = new Phase();

  private readonly Phase m_flyUpPhase = new Phase();
  private readonly Phase m_travelPhase = new Phase();

  private FixedPoint m_fRotationAngle = 0.0f;
  private FixedVector3 m_vRotationAxis1;
  private FixedVector3 m_vRotationAxis2;
  private FixedPoint m_fRotationDirection;
  private FixedPoint m_fRotationSpeed;

  private FixedPoint m_fRegularSpeed;
  private FixedPoint m_fSpeed = Global.Consts.Battle.Warriors.Souls.AvgFlyingSpeed;
  private FixedPoint m_fTotalTravelTime;

  private readonly FixedPoint m_fFlyUpTime = Global.Consts.Battle.Warriors.Souls.FlyingUpDuration;
  private readonly ShakeData[] m_shakeData = new ShakeData[4];

  public Phase GetTravelPhase()
  {
    return m_travelPhase;
  }

  /// <summary>
  /// Blends the last two sampled sizes by progress through the current sampling interval.
  /// </summary>
  public FixedPoint Size
  {
    get { return MathFixed.Lerp(m_fPrevSize, m_fNextSize, m_phaseSizeUpdate.Value); }
  }

  public FixedPoint TotalTravelTime
  {
    get { return m_fTotalTravelTime; }
  }

  public WarriorSoul DeadSoul { get; private set; }
  public WarriorInBuilding WarriorData { get; private set; }
  
  public FixedVector3 Position
  {
    get { return FixedVector3.Lerp(m_vPrevPos, m_vNextPos, m_phaseUpdatePos.Value); }
  }

  protected void UpdatePos(FixedPoint fDeltaTime)
  {
    // Recomputes a sample only when the position interval elapses; between samples, Position
    // blends from the previous sample to the next.
    if (m_phaseUpdatePos.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.Souls.PosUpdateDelay))
    {
      m_vPrevPos = m_vNextPos;
      // Starts as a cosine dip, cos(-0.8π) ≈ -0.81 at fly-up 0, and blends toward m_fFlyingHeight,
      // which it reaches exactly at fly-up 1.
      FixedPoint fHeightCoeff = MathFixed.Lerp(MathFixed.Cos(m_flyUpPhase.Value * 7 - MathFixed.PI * 0.8f), m_fFlyingHeight, m_flyUpPhase.Value);
      // Mixes linear and squared progress; at travel 0.5 with an effect of 1 this gives 0.25, so
      // the soul starts slowly and speeds up.
      FixedPoint fPhaseAccelerated = MathFixed.Lerp(m_travelPhase.Value, m_travelPhase.Value*m_travelPhase.Value, Global.Consts.Battle.Warriors.Souls.FlyingAccelerationEffect);
      m_vNextPos = FixedVector3.Lerp(m_vInitialPos, m_vDestinationPos, fPhaseAccelerated) + new FixedVector3(0.0f, 0.0f, fHeightCoeff);

      // Shake scales with fly-up progress, so there is none at the moment of death.
      FixedPoint fShadeStrength = m_flyUpPhase.Value;
      foreach (ShakeData data in m_shakeData)
        m_vNextPos += data.GetEffect() * fShadeStrength;
      
      // Orbit offset: zero at angle 0, and at angle π it is 2×axis1, which is the point on the far
      // side of the home.
      m_vNextPos += (1.0f - MathFixed.Cos(m_fRotationAngle)) * m_vRotationAxis1 + MathFixed.Sin(m_fRotationAngle) * m_vRotationAxis2;
    }
  }

  protected void UpdateSize(FixedPoint fDeltaTime)
  {
    if (m_phaseSizeUpdate.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.Souls.SizeUpdateDelay))
    {
      m_fPrevSize = m_fNextSize;
      // The scale phases advance by the fixed sampling delay, not the frame delta.
      m_scalePhase1.IncrementCycled(Global.Consts.Battle.Warriors.Souls.SizeUpdateDelay, Global.Consts.Battle.Warriors.Souls.ScalePhase1Duration);
      m_scalePhase2.IncrementCycled(Global.Consts.Battle.Warriors.Souls.SizeUpdateDelay, Global.Consts.Battle.Warriors.Souls.ScalePhase2Duration);
      // With phase values in 0..1 both sines are non-negative, so the coefficient stays between
      // 0.5 and 1 and size pulses in the upper half of the min–max range.
      FixedPoint fCoeff = MathFixed.Clamp01(0.5f + 0.2f * MathFixed.Sin(m_scalePhase1.Value * MathFixed.PI) + 0.3f * MathFixed.Sin(m_scalePhase2.Value * MathFixed.PI));
      m_fNextSize = MathFixed.Lerp(m_fScaleMin, m_fScaleMax, fCoeff);
    }
  }

  /// <summary>
  /// Angular speed works out to speed/radius. fSpeedMult and the home radius must be non-zero,
  /// because both values are used as divisors here.
  /// </summary>
  public void UpdateSpeed(FixedPoint fSpeedMult)
  {
    m_fSpeed = m_fRegularSpeed * fSpeedMult;
    m_fTotalTravelTime = m_nPhysicalTravelDistance / m_fSpeed;
    m_fRotationSpeed = m_fSpeed / (2 * UnityEngine.Mathf.PI * WarriorData.Home.Radius) * 2 * UnityEngine.Mathf.PI;
    m_fRotationSpeed *= m_fRotationDirection;
  }

  public void Init(FixedVector3 vVisualPosition, FixedVector3 vPhysicalPosition, WarriorInBuilding warriorData, WarriorSoul deadSoul, 
    ItemDataManager itemManager, FixedPoint fSpeedMult)
  {
    m_vInitialPos = vVisualPosition;
    m_vPrevPos = vVisualPosition;
    m_vNextPos = vVisualPosition;

    WarriorData = warriorData;
    FixedVector3 vHomePosition = warriorData.Home.Position;

    // Distance runs from the physical position to the edge of the home and is floored at 0.
    m_nPhysicalTravelDistance = MathFixed.Max(0, (vHomePosition - vPhysicalPosition).Magnitude() - warriorData.Home.Radius);

    m_vDestinationPos = warriorData.Home.Position;
    m_vDirection = (m_vDestinationPos - m_vInitialPos).normalized;
    // The destination is pulled back along the approach direction to the home's edge.
    m_vDestinationPos -= m_vDirection * warriorData.Home.Radius;

    // Level progress divided by the cap: level 3 at half experience with a cap of 10 gives 0.25,
    // squared to 0.0625, so the height stays near the minimum.
    FixedPoint fPowerCoeff = (warriorData.Level - 1 + warriorData.ExperienceNow/warriorData.ExperienceMax) / Global.Consts.Battle.Warriors.LevelCap;
    m_fFlyingHeight = MathFixed.Lerp(Global.Consts.Battle.Warriors.Souls.FlyingHeightMin, Global.Consts.Battle.Warriors.Souls.FlyingHeightMax, fPowerCoeff * fPowerCoeff);

    m_fRotationAngle = 0.0f;
    m_fRotationDirection = (Global.NetRandom.GetValue("DeadWarriorSoul(152).Init()") < 0.5f) ? 1 : -1;

    m_fRegularSpeed = Global.Consts.Battle.Warriors.Souls.AvgFlyingSpeed * itemManager.GetWarriorSpeed(warriorData.Warrior) / Global.Consts.Battle.Warriors.Speed.MAX;
    UpdateSpeed(fSpeedMult);

    m_vRotationAxis1 = warriorData.Home.Position - m_vDestinationPos;
    // Crossing with the z axis gives a horizontal vector perpendicular to axis1, which spans the
    // orbit plane.
    m_vRotationAxis2 = FixedVector3.Cross(m_vRotationAxis1, (FixedVector3)new UnityEngine.Vector3(0, 0, 1));

    for (int nAxis = 0; nAxis < m_shakeData.Length; nAxis++)
      m_shakeData[nAxis] = new ShakeData();

    // The warrior's default height, grown by ScaleMult for each level above 1 and divided by the
    // maximum height, scales both pulse limits.
    FixedPoint fLevelRatio = itemManager.GetWarriorDefaultHeight(warriorData.Warrior) * MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.ScaleMult, warriorData.Level - 1) / Global.Consts.Battle.Warriors.Height.Max;
    m_fScaleMin *= fLevelRatio;
    m_fScaleMax *= fLevelRatio;
    m_fPrevSize = m_fScaleMin;
    m_fNextSize = m_fScaleMin;

    DeadSoul = deadSoul;
  }

  /// <summary>
  /// Clears the reference after sending the soul to the grave, so a second call does nothing.
  /// </summary>
  public void DisposeBody()
  {
    if (DeadSoul!=null)
    {
      DeadSoul.DescendToGraveNow();
      DeadSoul = null;
    }
  }

  /// <summary>
  /// Drops the reference when it matches, so a later DisposeBody will not act on that soul.
  /// </summary>
  public void MakeSureToNotUse(WarriorSoul warriorSoul)
  {
    if (DeadSoul == warriorSoul)
      DeadSoul = null;
  }

  public bool ReadyToResurrect()
  {
    return m_travelPhase.IsAtMax();
  }

  public void Update(FixedPoint fDeltaTime, List<LevelObjSoul> levelObjSoulsList)
  {
    m_flyUpPhase.Increment(fDeltaTime, m_fFlyUpTime);

    if (!m_travelPhase.IsAtMax())
    {
      m_travelPhase.Increment(fDeltaTime, m_fTotalTravelTime);
      // Adds the home soul only on the tick when travel first reaches its end.
      if (m_travelPhase.IsAtMax())
        levelObjSoulsList.Add(WarriorData.Home.Soul);
    }

    // Orbiting starts only after arrival.
    if (m_travelPhase.IsAtMax())
      m_fRotationAngle = MathFixed.Repeat(m_fRotationAngle + m_fRotationSpeed * fDeltaTime, MathFixed.PI * 2);
    
    foreach (ShakeData data in m_shakeData)
      data.Update(fDeltaTime);

    // Phases advance before sampling, so new samples use this tick's values.
    UpdatePos(fDeltaTime);
    UpdateSize(fDeltaTime);
  }
}
