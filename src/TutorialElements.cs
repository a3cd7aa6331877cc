/*
 * Holds tutorial textures and highlights. ElementsManager sets up every FastTexture here and
 * leaves the Texture2D highlight array as it was assigned.
 */
using UnityEngine;

public class TutorialElements : MonoBehaviour 
{
	[SerializeField] public FastTexture m_texHandFloating;
	[SerializeField] public FastTexture m_texHandTouching;
	[SerializeField] public FastTexture[] m_texNarrators;
	[SerializeField] public FastTexture[] m_texTextBoxes; 
	[SerializeField] public FastTexture m_texOrderArrow;
	[SerializeField] public FastTexture m_texSkip;
	[SerializeField] public FastTexture m_texFastFwd;
	[SerializeField] public Texture2D[] m_tex2DTutorialHighlights; 
}
