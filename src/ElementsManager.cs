/*
 * Finds element components on scene objects by name and prepares the textures those components
 * hold. Each SetupTextures overload calls Setup with a scale of 1f or 0.66667f on single textures
 * and FastTexture.SetupFastTextures on arrays. The overload for CommonElements also builds the
 * three shared fonts, once each. Callers fetch a component with GetElements and then pass it to
 * the matching overload, so every serialized texture that an overload touches must be assigned, or
 * the call throws a NullReferenceException.
 */
using UnityEngine;

public class ElementsManager 
{
	/// <summary>
	/// Returns the T component of the active GameObject with exactly this name, or null when either
	/// lookup fails. GameObject.Find skips inactive objects, so a disabled panel also gives null.
	/// </summary>
	public static T GetElements<T>(string strGOname) where T : Component
	{
		GameObject GO = GameObject.Find(strGOname);
		
		if( GO == null )
			return null;
		
		T result = GO.GetComponent<T>();
		
		if( result == null )
			return null;
		
		return result;
	}

    /// <summary>
    /// For example, side Order with "Panel" searches for "OrderPanel". As with the single-argument
    /// overload, the result is null when no such object or component exists.
    /// </summary>
    public static T GetElements<T>(string strGOname, ESide side) where T : Component
    {
        // Unknown falls back to Order's object, whose name is the side name followed by strGOname.
        if (side == ESide.Unknown)
        {
            side = ESide.Order;
        }
        GameObject GO = GameObject.Find((side).ToString() + strGOname);
        if (GO == null)
            return null;

        T result = GO.GetComponent<T>();

        if (result == null)
            return null;

        return result;
    }
	
	/// <summary>
	/// The fonts are built only after all textures are set up, and each font only while its
	/// property is null. Repeated calls therefore run the texture setup again but keep the fonts
	/// that already exist.
	/// </summary>
	public static void SetupTextures(CommonElements elements)
	{
		elements.m_texPanelBackground.Setup(1f);
		elements.m_texTitleBackground.Setup(1f);
		elements.m_texContextHelp.Setup(1f);

		elements.m_texBtnX.Setup(0.66667f);
		elements.m_texBtnPlay.Setup(0.66667f);
		elements.m_texBtnPlayDisabled.Setup(0.66667f);

		FastTexture.SetupFastTextures(elements.m_texBtnEmpty, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texBtnEmptyDisabled, 0.66667f);

		FastTexture.SetupFastTextures(elements.m_texCurrency, 1f);

		elements.m_texBtnGreat.Setup(0.66667f);
		elements.m_texBtnDifficulty.Setup(0.66667f);
		elements.m_texBtnFight.Setup(0.66667f);
		elements.m_texBtnGiveUp.Setup(0.66667f);
		elements.m_texBtnNext.Setup(0.66667f);
		elements.m_texBtnSurrender.Setup(0.66667f);
		
		elements.m_texBtnFacebookLogin.Setup(0.66667f);
		elements.m_texBtnTwitterLogin.Setup(0.66667f);
		
		
		elements.m_texEndInVictory.Setup(1f);
		elements.m_texEndInDefeat.Setup(1f);
		elements.m_texVerticalScrollBar.Setup(0.66667f);
		elements.m_texVerticalScrollBarThumb.Setup(0.66667f);
		elements.m_texRadialMenuItemIcon.Setup(0.66667f);
		elements.m_texPriceTag.Setup(0.66667f);
		elements.m_texWhiteLine.Setup(0.66667f);

        elements.m_texFontResources.Setup(1f);
        elements.m_texFontMain.Setup(1f);
        elements.m_texFontMainRU.Setup(1f);
        elements.m_texFontMainEU.Setup(1f);
        elements.m_texFontMainCurrency.Setup(1f);
        elements.m_texFontSmall.Setup(1f);
        elements.m_texFontSmallRU.Setup(1f);
        elements.m_texFontSmallEU.Setup(1f);
        elements.m_texFontSmallCurrency.Setup(1f);

        if (elements.FontResources == null)
        {
            elements.FontResources = new AngelFont();
            elements.FontResources.Load(elements.m_fontResourcesAsset, elements.m_texFontResources);
        }

        if (elements.FontMain == null)
        {
            // The base asset is loaded first. The RU, EU and currency assets are then added in
            // that order with LoadWithOffset, each receiving the base texture alongside its own.
            elements.FontMain = new AngelFont();
            elements.FontMain.Load(elements.m_fontMainAsset, elements.m_texFontMain);
            elements.FontMain.LoadWithOffset(elements.m_fontMainAssetRU, elements.m_texFontMain, elements.m_texFontMainRU);
            elements.FontMain.LoadWithOffset(elements.m_fontMainAssetEU, elements.m_texFontMain, elements.m_texFontMainEU);
            elements.FontMain.LoadWithOffset(elements.m_fontMainAssetCurrency, elements.m_texFontMain, elements.m_texFontMainCurrency);
        }

        if (elements.FontSmall == null)
        {
            // Built the same way as the main font, from the small assets.
            elements.FontSmall = new AngelFont();
            elements.FontSmall.Load(elements.m_fontSmallAsset, elements.m_texFontSmall);
            elements.FontSmall.LoadWithOffset(elements.m_fontSmallAssetRU, elements.m_texFontSmall, elements.m_texFontSmallRU);
            elements.FontSmall.LoadWithOffset(elements.m_fontSmallAssetEU, elements.m_texFontSmall, elements.m_texFontSmallEU);
            elements.FontSmall.LoadWithOffset(elements.m_fontSmallAssetCurrency, elements.m_texFontSmall, elements.m_texFontSmallCurrency);
        }
	}
	
