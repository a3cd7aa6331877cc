/*
 * Builds and drives a full-screen darkening overlay: a black rectangle whose alpha follows light
 * brightness and, in tutorial mode, a sprite showing one pre-rendered dark texture with a cut-out
 * for each tutorial step. CreateTutorialTextures must run before Init with tutorial on, because
 * Init gives the sprite the first of those textures. Show and Hide set the type and the sprite
 * texture, recompute Visible, then call Update. Update picks both alphas from Visible,
 * ForceShowBasic, the type, the brightness and the strength phase. While UpdateEnabled is false,
 * Update leaves both alphas as they were.
 */
using UnityEngine;

public class Overlay
{
	/// <summary>
	/// Values 0 to 9 index the tutorial texture array and MAX is its length; None and Basic are
	/// negative, so Show gives the sprite no texture for them.
	/// </summary>
	public enum EType
	{
		None = -2,
		Basic = -1,
		OrderCombat = 0,
		TargetUnit = 1,
		Castle = 2,
		MainCamp = 3,
		TargetTower = 4,
		BuildTower = 5,
		BuyWarriors = 6,
		ShowSoul = 7,
		ShowTemple = 8,
		Repair = 9,
		MAX = 10
	}

	protected Lights m_lights;

	protected FastTexture[] m_texTutorialOverlays = new FastTexture[(int)EType.MAX];

	protected bool m_bVisible;

	protected bool m_bForceShowBasic;

	protected Overlay.EType m_eType = Overlay.EType.None;

	protected Sprite2D m_spriteOverlay;

	protected Rectangle2D m_rectOverlay;

	protected Phase m_phaseBasicOverlayStrength;

	protected FixedPoint m_fAlphaMult = 1f;

	protected bool m_bUpdateEnabled = true;

	//
	// Properties
	//
	public bool Visible
	{
		get
		{
			return this.m_bVisible;
		}
	}

	protected void RecalculateVisibility()
	{
		// Only type None with no forcing hides the overlay; Basic counts as visible.
		this.m_bVisible = (this.m_bForceShowBasic || this.Type != Overlay.EType.None);
	}

	public bool ForceShowBasic
	{
		get
		{
			return this.m_bForceShowBasic;
		}
		set
		{
			this.m_bForceShowBasic = value;
			
			RecalculateVisibility();
		}
	}

	public Overlay.EType Type
	{
		get
		{
			return this.m_eType;
		}
	}

	public Rectangle2D RectOverlay
	{
		get
		{
			return this.m_rectOverlay;
		}
	}

	public Phase PhaseBasicOverlayStrength
	{
		get
		{
			return this.m_phaseBasicOverlayStrength;
		}
		set
		{
			this.m_phaseBasicOverlayStrength = value;
		}
	}

	public FixedPoint AlphaMult
	{
		get
		{
			return this.m_fAlphaMult;
		}
		set
		{
			this.m_fAlphaMult = value;
		}
	}

	public bool UpdateEnabled
	{
		get
		{
			return this.m_bUpdateEnabled;
		}
		set
		{
			this.m_bUpdateEnabled = value;
		}
	}

