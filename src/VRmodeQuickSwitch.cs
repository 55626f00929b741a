/*
 * Switches Cardboard VR mode on and off with a multi-finger downward swipe. Start finds any
 * missing references and scales the stereo effect to the screen's physical size. Each frame,
 * Update works out how many fingers the gesture needs and checks for it. On a match it flips the
 * shared static state and blocks further switches for one second using a coroutine. The state is
 * then applied to Cardboard and the 2D logo.
 */
using UnityEngine;
using System.Collections;

public class VRmodeQuickSwitch : MonoBehaviour {
    public Cardboard cardboard;
    public StereoController stereoControl;

    public GameObject canvas_logo2D;
    public bool logo2D_inVRmodeOnly;

    /// <summary>
    /// Static, so it is shared by every instance and keeps the chosen mode when the scene is
    /// reloaded.
    /// </summary>
    static public bool VR_mode_state = true;

    //touch number needed to switch VR-mode state
    public int neededTouchToSwitch = 2;

    private int touchNumberNeeded;

    private bool lockInteraction;

    /// <summary>
    /// Stays at 1 when the DPI is unknown or the screen is 4.6 inches or larger.
    /// </summary>
    private float screenScaleRatio = 1f;


    // Use this for initialization
    void Start()
    {

        if (canvas_logo2D == null)
        {
            canvas_logo2D = GameObject.Find("Canvas_logo2D");
        }

        if (cardboard == null)
        {
            cardboard = FindObjectOfType<Cardboard>();
        }

        if (stereoControl == null)
        {
            stereoControl = FindObjectOfType<StereoController>();
        }

        ComputeScreenRatio();
        stereoControl.stereoMultiplier = screenScaleRatio;

        cardboard.VRModeEnabled = VR_mode_state;
    }


    void ComputeScreenRatio()
    {
        //screen diagonal in inch
        float screenDiag;

        float dpi = Screen.dpi;

        if (dpi == 0)
        {
            print("can't detect DPI");
            return;
        }

        float h = Screen.height / dpi;
        float w = Screen.width / dpi;

        // Pythagoras on the size in inches. For example, 720x1280 at 320 dpi gives h=4 and w=2.25,
        // a diagonal of about 4.59, and a ratio of about 0.998.
        screenDiag = h * h + w * w;
        screenDiag = Mathf.Sqrt(screenDiag);

        print("screen diagonal = " + screenDiag);

        if (screenDiag < 4.6f)
        {
            screenScaleRatio = screenDiag / 4.6f;
        }

        print("screen ratio = " + screenScaleRatio);
    }




    void SetLogo2Dstate()
    {
        if (logo2D_inVRmodeOnly)
        {
            canvas_logo2D.SetActive(cardboard.VRModeEnabled);
        }
        else
        {
            canvas_logo2D.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (cardboard == null)
        {
            cardboard = FindObjectOfType<Cardboard>();
        }

        touchNumberNeeded = neededTouchToSwitch;

        if (Application.platform == RuntimePlatform.Android && cardboard.VRModeEnabled)
        {
                // If neededTouchToSwitch is 1, this becomes 0. The gesture test then sums nothing,
                // the dot product is 0, and the gesture can never match.
                touchNumberNeeded = neededTouchToSwitch - 1;
        }

        if (!lockInteraction && SearchForInteraction())
        {
            //here the switch
            VRmodeQuickSwitch.VR_mode_state = !VRmodeQuickSwitch.VR_mode_state;
            // Without the lock, a swipe that lasts several frames would flip the mode on every one
            // of those frames.
            lockInteraction = true;
            StartCoroutine(WaitSecondsLockInteraction());
        }
        
        // The state is applied every frame, so the static flag overrides any other change to
        // VRModeEnabled.
        cardboard.VRModeEnabled = VR_mode_state;
        SetLogo2Dstate();

    }



    IEnumerator WaitSecondsLockInteraction()
    {
        yield return new WaitForSeconds(1f);
        lockInteraction = false;
    }



    //our first gesture detector try
    bool SearchForInteraction()
    {
        //detect if number of touch is good
        if (Input.touchCount < touchNumberNeeded)
        {
            return false;
        }
        
        Vector2 cumulatedMoveVector = Vector2.zero;

        //check if each touch has a good phase
        for (int i = 0; i < touchNumberNeeded; i++)
        {
            // Only the first touchNumberNeeded touches are checked, and each must be moving in
            // this frame.
            Touch t = Input.GetTouch(i);

            if (t.phase != TouchPhase.Moved)
            {
                return false;
            }

            // Each delta is normalized so that every finger counts equally, however fast it moves.
            cumulatedMoveVector += t.deltaPosition.normalized;
        }

        //normalization
        cumulatedMoveVector.Normalize();

        //check if right direction
        if (Vector2.Dot(cumulatedMoveVector, new Vector2(0, -1)) < 0.5f)
        {
            return false;
        }

        return true;
    }

}
