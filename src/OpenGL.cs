/*
 * Unity component holding a material, with an empty OnPostRender callback.
 */
using UnityEngine;

public class OpenGL : MonoBehaviour {
	
	public Material mat;
	
	void OnPostRender() {
	
	}
}
