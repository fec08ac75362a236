using UnityEngine;

/// <summary>
/// Has no behaviour; empty Start and Update.
/// </summary>
public class GetFont : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
}
