/*
 * Splash stage that shows a centred logo over a black rectangle, with a second black rectangle
 * above both, driven by a Fade. In FadeIn mode it fades in, then stores the time and next stage
 * name, writes shared state and loads the next level. In FadeOut mode it starts clear and counts
 * the time already spent since the stored timestamp. After the minimum delay it fades out, then
 * switches stage. Releasing a press skips ahead and shortens the fade.
 */
using System;
using UnityEngine;

public class OSLogo : Stage
{
	public enum EDepth
	{
		D00_Default,
		D01_Background,
		D02_Logo,
		D03_Fade,
		MAX
	};
	
	
	public Fade.Type m_type = Fade.Type.FadeIn;
	public FastTexture m_texOSLogo = null;

	private readonly FixedPoint m_fMinTimeBeforeFadeOut = Global.Consts.SplashScreenDelay;
	private FixedPoint m_fTimeInThisScene = 0;
	private FixedPoint m_fFadeTime = 0;

	private Fade m_fade = null;
	private bool m_bFadeOutLater = false;
	private Sprite2D m_spriteSplashScreen = null;
	private bool m_bStylusWasDownLastFrame = false;

	private string NextStageName
	{
		get
		{
			// Inside the Intro level the next name is OSLogo rather than the logo or side-choice
			// stage.
			if( Application.loadedLevelName == "Intro" )
				return "OSLogo";

			return Global.Defines.IsBattleTowers1 ? "LogoFadeIn" : "ChooseSide";
		}
	}

	public override void SetupWorld(World world)
	{
		base.SetupWorld(world);

		m_texOSLogo.Setup(0.46875f);
		
		Rectangle2D rect = world.Rectangles.Create();
		rect.ResizeToFullScreen();
		rect.Colour = Color.black;
		rect.Depth = (int)EDepth.D01_Background;
		
		m_spriteSplashScreen = world.Sprites.Create();
		m_spriteSplashScreen.Texture = m_texOSLogo;
		m_spriteSplashScreen.ResizeToTextureFixNoStretch();
		m_spriteSplashScreen.CenterPos = new Vector2( ScreenWidth / 2, ScreenHeight / 2 );
		m_spriteSplashScreen.Depth = (int)EDepth.D02_Logo;
		

		Rectangle2D rectFade = world.Rectangles.Create();
		rectFade.ResizeToFullScreen();
		rectFade.Colour = Color.black;
		rectFade.Depth = (int)EDepth.D03_Fade;
		
		m_fade = new Fade( rectFade );
		m_fade.FinishedEvent += new EventHandler( OnFadeFinished );
		UpdateEvent += m_fade.Update;
		if( m_type == Fade.Type.FadeIn )
		{
			rectFade.Alpha = 1.0f;
			m_fFadeTime = Global.Consts.Fade.FadeInTime.SplashScreen;
			m_fade.StartFading( ESide.Neutral, Fade.Type.FadeIn, m_fFadeTime );
		}
		else
		{
			rectFade.Alpha = 0.0f;
			m_bFadeOutLater = true;
			// Counts time since the earlier fade-in finished: stored at 3.0 s and now 4.2 s, the
			// scene starts at 1.2 s, which shortens the wait before fading out.
			m_fTimeInThisScene = Time.realtimeSinceStartup - SharedState.SecondsBeforeSplashScreen;
			m_fFadeTime = Global.Consts.Fade.FadeOutTime.SplashScreen;
		}
	}
	
	protected void OnFadeFinished( object sender, EventArgs e )
	{
		if( m_type == Fade.Type.FadeIn )
		{
			SharedState.SecondsBeforeSplashScreen = Time.realtimeSinceStartup;
			SharedState.NextStageName = NextStageName;
			Game.WriteSharedState();
			Game.LoadLevel( NextStageName );
		}
		else
		{
			Game.FindAndSwitchToStage( NextStageName );
		}
	}

	public override void UpdateWorld(World world, FixedPoint fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);

		m_fTimeInThisScene += fDeltaTime;
		if( m_bStylusWasDownLastFrame && !Game.Stylus.IsDown )
		{
			// force finish if the player pressed the screen
			m_fTimeInThisScene += m_fMinTimeBeforeFadeOut;
			if( m_type == Fade.Type.FadeIn )
				m_fFadeTime = Global.Consts.Fade.FadeInTime.FastSplashScreen;
			else
				m_fFadeTime = Global.Consts.Fade.FadeOutTime.FastSplashScreen;
			m_fade.SetVisualFadeTime( m_fFadeTime );
		}
		else
			m_bStylusWasDownLastFrame = Game.Stylus.IsDown;

		if( m_bFadeOutLater && m_fTimeInThisScene > m_fMinTimeBeforeFadeOut )
		{
			m_fade.Reset();
			m_fade.StartFading( ESide.Neutral, Fade.Type.FadeOut, m_fFadeTime );
			// With m_type now FadeOut, OnFadeFinished switches stage instead of loading a level.
			// Clearing m_bFadeOutLater stops this block from restarting the fade every frame.
			m_type = Fade.Type.FadeOut;
			m_bFadeOutLater = false;
		}
	}
}