	//
	// Methods
	//
	protected Texture2D CreateOverlay(Texture2D texCutout, FixedVector2 vFrameCorner, bool bStretch, Color32 colourOverlay)
	{
		// The overlay texture is a quarter of the screen in each dimension, and the cut-out size
		// and frame corner are divided by the same factor, so a 400x200 cut-out becomes a 100x50
		// frame before FixX/FixY scaling.
		const int nScreenSizeFactor = 4;

		var vFrameSize = new FixedVector2(texCutout.width / nScreenSizeFactor, texCutout.height / nScreenSizeFactor);
		// Width always scales by FixX; height scales by FixY when stretched, otherwise by
		// FixNoStretch.
		vFrameSize = !bStretch ? new FixedVector2(
			vFrameSize.x * Stage.FixX,
			vFrameSize.y * Stage.FixNoStretch) : new FixedVector2(
			vFrameSize.x * Stage.FixX,
			vFrameSize.y * Stage.FixY);

		var rectFrame = new FixedRect(
			vFrameCorner.x / nScreenSizeFactor,
			vFrameCorner.y / nScreenSizeFactor,
			vFrameSize.x,
			vFrameSize.y);

		var texOverlay = new Texture2D(Stage.ScreenWidth / nScreenSizeFactor, Stage.ScreenHeight / nScreenSizeFactor, TextureFormat.RGBA32, false);

		var cols = texOverlay.GetPixels32();
		var colsCutout = texCutout.GetPixels32();

		// Clear
		int nSize = cols.Length;
		for (int i = 0; i < nSize; ++i)
		{
			cols[i] = colourOverlay;
		}

		// The frame is clipped to the texture and rounded inward, so only whole pixels inside both
		// are written.
		var nMinYFixed = MathFixed.Max(0, rectFrame.yMin);
		var nMaxYFixed = MathFixed.Min(texOverlay.height - 1, rectFrame.yMax);

		var nMinXFixed = MathFixed.Max(0, rectFrame.xMin);
		var nMaxXFixed = MathFixed.Min(texOverlay.width - 1, rectFrame.xMax);


		int nMinX = MathFixed.CeilToInt(nMinXFixed);
		int nMaxX = MathFixed.FloorToInt(nMaxXFixed);
		int xDiff = nMaxX - nMinX;

		int nMinY = MathFixed.CeilToInt(nMinYFixed);
		int nMaxY = MathFixed.FloorToInt(nMaxYFixed);
		int yDiff = nMaxY - nMinY;

		int nScreenWidth = texOverlay.width;
		int nScreenMaxY = texOverlay.height - 1;


		// Frame rows count down from the top while cut-out rows are stored bottom-up, so the top
		// clipped row maps to the highest cut-out row: at yMin the ratio is 1, giving the cut-out
		// height, which the clamp lowers to height - 1.
		int nFrameMinY = MathFixed.RoundToInt(
			MathFixed.Clamp(
				(rectFrame.height - (nMinY - rectFrame.yMin)) / rectFrame.height * (FixedPoint) texCutout.height,
				0,
				(FixedPoint) (texCutout.height - 1)));

		int nFrameMaxY = MathFixed.RoundToInt(
			MathFixed.Clamp(
				(rectFrame.height - (nMaxY - rectFrame.yMin)) / rectFrame.height * (FixedPoint) texCutout.height,
				0,
				(FixedPoint) (texCutout.height - 1)));
		
		int nFrameHeightDiff = nFrameMaxY - nFrameMinY;


		int nFrameMinX = MathFixed.RoundToInt(MathFixed.Clamp(
			((FixedPoint) nMinX - rectFrame.xMin) / rectFrame.width * (FixedPoint) texCutout.width,
			0,
			(FixedPoint) texCutout.width - 1));

		int nFrameMaxX = MathFixed.RoundToInt(MathFixed.Clamp(
			((FixedPoint) nMaxX - rectFrame.xMin) / rectFrame.width * (FixedPoint) texCutout.width,
			0,
			(FixedPoint) (texCutout.width - 1)));
		
		// Rows are sampled nearest-neighbour across the cut-out span; nScreenMaxY - y flips the
		// row because texture pixels are stored from the bottom row up.
		for (int y = nMinY; y <= nMaxY; ++y)
		{
			int nIndex = (nScreenMaxY - y) * nScreenWidth + nMinX;
			int nFrameY = (nFrameMinY + (nFrameHeightDiff * (y - nMinY) / yDiff)) * texCutout.width;
			int nFrameIndex = nFrameY + nFrameMinX;
			int nFrameEnd = nFrameY + nFrameMaxX;
			int nFrameDiff = nFrameEnd - nFrameIndex;

			for (int x = 0; x <= xDiff; ++x)
			{
				int nFrameCurrent = nFrameIndex + (nFrameDiff * x / xDiff);
				// Every pixel already holds colourOverlay, so cut-out pixels at least as opaque as
				// the overlay keep the overlay colour, and more transparent ones replace it with
				// the cut-out pixel.
				cols[nIndex] = colsCutout[nFrameCurrent].a >= cols[nIndex].a ? colourOverlay : colsCutout[nFrameCurrent];

				++nIndex;
			}
		}

		texOverlay.SetPixels32(cols);
		texOverlay.Apply();

		return texOverlay;
	}

