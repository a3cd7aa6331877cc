/*
 * Holds sounds and textures used by several panels. ElementsManager sets up every texture here,
 * the purchase pictures at 1f with entry 3 rescaled afterwards, and it does not touch the three
 * AudioClips.
 */
using UnityEngine;

public class SharedPanelsElements : MonoBehaviour
{
	[SerializeField] public AudioClip m_sndUnlock;
	[SerializeField] public AudioClip m_sndUpgrade;
	[SerializeField] public AudioClip m_sndGoldReward;
	
	[SerializeField] public FastTexture[] m_texCurrencyBarPics;
	[SerializeField] public FastTexture[] m_texPowerupPics;
	[SerializeField] public FastTexture[] m_texPowerupsPanelPics;
	[SerializeField] public FastTexture[] m_texBattleResourcesPics;
	[SerializeField] public FastTexture[] m_texPurchasePanelPics;
	[SerializeField] public FastTexture m_texSpecialOfferTimerBox;
	[SerializeField] public FastTexture m_texGiftPic;
	
}
