/*
 * Attaches a BattleScreenshotBehaviour component to the given camera object, forwards capture
 * requests and queries to it, and saves finished PNG bytes. Callers start capture and poll
 * HaveScreenshot until the component's coroutine has stored the image. They then take the bytes
 * with GetScreenshotPNG, which clears them, and pass them to WriteScreenshotToFile.
 */
using System.IO;

public class BattleScreenshot
{
	protected readonly BattleScreenshotBehaviour m_behaviour;

	// ------------------------------------------------------------------------

	public BattleScreenshot(Game        game, 
							UnityEngine.GameObject		cameraGameObject, 
							FastTexture texFrame,
							FastTexture texGameLogo,
							FastTexture texQRcode,
							AngelFont fontSmall)
	{
		UnityEngine.Camera mainCamera  = cameraGameObject.GetComponent<UnityEngine.Camera>();
		// The behaviour has to live on a GameObject so it can run coroutines, and Setup must run
		// before any capture is started.
		m_behaviour = cameraGameObject.AddComponent<BattleScreenshotBehaviour>();
		m_behaviour.Setup(game, mainCamera, texFrame, texGameLogo, texQRcode, fontSmall);
	}

	// ------------------------------------------------------------------------

	public bool IsBuildingScreenshot()
	{
		return m_behaviour.IsBuildingScreenshot();
	}

	// ------------------------------------------------------------------------
	
	public void StartScreenshotCapturing()
	{
		m_behaviour.StartScreenshotCapturing();
	}

	// ------------------------------------------------------------------------
	
	public bool HaveScreenshot()
	{
		return m_behaviour.HaveScreenshot();
	}

	// ------------------------------------------------------------------------
	
	public byte[] GetScreenshotPNG()
	{
		return m_behaviour.GetScreenshotPNG();
	}

	// ------------------------------------------------------------------------

	public void WriteScreenshotToFile(byte[] screenshotPNG)
	{
		// The Game instance is looked up by the object name "Game" instead of the one passed to
		// the constructor, which is not stored here.
		UnityEngine.GameObject goGame = UnityEngine.GameObject.Find("Game");
		Game game = goGame.GetComponent<Game>();
		string fileName = PlatformSpecifics.GetScreenshotFileName(game);

		// On web player and Metro builds nothing is written to disk, but the file name is still
		// produced and handed to the wrapper call below.
		if (!Platform.IsUnityWebPlayer && !Platform.IsUnityMetro)
		{
			File.WriteAllBytes(fileName, screenshotPNG);
		}

		Game.Wrappers.OnForceScanGaleryPicture(fileName);

		if (Platform.IsUnityEditor)
			Global.Log("Screenshot PNG written to: " + fileName);
	}
}
