using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; its mesh and material fields are never used in its own code.
/// </summary>
public class TestCamScript : MonoBehaviour {
	Mesh mesh;
	public Material material;
	
	// Use this for initialization
	void Start () {
	}
	
	void OnPostRender()
	{
	}
}
