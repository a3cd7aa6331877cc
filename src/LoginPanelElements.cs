/*
 * Holds the login panel's textures: login and connected states for Facebook and Twitter plus four
 * more pictures, all set up at 0.66667f by ElementsManager.
 */
using UnityEngine;

public class LoginPanelElements : MonoBehaviour 
{
	[SerializeField] public FastTexture m_texLoginFacebook;
	[SerializeField] public FastTexture m_texLoginTwitter;
	
	[SerializeField] public FastTexture m_texConnectedFacebook;
	[SerializeField] public FastTexture m_texConnectedTwitter;
	
	[SerializeField] public FastTexture m_texDiamond;
	[SerializeField] public FastTexture m_texShield;
	
	[SerializeField] public FastTexture m_texSmile;
	[SerializeField] public FastTexture m_texPic;
}
