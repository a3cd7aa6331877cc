/*
 * Plays the level's day-phase music with two AudioSources that swap roles to crossfade at each
 * phase boundary, plus a separate source for pause music. PreloadGameplayMusic or
 * UpdateAfterTimeChange seeks the main player into the current phase's clip, and Update, called
 * each frame, starts the next clip on the other player near the phase end and fades the old one
 * out. OnPauseGameplay and OnResumeGameplay pause and resume both players and switch the pause
 * music on or off. ForcePlayPauseMusic and Stop make those calls return early.
 */
using UnityEngine;

public class GameplayMusic {
    // Fields
    //
    // Level Timeline Music
    private AudioSource m_mainMusicPlayer;
    /// <summary>
    /// Holds the outgoing clip during a crossfade; Update swaps it with m_mainMusicPlayer, so
    /// either component can take either role.
    /// </summary>
    private AudioSource m_fadingMusicPlayer;

    // Pause Music
    private readonly AudioSource m_pauseMusicPlayer;
    private readonly AudioClip m_musicClipMorning;
    private readonly AudioClip m_musicClipDay;
    private readonly AudioClip m_musicClipEvening;
    private readonly AudioClip m_musicClipNight;
    private readonly AudioClip m_musicClipPause;
    private readonly Battle m_battle;

    /// <summary>
    /// These flags record what OnPauseGameplay paused, so that OnResumeGameplay restarts only those
    /// players.
    /// </summary>
    private bool m_bMainMusicPaused;
    private bool m_bFadingMusicPaused;

    /// <summary>
    /// Set once by Stop and never cleared here, so after it every method that checks it stays a
    /// no-op.
    /// </summary>
    private bool m_bStop;

    private bool m_bForcePlayPauseMusic;

    // Global Music
    private bool m_bAllowCrossFadingMusic = true;

    // c-tors
    //
    public GameplayMusic(Battle battle, GameObject gameObject, AudioSource pauseMusicPlayer, AudioClip musicMorning, AudioClip musicDay, AudioClip musicEvening, AudioClip musicNight, AudioClip musicPause) {
        m_battle = battle;
        m_musicClipMorning = musicMorning;
        m_musicClipDay = musicDay;
        m_musicClipEvening = musicEvening;
        m_musicClipNight = musicNight;
        m_musicClipPause = musicPause;

        m_fadingMusicPlayer = gameObject.AddComponent<AudioSource>();
        m_mainMusicPlayer = gameObject.AddComponent<AudioSource>();
        m_pauseMusicPlayer = pauseMusicPlayer;
    }

    // Properties
    //
    public bool ForcePlayPauseMusic {
        get { return m_bForcePlayPauseMusic; }
        set {
            // Acting only on a change keeps repeated assignments from restarting or stopping the
            // pause track.
            if(m_bForcePlayPauseMusic != value) {
                m_bForcePlayPauseMusic = value;

                if(m_bForcePlayPauseMusic) {
                    PlayPauseMusic();
                } else {
                    StopPauseMusic();
                }
            }
        }
    }

    // Methods
    //
    protected void PlayPauseMusic() {
        // Skipping when already playing keeps a repeated pause from restarting the track from the
        // start.
        if(!m_pauseMusicPlayer.isPlaying) {
            m_pauseMusicPlayer.clip = m_musicClipPause;
            var volume = (m_battle.Game.SharedState.MasterMusicVolume * (m_battle.IsTutorialEnabled() ? 
                Global.Consts.Audio.Volume.DefaultTutorialMusic : 
                Global.Consts.Audio.Volume.DefaultPauseMusic)).ToFloat();
            m_pauseMusicPlayer.volume = volume;
            m_pauseMusicPlayer.Play();
        }
    }

    protected void StopPauseMusic() {
        m_pauseMusicPlayer.Stop();
        m_pauseMusicPlayer.clip = null;
    }

    protected AudioClip GetClip(EDayTime eDayTime) {

        switch(eDayTime) {
        case EDayTime.Morning:
            return m_musicClipMorning;
        case EDayTime.Noon:
            return m_musicClipDay;
        case EDayTime.Evening:
            return m_musicClipEvening;
        case EDayTime.Night:
            return m_musicClipNight;
        }

        // Other enum values give no clip, so the player stays silent.
        return null;
    }

    public void PreloadGameplayMusic(EDayTime eDayTime, FixedPoint fDayTimePhase) {
        if(ForcePlayPauseMusic || m_bStop) {
            return;
        }

        // Set properties of current time
        var time = new BattleTime();
        time.CurrentDayTime = eDayTime;
        time.DayTimePhase.Value = fDayTimePhase;
        // Setup Main Music Player
        m_mainMusicPlayer.clip = GetClip(time.CurrentDayTime);
        // Seeks to the overlap lead-in plus the elapsed part of the phase; with overlap 5 s, phase
        // 0.5 and duration 60 s, playback starts at 35 s.
        m_mainMusicPlayer.time =
            (Global.Consts.Audio.GameplayMusicOverlapDuration + time.DayTimePhase.Value * Global.Consts.Battle.Time.DayTimeDuration).ToFloat();
        // Starts silent because it is paused at once; OnResumeGameplay restores the master volume.
        m_mainMusicPlayer.volume = 0;

        m_mainMusicPlayer.Play();
        m_bMainMusicPaused = false;

        // requires Play to get properly paused
        OnPauseGameplay();
    }

