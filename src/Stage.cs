/*
 * Base for all stages: static screen size and scale factors relative to an 800×480 layout, an
 * UpdateEvent whose handlers are also kept in a list, and shortcuts to the owning Game's world and
 * state. UpdateWorld raises that event with the frame's delta time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

 public abstract class Stage : MonoBehaviour
 {
	public static FixedPoint FixX { get; private set; }
	public static FixedPoint FixY { get; private set; }
	public static FixedPoint FixNoStretch { get; private set; }
	public static int ScreenWidth { get; private set; }
	public static int ScreenHeight { get; private set; }
	
	public static void UpdateFixVariables()
	{
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;

		// 1280×720 gives FixX 1.6 and FixY 1.5, so FixNoStretch is 1.5, the largest scale at which
		// 800×480 still fits.
		FixX = ScreenWidth / 800.0f;
		FixY = ScreenHeight / 480.0f;
		FixNoStretch = MathFixed.Min( FixX, FixY );
	}

	public event EventHandler UpdateEvent
	{
		add
		{
			m_updateEvent += value;
			m_allEventHandlers.Add(value);
		}
		remove
		{
			m_updateEvent -= value;
			m_allEventHandlers.Remove(value);
		}
	}

	public Game Game { get; set; }
	public World World { get { return Game.World; } }
	public WorldWarriorsManager Warriors { get { return World.Warriors; } set { World.Warriors = value; } }	
	public SharedState SharedState { get { return Game.SharedState; } }
	protected IGeneralWrappers Wrappers { get { return global::Game.Wrappers; } }
	
	public class UpdateEventArgs : EventArgs
	{
		public UpdateEventArgs( FixedPoint fDeltaTime )
		{
			DeltaTime = fDeltaTime;
		}

		public FixedPoint DeltaTime { get; private set; }
	}
	
	public virtual void SetupWorld( World world )
	{
		// Subclasses call this first and subscribe afterwards; if it ran later, it would drop
		// their new handlers.
		RemoveAllUpdateEvents();
	}
	
	public virtual void CleanupWorld( World world )
	{
	}

	private void RemoveAllUpdateEvents()
	{
		// Each removal goes through the remove accessor, which shrinks the list, so the loop ends.
		while( m_allEventHandlers.Count > 0 )
			UpdateEvent -= m_allEventHandlers[ 0 ];
	}

	public virtual void UpdateWorld( World world, FixedPoint fDeltaTime )
	{
		m_updateEvent.SafeRaise( this, new UpdateEventArgs( fDeltaTime ) );
	}

	public virtual void RenderParticles(World world)
	{

	}

	private EventHandler m_updateEvent;
	private readonly List<EventHandler> m_allEventHandlers = new List<EventHandler>();
}
