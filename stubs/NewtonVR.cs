// Stand-in for NewtonVR: the hand and the grabbable item carry only the device state that the host sets.
using UnityEngine;

namespace NewtonVR {
    public class NVRInteractableItem : MonoBehaviour {
        /// <summary>True while a VR hand holds the item.</summary>
        public bool IsAttached;
    }

    public class NVRHand : MonoBehaviour {
        /// <summary>True in the frame that the use button goes down, and while it is held.</summary>
        public bool UseButtonDown;
        public bool UseButtonPressed;
    }
}