    public void OnResumeGameplay() {
        if(ForcePlayPauseMusic || m_bStop) {
            return;
        }
        // Main
        if(m_bMainMusicPaused) {
            // Needed because PreloadGameplayMusic left the volume at 0.
            m_mainMusicPlayer.volume = m_battle.Game.SharedState.MasterMusicVolume.ToFloat();
            m_mainMusicPlayer.Play();
            m_bMainMusicPaused = false;
        }

        // Fading
        if(m_bFadingMusicPaused) {
            m_fadingMusicPlayer.Play();
            m_bFadingMusicPaused = false;
        }

        // Pause
        StopPauseMusic();
    }

    public void Stop() {

        if(m_bStop) {
            return;
        }
        m_bStop = true;

        m_pauseMusicPlayer.Stop();
        m_mainMusicPlayer.Stop();
        m_fadingMusicPlayer.Stop();

        m_bMainMusicPaused = false;
        m_bFadingMusicPaused = false;
    }

    public void OnPauseGameplay() {
        if(ForcePlayPauseMusic || m_bStop) {
            return;
        }

        // Main
        if(!m_bMainMusicPaused) {
            m_mainMusicPlayer.Pause();
            m_bMainMusicPaused = true;
        }

        // Fading
        if(!m_bFadingMusicPaused) {
            m_fadingMusicPlayer.Pause();
            m_bFadingMusicPaused = true;
        }

        // Pause
        PlayPauseMusic();
    }

    public void UpdateAfterTimeChange(EDayTime eDayTime, FixedPoint fDayTimePhase) {
        if(ForcePlayPauseMusic || m_bStop) {
            return;
        }

        // Set properties of current time
        var time = new BattleTime();
        time.CurrentDayTime = eDayTime;
        time.DayTimePhase.Value = fDayTimePhase;

        // Main Music Player
        m_fadingMusicPlayer.Stop();
        m_mainMusicPlayer.clip = GetClip(time.CurrentDayTime);
        m_mainMusicPlayer.time =
            (Global.Consts.Audio.GameplayMusicOverlapDuration + time.DayTimePhase.Value * Global.Consts.Battle.Time.DayTimeDuration).ToFloat();
        m_mainMusicPlayer.Play();
        m_mainMusicPlayer.volume = m_battle.Game.SharedState.MasterMusicVolume.ToFloat();

        // Allows Cross Fading
        m_bAllowCrossFadingMusic = true;
    }

    public void Update(BattleTime battleTime) {
        // While paused, the crossfade must not advance or swap players.
        if(ForcePlayPauseMusic || m_bStop || m_bMainMusicPaused) {
            return;
        }

        // Set properties of current time
        var time = new BattleTime();
        time.CurrentDayTime = battleTime.CurrentDayTime;
        time.DayTimePhase.Value = battleTime.DayTimePhase.Value;

        // Seconds left in the phase; with phase 0.9 and duration 60 s, delta is 6 s.
        var delta = ((FixedPoint)1.0f - time.DayTimePhase.Value) * Global.Consts.Battle.Time.DayTimeDuration;

        // Music has to start get faded soon
        if(delta <= Global.Consts.Audio.GameplayMusicOverlapDuration) {
            // Enables Cross Fading and Prepare for fading out
            if(m_bAllowCrossFadingMusic) {
                // The playing track becomes the fading one, and the idle player becomes main for
                // the next phase.
                var t = m_fadingMusicPlayer;
                m_fadingMusicPlayer = m_mainMusicPlayer;
                m_mainMusicPlayer = t;

                // Preload music
                var nextDayTime = time.NextDayTime();
                m_mainMusicPlayer.clip = GetClip(nextDayTime);

                // The next clip is offset so that it reaches the overlap mark as the phase ends;
                // if delta equals the overlap, it starts at 0.
                m_mainMusicPlayer.time = (Global.Consts.Audio.GameplayMusicOverlapDuration - delta).ToFloat();
                m_mainMusicPlayer.Play();
                m_mainMusicPlayer.volume = m_battle.Game.SharedState.MasterMusicVolume.ToFloat();

                m_bAllowCrossFadingMusic = false;
            }

            // Adjust Volume
            if(m_fadingMusicPlayer.isPlaying) {
                // Goes linearly from 1 at the start of the window to 0 at the boundary; with delta
                // 2.5 s of 5 s, the volume is half the master volume.
                var scale = delta / Global.Consts.Audio.GameplayMusicOverlapDuration;
                m_fadingMusicPlayer.volume = (m_battle.Game.SharedState.MasterMusicVolume * scale).ToFloat();
            }
        } else {
            // Ends any leftover fade once the window has passed.
            if(m_fadingMusicPlayer.isPlaying) {
                m_fadingMusicPlayer.Stop();
            }

            m_bAllowCrossFadingMusic = true;
        }
    }

    public void PlayAudioClipAtFullVolume(AudioClip clip) {
        // Overrides any lowered volume, such as the 0 left by PreloadGameplayMusic, since
        // PlayOneShot is scaled by the source volume.
        m_mainMusicPlayer.volume = m_battle.Game.SharedState.MasterMusicVolume.ToFloat();
        m_mainMusicPlayer.PlayOneShot(clip);
    }
}
