// Stand-in for the Unity engine API (AudioSource, AudioClip, Handheld): they hold what is set on them and play nothing.
namespace UnityEngine
{
	/// <summary> A sound; it has no samples here. </summary>
	public class AudioClip : Object
	{
	}

	/// <summary> Plays a clip: holds the clip, volume, loop flag and time, and whether it is playing. </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float time;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
			time = 0f;
		}

		/// Plays a clip over the current one without changing the source's clip or state.
		public void PlayOneShot( AudioClip clip, float fVolumeScale = 1f )
		{
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFill = 2
	}

	/// <summary> Device features of phones and tablets. </summary>
	public static class Handheld
	{
		/// Plays nothing and returns at once, as if the movie had been skipped.
		public static void PlayFullScreenMovie( string strPath, Color colBackground, FullScreenMovieControlMode eControlMode, FullScreenMovieScalingMode eScalingMode )
		{
		}
	}
}
