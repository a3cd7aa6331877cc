/// <summary>
/// Drives the scene's two directional lights and the global ambient colour from the battle's day
/// phase. Init finds the lights by name and fills four key colours (morning, noon, evening,
/// midnight) for each of the three outputs. Update must follow Init: it blends between those keys,
/// then applies the optional brightness boost and the three multipliers in that order. It then
/// rotates the main light along a sun arc, sets its shadow strength, and stores a brightness figure
/// that Brightness returns.
/// </summary>
public class Lights
{
    public Lights()
    {
    }

    /// <summary>
    /// Set only at the end of Update, as (2 × ambient red + main light red) / 3: ambient 0.3 and
    /// main 0.9 give (0.6 + 0.9) / 3 = 0.5. Green and blue are ignored, and multiplier changes show
    /// here only after the next Update.
    /// </summary>
    public FixedPoint Brightness
    {
        get { return m_fBrightness; }
    }

    /// <summary>
    /// Scales the final ambient colour toward black; 1 is the default and leaves it untouched.
    /// Color.Lerp clamps its weight to 0–1, so values above 1 act as 1 and negative values act as
    /// 0.
    /// </summary>
    public FixedPoint AmbientColourMult
    {
        get { return m_fAmbientColourMult; }
        set { m_fAmbientColourMult = value; }
    }
    public FixedPoint MainDirectionalColourMult
    {
        get { return m_fMainDirectionalColourMult; }
        set { m_fMainDirectionalColourMult = value;}
    }
    public FixedPoint WarriorsDirectionalColourMult
    {
        get { return m_fWarriorsDirectionalColourMult; }
        set { m_fWarriorsDirectionalColourMult = value; }
    }


    /// <summary>
    /// Must run before Update. GameObject.Find returns null when no active object has the given
    /// name, which makes the GetComponent call after it throw, so the scene needs active objects
    /// with exactly these names.
    /// </summary>
    public void Init(BattleTime battleTime, ESide eSide)
    {
        m_battleTime        = battleTime;

        UnityEngine.GameObject goDirMain = UnityEngine.GameObject.Find("Directional Light");
        m_dirLightMain = goDirMain.GetComponent<UnityEngine.Light>();

        UnityEngine.GameObject goWarriors = UnityEngine.GameObject.Find("WarriorsLight");
        m_dirLightWarriors = goWarriors.GetComponent<UnityEngine.Light>();

        bool                   bIsChaos = (eSide == ESide.Chaos);

        m_morningMainDirColour = bIsChaos ? new UnityEngine.Color(0.7372549f, 0.6039216f, 0.13333334f) : new UnityEngine.Color(0.7372549f, 0.6039216f, 0.13333334f);
        m_morningWarriorsDirColour = bIsChaos ? new UnityEngine.Color(0.70980394f, 0.70980394f, 0.70980394f) : new UnityEngine.Color(0.70980394f, 0.70980394f, 0.70980394f);
        m_morningAmbColour = bIsChaos ? new UnityEngine.Color(0.29411766f, 0.38431373f, 0.85882354f) : new UnityEngine.Color(0.29411766f, 0.38431373f, 0.85882354f);

        m_noonMainDirColour = bIsChaos ? new UnityEngine.Color(1f, 0.84705883f, 0.7019608f) : new UnityEngine.Color(1f, 0.84705883f, 0.7019608f);
        m_noonWarriorsDirColour = bIsChaos ? new UnityEngine.Color(0.87058824f, 0.87058824f, 0.87058824f) : new UnityEngine.Color(0.87058824f, 0.87058824f, 0.87058824f);
        m_noonAmbColour = bIsChaos ? new UnityEngine.Color(0.4392157f, 0.40784314f, 0.32156864f) : new UnityEngine.Color(0.4392157f, 0.40784314f, 0.32156864f);

        m_eveningMainDirColour = bIsChaos ? new UnityEngine.Color(0.9607843f, 0.6862745f, 0.5764706f) : new UnityEngine.Color(0.9607843f, 0.6862745f, 0.5764706f);
        m_eveningWarriorsDirColour = bIsChaos ? new UnityEngine.Color(0.70980394f, 0.70980394f, 0.70980394f) : new UnityEngine.Color(0.70980394f, 0.70980394f, 0.70980394f);
        m_eveningAmbColour = bIsChaos ? new UnityEngine.Color(0.3372549f, 0.21960784f, 0.21960784f) : new UnityEngine.Color(0.3372549f, 0.21960784f, 0.21960784f);

        m_midnightMainDirColour = bIsChaos ? new UnityEngine.Color(0.32941177f, 0.56078434f, 0.7607843f) : new UnityEngine.Color(0.32941177f, 0.56078434f, 0.7607843f);
        m_midnightWarriorsDirColour = bIsChaos ? new UnityEngine.Color(0.43529412f, 0.43529412f, 0.70980394f) : new UnityEngine.Color(0.43529412f, 0.43529412f, 0.70980394f);
        m_midnightAmbColour = bIsChaos ? new UnityEngine.Color(0.13333334f, 0.16078432f, 0.5882353f) : new UnityEngine.Color(0.13333334f, 0.16078432f, 0.5882353f);
    }

