/*
 * Runs a screen fade together with a music volume fade. A coloured full-screen rectangle, or an
 * optional loading image in its place, moves between opaque and clear while the music volume moves
 * between zero and the default music volume. StartFading chooses the side colour, the direction
 * and the durations, and rewinds both phases. Update, which receives Stage.UpdateEventArgs, then
 * advances the phases: the shorter fade starts later by the difference in durations. FinishedEvent
 * is raised once after both phases reach their maximum. Update does nothing until a type other
 * than Unknown has been set.
 */
using System;

public class Fade
{
    // Attributes //
    private MusicSource m_music;
    private Type m_eType;
    private ESide m_eSide;
    private bool m_bFadeMusicSlower;
    protected Rectangle2D m_rectangle;
    protected Sprite2D m_spriteLoading;
    protected bool m_bShowOnFadeIn;
    protected bool m_bShowOnFadeOut;
    protected bool m_bRaiseFadeFinishedEvent;
    private FixedPoint m_fVisualFadeTime = 0f;
    private FixedPoint m_fMusicFadeTime = 0f;
    /// <summary>
    /// Absolute difference between the two durations, counted down on each update; while it is
    /// above zero, only the longer fade advances.
    /// </summary>
    private FixedPoint m_fFadeTimeDifference = 0f;
    private Phase m_musicPhase = new Phase();
    private Phase m_visualPhase = new Phase();


    // Types //
    public enum Type
    {
        Unknown = 0,
        FadeIn,
        FadeOut
    }


    // Events //
    private EventHandler m_finishedEvent;


    // Properties //
    public Fade()
    {
    }

    public Fade(Rectangle2D rectangle)
    {
        m_rectangle = rectangle;
    }

    public Fade(Rectangle2D rectangle, MusicSource music)
    {
        m_rectangle = rectangle;
        m_music = music;
    }


    public event EventHandler FinishedEvent
    {
        add { m_finishedEvent += value; }
        remove { m_finishedEvent -= value; }
    }


    public Rectangle2D Rectangle
    {
        get { return m_rectangle; }
    }


    public Phase MusicPhase
    {
        get { return m_musicPhase; }
        // The setters copy only the value into the existing Phase, so any references already held
        // to the phase object keep seeing the updates.
        set { m_musicPhase.Value = value.Value; }
    }


    public Phase VisualPhase
    {
        get { return m_visualPhase; }
        set { m_visualPhase.Value = value.Value; }
    }


    /// <summary>
    /// A fade without music can still finish, because Update forces the music phase to its maximum
    /// once the offset has run out.
    /// </summary>
    public bool IsDone()
    {
        return m_visualPhase.IsAtMax() && m_musicPhase.IsAtMax();
    }


    private void RaiseOnFinishedEvent()
    {
        if (m_finishedEvent != null)
        {
            m_finishedEvent(this, null);
        }
    }


    private bool IsValidFade()
    {
        return m_eSide != ESide.Unknown && m_eType != Type.Unknown;
    }


    public bool IsVisualFadeEnabled()
    {
        return IsValidFade() && m_fVisualFadeTime > 0f;
    }


    public bool IsMusicFadeEnabled()
    {
        return IsValidFade() && m_fMusicFadeTime > 0f;
    }


    // Methods //
    public void SetRectangle(Rectangle2D rectangle)
    {
        m_rectangle = rectangle;
    }


    public void SetMusic(MusicSource music)
    {
        m_music = music;
    }


    /// <summary>
    /// The sprite is created on the first call and reused afterwards. A null texture leaves the
    /// sprite unconfigured, but the show flags still change. Alpha starts at 0, so the image
    /// appears only through UpdateVisuals.
    /// </summary>
    public void SetFadeTexture(World world, FastTexture texFadeInLoading, bool bShowOnFadeIn, bool bShowOnFadeOut, int nDepth)
    {
        // Create the loading sprite
        if (m_spriteLoading == null)
        {
            m_spriteLoading = world.Sprites.Create();
        }

        // Configure the loading sprite
        if (texFadeInLoading != null)
        {
            m_spriteLoading.Texture = texFadeInLoading;
            m_spriteLoading.ResizeToFullScreenKeepAspectRatio();
            m_spriteLoading.Depth = nDepth;
            m_spriteLoading.Alpha = 0;
        }

        // Configure other stuff
        m_bShowOnFadeIn = bShowOnFadeIn;
        m_bShowOnFadeOut = bShowOnFadeOut;
    }


    public void StartFading(ESide eSide, Type eType)
    {
        // Uses the default durations for the chosen direction; any type other than FadeIn takes
        // the fade-out times.
        FixedPoint fVisualFadeTime = eType == Type.FadeIn ? Global.Consts.Fade.FadeInTime.Default : Global.Consts.Fade.FadeOutTime.Default;
        FixedPoint fMusicFadeTime = eType == Type.FadeIn ? Global.Consts.Fade.MusicFadeInTime.Default : Global.Consts.Fade.MusicFadeOutTime.Default;
        StartFading(eSide, eType, fVisualFadeTime, fMusicFadeTime);
    }


    public void StartFading(ESide eSide, Type eType, FixedPoint fFadeTime)
    {
        // The picture and the music share one duration, so neither fade is delayed.
        StartFading(eSide, eType, fFadeTime, fFadeTime);
    }


