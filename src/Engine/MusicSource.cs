/*
 * Wraps a Unity AudioSource so its volume can be read and set as a FixedPoint, converting to float
 * on write.
 */
namespace Engine
{
    using System.Reflection;

    #pragma warning disable 0169
    [Obfuscation (ApplyToMembers=false)]
    public class MusicSource
    {
        private UnityEngine.AudioSource m_audioSource;

        public UnityEngine.AudioSource AudioSource
        {
            get { return m_audioSource; }
            set { m_audioSource = value; }
        }
        /// <summary>
        /// AudioSource must be assigned before Volume is read or set.
        /// </summary>
        public FixedPoint Volume
        {
            get { return m_audioSource.volume; }
            set { m_audioSource.volume = value.ToFloat(); }
        }
    }
    #pragma warning restore 0169
}
