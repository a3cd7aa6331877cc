/*
 * Builds a decorated screenshot of the battle view over a few frames. StartScreenshotCapturing
 * sets the busy flag and launches a coroutine. The coroutine waits for end of frame and renders
 * the main camera into an offscreen render texture. It draws a full-screen frame quad and a
 * temporary World with the logo, QR code and localized text over that render, reads the pixels
 * back and encodes them as PNG. The busy flag and the stored PNG together allow one capture in
 * flight or one unread result at a time, and GetScreenshotPNG hands the bytes out once.
 */
using System.Collections;
using System.IO;


public class BattleScreenshotBehaviour : UnityEngine.MonoBehaviour
{
	protected Game 	m_game 				= null;

	protected UnityEngine.Camera 	m_mainCamera;
	/// <summary>
	/// Null means no finished screenshot; it is set by the coroutine and cleared by
	/// GetScreenshotPNG.
	/// </summary>
	protected byte[] m_screenshotPNG	= null;
	/// <summary>
	/// True from StartScreenshotCapturing until the coroutine has stored the PNG.
	/// </summary>
	protected bool	m_bBuildingScreenshot = false;

	protected FastTexture	m_texFrame;
	protected FastTexture	m_texGameLogo;
	protected FastTexture	m_texQRcode;
	protected UnityEngine.Material m_matFrame;

	protected AngelFont 	m_fontSmall;

	// ------------------------------------------------------------------------

	public void Setup (Game game,
					   UnityEngine.Camera mainCamera,
					   FastTexture texFrame,
					   FastTexture texGameLogo,
					   FastTexture texQRcode,
					   AngelFont fontSmall)
	{
		m_game 			= game;
		m_mainCamera 	= mainCamera;
		m_texFrame		= texFrame;
		m_texGameLogo	= texGameLogo;
		m_texQRcode 	= texQRcode;
		m_fontSmall		= fontSmall;

		// The frame material's shader is found by name, and its texture is sampled through
		// m_texFrame.UVRect in RenderFrame, so only the frame's sub-rectangle is used.
		m_matFrame		= new UnityEngine.Material(UnityEngine.Shader.Find("Custom/AlphaShift"));
		m_matFrame.color = UnityEngine.Color.white;
		m_matFrame.mainTexture = m_texFrame.Texture;
	}

	// ------------------------------------------------------------------------

	public bool IsBuildingScreenshot()
	{
		return m_bBuildingScreenshot;
	}

	// ------------------------------------------------------------------------

	public void StartScreenshotCapturing()
	{
		// Requests are ignored while a capture runs or an unread PNG is waiting, so a pending
		// result is never overwritten.
		if (m_bBuildingScreenshot || HaveScreenshot())
			return;

		m_bBuildingScreenshot = true;
		StartCoroutine(ScreenshotCoRoutime());
	}

	// ------------------------------------------------------------------------

	public bool HaveScreenshot()
	{
		return m_screenshotPNG != null;
	}

	// ------------------------------------------------------------------------

	public byte[] GetScreenshotPNG()
	{
		// Taking the bytes clears the field, so HaveScreenshot turns false, a second call returns
		// null and a new capture may start.
		byte[] PNG = m_screenshotPNG;
		m_screenshotPNG = null;
		return PNG;
	}

	// ------------------------------------------------------------------------

	protected void RenderTextureToTexture(UnityEngine.Texture2D texDestination, UnityEngine.Texture2D texSource, FixedPoint fCenterX, FixedPoint fCenterY)
	{
		// Alpha-blends texSource onto texDestination with its center at (fCenterX, fCenterY). For
		// example, a 64-wide source centered at x = 100 gives nLeft = round(100 - 32) = 68 and
		// nRight = 131. GetPixels32 returns rows bottom to top and left to right, which matches
		// the loop order, so nPixel walks the source in step.
		int nLeft 	= MathFixed.RoundToInt(fCenterX - texSource.width  * 0.5f);
		int nRight  = nLeft + texSource.width  - 1;
		int nBottom = MathFixed.RoundToInt(fCenterY - texSource.height * 0.5f);
		int nTop	= nBottom + texSource.height - 1;

		UnityEngine.Color32[] aSourcePixels = texSource.GetPixels32();
		int nPixel = 0;
		for (int y = nBottom; y <= nTop; y++)
		{
			for (int x = nLeft; x <= nRight; x++)
			{
				UnityEngine.Color32 colSource = aSourcePixels[nPixel++];
				// Fully transparent source pixels leave the destination untouched. Others blend
				// each colour channel as dest*(1-a)+src*a; for example, alpha 128 gives about half
				// of each. The destination alpha is never changed.
				FixedPoint fAlpha = colSource.a / 255.0f;
				if (fAlpha > 0)
				{
					UnityEngine.Color colDest = texDestination.GetPixel(x, y);

					// colDest.rgb = colSource * fAlpha + colDest * (1 - fAlpha)

					FixedPoint fValue;

					fValue = colDest.r * (1 - fAlpha) + colSource.r / 255.0f * fAlpha;
					colDest.r = fValue.ToFloat();

					fValue = colDest.g * (1 - fAlpha) + colSource.g / 255.0f * fAlpha;
					colDest.g = fValue.ToFloat();

					fValue = colDest.b * (1 - fAlpha) + colSource.b / 255.0f * fAlpha;
					colDest.b = fValue.ToFloat();

					texDestination.SetPixel(x, y, colDest);
				}
			}
		}
	}

	// ------------------------------------------------------------------------

