/*
 * Holds the shop's texture arrays, each set up by ElementsManager at 1f or 0.66667f.
 */
using UnityEngine;

public class ShopElements : MonoBehaviour
{
	[SerializeField] public FastTexture[] m_texShopTextures;
	[SerializeField] public FastTexture[] m_texSmallUpgradeIcons;
	[SerializeField] public FastTexture[] m_texBigUpgradeIcons;
    [SerializeField] public FastTexture[] m_texShopItemPics;
}
