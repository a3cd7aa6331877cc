/*
 * Runs the current stage each frame and carries out stage switches. SwitchToStage only records the
 * request, switching at once when no stage is running. Otherwise Update switches after the current
 * stage's update. Update hands out accumulated frame time in steps of 1/120 s to 1 s.
 */
using UnityEngine;

public class StageManager
{
	public Stage StageCurrent { get; private set; }

	public StageManager( Game game )
	{
		m_game = game;
	}
	
	public void SwitchToStage( Stage stage )
	{
		m_stageNext = stage;
		
		//do we need to move to side vector
		if (m_game.SharedState.NextSide != ESide.Unknown)
		{
			m_game.SharedState.Side = m_game.SharedState.NextSide;
			m_game.SharedState.NextSide = ESide.Unknown;
		}
		
		

		if( StageCurrent == null )
			SwitchToNextStage();
	}

	public void CleanupCurrentStage()
	{
		if( StageCurrent != null )
		{
			StageCurrent.CleanupWorld( m_game.World );
		}
	}

	private void SwitchToNextStage()
	{
		CleanupCurrentStage();

		StageCurrent = m_stageNext;
		m_stageNext = null;
		// Assigned before SetupWorld because the stage's World and SharedState go through Game.
		StageCurrent.Game = m_game;

		m_game.ResetWorld();
		StageCurrent.SetupWorld( m_game.World );
		StageCurrent.UpdateWorld( m_game.World, 0.001f ); // i.e. "Update once just for one frame at least"
		StageCurrent.UpdateWorld( m_game.World, 0.001f );
		m_bSetDeltaTimeToZero = true;
	}
	
	public void Update()
	{
		FixedPoint fMinFrameTime = 0.008333334f;
		FixedPoint fMaxFrameTime = 1.0f;

		float fRealDeltaTime = Time.deltaTime;
		if( m_bSetDeltaTimeToZero )
		{
			fRealDeltaTime = 0;
			m_bSetDeltaTimeToZero = false;
		}
		m_fDeltaTime += fRealDeltaTime;
		// After a 3 s stall this frame runs 1.0 s and leaves 2.0 s, which later frames drain about
		// one second at a time.
		FixedPoint fDeltaTime = MathFixed.Min( m_fDeltaTime, fMaxFrameTime ); // Clamp huge time gaps (e.g. when the app is launched).

		if( StageCurrent != null  &&  fDeltaTime >= fMinFrameTime )
		{
			m_fDeltaTime -= fDeltaTime.ToFloat();
			StageCurrent.UpdateWorld( m_game.World, fDeltaTime );
		}
		
		if( m_stageNext != null  &&  m_stageNext != StageCurrent )
		{
			SwitchToNextStage();
		}
	}

	private readonly Game m_game;
	private Stage m_stageNext;
	private float m_fDeltaTime;
	private bool m_bSetDeltaTimeToZero = true;
}
