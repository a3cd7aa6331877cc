// Stand-in for the Unity engine API (UnityEngine.Screen, SleepTimeout, ScreenOrientation): the screen's size and settings, held in memory.
namespace UnityEngine
{
	/// <summary> Screen size (800x480 unless the player sets another) and the settings the scripts write. </summary>
	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation = ScreenOrientation.AutoRotation;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation
	{
		AutoRotation = 5
	}
}
