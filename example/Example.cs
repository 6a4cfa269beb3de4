// The start: it does the engine's part. It builds the scene that src/ expects, then runs each line of
// standard input as a frame (or as many as wait= asks), with the line's words as input, and prints
// what the screens show. README.md lists the words.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using NewtonVR;

/// <summary>
/// Owns one scene built in the static Host, plus handles to the parts that Step drives and Show
/// reads. Constructing another Example clears the Host, so only the newest instance's scene runs.
/// </summary>
public class Example {
    public Text timer;
    public Text vrTimer;
    public Image fader;
    public GameObject vrPlayer;
    public GameObject head;
    public GameObject hand;
    public GameObject bounds;
    public GameObject deathBox;

    public Example() {
        // Makes float.Parse in Step and ToString in Show use '.' as the decimal point, whatever
        // the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Clear();

        GameObject prefab = new GameObject("LocalPlayer");
        // Players selects objects by their PlayerController, so a prefab left among the roots
        // would be counted as player 0 and would receive every frame's messages.
        Host.roots.Remove(prefab); // a prefab is outside the scene
        prefab.AddComponent<CharacterController>();
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        prefab.AddComponent<NVRInteractableItem>();
        prefab.AddComponent<PlayerController>();
        Child("Camera", prefab).AddComponent<Camera>();

        PlayerManager manager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        manager.playerPrefab = prefab;
        manager.timerText = timer = NewText("Timer");
        manager.VRtimerText = vrTimer = NewText("VRTimer");
        timer.enabled = false;

        fader = new GameObject("ScreenFader").AddComponent<Image>();
        fader.color = new Color(0, 0, 0, 1);
        ScreenFadeController fadeController = new GameObject("ScreenFadeController").AddComponent<ScreenFadeController>();
        fadeController.fadeTime = 1;

        vrPlayer = new GameObject("Player");
        vrPlayer.AddComponent<Collider>();
        head = Child("Head", vrPlayer);
        // SteamVR_Render.Top() returns this component only from the first Frame on, when OnEnable
        // reaches new objects.
        head.AddComponent<SteamVR_Render>();
        hand = Child("Hand", vrPlayer);
        hand.AddComponent<NVRHand>();
        SupermanFlying flying = hand.AddComponent<SupermanFlying>();
        flying.player = vrPlayer;
        flying.pullFactor = 0.1f;
        flying.pullSensitivity = 0.2f;
        flying.shoulderHeightOffset = 0.3f;
        flying.shoulderHeightGO = new GameObject("ShoulderHeight");

        bounds = new GameObject("Bounds");
        bounds.AddComponent<Collider>();
        OutOfBoundsFade outOfBounds = bounds.AddComponent<OutOfBoundsFade>();
        outOfBounds.player = vrPlayer;
        outOfBounds.fadeControllerGO = fadeController.gameObject;
        outOfBounds.fullyFadedDist = 2;

        deathBox = new GameObject("DeathBox");
        deathBox.AddComponent<Collider>();
    }

