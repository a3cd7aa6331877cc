/*
 * Holds marketplace textures. ElementsManager sets up the panel at 1f and everything else at
 * 0.66667f.
 */
using UnityEngine;

public class MarketplaceElements : MonoBehaviour 
{
	[SerializeField] public FastTexture m_texMarketplacePanel;
	[SerializeField] public FastTexture m_texMarketplaceItemLocked;
	[SerializeField] public FastTexture[] m_texAllMarketplaceItems;
	[SerializeField] public FastTexture[] m_texAllMarketplacePriceTags;
}