	protected UnityEngine.Texture2D CaptureGame3DView(int nWidth, int nHeight)
	{
		// The render texture has a 16-bit depth buffer. It stays the active target while the
		// camera, frame, logo, QR code and text are all drawn, and ReadPixels later copies from
		// it.
		UnityEngine.RenderTexture targetTexture = new UnityEngine.RenderTexture(nWidth, nHeight, 16);

		UnityEngine.RenderTexture.active = targetTexture;
		m_mainCamera.targetTexture = targetTexture;
		m_mainCamera.Render();

		// The frame is drawn after the camera render so it overlays the 3D view.
		RenderFrame();

		World tempWorld = new World();

		tempWorld.Sprites = new WorldSprite2DManager(tempWorld, 2);
		Sprite2D spriteGameLogo = tempWorld.Sprites.Create();
		spriteGameLogo.Texture = m_texGameLogo;
		spriteGameLogo.ResizeToTextureFixNoStretch();

		// The logo's center sits at 10% of the image height, and its scale makes its height 20% of
		// the image. For a 720-high image that gives a center at 72 and a scaled height of 144.
		FixedPoint fGameLogoTopOffset = (nHeight * 0.1f);

		spriteGameLogo.CenterPos = new FixedVector2(nWidth / 2, fGameLogoTopOffset);
		spriteGameLogo.Scale = fGameLogoTopOffset * 2 / spriteGameLogo.Height;

		Sprite2D spriteQRCode = tempWorld.Sprites.Create();
		spriteQRCode.Texture = m_texQRcode;
		spriteQRCode.ResizeToTextureFixNoStretch();
		// The QR code is inset by 0.65 of its own size from the left and from Stage.ScreenHeight
		// rather than nHeight. The coroutine passes Stage.ScreenHeight as nHeight, so the two
		// agree.
		spriteQRCode.CenterPos = new FixedVector2(spriteQRCode.Width * 0.65f, Stage.ScreenHeight - spriteQRCode.Height * 0.65f);

		tempWorld.Texts = new WorldTextManager(tempWorld, 1);
		Text textPlayForFree = tempWorld.Texts.Create();
		textPlayForFree.Font = m_fontSmall;
		// The text colour depends on the player's side.
		textPlayForFree.Colour = m_game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DefaultOrder : Global.Consts.UI.FontColour.RageRes;
		textPlayForFree.Value = m_game.SharedState.Texts.GetText("PlayForFree");
		textPlayForFree.ResizeToFitTextFixNoStretch();
		textPlayForFree.CenterPos = new FixedVector2(nWidth / 2, nHeight * 0.93f);

		// The temporary World holds only the two sprites and the text, which the game's GUI
		// renderer draws into the still-active render texture.
		m_game.GUIRenderer.Render(tempWorld);

		// RGB24 drops alpha. ReadPixels copies the camera's pixel rectangle from
		// RenderTexture.active into this texture.
		UnityEngine.Texture2D result = new UnityEngine.Texture2D(nWidth, nHeight, UnityEngine.TextureFormat.RGB24, false);
		result.ReadPixels(m_mainCamera.pixelRect, 0, 0);

		// release camera and texture
		UnityEngine.RenderTexture.active = null;
		m_mainCamera.targetTexture = null;
		UnityEngine.Resources.UnloadUnusedAssets();

		return result;
	}

	// ------------------------------------------------------------------------

	protected void RenderFrame()
	{
		// Draws one quad over the whole target in orthographic 0..1 coordinates, mapped to the
		// frame's UV rectangle and drawn with the first pass of the frame material. PushMatrix and
		// PopMatrix leave the GL matrix state as it was for later rendering.
		UnityEngine.GL.PushMatrix();
        m_matFrame.SetPass(0);
        UnityEngine.GL.LoadOrtho();
        
        UnityEngine.GL.Begin(UnityEngine.GL.QUADS);
        UnityEngine.GL.Color(UnityEngine.Color.white);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(m_texFrame.UVRect.xMin, m_texFrame.UVRect.yMin, 0));
        UnityEngine.GL.Vertex3(0, 0, 0);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(m_texFrame.UVRect.xMin, m_texFrame.UVRect.yMax, 0));
        UnityEngine.GL.Vertex3(0, 1, 0);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(m_texFrame.UVRect.xMax, m_texFrame.UVRect.yMax, 0));
        UnityEngine.GL.Vertex3(1, 1, 0);
        UnityEngine.GL.TexCoord(new UnityEngine.Vector3(m_texFrame.UVRect.xMax, m_texFrame.UVRect.yMin, 0));
        UnityEngine.GL.Vertex3(1, 0, 0);
        UnityEngine.GL.End();

        UnityEngine.GL.PopMatrix();
	}

	// ------------------------------------------------------------------------

	protected IEnumerator ScreenshotCoRoutime()
	{
		// Waiting for end of frame lets the current frame finish rendering before the capture
		// touches the camera.
		yield return new UnityEngine.WaitForEndOfFrame();

		int nImageWidth  = Stage.ScreenWidth;
		int nImageHeight = Stage.ScreenHeight;

		yield return new UnityEngine.WaitForEndOfFrame();

		// Capture, encoding and clearing the flag all happen synchronously within this one frame
		// after the second wait.
		UnityEngine.Texture2D game3DViewTexture = CaptureGame3DView(nImageWidth, nImageHeight);
		
		m_screenshotPNG = game3DViewTexture.EncodeToPNG();

		// The flag is cleared only after m_screenshotPNG is set, so a caller checking both never
		// sees "not busy and no result" in between.
		m_bBuildingScreenshot = false;

		UnityEngine.Resources.UnloadUnusedAssets();
	}

	// ------------------------------------------------------------------------
} // BattleScreenshotBehaviour
