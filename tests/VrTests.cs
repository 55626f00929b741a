/*
 * Drives the VR scripts through Player.RunFrame, in the scene the example builds, and checks the
 * menu's turn, the stereo depth, the VR toggle and the logo. The constructor empties the scene and
 * resets the static state an earlier test may have changed: VR_mode_state, Screen.dpi and the
 * platform. Frame sets the camera to the given yaw and to the pitch field, sets the touches and
 * runs one frame. Start runs in the first frame a test runs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class VrTests
{
    readonly GameObject camera, menuRoot, logo;
    readonly StereoController stereo;
    readonly VRmodeQuickSwitch quickSwitch;
    readonly Cardboard cardboard;
    float pitch;

    /// <summary>
    /// These are eight-pixel moves. Screen y grows upward in Unity, so Down has a negative y.
    /// </summary>
    static readonly Vector2 Down = new Vector2(0, -8), Up = new Vector2(0, 8);

    // The scene that the example builds, made anew for each test.
    public VrTests()
    {
        Player.Clear();
        VRmodeQuickSwitch.VR_mode_state = true;
        Screen.dpi = 0;
        Application.platform = RuntimePlatform.LinuxPlayer;
        camera = new GameObject("Camera");
        menuRoot = new GameObject("UI_RotationRoot");
        logo = new GameObject("Canvas_logo2D");
        menuRoot.transform.parent = camera.transform;
        camera.AddComponent<Ui_RotativeMenu>().UI_RotationRoot = menuRoot.transform;
        stereo = camera.AddComponent<StereoController>();
        quickSwitch = camera.AddComponent<VRmodeQuickSwitch>();
        quickSwitch.logo2D_inVRmodeOnly = true;
        cardboard = new GameObject("Cardboard").AddComponent<Cardboard>();
    }

    void Frame(float yaw, float seconds, TouchPhase phase, params Vector2[] moves)
    {
        camera.transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        Input.touches = moves.Select(d => new Touch { phase = phase, deltaPosition = d }).ToArray();
        Player.RunFrame(seconds);
    }

    void Frame(float seconds, params Vector2[] moves) => Frame(0, seconds, TouchPhase.Moved, moves);

    /// <summary>
    /// Unrounded, unlike the example, so each assert passes its own precision.
    /// </summary>
    static float Yaw(Transform t) => MathF.Atan2(t.forward.x, t.forward.z) / Mathf.Deg2Rad;

    [Theory]
    [InlineData(0f)]
    [InlineData(20f)]
    public void MenuHoldsItsPlaceUntilTheTurnPassesTheLimit(float pitch)
    {
        this.pitch = pitch;
        foreach (float yaw in new[] { 0f, 30f, 50f })
        {
            Frame(yaw, 0.1f, TouchPhase.Moved);
            Assert.Equal(0, Yaw(menuRoot.transform), 2);
        }
        // At 90 degrees the menu has turned to 40, trailing the head by 50, while turns of up to
        // 50 left it at 0. A pitch of 20 must not change this.
        Frame(90, 0.1f, TouchPhase.Moved);
        Assert.Equal(40, Yaw(menuRoot.transform), 2);
    }

    [Theory]
    [InlineData(240f, 0.845f)]
    [InlineData(0f, 1f)]
    public void StartSetsStereoDepthFromScreenSizeAndVrModeFromState(float dpi, float multiplier)
    {
        Screen.width = 480;
        Screen.height = 800;
        Screen.dpi = dpi;
        stereo.stereoMultiplier = 0.5f;
        VRmodeQuickSwitch.VR_mode_state = false;
        cardboard.VRModeEnabled = true;
        Frame(0.1f);
        Assert.Equal(multiplier, stereo.stereoMultiplier, 3);
        Assert.False(cardboard.VRModeEnabled);
    }

    [Fact]
    public void TwoFingersSwipingDownToggleVrModeOnceASecond()
    {
        // Start turns VR mode on from VR_mode_state, and then the swipe at 0.1 s turns it off. The
        // swipe at 0.6 s is ignored. The swipe at 1.3 s, after an idle frame, turns VR mode back
        // on.
        Frame(0.1f, Down, Down);
        Assert.False(cardboard.VRModeEnabled);
        Frame(0.5f, Down, Down);
        Assert.False(cardboard.VRModeEnabled);
        Frame(0.6f);
        Frame(0.1f, Down, Down);
        Assert.True(cardboard.VRModeEnabled);
    }

    [Fact]
    public void OneFingerTogglesOnlyOnAndroidInVrMode()
    {
        Frame(0.1f, Down);
        Assert.True(cardboard.VRModeEnabled);
        Application.platform = RuntimePlatform.Android;
        Frame(0.1f, Down);
        Assert.False(cardboard.VRModeEnabled);
        // On Android a single finger turned VR mode off. Once it is off, a single finger does not
        // turn it back on, even after more than a second.
        Frame(1.1f);
        Frame(0.1f, Down);
        Assert.False(cardboard.VRModeEnabled);
    }

    [Fact]
    public void UpwardSwipesAndFingersNotMovingDoNotToggle()
    {
        Frame(0.1f, Up, Up);
        Frame(0, 0.1f, TouchPhase.Began, Down, Down);
        Assert.True(cardboard.VRModeEnabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LogoShowsInVrModeOnlyWhenAsked(bool inVrModeOnly)
    {
        quickSwitch.logo2D_inVRmodeOnly = inVrModeOnly;
        VRmodeQuickSwitch.VR_mode_state = false;
        Frame(0.1f);
        Assert.Equal(!inVrModeOnly, logo.activeSelf);
        VRmodeQuickSwitch.VR_mode_state = true;
        Frame(0.1f);
        Assert.True(logo.activeSelf);
    }
}
