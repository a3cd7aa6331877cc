/*
 * Holds one shared format string that prints frames per second with two decimals.
 */
using UnityEngine;
	
public static class StaticClass
{
	public static string m_strFPSFormat = "FPS: {0:0.00}";
}