    public void Update()
    {
        // The phase runs through seven bands: a blend from morning to noon up to 0.2, noon held to
        // 0.375, a blend to evening by 0.5, evening held to 0.675, a blend to midnight by 0.7125,
        // midnight held to 0.925, then a blend back to morning as the phase nears 1.
        FixedPoint                  fDayPhase   = m_battleTime.GetDayPhase().Value;

        // Interpolate the colours.
        if (fDayPhase <= (FixedPoint)0.2f)
        {   // Between morning and noon.
            // Each blend rescales its band to a 0–1 weight: phase 0.1 gives 0.1 / 0.2 = 0.5,
            // halfway between the morning and noon colours.
            FixedPoint  fDayPhaseInInterval     = fDayPhase / (FixedPoint)0.2f;
            m_dirLightMain.color                = UnityEngine.Color.Lerp(m_morningMainDirColour, m_noonMainDirColour, fDayPhaseInInterval.ToFloat());
            m_dirLightWarriors.color            = UnityEngine.Color.Lerp(m_morningWarriorsDirColour, m_noonWarriorsDirColour, fDayPhaseInInterval.ToFloat());
            UnityEngine.RenderSettings.ambientLight = UnityEngine.Color.Lerp(m_morningAmbColour, m_noonAmbColour, fDayPhaseInInterval.ToFloat());
        }
        else if (fDayPhase <= (FixedPoint)0.375f)
        {   // Noon.
            m_dirLightMain.color                = m_noonMainDirColour;
            m_dirLightWarriors.color            = m_noonWarriorsDirColour;
            UnityEngine.RenderSettings.ambientLight = m_noonAmbColour;

        }
        else if (fDayPhase <= (FixedPoint)0.5f)
        {   // Between noon and evening.
            FixedPoint  fDayPhaseInInterval     = (fDayPhase - (FixedPoint)0.375f) / (FixedPoint)0.125f;
            m_dirLightMain.color                = UnityEngine.Color.Lerp(m_noonMainDirColour, m_eveningMainDirColour, fDayPhaseInInterval.ToFloat());
            m_dirLightWarriors.color            = UnityEngine.Color.Lerp(m_noonWarriorsDirColour, m_eveningWarriorsDirColour, fDayPhaseInInterval.ToFloat());
            UnityEngine.RenderSettings.ambientLight = UnityEngine.Color.Lerp(m_noonAmbColour, m_eveningAmbColour, fDayPhaseInInterval.ToFloat());

        }
        else if (fDayPhase <= (FixedPoint)0.675f)
        {   // Evening.
            m_dirLightMain.color                = m_eveningMainDirColour;
            m_dirLightWarriors.color            = m_eveningWarriorsDirColour;
            UnityEngine.RenderSettings.ambientLight = m_eveningAmbColour;
        }
        else if (fDayPhase <= (FixedPoint)0.7125f)
        {   // Between evening and midnight.
            // This band is only 0.0375 wide, so the change from evening to midnight is the
            // quickest: phase 0.69375 is already halfway.
            FixedPoint fDayPhaseInInterval      = (fDayPhase - (FixedPoint)0.675f) / (FixedPoint)0.0375f;
            m_dirLightMain.color                = UnityEngine.Color.Lerp(m_eveningMainDirColour, m_midnightMainDirColour, fDayPhaseInInterval.ToFloat());
            m_dirLightWarriors.color            = UnityEngine.Color.Lerp(m_eveningWarriorsDirColour, m_midnightWarriorsDirColour, fDayPhaseInInterval.ToFloat());
            UnityEngine.RenderSettings.ambientLight = UnityEngine.Color.Lerp(m_eveningAmbColour, m_midnightAmbColour, fDayPhaseInInterval.ToFloat());

        }
        else if (fDayPhase <= (FixedPoint)0.925f)
        {   // Midnight.
            m_dirLightMain.color                = m_midnightMainDirColour;
            m_dirLightWarriors.color            = m_midnightWarriorsDirColour;
            UnityEngine.RenderSettings.ambientLight = m_midnightAmbColour;

        }
        else
        {   // Between midnight and morning.
            // The weight reaches 1 at phase 1, landing on the morning colours that phase 0 starts
            // from, so the cycle wraps without a jump.
            FixedPoint fDayPhaseInInterval      = (fDayPhase - (FixedPoint)0.925f) / (FixedPoint)0.075f;
            m_dirLightMain.color                = UnityEngine.Color.Lerp(m_midnightMainDirColour, m_morningMainDirColour, fDayPhaseInInterval.ToFloat());
            m_dirLightWarriors.color            = UnityEngine.Color.Lerp(m_midnightWarriorsDirColour, m_morningWarriorsDirColour, fDayPhaseInInterval.ToFloat());
            UnityEngine.RenderSettings.ambientLight = UnityEngine.Color.Lerp(m_midnightAmbColour, m_morningAmbColour, fDayPhaseInInterval.ToFloat());
        }


        // Make the lighting brighter.
        if (Global.Consts.DefaultBrightnessBoost != 0)
        {
            // The boost moves both directional lights toward white and the ambient toward mid grey
            // by the same fraction: a boost of 0.25 turns a main red of 0.6 into 0.6 + 0.25 × 0.4
            // = 0.7.
            UnityEngine.Color   whiteColour     = new UnityEngine.Color(1, 1, 1);
            UnityEngine.Color   darkGrey        = new UnityEngine.Color(0.5f, 0.5f, 0.5f);

            m_dirLightMain.color                = UnityEngine.Color.Lerp(m_dirLightMain.color, whiteColour, Global.Consts.DefaultBrightnessBoost.ToFloat());
            m_dirLightWarriors.color            = UnityEngine.Color.Lerp(m_dirLightWarriors.color, whiteColour, Global.Consts.DefaultBrightnessBoost.ToFloat());
            UnityEngine.RenderSettings.ambientLight      = UnityEngine.Color.Lerp(UnityEngine.RenderSettings.ambientLight, darkGrey, Global.Consts.DefaultBrightnessBoost.ToFloat());
        }


        // Lerping from black by the multiplier scales every channel by it (0.5 halves the colour).
        // It runs after the boost, so the boosted colour is what gets scaled.
        if (AmbientColourMult != (FixedPoint)1f)
        {
            UnityEngine.RenderSettings.ambientLight = UnityEngine.Color.Lerp(UnityEngine.Color.black, UnityEngine.RenderSettings.ambientLight, AmbientColourMult.ToFloat());
        }

        if (MainDirectionalColourMult != (FixedPoint)1f)
        {
            m_dirLightMain.color                = UnityEngine.Color.Lerp(UnityEngine.Color.black, m_dirLightMain.color, MainDirectionalColourMult.ToFloat());

        }
        if (WarriorsDirectionalColourMult != (FixedPoint)1f)
        {
            m_dirLightWarriors.color = UnityEngine.Color.Lerp(UnityEngine.Color.black, m_dirLightWarriors.color, WarriorsDirectionalColourMult.ToFloat());

        }

        // Get the position and angle of the light according to the day phase.
        FixedPoint                  fTheta1     = (FixedPoint)26;                               // in degrees.
        FixedPoint                  fTheta2     = (FixedPoint)10;                               // in degrees.
        FixedPoint fTheta1DayMax = (FixedPoint)30; // in degrees.
        FixedPoint fTheta1NightMin = (FixedPoint)10; // in degrees.
        FixedPoint fTheta2DayMin = (FixedPoint)40; // in degrees.
        FixedPoint fTheta2NightMax = (FixedPoint)(-60); // in degrees.

        // Adjust the shadow strength of the sun light according to the game day/phase
        FixedPoint fNightTimeShadMult = (FixedPoint)0;
        FixedPoint fDayTimeShadMult = (FixedPoint)0.6f;
        FixedPoint fMorningMinHour = (FixedPoint)0.95f;
        FixedPoint fSunsetMidHour = (FixedPoint)0.72f;
        // The day span runs from fMorningMinHour (0.95) across the wrap at 1 to fSunsetMidHour
        // (0.72), which is 1 + 0.72 - 0.95 = 0.77 of the cycle; phases from 0.72 to 0.95 take the
        // night branch.
        if (fDayPhase < fSunsetMidHour || fDayPhase > fMorningMinHour)
        {
            FixedPoint elpasedTimeRatio;
            // Convert the fDayPhase to the ratio of the daytime elapsed since fMorningMinHour.
            if (fDayPhase > fMorningMinHour)
            {
                // Both branches measure how far into that span the phase is: 0.95 gives 0, phase 0
                // gives 0.05 / 0.77 ≈ 0.065, and phase 0.5 gives 0.55 / 0.77 ≈ 0.714.
                elpasedTimeRatio = (fDayPhase - fMorningMinHour) / ((FixedPoint)1f + fSunsetMidHour - fMorningMinHour);
            }
            else
            {
                elpasedTimeRatio = (fDayPhase + ((FixedPoint)1f - fMorningMinHour)) / ((FixedPoint)1f + fSunsetMidHour - fMorningMinHour);
            }

            // The sine weight is 0 at both ends of the span and 1 midway, and it drives both pitch
            // and shadow strength. The cosine weight falls from 1 at the start of the span to 0 at
            // its end.
            FixedPoint sunDayRatioSin = MathFixed.Sin(elpasedTimeRatio * MathFixed.PI);
            FixedPoint sunDayRatioCos = ((MathFixed.Cos(elpasedTimeRatio * MathFixed.PI)) + 1) * (FixedPoint)0.5f;

            fTheta1 = MathFixed.Lerp(fTheta1NightMin, fTheta1DayMax, sunDayRatioSin);
            fTheta2 = MathFixed.Lerp(fTheta2DayMin, fTheta2NightMax, sunDayRatioCos);
            m_dirLightMain.shadowStrength = MathFixed.Lerp(fNightTimeShadMult, fDayTimeShadMult, sunDayRatioSin).ToFloat();
        }
        else
        {
            // Night spans 0.72 to 0.95. Its eased weight (1 - cos)/2 rises from 0 to 1, picking up
            // where the day's cosine weight ends and ending where it starts, so the yaw weight has
            // no jump at either switch point while the pitch stays at the night minimum.
            FixedPoint elpasedTimeRatio = (fDayPhase - fSunsetMidHour) / (fMorningMinHour - fSunsetMidHour);
            FixedPoint evnTimeProgressRatio = ((FixedPoint)1 - MathFixed.Cos(elpasedTimeRatio * MathFixed.PI)) * (FixedPoint)0.5f;

            fTheta1 = fTheta1NightMin;
            fTheta2 = MathFixed.Lerp(fTheta2DayMin, fTheta2NightMax, evnTimeProgressRatio);
            m_dirLightMain.shadowStrength = fNightTimeShadMult.ToFloat();
        }

        // Pitch comes from fTheta1 and yaw from fTheta2, both in degrees, with no roll.
        m_dirLightMain.transform.rotation   = UnityEngine.Quaternion.Euler(fTheta1.ToFloat(), fTheta2.ToFloat(), 0);

        // Get the value of the brightness.
        m_fBrightness                       = (FixedPoint)((UnityEngine.RenderSettings.ambientLight.r * 2 + m_dirLightMain.color.r) / 3);
    }