    public void StartFading(ESide eSide, Type eType, FixedPoint fFadeTime, FixedPoint fMusicFadeTime)
    {
        // Configure attributes
        m_eSide = eSide == ESide.Unknown ? ESide.Neutral : eSide;
        m_eType = eType;
        m_fVisualFadeTime = fFadeTime;
        m_fMusicFadeTime = fMusicFadeTime;

        // Reset fade time
        m_visualPhase.Value = Phase.MIN;
        m_musicPhase.Value = Phase.MIN;

        // Compute time difference
        m_fFadeTimeDifference = MathFixed.Abs(m_fMusicFadeTime - m_fVisualFadeTime);
        // Example: a visual time of 1 and a music time of 3 give a difference of 2 with music
        // slower. For the first 2 seconds only the music phase moves; then both move, and the
        // visual fade runs during the music fade's last second.
        m_bFadeMusicSlower = fMusicFadeTime > fFadeTime;

        // Configure rectangle
        switch (eSide)
        {
            case ESide.Chaos:
                m_rectangle.Colour = Global.Consts.Fade.Colours.Chaos;
                break;
            case ESide.Order:
                m_rectangle.Colour = Global.Consts.Fade.Colours.Order;
                break;
            default:
                m_rectangle.Colour = Global.Consts.Fade.Colours.Neutral;
                break;
        }
        // A fade-in starts from an opaque rectangle and a fade-out from a clear one.
        m_rectangle.Alpha = m_eType == Type.FadeIn ? 1f : 0f;

        // Arms the finished event so it is raised once for this fade.
        m_bRaiseFadeFinishedEvent = true;
    }


    public void SetVisualFadeTime(FixedPoint fadeTime)
    {
        m_fVisualFadeTime = fadeTime;
    }


    // Stops the fade
    public void Reset()
    {
        // Temporal
        m_rectangle.Alpha = 0f;

        // Reset fade time
        m_visualPhase.Value = Phase.MIN;
        m_musicPhase.Value = Phase.MIN;
        // Zero durations make both Is...FadeEnabled checks report false, and clearing the flag
        // stops FinishedEvent from firing for the stopped fade.
        m_fVisualFadeTime = 0f;
        m_fMusicFadeTime = 0f;
        m_fFadeTimeDifference = 0f;
        m_bRaiseFadeFinishedEvent = false;
    }


    protected void UpdateVisuals()
    {
        // A fade-in uses the inverted phase and a fade-out the plain phase, so the two run in
        // opposite directions.
        FixedPoint fPhaseValue = m_eType == Type.FadeIn ? m_visualPhase.InvValue : m_visualPhase.Value;
        // && binds tighter than ||, so the loading image shows only when its flag matches the
        // current direction.
        bool bShowLoadingScreen = m_bShowOnFadeIn == true && m_eType == Type.FadeIn || m_bShowOnFadeOut == true && m_eType == Type.FadeOut;

        if (bShowLoadingScreen == true)
        {
            FixedPoint fPercentage = Global.Consts.Fade.LoadingScreen.ImageFadePercentage;
            FixedPoint fPercentageStart = 1f - fPercentage;
            // With the loading image, the rectangle is hidden and the image fades in only over the
            // last part of the phase. With an ImageFadePercentage of 0.25 the ramp starts at 0.75,
            // and a phase value of 0.875 gives an alpha of 0.5.
            if (fPhaseValue > fPercentageStart)
            {
                m_spriteLoading.Alpha = (fPhaseValue - fPercentageStart) / fPercentage;
            }
            else
            {
                m_spriteLoading.Alpha = 0f;
            }

            m_rectangle.Alpha = 0f;
        }
        else
        {
            m_rectangle.Alpha = fPhaseValue;
        }
    }


    // Update event
    public void Update(object sender, EventArgs e)
    {
        // Check fade
        if (IsValidFade() == false)
        {
            return;
        }

        // Args
        Stage.UpdateEventArgs updateArgs = (Stage.UpdateEventArgs)e;

        // Update values
        FixedPoint fDeltaTime = updateArgs.DeltaTime;

        // Check to raise event
        if (m_bRaiseFadeFinishedEvent == true && IsDone() == true)
        {
            // The check runs before this frame's advance, so the event fires on the update after
            // both phases reach the maximum; clearing the flag keeps it to once.
            m_bRaiseFadeFinishedEvent = false;
            RaiseOnFinishedEvent();
        }

        // Check fading
        if (IsDone() == false)
        {
            // Update timer
            m_fFadeTimeDifference -= fDeltaTime;

            // Start second fade
            if (m_fFadeTimeDifference <= 0)
            {
                // Don't delay fade time
                m_fFadeTimeDifference = 0;

                // Fade music
                if (m_music != null)
                {
                    // Volume rises from 0 to the default for a fade-in and falls from the default
                    // to 0 for a fade-out.
                    m_musicPhase.Increment(fDeltaTime, m_fMusicFadeTime);
                    m_music.Volume = (m_eType == Type.FadeIn ? Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value : Global.Consts.Audio.Volume.DefaultMusic - Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value).ToFloat();
                }
                else
                {
                    // Without music, the music phase jumps to its maximum, so IsDone then depends
                    // on the visuals alone.
                    m_musicPhase.Value = Phase.MAX;
                }

                // Fade visuals
                m_visualPhase.Increment(fDeltaTime, m_fVisualFadeTime);
            }
            // Start timer
            else
            {
                // During the offset only the longer fade moves. Its music phase advances even
                // without a source, but the volume is set only when a source exists.
                if (m_bFadeMusicSlower == true)
                {
                    // Update music phase
                    m_musicPhase.Increment(fDeltaTime, m_fMusicFadeTime);

                    // Fade music
                    if (m_music != null)
                    {
                        m_music.Volume = (m_eType == Type.FadeIn ? Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value : Global.Consts.Audio.Volume.DefaultMusic - Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value).ToFloat();
                    }
                }
                else
                {
                    // Update visuals phase
                    m_visualPhase.Increment(fDeltaTime, m_fVisualFadeTime);
                }
            }

            // Update visuals
            UpdateVisuals();
        }
    }
}
