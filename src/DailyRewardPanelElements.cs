/*
 * Holds the daily reward panel's textures: an array of day markers and one picture.
 */
using UnityEngine;

public class DailyRewardPanelElements : MonoBehaviour 
{
	[SerializeField] public FastTexture[] m_texDayMarkers;
	[SerializeField] public FastTexture   m_texRewardGirl;
}
