/// <summary>
/// Shows five navigation dots for the achievement groups and handles taps on them. The constructor
/// copies six dot textures from shop texture slots 10–15 and creates the sprites with the
/// unselected texture for the side. CenterPos lays the dots out around a centre. SelectedGroup
/// swaps in the highlighted texture for one dot. IsCloseToDots hit-tests a tap against the dot
/// strip and records which dot it falls on in TappedGroupIndex.
/// </summary>
public class AchievementsNavigation {

	private FastTexture[] m_texNavigationDots;
	private readonly ESide m_eSide;
	private int m_nTappedGroupIndex = -1;
	private System.Collections.Generic.List<Sprite2D> m_allIconsList = new System.Collections.Generic.List<Sprite2D>();
	private FixedVector2 m_vCenterPos;
	private int m_nSelectedGroup = -1;

	public AchievementsNavigation(World world, ESide eSide, FastTexture[] texShopTextures, int nDepth) {
		
		m_eSide = eSide;

		m_texNavigationDots = new FastTexture[6];
		m_texNavigationDots[0] = texShopTextures[10];
		m_texNavigationDots[1] = texShopTextures[11];
		m_texNavigationDots[2] = texShopTextures[12];
		m_texNavigationDots[3] = texShopTextures[13];
		m_texNavigationDots[4] = texShopTextures[14];
		m_texNavigationDots[5] = texShopTextures[15];
		
		for(int i = 0; i < 5; ++i) {
			Sprite2D sprNavigationIcon = world.Sprites.Create();
			sprNavigationIcon.Texture = (m_texNavigationDots[GetDotTextureIndex(false)]);
			sprNavigationIcon.ResizeToTextureFixNoStretch();
			sprNavigationIcon.Depth = nDepth;
			m_allIconsList.Add(sprNavigationIcon);
		}
	}

	public FixedVector2 CenterPos {
		get {
			return m_vCenterPos;
		}

		set {
			m_vCenterPos = value;

			// Dot i is offset by (i-2) spacings, so dot 2 sits on the centre and the others at -2,
			// -1, +1 and +2 spacings.
			FixedPoint fNavigationDotSpacing = Global.Consts.Shop.NavigationDotSpacing;
			for (int i = 0; i < 5; ++i) {
				FixedVector2 offset = new FixedVector2(fNavigationDotSpacing * (float)(i - 2) * Stage.FixNoStretch, 0f * Stage.FixNoStretch);
				m_allIconsList[i].CenterPos = m_vCenterPos + offset;
			}
		}
	}

	/// <summary>
	/// Order and any other side use entries 0 and 3; Chaos uses entries 1 and 4.
	/// </summary>
	protected int GetDotTextureIndex(bool bSelected) {
		switch (m_eSide) {
			case ESide.Order: return (bSelected ? 3 : 0);
			case ESide.Chaos: return (bSelected ? 4 : 1);
		}
		
		return (bSelected ? 3 : 0);
	}

	public int SelectedGroup {
		get {
			return m_nSelectedGroup;
		}
		// Every dot is re-textured and resized. A value outside 0..4, such as the initial -1,
		// leaves all dots unselected.
		set {
			m_nSelectedGroup = value;
			for(int i = 0; i < 5; ++i) {
				bool bSelected = (i == m_nSelectedGroup);
				int texIndex = GetDotTextureIndex(bSelected);
				m_allIconsList[i].Texture = m_texNavigationDots[texIndex];
				m_allIconsList[i].ResizeToTextureFixNoStretch();
			}
		}
	}

	/// <summary>
	/// This keeps the last successful hit; it starts at -1 and a missed tap does not change it.
	/// </summary>
	public int TappedGroupIndex {
		get {
			return m_nTappedGroupIndex;
		}
	}

	public bool IsCloseToDots(FixedVector2 vTap) {
		FixedPoint fNavigationDotSpacing = Global.Consts.Shop.NavigationDotSpacing * Stage.FixNoStretch;
		// The hit box reaches half a spacing beyond the outer dots horizontally and half a spacing
		// vertically.
		FixedPoint fRadiusFromCenterX = 2.5f * fNavigationDotSpacing;
		FixedPoint fRadiusFromCenterY = 0.5f * fNavigationDotSpacing;
		FixedPoint fDifferenceX = vTap.x - m_vCenterPos.x;
		FixedPoint fDifferenceY = vTap.y - m_vCenterPos.y;
		bool bIsCloseToDots = (MathFixed.Abs(fDifferenceX) <= fRadiusFromCenterX) && (MathFixed.Abs(fDifferenceY) <= fRadiusFromCenterY);
		if (bIsCloseToDots) {
			// With a spacing of 40 and dx = 45, this gives 45/40+2 = 3.125, which rounds to dot 3.
			// At the box edge dx = 100, it gives 4.5, and the clamp keeps any rounding inside
			// 0..4.
			FixedPoint dotNumber = fDifferenceX / fNavigationDotSpacing + 2.0f;
			m_nTappedGroupIndex = MathFixed.RoundToInt(MathFixed.Clamp((FixedPoint)(MathFixed.RoundToInt(dotNumber)), 0f, 4f));
		}
		return bIsCloseToDots;
	}
}