    protected BattleTime        m_battleTime;
    protected FixedPoint        m_fBrightness;
    /// <summary>
    /// The multipliers default to 1, the value at which Update skips them.
    /// </summary>
    protected FixedPoint m_fAmbientColourMult = (FixedPoint)1f;
    protected FixedPoint m_fMainDirectionalColourMult = (FixedPoint)1f;
    protected FixedPoint m_fWarriorsDirectionalColourMult = (FixedPoint)1f;

    protected UnityEngine.Light m_dirLightMain;
    protected UnityEngine.Light m_dirLightWarriors;

    protected UnityEngine.Color m_morningMainDirColour;
    protected UnityEngine.Color m_morningWarriorsDirColour;
    protected UnityEngine.Color m_morningAmbColour;

    protected UnityEngine.Color m_noonMainDirColour;
    protected UnityEngine.Color m_noonWarriorsDirColour;
    protected UnityEngine.Color m_noonAmbColour;

    protected UnityEngine.Color m_eveningMainDirColour;
    protected UnityEngine.Color m_eveningWarriorsDirColour;
    protected UnityEngine.Color m_eveningAmbColour;

    protected UnityEngine.Color m_midnightMainDirColour;
    protected UnityEngine.Color m_midnightWarriorsDirColour;
    protected UnityEngine.Color m_midnightAmbColour;
};
