/*
 * Holds timed discount offers on marketplace items, at most one per item when added through Add.
 * Cleanup drops expired offers and runs before every Add and every generation.
 * GenerateNewRandomOffer rolls whether to create an offer, then its currency, discount, expiry and
 * item, and passes it to Add. ShopInput marks offers as shown as items are browsed, and
 * FindFirstNewShopOffer returns the first unshown one for a side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopOffers
{
	protected List<ShopOffer> m_shopOffersList = new List<ShopOffer>();

	public List<ShopOffer> List => m_shopOffersList;

	public ShopOffers()
	{
	}

	public void MarkAsShown(EMarketplaceItem eItemShown)
	{
		foreach (var offer in m_shopOffersList)
		{
			if (offer.MarketplaceItem == eItemShown)
			{
				offer.IsShown = true;
			}
		}
	}

	public ShopOffer GetShopOffer(EMarketplaceItem eItem)
	{
		foreach (var offer in m_shopOffersList)
		{
			if (offer.MarketplaceItem == eItem)
			{
				return offer;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the earliest offer in list order for that side that has not been shown, or null.
	/// </summary>
	public ShopOffer FindFirstNewShopOffer(ESide eSide)
	{
		foreach (var offer in m_shopOffersList)
		{
			ESide eItemSide = Marketplace.GetMarketplaceItemSide(offer.MarketplaceItem);
			if (eItemSide == eSide && offer.IsShown == false)
			{
				return offer;
			}
		}

		return null;
	}

	public void Add(ShopOffer newShopOffer)
	{
		Cleanup();
		// An existing offer for the same item is kept and the new one is dropped.
		if (GetShopOffer(newShopOffer.MarketplaceItem) != null)
		{
			return;
		}

		m_shopOffersList.Add(newShopOffer);
	}

	protected EMarketplaceItem GetRandomMarketplaceItem(ItemDataManager itemDataManager, ESide eSide)
	{
		EMarketplaceItem eMarketItem = EMarketplaceItem.Unknown;

		List<EMarketplaceItem> itemsToChooseFrom = new List<EMarketplaceItem>();

		const int upgradesNumToAvoid = 20;
		foreach (var itemData in itemDataManager.ItemsData)
		{
			ESide eItemSide = Marketplace.GetMarketplaceItemSide(itemData.MarketItem);

			// Only upgradable items of the requested side are candidates, and only while their
			// total upgrades stay below 20.
			if (eItemSide != eSide || itemData as UpgradableItemData == null)
			{
				continue;
			}

			UpgradableItemData upgradabelItemData = itemData as UpgradableItemData;

			int nTotalUpgradesCount = upgradabelItemData.GetTotalUpgradesCount();

			if (nTotalUpgradesCount < upgradesNumToAvoid)
			{
				itemsToChooseFrom.Add(itemData.MarketItem);
			}
		}

		if (itemsToChooseFrom.Count > 1)
		{
			int nNum = Mathf.RoundToInt((itemsToChooseFrom.Count - 1) * UnityEngine.Random.value);
			eMarketItem = itemsToChooseFrom[nNum];
		}

		return eMarketItem;
	}

	public void GenerateNewRandomOffer(ItemDataManager itemDataManager, ESide eSide, FixedPoint fProbability)
	{
		Cleanup();

		// fProbability is the chance of generating an offer at all: 1 always passes, 0 passes only
		// on a roll of exactly 0.
		if ((FixedPoint)UnityEngine.Random.value > fProbability)
		{
			return;
		}

		FixedPoint fRandomNum = (FixedPoint)UnityEngine.Random.value;
		EShopOfferCurrency eCurrency = EShopOfferCurrency.Diamonds;

		int nPercentFrom = 10;
		int nPercentTo = 50;
		int nPercentAdjustTo = 10;

		// Currency bands: rolls up to 0.35 give All (10–40%, steps of 10), up to 0.60 give Gold
		// (10–50%, steps of 5), and the rest give Diamonds (10–50%, steps of 10).
		if (fRandomNum <= (FixedPoint)0.35f)
		{
			eCurrency = EShopOfferCurrency.All;

			nPercentFrom = 10;
			nPercentTo = 40;
			nPercentAdjustTo = 10;
		}
		else if (fRandomNum <= (FixedPoint)0.60f)
		{
			eCurrency = EShopOfferCurrency.Gold;

			nPercentFrom = 10;
			nPercentTo = 50;
			nPercentAdjustTo = 5;
		}

		// range·sqrt(r) favours larger discounts, rounded down to the step. Example for Gold with
		// r = 0.25: sqrt(0.25·1600) = 20, 20/5 = 4, 4·5 = 20, giving 10 + 20 = 30% off.
		int nOffPercent = nPercentFrom + Mathf.FloorToInt(Mathf.Sqrt(UnityEngine.Random.value * Mathf.Pow(nPercentTo - nPercentFrom, 2)) / nPercentAdjustTo) * nPercentAdjustTo;
		// The offer stays valid for 60 to 180 minutes of local time from now.
		DateTime timeForShowingOffer = DateTime.Now + TimeSpan.FromMinutes(60 + UnityEngine.Random.value * 120);
		EMarketplaceItem eMarketplaceItem = GetRandomMarketplaceItem(itemDataManager, eSide);
		if (eMarketplaceItem == EMarketplaceItem.Unknown)
		{
			return;
		}

		ShopOffer newOffer = new ShopOffer(
			nOffPercent,
			timeForShowingOffer,
			eMarketplaceItem,
			eCurrency);

		Add(newOffer);
	}

	public void Cleanup()
	{
		m_shopOffersList.RemoveAll(shopOffer => shopOffer.TimeValidUntil < DateTime.Now);
	}
}
