/*
 * Moves a CharacterController player from input supplied by other code. setInput stores the
 * movement axes and accumulates rotation, and jump flags a jump; FixedUpdate consumes both each
 * physics step. While the NewtonVR item is attached or the player is dead, a non-kinematic
 * Rigidbody takes over and movement is skipped. A collision after release restores controller
 * mode.
 */
using UnityEngine;
using NewtonVR;

public class PlayerController : MonoBehaviour {
	public float walkSpeed = 25.0f;
	public float jumpScale = 10.0f;
	public float gravity = 20.0f;

	private float forwardAxis;
	private float lateralAxis;
	private float lateralRotation;
	private float verticalRotation;
	private float verticalVelocity;
	private bool jumping;
	private bool dead;
	private bool grabbed;


	// Use this for initialization
	void Start () {
	}

	public void disablePlayer() {
		CharacterController charController = GetComponent<CharacterController>();
		charController.enabled = false;
		GetComponent<Rigidbody> ().isKinematic = false;
		dead = true;
	}

	public void enablePlayer() {
		CharacterController charController = GetComponent<CharacterController>();
		charController.enabled = true;
		GetComponent<Rigidbody> ().isKinematic = true;
		dead = false;
	}

	public bool isDead() {
		return dead;
	}

	public void OnTriggerEnter(Collider other) {
		if (other.gameObject.name.Equals ("DeathBox")) {
			disablePlayer();
		}
	}

	public void setInput(float forwardAxis, float lateralAxis,
		float lateralRotation, float verticalRotation) {
		this.forwardAxis = forwardAxis;
		this.lateralAxis = lateralAxis;
		// Rotation deltas are summed because several calls can arrive between physics steps;
		// FixedUpdate applies the total and resets it to zero.
		this.lateralRotation += lateralRotation;
		this.verticalRotation += verticalRotation;
	}

	public void jump() {
		CharacterController charController = GetComponent<CharacterController> ();
		if (charController.isGrounded) {
			jumping = true;
		}
	}
		

	void OnCollisionEnter(Collision collision)
	{
		NVRInteractableItem item = GetComponent<NVRInteractableItem> ();
		CharacterController charController = GetComponent<CharacterController>();

		if (grabbed && !item.IsAttached) {
			transform.rotation = Quaternion.identity;
			charController.enabled = true;
			GetComponent<Rigidbody> ().isKinematic = true;
			grabbed = false;
		}
	}

	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate() {
		float curLateralRot = lateralRotation;
		float curVerticalRot = verticalRotation;
		lateralRotation = 0;
		verticalRotation = 0;

		CharacterController charController = GetComponent<CharacterController>();

		NVRInteractableItem item = GetComponent<NVRInteractableItem> ();
		if (item.IsAttached) {
			GetComponent<Rigidbody> ().isKinematic = false;
			grabbed = true;
			charController.enabled = false;
		}

		if (dead || grabbed) {
			return;
		}

		if (jumping) {
			verticalVelocity = jumpScale;
		}

		transform.Rotate (Vector3.up * curLateralRot * 3f);
		GameObject camera = transform.Find ("Camera").gameObject;

		// The empty branches block pitch input that pushes past a limit: positive input is ignored
		// while camera pitch is between 20 and 100 degrees, and negative input while it is between
		// 100 and 345.
		if (curVerticalRot > 0 &&
		    (camera.transform.eulerAngles.x > 20f &&
		     camera.transform.eulerAngles.x < 100f)) {
		} else if (curVerticalRot < 0 &&
		           (camera.transform.eulerAngles.x < 345f &&
		            camera.transform.eulerAngles.x > 100f)) {
		} else {
			Vector3 axis = transform.TransformDirection (Vector3.right);
			Vector3 localPos = transform.TransformPoint (Vector3.zero);

			camera.transform.RotateAround (localPos, axis, curVerticalRot);
		}


		float curForwardAxis = forwardAxis;
		if (curForwardAxis < 0) {
			// Backward input is scaled to 75 percent, so -1 becomes -0.75 before walkSpeed is
			// applied.
			curForwardAxis *= .75f;
		}


		Vector3 velocity = new Vector3 (lateralAxis, 0, curForwardAxis);
		velocity = transform.TransformDirection (velocity) * walkSpeed;

		if (jumping || !charController.isGrounded) {
			velocity.y = verticalVelocity;

			charController.Move (velocity * Time.fixedDeltaTime);
		} else {
			// On the ground, a constant downward speed equal to gravity keeps the controller
			// pressed down, and accumulated vertical velocity resets.
			velocity.y = -gravity;
			verticalVelocity = 0;

			charController.Move (velocity * Time.fixedDeltaTime);
		}

		// Gravity is integrated each step. With the defaults, a jump starts at 10 and loses 0.4
		// per 0.02 s step, reaching zero after 25 steps.
		verticalVelocity -= (gravity * Time.fixedDeltaTime);
		if (jumping) {
			jumping = false;
		}
	}
}
