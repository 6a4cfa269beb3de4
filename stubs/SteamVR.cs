// Stand-in for SteamVR: the headset's camera, put on the tracked head object in the scene.
using UnityEngine;

public class SteamVR_Render : MonoBehaviour {
    static SteamVR_Render top;

    void OnEnable() {
        top = this;
    }

    public static SteamVR_Render Top() => top;
}