	public static void SetupTextures(LoginPanelElements elements)
	{
		elements.m_texConnectedFacebook.Setup(0.66667f);
		elements.m_texConnectedTwitter.Setup(0.66667f);
		elements.m_texDiamond.Setup(0.66667f);
		elements.m_texLoginFacebook.Setup(0.66667f);
		elements.m_texLoginTwitter.Setup(0.66667f);
		elements.m_texPic.Setup(0.66667f);
		elements.m_texShield.Setup(0.66667f);
		elements.m_texSmile.Setup(0.66667f);
	}
	
	public static void SetupTextures(DailyRewardPanelElements elements)
	{
		FastTexture.SetupFastTextures(elements.m_texDayMarkers, 0.66667f);
		elements.m_texRewardGirl.Setup(0.66667f);
	}
	
	public static void SetupTextures(AchievementsElements elements)
	{
		FastTexture.SetupFastTextures(elements.m_texGroups, 0.66667f);
		elements.m_texEmpty.Setup(0.66667f);
		elements.m_texProgress.Setup(0.66667f);
		elements.m_texFlag.Setup(0.66667f);
	}
	
	/// <summary>
	/// The big upgrade icons and the item pictures use scale 1f, and the other two arrays use
	/// 0.66667f.
	/// </summary>
	public static void SetupTextures(ShopElements elements)
	{
        FastTexture.SetupFastTextures(elements.m_texBigUpgradeIcons, 1f);
        FastTexture.SetupFastTextures(elements.m_texShopItemPics, 1f);
		FastTexture.SetupFastTextures(elements.m_texShopTextures, 0.66667f);
        // Runs after the array setup, so entry 9 gets SetSizeMult(0.8f) on top of the 0.66667f
        // pass. m_texShopTextures needs at least ten entries, or this line throws
        // IndexOutOfRangeException.
        elements.m_texShopTextures[9].SetSizeMult(0.8f);
		FastTexture.SetupFastTextures(elements.m_texSmallUpgradeIcons, 0.66667f);
	}
	
	public static void SetupTextures(MissionsPanelElements elements)
	{
		FastTexture.SetupFastTextures(elements.m_texMissionsPanelPics, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texMissionProgressPics, 0.66667f);
	}
	
	public static void SetupTextures(SharedPanelsElements elements)
	{
		FastTexture.SetupFastTextures(elements.m_texBattleResourcesPics, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texCurrencyBarPics, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texPowerupPics, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texPowerupsPanelPics, 0.66667f);
        FastTexture.SetupFastTextures(elements.m_texPurchasePanelPics, 1f);
        // Same pattern: after the 1f pass, entry 3 of the purchase pictures gets
        // SetSizeMult(0.66667f), so the array needs at least four entries.
        elements.m_texPurchasePanelPics[3].SetSizeMult(0.66667f);
		elements.m_texGiftPic.Setup(0.66667f);
        elements.m_texSpecialOfferTimerBox.Setup(1f);
	}
	
	public static void SetupTextures(MarketplaceElements elements)
	{
		FastTexture.SetupFastTextures(elements.m_texAllMarketplaceItems, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texAllMarketplacePriceTags, 0.66667f);
		elements.m_texMarketplaceItemLocked.Setup(0.66667f);
		
		// The panel background uses 1f, while the items, the price tags and the locked overlay use
		// 0.66667f.
		elements.m_texMarketplacePanel.Setup(1f);
	}
	
	/// <summary>
	/// The text boxes use 1f and everything else here uses 0.66667f. m_tex2DTutorialHighlights
	/// holds plain Texture2D and is not touched.
	/// </summary>
	public static void SetupTextures(TutorialElements elements)
	{
		FastTexture.SetupFastTextures(elements.m_texNarrators, 0.66667f);
		FastTexture.SetupFastTextures(elements.m_texTextBoxes, 1f);
		elements.m_texHandFloating.Setup(0.66667f);
		elements.m_texHandTouching.Setup(0.66667f);
		elements.m_texOrderArrow.Setup(0.66667f);
		elements.m_texSkip.Setup(0.66667f);
		elements.m_texFastFwd.Setup(0.66667f);
	}
}
