/*
 * Once the object named "Player" leaves this trigger volume, each frame measures the player's
 * straight-line distance from where it exited and passes it, with fullyFadedDist, to the screen
 * fade controller.
 */
using UnityEngine;

public class OutOfBoundsFade : MonoBehaviour {

	public GameObject player;
	public GameObject fadeControllerGO;

	public float fullyFadedDist;

	private ScreenFadeController screenFadeController;
	private bool isExit;
	private bool ranOnce;

	private Vector3 exitPos;
	private Vector3 currentPos;
	private float distance;

	void Start () {
		screenFadeController = fadeControllerGO.GetComponent<ScreenFadeController> ();
		isExit = false;
		ranOnce = false;
	}
	
	void Update () {
		if (isExit) {
			currentPos = player.transform.position;
			distance = (currentPos - exitPos).magnitude;	
			Debug.Log("distance = "+distance);
			screenFadeController.FadeInBlackOnDistance(distance, fullyFadedDist);
		}
	}

	void OnTriggerExit(Collider collided) {
		if (collided.transform.name == "Player") {
			isExit = true;
			// exitPos is overwritten on every exit, so distance is measured from the most recent
			// exit point.
			exitPos = collided.transform.position;
		}
	}
}
