/*
 * Shows a row of page-indicator dots for the shop, one per item in the current marketplace
 * category, highlights the selected one and maps taps on the row to a dot index. Setting
 * MarketplaceItemCategory destroys the old dots, builds new ones and lays them out around
 * CenterPos. The constructor does this for the combined buildings-and-warriors category. Dot
 * layout and the tap mapping both use the same spacing constant scaled by Stage.FixNoStretch, so
 * they stay in step.
 */
using System.Collections.Generic;

public class ShopNavigation
{
    /// <summary>
    /// One dot sprite that swaps between a normal and a selected texture.
    /// </summary>
    private class Dot
    {
        public Dot(World world, FastTexture texIconNormal, FastTexture texIconSelected, int nDepth)
        {
            m_world = world;
            m_texIconNormal = texIconNormal;
            m_texIconSelected = texIconSelected;

            m_spriteIcon = world.Sprites.Create();
            m_spriteIcon.Depth = nDepth;

            Selected = false;
        }

        public FixedVector2 CenterPos { get { return m_spriteIcon.CenterPos; } set { m_spriteIcon.CenterPos = value; } }
        public bool Selected
        {
            get { return m_bSelected; }
            set
            {
                m_bSelected = value;
                m_spriteIcon.Texture = m_bSelected ? m_texIconSelected : m_texIconNormal;
                // Resized on every swap because the two textures may differ in size.
                m_spriteIcon.ResizeToTextureFixNoStretch();
            }
        }

        public void Destroy()
        {
            m_world.Sprites.Destroy(m_spriteIcon);
        }

        private readonly World m_world;
        private readonly FastTexture m_texIconNormal;
        private readonly FastTexture m_texIconSelected;
        private readonly Sprite2D m_spriteIcon;

        private bool m_bSelected;
    }

    public ShopNavigation(World world, FastTexture[] texShopTextures, int nDepth)
    {
        m_world = world;
        m_texShopTextures = texShopTextures;
        m_nDepth = nDepth;

        MarketplaceItemCategory = EMarketplaceItemCategory.BuildingsAndWarriors;
    }

    public FixedVector2 CenterPos
    {
        get { return m_vCenterPos; }
        set
        {
            m_vCenterPos = value;
            UpdateDotPositions();
        }
    }
    public int SelectedItem
    {
        get { return m_nSelectedItem; }
        set
        {
            // Any value is stored; if no index matches, as with the initial -1, no dot is
            // highlighted.
            m_nSelectedItem = value;
            for (int i = 0; i < m_dots.Count; i++)
            {
                m_dots[i].Selected = (i == m_nSelectedItem);
            }
        }
    }
    public int TappedItemIndex { get { return m_nTappedItemIndex; } }

    public EMarketplaceItemCategory MarketplaceItemCategory
    {
        get { return m_eMarketplaceItemCategory; }
        set
        {
            m_eMarketplaceItemCategory = value;
            // New dots start unselected, so the highlight is lost until SelectedItem is set again,
            // even though m_nSelectedItem keeps its old value.
            DestroyDots();
            AddDotsForItemCategory(value);
            UpdateDotPositions();
        }
    }

