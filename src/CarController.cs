/*
 * Drives a car the player steers sideways while it moves forward at speed.z, like the bike but
 * turning by yaw instead of leaning. Update sets the sideways speed from tilt or buttons and turns
 * the body and the front wheels to match. FixedUpdate moves the rigidbody while the state is
 * Playing. The first hit on a Car-tagged object spins both cars, shakes the camera and ends the
 * run.
 */
using UnityEngine;

public class CarController : BaseController {
	public Transform[] frontWheels;
	public bool rotateWheels = true;
	public float maxWheelAngle = 30;
	public float wheelsRotationSpeed = 15;

	void Start () {
		Init();
		if(gameplay.gameSettings.soundEnabled)
			audio.Play();
		lowSoundPitch = audio.pitch - 0.4f;
		normalSoundPitch = audio.pitch;
		highSoundPitch = audio.pitch + 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
		if(gameplay.gameState != GamePlay.GameState.Playing)
			return;
		if(gameplay.gameSettings.controlType == GameSettings.ControlType.Accelerometer) {
			float accelerationAbsValue = Mathf.Abs(Input.acceleration.x);
			if(accelerationAbsValue < 0.1f) {
				speed = new Vector3(0, 0, speed.z);
			}
			else if(0.1f < accelerationAbsValue && accelerationAbsValue < 0.2f) {
				speed = new Vector3(xSpeed / 4 * Mathf.Sign(Input.acceleration.x), 0, speed.z);
			}
			else if(0.2f <= accelerationAbsValue && accelerationAbsValue < 0.8f) {
				speed = new Vector3(xSpeed / 2 * Mathf.Sign(Input.acceleration.x), 0, speed.z);
			}
			else if(0.8f <= accelerationAbsValue && accelerationAbsValue < 1.0f) {
				speed = new Vector3(xSpeed * Mathf.Sign(Input.acceleration.x), 0, speed.z);
			}
			// Tilt yaws the car in the tilt direction, up to twice maxAngle at full tilt; for
			// example, maxAngle 10 and acceleration.x 0.5 give a 10 degree target.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 2*maxAngle*Input.acceleration.x, 0), Time.deltaTime*rotationSpeed);
			CheckGUIButtons(false);
		}
		else if(gameplay.gameSettings.controlType == GameSettings.ControlType.Touch) {
			ChangeCarRotation();
			CheckGUIButtons(true);
		}
		// This runs after either control branch, so the wheels follow the sideways speed under
		// both control types.
		ChangeHorizontalWheelsRotation();
	}
	
	void ChangeCarRotation() {
		if (speed.x > 0) {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, maxAngle, 0), 
			                                           Time.deltaTime * rotationSpeed);
		}
		else if (speed.x < 0) {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, -maxAngle, 0), 
			                                           Time.deltaTime * rotationSpeed);
		}
		else {
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity,
			                                           Time.deltaTime * rotationSpeed);
		}		
	}
	void ChangeHorizontalWheelsRotation() {
		if(!rotateWheels)
			return;
		foreach(Transform wheel in frontWheels) {
			if (speed.x > 0) {
				// The target keeps each wheel's current x and z angles, so only its steering yaw
				// changes, heading toward maxWheelAngle (30 degrees by default).
				wheel.rotation = Quaternion.Slerp(wheel.rotation, Quaternion.Euler(wheel.eulerAngles.x, maxWheelAngle, wheel.eulerAngles.z), 
				                                           Time.deltaTime * wheelsRotationSpeed);
			}
			else if (speed.x < 0) {
				wheel.rotation = Quaternion.Slerp(wheel.rotation, Quaternion.Euler(wheel.eulerAngles.x, -maxWheelAngle, wheel.eulerAngles.z), 
				                                           Time.deltaTime * wheelsRotationSpeed);
			}
			else {
				wheel.rotation = Quaternion.Lerp(wheel.rotation, Quaternion.Euler(wheel.eulerAngles.x, 0, wheel.eulerAngles.z),
				                                           Time.deltaTime * wheelsRotationSpeed);
			}		
		}
	}
	void FixedUpdate() {
		if(gameplay.gameState == GamePlay.GameState.Playing)
			rigidbody.MovePosition(rigidbody.position + speed * Time.deltaTime);
	}
	
	void OnCollisionEnter(Collision collision) {
		if(gameplay.gameState == GamePlay.GameState.GameOver)
			return;
		if(collision.gameObject.tag == "Car") {
			rigidbody.constraints = RigidbodyConstraints.None;
			collision.rigidbody.constraints = RigidbodyConstraints.None;
			// The torque grows with forward speed and is applied as a direct change in angular
			// velocity, so mass is ignored. At speed.z 20 it is 20000 along this car's direction
			// of travel, and the other car gets the same amount along its reversed velocity.
			float torque = speed.z * 1000;
			rigidbody.AddTorque(rigidbody.velocity.normalized * torque, ForceMode.VelocityChange);
			collision.rigidbody.AddTorque(-collision.rigidbody.velocity.normalized * torque, ForceMode.VelocityChange);
			Camera.main.animation.Play("CameraShake");
			audio.Stop();
			gameplay.gameState = GamePlay.GameState.GameOver;
			gameplay.ShowGameOverWindow();
		}
	}
}