	public void CreateTutorialTextures(Texture2D[] texTutorialHighlights)
	{
		var vFrameCornerPos = new FixedVector2(0, 0);
		var colourOverlay = new Color32(0, 0, 0, 255);
		bool bStretch = false;

		// One overlay is built for each type from 0 to MAX - 1, so texTutorialHighlights needs at
		// least ten entries in that order; every such value hits a case, so each pass sets its own
		// corner and stretch flag.
		for (int i = 0; i < (int)EType.MAX; ++i)
		{
			switch ((Overlay.EType) i)
			{
				case Overlay.EType.OrderCombat:
					vFrameCornerPos = new FixedVector2(326, 0);
					bStretch = false;
					break;

				case Overlay.EType.TargetUnit:
					vFrameCornerPos = new FixedVector2(290, 110);
					bStretch = true;
					break;

				case Overlay.EType.Castle:
					vFrameCornerPos = new FixedVector2(215, 20);
					bStretch = true;
					break;

				case Overlay.EType.MainCamp:
					vFrameCornerPos = new FixedVector2(295, 95);
					bStretch = true;
					break;

				case Overlay.EType.TargetTower:
					vFrameCornerPos = new FixedVector2(273, 92);
					bStretch = true;
					break;

				case Overlay.EType.BuildTower:
					vFrameCornerPos = new FixedVector2(236, 104);
					bStretch = true;
					break;

				case Overlay.EType.BuyWarriors:
					vFrameCornerPos = new FixedVector2(271, 71);
					bStretch = true;
					break;

				case Overlay.EType.ShowSoul:
					vFrameCornerPos = new FixedVector2(292, 145);
					bStretch = true;
					break;

				case Overlay.EType.ShowTemple:
					FixedPoint fTempleOffset = 100;
					// The y grows by 100 times how far FixY exceeds FixX: a FixY/FixX of 1.2 gives
					// 335, equal factors keep 315.
					vFrameCornerPos = new FixedVector2(290, 315 + (Stage.FixY / Stage.FixX - 1) * fTempleOffset);
					bStretch = false;
					break;

				case Overlay.EType.Repair:
					vFrameCornerPos = new FixedVector2(271, 71);
					bStretch = true;
					break;
			}

			// Both cases scale the corner's y by FixY: the stretched frame's size scales by FixY too,
			// and the non-stretched corners (the temple's offset) are set for FixY.
			vFrameCornerPos = new FixedVector2(
				vFrameCornerPos.x * Stage.FixX,
				vFrameCornerPos.y * Stage.FixY);

			m_texTutorialOverlays[i] = new FastTexture(CreateOverlay(texTutorialHighlights[i], vFrameCornerPos, bStretch, colourOverlay), 1f);
		}
	}

	public void Init(World world, Lights lights, bool bTutorial, int nDepth)
	{
		m_lights = lights;

		// The rectangle exists in every mode and starts at alpha 0, so nothing shows until Update
		// sets an alpha.
		m_rectOverlay = world.Rectangles.Create();
		m_rectOverlay.Colour = Color.black;
		m_rectOverlay.ResizeToFullScreen();
		m_rectOverlay.Depth = nDepth;
		m_rectOverlay.Alpha = 0;

		// Only tutorial mode gets a sprite, and its first texture is set only if
		// CreateTutorialTextures has already run.
		if (bTutorial)
		{
			m_spriteOverlay = world.Sprites.Create();
			m_spriteOverlay.Texture = m_texTutorialOverlays[0];
			m_spriteOverlay.ResizeToFullScreen();
			m_spriteOverlay.CenterPos = new FixedVector2(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2);
			m_spriteOverlay.Depth = nDepth;
			m_spriteOverlay.Alpha = 0;
		}
	}

	public void Show(Overlay.EType eOverlay)
	{
		m_eType = eOverlay;

		int nTutorialOverlay = (int) eOverlay;
		// For None and Basic the sprite gets no texture, so Update keeps the sprite's alpha at 0.
		FastTexture texOverlay = (nTutorialOverlay >= 0) ? m_texTutorialOverlays[nTutorialOverlay] : null;
		m_spriteOverlay.Texture = texOverlay;

		RecalculateVisibility();

		Update();

	}

	public void Hide()
	{
		m_eType = EType.None;
		// Visibility is recalculated and Update is called so Visible and the overlay alphas follow.
		m_spriteOverlay.Texture = null;

		RecalculateVisibility();

		Update();
	}

	protected FixedPoint GetPauseOverlayAlpha()
	{
		// The factor is 1 when InvValue is 0 and 0 when it is 1; for example, InvValue 0.25 gives
		// 1 - 0.125 = 0.875.
		FixedPoint fMult = 1 - MathFixed.Pow(m_phaseBasicOverlayStrength.InvValue, 1.5f);

		FixedPoint fAlpha = GetOverlayAlpha() * fMult * AlphaMult;

		return fAlpha;
	}

	protected FixedPoint GetOverlayAlpha()
	{
		FixedPoint t = m_lights.Brightness;

		// Averages the configured basic alpha with the light brightness, e.g. 0.6 and 0.2 give
		// 0.4.
		return (Global.Consts.Tutorial.BasicOverlayAlpha + t) / 2;
	}


	public void Update()
	{
		if (!m_bUpdateEnabled)
		{
			return;
		}

		// The plain brightness alpha is used only for an unforced Basic type; forcing, every other
		// type and the hidden state all get the strength-scaled pause alpha.
		bool bKeepBasic = (Visible && m_bForceShowBasic);
		bool bBasic = (Visible && m_eType == EType.Basic);

		m_rectOverlay.Alpha = bKeepBasic ? GetPauseOverlayAlpha() : (bBasic ? GetOverlayAlpha() : GetPauseOverlayAlpha());

		if (m_spriteOverlay != null)
		{
			// Set alpha for sprite overlay
			var fAlpha = GetOverlayAlpha();
			// Forcing the basic overlay hides the sprite even when a tutorial texture is set.
			bool bShowSprite = Visible && !m_bForceShowBasic && m_spriteOverlay.Texture != null;
			m_spriteOverlay.Alpha = bShowSprite ? fAlpha : 0;
		}
	}


}
