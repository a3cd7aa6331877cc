/*
 * Tints the scene's ambient light only while this camera renders, moving it toward BestColor by
 * half of its side's combat effectiveness. OnPostRender then restores the saved colour so other
 * cameras render with the untouched ambient light.
 */
using UnityEngine;

public class WarriorsCam : MonoBehaviour 
{
	public ESide		Side;
	public Color		BestColor;

	protected Game		m_game;
	protected Color		m_colorAmbient;
	protected Color		m_colorDirectional;
	protected Light		m_lightDirectional;
	
	// ------------------------------------------------------------------------
	public void Start () 
	{		
		GameObject goGame = GameObject.Find("Game");
		m_game = goGame.GetComponent<Game>();

		GameObject lightGO = GameObject.Find("Directional Light");
		m_lightDirectional = lightGO.GetComponent<Light>();
	}

	// ------------------------------------------------------------------------
	public void OnPreRender() 
	{
		Battle battle = m_game.StageManager.StageCurrent as Battle;
		// Outside a Battle the effectiveness defaults to 0.5, which gives a lerp factor of 0.25
		// after halving.
		FixedPoint fpCombatEffectiveness = battle != null ? battle.GetCombatEffectiveness(Side, FixedPoint.Zero, false) : FixedPoint.FromFloat(0.5f);
		// Saved before tinting so OnPostRender can put the shared setting back.
		m_colorAmbient = RenderSettings.ambientLight;
		RenderSettings.ambientLight = Color.Lerp(m_colorAmbient, BestColor, (fpCombatEffectiveness * FixedPoint.FromFloat(0.5f)).ToFloat());
	}

	// ------------------------------------------------------------------------
	public void OnPostRender() 
	{
		RenderSettings.ambientLight = m_colorAmbient;
	}

} // class WarriorsCam
