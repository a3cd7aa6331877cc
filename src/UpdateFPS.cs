using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; it has no per-frame code of its own.
/// </summary>
public class UpdateFPS : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
