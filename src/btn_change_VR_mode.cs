using UnityEngine;

/// <summary>
/// Empty behaviour, so attaching it does not change VR mode.
/// </summary>
public class btn_change_VR_mode : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
