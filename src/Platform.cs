using UnityEngine;

/// <summary>
/// The platform the game runs on, read from Application.platform each time it is asked. Metro and
/// WP8 are matched by name, as the engine names several Metro players.
/// </summary>
public static class Platform
{
	public static bool IsUnityEditor { get { return Application.isEditor; } }
	public static bool IsUnityAndroid { get { return Application.platform == RuntimePlatform.Android; } }
	public static bool IsUnityIPhone { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }
	public static bool IsUnityMetro { get { return Application.platform.ToString().StartsWith( "Metro" ); } }
	public static bool IsUnityWebPlayer { get { return Application.platform == RuntimePlatform.WindowsWebPlayer; } }
	public static bool IsUnityWP8 { get { return Application.platform.ToString() == "WP8Player"; } }
}
