/*
 * Plays short clips through a fixed pool of AudioSources added to one GameObject, so clips can
 * overlap up to the size of the pool.
 */
using UnityEngine;

public class FrequentSoundsManager
{
    // Attributes //
    protected AudioSource[] m_audioSourceArray;
    protected FixedPoint m_fMasterVolume = 1f;


    // Properties //
    public FrequentSoundsManager(GameObject gameObject, int nAudioSources)
    {
        m_audioSourceArray = new AudioSource[nAudioSources];

        for (int i = 0; i < nAudioSources; ++i)
        {
            AudioSource newSource = gameObject.AddComponent<AudioSource>();
            m_audioSourceArray[i] = newSource;
        }
    }


    public FixedPoint MasterVolume
    {
        get { return m_fMasterVolume; }
        set { m_fMasterVolume = value; }
    }


    // Methods //
    public void Play(AudioClip audioClip, FixedPoint fVolume)
    {
        // Takes the first idle source, and the clip is dropped when every source is playing.
        // Volume is scaled by the master volume and a random factor from 0.8 to 1, then clamped to
        // the range 0 to 1.
        foreach (AudioSource audioSource in m_audioSourceArray)
        {
            if (audioSource.isPlaying == false)
            {
                FixedPoint fRealVolume = MathFixed.Clamp(fVolume * m_fMasterVolume * Random.Range(0.8f, 1f), 0f, 1f);

                audioSource.clip = audioClip;
                audioSource.volume = fRealVolume.ToFloat();
                audioSource.Play();
                break;
            }
        }
    }
}
