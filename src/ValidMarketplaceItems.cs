/*
 * Holds an editor-set list of marketplace items treated as valid here.
 */
using UnityEngine;

public class ValidMarketplaceItems : MonoBehaviour
{
	public EMarketplaceItem[] m_validItemsArray = null;
}
