/*
 * Splash stage with two modes chosen by m_type. OnlyFadeIn builds the background, the game logo
 * and two corner logos under a black fade rectangle, and reports the game start. It fades in, then
 * saves the time and m_strStageName and loads either the campaign map for the player's side or the
 * tutorial map. OnlyFadeOut starts clear and fades out once the minimum delay has passed, counted
 * from the saved time. When done, it switches to m_strStageName. In the tutorial level it first
 * swaps in a loading screen and waits one extra update. Releasing a press shortens both the wait
 * and the fade.
 */
using System;
using UnityEngine;

public class SplashScreen : Stage
{
	public enum EType
	{
		OnlyFadeIn,
		OnlyFadeOut
	}

	/// <summary>
	/// The loading text and loading logo built later take background depth + 1.
	/// </summary>
	public enum EDepth
	{
		D00_Default,
		D01_Background,
		D02_SmallLogos,
		D03_GameLogo,
		D04_Fade,
		D05_Last,
		MAX
	}

	protected Fade                    m_fade = null;
	protected bool                    m_fadeOutLater = false;
	protected World                   m_world = null;

	protected Sprite2D                m_spriteSplashScreen = null;
	protected Sprite2D                m_spriteSplashScreenGILogo = null;
	protected Sprite2D                m_spriteSplashScreenOSLogo = null;
	protected Sprite2D                m_spriteBattleTowersLogo = null;

	public EType                      m_type = EType.OnlyFadeIn;
	public FastTexture                m_texPureWhite = null;

	public string                     m_strStageName = null; // For example: ChooseSide

	public FastTexture                m_texSplashScreen = null;

	public FastTexture                m_texSplashScreenGILogo = null;

	public FastTexture m_texSplashScreenOSLogo = null;

	public FastTexture                m_texBattleTowersLogo = null;
	public FastTexture                m_texLoading;

	protected bool                     m_bWaitFrame = false;
	protected FixedPoint              m_fMinTimeBeforeFadeOut = Global.Consts.SplashScreenDelay;
	protected FixedPoint              m_fTimeInThisScene = 0;
	protected FixedPoint              m_fFadeTime = 0;
	protected bool                    m_bStylusWasDownLastFrame = false;

    private CommonElements m_commonElements;

	/// <summary>
	/// Runs in SetupWorld before any sprite is sized from these textures; m_texLoading is set up
	/// only when the loading screen is built.
	/// </summary>
	protected void SetupFastTextures()
	{
		m_texSplashScreen.Setup( 1.0f ); 
		m_texSplashScreenGILogo.Setup( 0.66667f );
		m_texSplashScreenOSLogo.Setup( 0.66667f );
		m_texBattleTowersLogo.Setup( 0.71289f );
	}

	public override void SetupWorld( World world )
	{
		base.SetupWorld( world );

		m_world = world;

		SetupFastTextures();
		m_commonElements = ElementsManager.GetElements<CommonElements>("CommonElements", SharedState.Side );
		ElementsManager.SetupTextures(m_commonElements);

		m_spriteSplashScreen = World.Sprites.Create();
		m_spriteSplashScreen.Texture = m_texSplashScreen;
		m_spriteSplashScreen.ResizeToFullScreenKeepAspectRatio();
		m_spriteSplashScreen.CenterPos = new FixedVector2(Stage.ScreenWidth * 0.5f , Stage.ScreenHeight * 0.5f);
		m_spriteSplashScreen.Depth = (int)EDepth.D01_Background;

		m_spriteBattleTowersLogo = Global.Helper.CreateSplashLogo( world, m_texBattleTowersLogo, (FixedPoint)1.0f, (int)EDepth.D03_GameLogo );

		m_spriteSplashScreenGILogo = World.Sprites.Create();
		m_spriteSplashScreenGILogo.Texture = m_texSplashScreenGILogo;
		m_spriteSplashScreenGILogo.ResizeToTextureFixNoStretch();
		m_spriteSplashScreenGILogo.Depth = (int)EDepth.D02_SmallLogos;
		// Centring at half its own size puts this logo flush against the screen's origin corner;
		// the next logo mirrors this against the right edge.
		m_spriteSplashScreenGILogo.CenterPos = new FixedVector2( m_spriteSplashScreenGILogo.Width*0.5f, m_spriteSplashScreenGILogo.Height*0.5f );

		m_spriteSplashScreenOSLogo = World.Sprites.Create();
		m_spriteSplashScreenOSLogo.Texture   = m_texSplashScreenOSLogo;
		m_spriteSplashScreenOSLogo.ResizeToTextureFixNoStretch();
		m_spriteSplashScreenOSLogo.Depth     = (int)EDepth.D02_SmallLogos;
		m_spriteSplashScreenOSLogo.CenterPos = new FixedVector2( Stage.ScreenWidth - m_spriteSplashScreenOSLogo.Width*0.5f, m_spriteSplashScreenOSLogo.Height*0.5f );
		
		Rectangle2D rectFade = world.Rectangles.Create();
		rectFade.ResizeToFullScreen();
		rectFade.Colour = Color.black;
		rectFade.Depth = (int)EDepth.D04_Fade;
		
		m_fade = new Fade( rectFade );
		m_fade.FinishedEvent += OnFadeFinished;

		UpdateEvent += m_fade.Update;

		if( m_type == EType.OnlyFadeIn )
		{
			rectFade.Alpha = 1.0f;
			m_fFadeTime = Global.Consts.Fade.FadeInTime.SplashScreen;
			m_fade.StartFading( ESide.Neutral, Fade.Type.FadeIn, m_fFadeTime );
		}
		else // if we loaded this level quickly, then fade out
		{
			rectFade.Alpha = 0.0f;
			m_fadeOutLater = true;
			m_fFadeTime = Global.Consts.Fade.FadeOutTime.SplashScreen;
			// Time elapsed since SecondsBeforeSplashScreen was saved counts toward the minimum
			// delay.
			m_fTimeInThisScene = Time.realtimeSinceStartup - SharedState.SecondsBeforeSplashScreen;
		}

		if( m_type == EType.OnlyFadeIn )
		{
			Game.MainServerCommunications.NotifyGameStarted();
			
			// Campaign stars = won Order maps + won Chaos maps, e.g. 7 + 5 = 12.
			int nCampaignStars = SharedState.WonOrderMaps + SharedState.WonChaosMaps;
			Wrappers.SendOfferWallOffersRequest( nCampaignStars );
			
			Wrappers.OnSetPlayerLevel( nCampaignStars );
		}
	}
	
