/*
 * Time-limited percent discount on one marketplace item, priced in diamonds or gold. Each price
 * method discounts only prices in the offer's own currency and returns the other unchanged;
 * IsShown is the only state settable after construction.
 */
using System;


public class ShopOffer
{    
    public ShopOffer(Int32 nDiscount, DateTime validUntil, EMarketplaceItem eOfferItem, EShopOfferCurrency eCurrency)
    {
        PercentDiscount = nDiscount;
        TimeValidUntil = validUntil;
        MarketplaceItem = eOfferItem;
        Currency = eCurrency;
    }

    public int PercentDiscount
    {
        get;
        private set;
    }

    public DateTime TimeValidUntil
    {
        get;        
        private set;
    }

    public EMarketplaceItem MarketplaceItem
    {
        get;
        private set;
    }

    public EShopOfferCurrency Currency
    {
        get;
        private set;
    }

    public bool IsShown
    {
        get;
        set;
    }

    public ECurrencyPic GetCurrencyPic()
    {
        // Any currency other than Diamonds shows the gold picture.
        return Currency == EShopOfferCurrency.Diamonds ? ECurrencyPic.DiamondEnabled : ECurrencyPic.GoldEnabled;
    }

    public int GetDiscountedGoldPrice(int nPrice)
    {
        if(Currency == EShopOfferCurrency.Diamonds)
        {
            return nPrice;
        }
        else
        {
            // 25 percent gives multiplier 0.75, so 100 becomes 75; the rounded result is floored
            // at 1, so even a full discount leaves a price of 1.
            FixedPoint fPercent = (FixedPoint)(1.0f - PercentDiscount / 100.0f);

            return Math.Max(MathFixed.RoundToInt((FixedPoint)nPrice * fPercent), 1);
        }
    }

    public int GetDiscountedDiamondsPrice(int nPrice)
    {
        if(Currency == EShopOfferCurrency.Diamonds)
        {
            FixedPoint fPercent = (FixedPoint)(1.0f - PercentDiscount / 100.0f);
            return Math.Max(MathFixed.RoundToInt((FixedPoint)nPrice * fPercent), 1);
        }
        else
        {            
            return nPrice;
        }
    }
}
