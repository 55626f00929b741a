using UnityEngine;

public class Ui_RotativeMenu : MonoBehaviour {

	public Transform UI_RotationRoot;
	
	private Vector3 lastForward;

	public float dotLimit = 0.5f;
	// Use this for initialization
	void Start () {
		UI_RotationRoot.rotation = transform.rotation;
		lastForward = transform.forward;
        lastForward.y = 0;

        UI_RotationRoot.rotation = transform.rotation;
	}




	// Update is called once per frame
	void LateUpdate () {
        Vector3 currentForward = this.transform.forward;
        currentForward.y = 0;

        Quaternion rotationDelta = Quaternion.FromToRotation(currentForward, lastForward);

        // Keep the previous rotation in case we need to revert it in the if below
        Quaternion oldRotation = UI_RotationRoot.rotation;

        // Always undo the motion in the UI to cancel out the camera rotation (at least temporarily)
        UI_RotationRoot.rotation = rotationDelta * UI_RotationRoot.rotation;


        // If we have rotated beyond some threshold, don't undo the rotation change.
        float dot = Vector3.Dot(currentForward, UI_RotationRoot.forward);
        if (dot < dotLimit)
        {
            UI_RotationRoot.rotation = oldRotation;
        }

        lastForward = currentForward;
        lastForward.y = 0;
    }
	
	
}