	protected void OnFadeFinished( object sender, EventArgs e )
	{
		if( m_type == EType.OnlyFadeIn )
		{
			// The side's name is appended, so side Order gives CampaignMapOrder; players who have
			// not finished the tutorial go to TutorialOrderMap instead.
			string strNextLevelName = "CampaignMap" + SharedState.Side;
			
			if( !SharedState.CompletedTutorial )
				strNextLevelName = "TutorialOrderMap";

			SharedState.SecondsBeforeSplashScreen = Time.realtimeSinceStartup;
			SharedState.NextStageName = m_strStageName;
			Game.WriteSharedState();
			Game.LoadLevel( strNextLevelName );
		}
		else
		{
			if( Application.loadedLevelName == "TutorialOrderMap" )
			{
				// Replaces the logos with a loading screen; UpdateWorld then sees the loading
				// texture and switches stage.
				World.Sprites.Destroy( m_spriteSplashScreenGILogo );
				m_spriteSplashScreenGILogo = null;
				
				World.Sprites.Destroy( m_spriteSplashScreenOSLogo );
				m_spriteSplashScreenOSLogo = null;
				
				World.Sprites.Destroy( m_spriteBattleTowersLogo );
				m_spriteBattleTowersLogo   = null;
				
				m_texLoading.Setup( 1.0f );
				m_spriteSplashScreen.Texture = m_texLoading;
				m_spriteSplashScreen.ResizeToFullScreenKeepAspectRatio();
				m_spriteSplashScreen.Alpha = 1.0f;
				m_spriteSplashScreen.Depth = (int)EDepth.D01_Background;
				
				m_fade.Reset();
				m_fade.StartFading( ESide.Unknown, Fade.Type.Unknown );
				
				Global.Helper.CreateLoadingText( m_world, SharedState.Texts, m_commonElements.FontSmall, ESide.Order, 1.0f, m_spriteSplashScreen.Depth + 1 );
				m_spriteBattleTowersLogo = Global.Helper.CreateLoadingLogo( m_world, m_texBattleTowersLogo, (FixedPoint)1.0f, m_spriteSplashScreen.Depth + 1 );
			}
			else
			{
				Game.FindAndSwitchToStage( m_strStageName );
			}
		}
	}
	
	public override void UpdateWorld( World world, FixedPoint fDeltaTime )
	{
		base.UpdateWorld( world, fDeltaTime );
		
		m_fTimeInThisScene += fDeltaTime;
		if( m_bStylusWasDownLastFrame && !Game.Stylus.IsDown )
		{
			// force finish if the player pressed the screen
			m_fTimeInThisScene  += m_fMinTimeBeforeFadeOut;
			m_fFadeTime = ( m_type == EType.OnlyFadeIn ) ? Global.Consts.Fade.FadeInTime.FastSplashScreen : Global.Consts.Fade.FadeOutTime.FastSplashScreen;
			m_fade.SetVisualFadeTime( m_fFadeTime );
		}
		else
			m_bStylusWasDownLastFrame = Game.Stylus.IsDown;
		
		// The loading texture marks the tutorial path: the first update after it sets m_bWaitFrame
		// and the next one switches, so one update passes with the loading screen in place. The
		// fade-out check below is skipped meanwhile.
		if( m_spriteSplashScreen.Texture == m_texLoading )
		{
			if( !m_bWaitFrame )
			{
				m_bWaitFrame = true;
			}
			else
			{
				Game.FindAndSwitchToStage( m_strStageName );
			}
		}
		else if( m_fadeOutLater && m_fTimeInThisScene > m_fMinTimeBeforeFadeOut )
		{
			// Clearing m_fadeOutLater keeps the fade from restarting each update; m_type stays
			// OnlyFadeOut, so the finish handler takes the switch or loading-screen branch.
			m_fade.StartFading( ESide.Neutral, Fade.Type.FadeOut, m_fFadeTime );
			m_fadeOutLater = false;
		}
	}
}
