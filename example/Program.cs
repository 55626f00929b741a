// Plays Unity's part for the scripts: builds the scene a Unity scene would hold, feeds the head's turn
// and the touches a phone would, runs frames and prints what a player would see.
using System;
using System.Globalization;
using System.Linq;
using UnityCloud;
using UnityEngine;

if (args.Length < 3)
{
    Console.Error.WriteLine("usage: WIDTH HEIGHT DPI [android] < frames (YAW SECONDS [DX,DY ...] a line)");
    return 1;
}
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Screen.width = int.Parse(args[0]);
Screen.height = int.Parse(args[1]);
Screen.dpi = float.Parse(args[2]);
if (args.Length > 3 && args[3] == "android")
    Application.platform = RuntimePlatform.Android;

Console.WriteLine(BuildManifestObject.LoadCloudBuildManifest().ToJson());

var camera = new GameObject("Camera");
var menuRoot = new GameObject("UI_RotationRoot");
menuRoot.transform.parent = camera.transform;
camera.AddComponent<Ui_RotativeMenu>().UI_RotationRoot = menuRoot.transform;
var stereo = camera.AddComponent<StereoController>();
camera.AddComponent<VRmodeQuickSwitch>().logo2D_inVRmodeOnly = true;
var cardboard = new GameObject("Cardboard").AddComponent<Cardboard>();
var logo = new GameObject("Canvas_logo2D");

// In degrees, to a tenth; adding 0 turns a -0 into 0.
static float Yaw(Transform t) => MathF.Round(MathF.Atan2(t.forward.x, t.forward.z) / Mathf.Deg2Rad, 1) + 0f;

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length < 2)
        continue;
    camera.transform.rotation = Quaternion.Euler(0, float.Parse(words[0]), 0);
    Input.touches = words.Skip(2).Select(pair => pair.Split(','))
        .Select(d => new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(float.Parse(d[0]), float.Parse(d[1])) })
        .ToArray();
    Player.RunFrame(float.Parse(words[1]));
    Console.WriteLine("yaw {0:0.#} menu {1:0.#} vr {2} logo {3} stereo {4:0.###}",
        Yaw(camera.transform), Yaw(menuRoot.transform),
        cardboard.VRModeEnabled ? "on" : "off", logo.activeSelf ? "shown" : "hidden", stereo.stereoMultiplier);
}
return 0;
