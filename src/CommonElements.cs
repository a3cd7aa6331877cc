/*
 * Holds the textures and font assets that several panels share, assigned in the Unity inspector,
 * plus three AngelFont objects that start as null. ElementsManager.SetupTextures(CommonElements)
 * prepares the textures and builds the fonts on its first call, reading each font's TextAsset
 * together with its FastTexture. The fonts are then read through the FontResources, FontMain and
 * FontSmall properties.
 */
using UnityEngine;

public class CommonElements : MonoBehaviour 
{
	[SerializeField] public FastTexture m_texPanelBackground;
	[SerializeField] public FastTexture m_texTitleBackground;
	[SerializeField] public FastTexture m_texContextHelp;
	[SerializeField] public FastTexture m_texBtnX;
	[SerializeField] public FastTexture m_texBtnPlay;
	[SerializeField] public FastTexture m_texBtnPlayDisabled;
	[SerializeField] public FastTexture[] m_texBtnEmpty;
	[SerializeField] public FastTexture[] m_texBtnEmptyDisabled;
	[SerializeField] public FastTexture[] m_texCurrency;
	[SerializeField] public FastTexture m_texBtnGreat;
	[SerializeField] public FastTexture m_texBtnDifficulty;
	[SerializeField] public FastTexture m_texBtnFight;
	[SerializeField] public FastTexture m_texBtnGiveUp;
	[SerializeField] public FastTexture m_texBtnNext;
	[SerializeField] public FastTexture m_texBtnSurrender;
	
	[SerializeField] public FastTexture m_texBtnFacebookLogin;
	[SerializeField] public FastTexture m_texBtnTwitterLogin;
	
	
	[SerializeField] public FastTexture m_texEndInVictory;
	[SerializeField] public FastTexture m_texEndInDefeat;
	[SerializeField] public FastTexture m_texVerticalScrollBar;
	[SerializeField] public FastTexture m_texVerticalScrollBarThumb;
	[SerializeField] public FastTexture m_texRadialMenuItemIcon;
	[SerializeField] public FastTexture m_texPriceTag;
	[SerializeField] public FastTexture m_texWhiteLine;

    /// <summary>
    /// Each TextAsset is loaded against the FastTexture beside it. The RU, EU and Currency pairs
    /// are merged into the main or small font through LoadWithOffset, which also receives the base
    /// texture.
    /// </summary>
    [SerializeField] public FastTexture m_texFontResources;
    [SerializeField] public TextAsset m_fontResourcesAsset;
    protected AngelFont m_fontResources = null;

    [SerializeField] public FastTexture m_texFontMain;
    [SerializeField] public TextAsset m_fontMainAsset;

    [SerializeField] public FastTexture m_texFontMainRU;
    [SerializeField] public TextAsset m_fontMainAssetRU;

    [SerializeField] public FastTexture m_texFontMainEU;
    [SerializeField] public TextAsset m_fontMainAssetEU;

    [SerializeField] public FastTexture m_texFontMainCurrency;
    [SerializeField] public TextAsset m_fontMainAssetCurrency;
    /// <summary>
    /// Stays null until SetupTextures builds it, and that null check is what stops the font from
    /// being rebuilt on later calls.
    /// </summary>
    protected AngelFont m_fontMain = null;

    [SerializeField] public FastTexture m_texFontSmall;
    [SerializeField] public TextAsset m_fontSmallAsset;

    [SerializeField] public FastTexture m_texFontSmallRU;
    [SerializeField] public TextAsset m_fontSmallAssetRU;

    [SerializeField] public FastTexture m_texFontSmallEU;
    [SerializeField] public TextAsset m_fontSmallAssetEU;

    [SerializeField] public FastTexture m_texFontSmallCurrency;
    [SerializeField] public TextAsset m_fontSmallAssetCurrency;
    protected AngelFont m_fontSmall = null;


    /// <summary>
    /// Plain accessors over the font fields. Assigning null through a setter makes the next
    /// SetupTextures call build that font again.
    /// </summary>
    public AngelFont FontResources
    {
        get
        {
            return m_fontResources;
        }
        set
        {
            m_fontResources = value;
        }
    }
    public AngelFont FontMain
    {
        get
        {
            return m_fontMain;
        }
        set
        {
            m_fontMain = value;
        }
    }
    public AngelFont FontSmall
    {
        get
        {
            return m_fontSmall;
        }
        set
        {
            m_fontSmall = value;
        }
    }
}