    public bool IsCloseToDots(FixedVector2 vTap)
    {
        FixedPoint fDotWidth = Global.Consts.Shop.NavigationDotSpacing * Stage.FixNoStretch;
        FixedPoint fHalfWidth = m_dots.Count * 0.5f * fDotWidth;
        FixedPoint fHalfHeight = 0.5f * fDotWidth;
        FixedPoint fX = vTap.x - m_vCenterPos.x;
        FixedPoint fY = vTap.y - m_vCenterPos.y;
        // The hit box spans the whole row, Count dot widths wide and one dot width tall, centred
        // on CenterPos.
        bool bIsWithin = (MathFixed.Abs(fX) <= fHalfWidth && MathFixed.Abs(fY) <= fHalfHeight);

        if (bIsWithin)
        {
            // Integer Count / 2 plus the even-count half-step turns the tap offset into a dot
            // index. With 4 dots and fX = 0.6 dot widths, 0.6 + 2 - 0.5 = 2.1 rounds to 2, the dot
            // centred at 0.5 widths. With 3 dots, fX = -0.9 gives 0.1, so index 0.
            FixedPoint fPosFromEdge = fX / fDotWidth + m_dots.Count / 2;
            if (m_dots.Count % 2 == 0)
            {
                fPosFromEdge -= 0.5f;
            }
            FixedPoint fClampedPosFromEdge = MathFixed.Clamp(
                MathFixed.RoundToInt(fPosFromEdge),
                0,
                m_dots.Count - 1);
            // Left unchanged when the tap misses, so it keeps the last hit or -1.
            m_nTappedItemIndex = MathFixed.RoundToInt(fClampedPosFromEdge);
        }

        return bIsWithin;
    }

    public void DestroyDots()
    {
        for (int i = 0; i < m_dots.Count; i++)
        {
            m_dots[i].Destroy();
        }
        m_dots.Clear();
    }

    private void AddDotsForItemCategory(EMarketplaceItemCategory eMarketplaceItemCategory)
    {
        switch (eMarketplaceItemCategory)
        {
        case EMarketplaceItemCategory.Spells:
            AddDots(m_world, MarketplaceItems.SpellsCount, m_texShopTextures[10], m_texShopTextures[13], m_nDepth);
            break;

        case EMarketplaceItemCategory.Warriors:
            AddDots(m_world, MarketplaceItems.WarriorsAllCount, m_texShopTextures[11], m_texShopTextures[14], m_nDepth);
            break;

        case EMarketplaceItemCategory.Buildings:
            AddDots(m_world, MarketplaceItems.BuildingsCount, m_texShopTextures[12], m_texShopTextures[15], m_nDepth);
            break;

        // The three groups are appended in this order into one list, so indices run through
        // buildings, then regular warriors, then ghost warriors.
        case EMarketplaceItemCategory.BuildingsAndWarriors:
            AddDots(m_world, MarketplaceItems.BuildingsCount, m_texShopTextures[10], m_texShopTextures[13], m_nDepth);
            AddDots(m_world, MarketplaceItems.WarriorsRegularCount, m_texShopTextures[11], m_texShopTextures[14], m_nDepth);
            AddDots(m_world, MarketplaceItems.WarriorsGhostCount, m_texShopTextures[12], m_texShopTextures[15], m_nDepth);
            break;
        }
    }

    private void AddDots(World world, int nCount, FastTexture texIconNormal, FastTexture texIconSelected, int nDepth)
    {
        for (int i = 0; i < nCount; i++)
        {
            m_dots.Add(new Dot(world, texIconNormal, texIconSelected, nDepth));
        }
    }

    private void UpdateDotPositions()
    {
        FixedPoint fDotSpacing = Global.Consts.Shop.NavigationDotSpacing;

        for (int i = 0; i < m_dots.Count; i++)
        {
            // Dots are spaced symmetrically about the centre: 4 dots sit at -1.5, -0.5, 0.5 and
            // 1.5 spacings.
            FixedVector2 vDotPos = new FixedVector2(
                fDotSpacing * (i - (m_dots.Count - 1) * 0.5f) * Stage.FixNoStretch,
                0 * Stage.FixNoStretch);
			
            m_dots[i].CenterPos = m_vCenterPos + vDotPos;
        }
    }

    private readonly World m_world;
    private readonly FastTexture[] m_texShopTextures;
    private readonly int m_nDepth;

    private readonly List<Dot> m_dots = new List<Dot>();
    private FixedVector2 m_vCenterPos;
    private EMarketplaceItemCategory m_eMarketplaceItemCategory;
    private int m_nSelectedItem = -1;
    private int m_nTappedItemIndex = -1;
}
