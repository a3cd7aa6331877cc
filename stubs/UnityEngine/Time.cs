// Stand-in for the Unity engine API (UnityEngine.Time): game time, advanced by the frame loop's fixed step.
namespace UnityEngine
{
	/// <summary> Frame times. All advance by FrameLoop.DeltaTime per frame, so runs are repeatable. </summary>
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float realtimeSinceStartup { get; private set; }

		internal static void Advance( float fStep )
		{
			deltaTime = fStep;
			time += fStep;
			timeSinceLevelLoad += fStep;
			realtimeSinceStartup += fStep;
		}
	}
}
