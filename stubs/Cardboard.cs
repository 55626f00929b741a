// Stand-in for the Cardboard SDK for Unity: the two behaviours that VRmodeQuickSwitch finds. No renderer: VR mode is a plain bool.
using UnityEngine;

public class Cardboard : MonoBehaviour {
    public bool VRModeEnabled { get; set; }
}

public class StereoController : MonoBehaviour {
    public float stereoMultiplier = 1f;
}
