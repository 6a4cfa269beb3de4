using UnityEngine;
using NewtonVR;

public class SupermanFlying : MonoBehaviour {
    public GameObject player;
    public float pullFactor;
    public float pullSensitivity;
    public float shoulderHeightOffset; //how far down from head the shoulder height is assumed to be
    int L_DeviceIndex;
    int R_DeviceIndex;
    Vector3 startPos;
    Vector3 currentPos;
    private bool ranOnce;
    private bool assignOnce;

    public GameObject shoulderHeightGO;
    NVRHand nvrHand;

    // Use this for initialization
    void Start ()
    {
        L_DeviceIndex = -1;
        R_DeviceIndex = -1;
        ranOnce = false;
        assignOnce = false;
    }
	
	void FixedUpdate ()
    {
        // The hand is cached once from FixedUpdate, so Update does nothing until the first physics
        // step has run.
        if ((GetComponent<NVRHand>() != null) && !assignOnce)
        {
            nvrHand = GetComponent<NVRHand>();
            assignOnce = true;
        }
    }

    void Update ()
    {
        if ((GetComponent<NVRHand>() != null) && nvrHand != null && nvrHand.UseButtonDown)
        {
        }

        if ((GetComponent<NVRHand>() != null) && nvrHand != null && nvrHand.UseButtonPressed)
        {
            // The reference point is rebuilt every frame the button is held, so it follows the
            // head rather than staying where the pull began.
            startPos = new Vector3(SteamVR_Render.Top().transform.position.x, SteamVR_Render.Top().transform.position.y - shoulderHeightOffset, SteamVR_Render.Top().transform.position.z);
            shoulderHeightGO.transform.position = startPos; //place shoulderHeightGO at current position of HMD - left shoulderHeightOffset offset so that we can place it un-rotated at the player's shoulder, for the distance-calculation ref pt
            currentPos = transform.position;
            Vector3 difference = currentPos - startPos;
            float magnitudeVals = difference.magnitude;
            Vector3 direction;

            //unit vector part
            if (magnitudeVals != 0)
            {
                direction = difference / magnitudeVals;
            }
            else
            {
                direction = Vector3.zero;
            }

            // Below pullSensitivity is a dead zone. Past it the step is a fixed pullFactor per
            // frame, regardless of distance, so speed follows frame rate. E.g. 0.1 at 90 fps moves
            // 9 units/s.
            if (magnitudeVals > pullSensitivity)
            {
                player.transform.position += (direction * pullFactor);
            }
        }
    }
}
