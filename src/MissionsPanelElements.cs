/*
 * Holds two texture arrays for the missions panel, both set up at 0.66667f.
 */
using UnityEngine;

public class MissionsPanelElements : MonoBehaviour
{
	[SerializeField] public FastTexture[] m_texMissionsPanelPics;
	[SerializeField] public FastTexture[] m_texMissionProgressPics;
}
