/*
 * Builds the hint bubble that points at the shop, or returns null when no hint applies. For an
 * Order player who has won more than one Order map, still has the first-time shop flag and owns no
 * upgrades, it shows a tap-on-shop text. Otherwise, the first new shop offer for the player's side
 * yields an offer text and sets ShowClickOnShopOffer.
 */
using System;

public class InviteToShopFactory
{
	public InviteToShopFactory()
	{
	}

	// Desc: true if player hasn't upgraded any item in the shop
	protected static bool	NoUpgradesInShop( SharedState shatedState )
	{
		// Returns false at the first item that has any upgrades; items that are not
		// UpgradableItemData are ignored, and an empty list gives true.
		foreach ( var itemData in shatedState.ItemManager.ItemsData )
		{
			UpgradableItemData upgradableItem = itemData as UpgradableItemData;
			if ( upgradableItem != null && upgradableItem.GetTotalUpgradesCount() != 0 )
			{
				return false;
			}
		}
		return true;
	}

	public static TapHereMessage CreateTapHereMessageIfNeeded( Stage stage, SharedState shatedState, 
										FastTexture texTapHere, AngelFont fontSmall, int nDepth )
	{
		TapHereMessage	tapHereMessage	= null;
		string			strMessage		= null;

		// The first-time tip takes priority; the offer branch runs only when any of these four
		// checks fails.
		if ( shatedState.Side == ESide.Order && shatedState.WonOrderMaps > 1 &&
			 shatedState.ShowClickOnShopFirstTime && NoUpgradesInShop( shatedState ) )
		{
			strMessage = shatedState.Texts.GetText( "TapOnShop" );
		}
		else
		{
			ShopOffer shopOffer = shatedState.ShopOffers.FindFirstNewShopOffer( shatedState.Side );
			if ( shopOffer != null )
			{
				// "{0}" in the text is replaced with the discount, and ShowClickOnShopOffer is set
				// as soon as an offer text is chosen.
				strMessage = shatedState.Texts.GetText( "NewShopOffer" ).Replace( "{0}", shopOffer.PercentDiscount.ToString() );
				shatedState.ShowClickOnShopOffer = true;
			}
		}

		if ( strMessage != null )
		{
			tapHereMessage = new TapHereMessage( stage, texTapHere, fontSmall, strMessage, nDepth );
			tapHereMessage.FlipBubbleVerticaly();
			tapHereMessage.ShowNextTo( new FixedVector2( 55 * Stage.FixNoStretch, 175 * Stage.FixNoStretch ) );
			tapHereMessage.UpdateBasic( 0 );
		}

		return tapHereMessage;
	}
}
