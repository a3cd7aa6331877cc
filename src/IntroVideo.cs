/*
 * Plays a full-screen intro movie in a coroutine started from Start, then limits auto-rotation to
 * landscape and sets a flag; UpdateWorld switches to strNextStageName once that flag is set.
 */
using UnityEngine;
using System.Collections;

public class IntroVideo : Stage
{
	public string strNextStageName;

	protected bool m_bFinishedPlayingVideo = false;
	protected Phase m_delayBeforeSwitching = new Phase();

	public IEnumerator PlayTalriTecVideo()
	{
		Handheld.PlayFullScreenMovie( "gi.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
		
		// Each WaitForSeconds step lasts at least one frame, so this waits at least two seconds
		// and 200 frames.
		for( int nI=0; nI<200;  ++nI )
			yield return new WaitForSeconds( 0.01f );

		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;

		m_bFinishedPlayingVideo = true;
	}

	public void Start()
	{
		StartCoroutine( PlayTalriTecVideo() );
	}
	public override void UpdateWorld(World world, FixedPoint fDeltaTime)
	{
		base.UpdateWorld(world, fDeltaTime);

		if( m_bFinishedPlayingVideo )
			Game.FindAndSwitchToStage( strNextStageName );
	}
}
