// Stand-in for the Unity engine API (UnityEngine.Mathf): float math helpers, computed for real.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public static int RoundToInt( float f )
		{
			return (int)Math.Round( f );
		}
	}
}
