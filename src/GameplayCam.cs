/*
 * After this camera renders, makes the Game object draw stage particles.
 */
using UnityEngine;

public class GameplayCam : MonoBehaviour
{
	public void OnPostRender()
	{
		GameObject go = GameObject.Find( "Game" );
		Game game = go.GetComponent<Game>();
		game.OnParticlesRender();
	}
}