    static GameObject Child(string name, GameObject parent) {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static Text NewText(string name) {
        Text text = new GameObject(name).AddComponent<Text>();
        text.color = Color.white;
        return text;
    }

    /// <summary>The local players, in the order they joined.</summary>
    public List<GameObject> Players => Host.Objects().Where(o => o.GetComponent<PlayerController>() != null).ToList();

    /// <summary>
    /// Applies all of a line's words first, in order, and only then runs the frames, so every input
    /// in a line lands before its first frame. An empty line runs one frame, and the last wait= in
    /// a line wins.
    /// </summary>
    public void Step(string line) {
        int frames = 1;
        NVRHand nvrHand = hand.GetComponent<NVRHand>();
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
            string[] parts = word.Split('=');
            string value = parts.Length > 1 ? parts[1] : null;
            // The index counts into Players as it stands at that word. A missing value or an index
            // past the end throws.
            GameObject player = parts[0] is "fall" or "grab" or "drop" ? Players[int.Parse(value)] : null;
            switch (parts[0]) {
                // With deltaTime at 0.02, wait=0.2 gives 10 frames and wait=149.9 gives 7495.
                // Round absorbs float error in the quotient, and wait=0 runs no frame.
                case "wait": frames = (int)Math.Round(float.Parse(value) / Time.deltaTime); break;
                case "fall": player.SendMessage("OnTriggerEnter", deathBox.GetComponent<Collider>()); break;
                case "grab":
                    player.GetComponent<NVRInteractableItem>().IsAttached = true;
                    player.transform.position = hand.transform.position;
                    break;
                case "drop":
                    player.GetComponent<NVRInteractableItem>().IsAttached = false;
                    // y = 0 is the ground for CharacterController.Move, so the dropped player is
                    // on the ground before the collision message.
                    player.transform.position = player.transform.position with { y = 0 };
                    player.SendMessage("OnCollisionEnter", new Collision());
                    break;
                // use=1 sets both flags; any other value, or none, clears both. The frame loop
                // below clears UseButtonDown after each frame, so it stays true for one frame
                // while UseButtonPressed holds.
                case "use": nvrHand.UseButtonDown = nvrHand.UseButtonPressed = value == "1"; break;
                // Local to vrPlayer; the value must be three comma-separated numbers.
                case "hand": hand.transform.localPosition = ParseVector(value); break;
                case "head": head.transform.localPosition = ParseVector(value); break;
                case "out": bounds.SendMessage("OnTriggerExit", vrPlayer.GetComponent<Collider>()); break;
                case "load": Host.Objects().ToList().ForEach(o => o.SendMessage("OnLevelWasLoaded")); break;
                default:
                    // Underscores stand for spaces: Mouse_X names the axis "Mouse X", and
                    // joystick_1_button_7 names the key "joystick 1 button 7".
                    string name = parts[0].Replace('_', ' ');
                    // A bare word is a key that is down for the first frame only, because
                    // Host.Frame clears keysDown. An axis keeps its value across steps until a
                    // word sets it again.
                    if (value == null) {
                        Input.keysDown.Add(name);
                    } else {
                        Input.axes[name] = float.Parse(value);
                    }
                    break;
            }
        }
        for (int i = 0; i < frames; i++) {
            Host.Frame();
            nvrHand.UseButtonDown = false;
        }
    }

    /// <summary>
    /// Numbers past three are ignored; fewer than three throw.
    /// </summary>
    static Vector3 ParseVector(string value) {
        float[] xyz = value.Split(',').Select(float.Parse).ToArray();
        return new Vector3(xyz[0], xyz[1], xyz[2]);
    }

    public string Show() {
        StringBuilder screen = new StringBuilder();
        string colour = timer.color == Color.red ? "red" : "white";
        // Newlines in the VR text become " / " so that each row stays on one output line.
        screen.AppendLine($"timer: {(timer.enabled ? timer.text : "off")} ({colour}) | VR: {vrTimer.text.Replace("\n", " / ")} | fader alpha {Show(fader.color.a)}");
        List<GameObject> players = Players;
        for (int i = 0; i < players.Count; i++) {
            Transform body = players[i].transform;
            Transform camera = body.Find("Camera");
            string state = players[i].GetComponent<PlayerController>().isDead() ? "dead" : "alive";
            screen.AppendLine($"player {i}: at {Show(body.position)} facing {Show(body.eulerAngles.y)} pitch {Show(camera.eulerAngles.x)} {camera.GetComponent<Camera>().rect} {state}");
        }
        screen.AppendLine($"VR player: at {Show(vrPlayer.transform.position)}");
        return screen.ToString();
    }

    static string Show(Vector3 v) => $"({Show(v.x)}, {Show(v.y)}, {Show(v.z)})";

    /// <summary>
    /// MathF.Round(-0.004f, 2) is -0, and -0 + 0f is +0, which prints "0". The "0.##" format drops
    /// trailing zeros, so 1.50 shows as "1.5".
    /// </summary>
    static string Show(float value) => (MathF.Round(value, 2) + 0f).ToString("0.##"); // no "-0"

    static void Main() {
        Example game = new Example();
        // Stops at end of input. Show's text ends with a newline and WriteLine adds another, so
        // each step's screen is followed by a blank line.
        for (string line; (line = Console.ReadLine()) != null;) {
            game.Step(line);
            Console.WriteLine(game.Show());
        }
    }
}
