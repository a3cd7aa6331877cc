/*
 * Holds the achievements screen's textures, assigned in the Unity inspector and prepared by
 * ElementsManager.SetupTextures.
 */
using UnityEngine;

public class AchievementsElements : MonoBehaviour 
{
	[SerializeField] public FastTexture[] m_texGroups;
	[SerializeField] public FastTexture   m_texEmpty;
	[SerializeField] public FastTexture   m_texProgress;
	[SerializeField] public FastTexture   m_texFlag;
}
