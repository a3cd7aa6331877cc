/*
 * Holds the widgets shown over one level object: a health bar, a sell button, reload and
 * production progress bars, enchantment icons and a caged slave. The constructor builds and styles
 * them, and Update passes the camera's GUI alpha to them and then updates each one after the base
 * GUI.
 */
using UnityEngine;

public class LevelObjGUI : ModelGUI
{
	public LevelObjGUI( Battle battle, World world, Model levelObjModel ) :
		base( battle, world, levelObjModel, Global.Consts.UI.HealthBar.LevelObjGUIBarWidthMax * Stage.FixNoStretch )
	{
		HealthBar = new HealthBar( this );
		// Keeps a live building's bar at least this many pixels long, however low its health.
		HealthBar.MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch;

		SellButton = new SellButton( this );
		
		ReloadBar = new ProgressBar( this );
		ReloadBar.Colour = Global.Consts.UI.ReloadWeaponsBar.Colour;
		ReloadBar.FrontAlpha = Global.Consts.UI.ReloadWeaponsBar.FrontAlpha;
		ReloadBar.BackAlpha = Global.Consts.UI.ReloadWeaponsBar.BackAlpha;
		
		ProductionBar = new ProgressBar( this );
		ProductionBar.Colour = Global.Consts.UI.ResourceProductionBar.DefaultColour;
		ProductionBar.FrontAlpha = Global.Consts.UI.ResourceProductionBar.FrontAlpha;
		ProductionBar.BackAlpha = Global.Consts.UI.ResourceProductionBar.BackAlpha;

		LevelObjEnchantment = new LevelObjEnchantment( this );
		SlaveInCage = new LevelObjSlave( this );
	}
	
	// -------------------------------------------------------------------------
	// building health bar
	// -------------------------------------------------------------------------

	public HealthBar HealthBar
	{
		get;
		private set;
	}

	// -------------------------------------------------------------------------
	// enchantment icons
	// -------------------------------------------------------------------------

	public LevelObjEnchantment LevelObjEnchantment
	{
		get;
		private set;
	}

	// -------------------------------------------------------------------------
	// sell button
	// -------------------------------------------------------------------------
	
	public SellButton SellButton
	{
		get;
		private set;
	}

	// -------------------------------------------------------------------------
	// reload bar
	// -------------------------------------------------------------------------
	
	public ProgressBar ReloadBar
	{
		get;
		private set;
	}

	// -------------------------------------------------------------------------
	// production bar
	// -------------------------------------------------------------------------
	
	public ProgressBar ProductionBar
	{
		get;
		private set;
	}

	// -------------------------------------------------------------------------
	// slave in cage
	// -------------------------------------------------------------------------
	public LevelObjSlave SlaveInCage
	{
		get;
		private set;
	}

	// -------------------------------------------------------------------------
	// update
	// -------------------------------------------------------------------------
	
	public override void Update( FixedPoint fDeltaTime )
	{
		base.Update( fDeltaTime );

		// The alpha is read from the active camera every frame, so the widgets fade along with the
		// camera's GUI.
		FixedPoint fAlphaMult = Battle.Game.World.ActiveCamera.GUIAlphaMult;
		// Alpha is set before the widget updates so they draw with this frame's value. The sell
		// button is not given one and is only updated.
		HealthBar.AlphaMult = fAlphaMult;
		SlaveInCage.SetTransparency(fAlphaMult);
		ReloadBar.AlphaMult = fAlphaMult;
		ProductionBar.AlphaMult = fAlphaMult;
		LevelObjEnchantment.SetTransparency(fAlphaMult);
		    
			HealthBar.Update( fDeltaTime );
		SlaveInCage.Update( fDeltaTime );
		SellButton.Update( fDeltaTime );
		ReloadBar.Update( fDeltaTime );
		ProductionBar.Update( fDeltaTime );
		LevelObjEnchantment.Update( fDeltaTime );
	}
}
