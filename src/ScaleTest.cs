using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; it has no behaviour of its own.
/// </summary>
public class ScaleTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}
}
