/*
 * Drives a bike the player steers sideways while it moves forward at speed.z. Update turns phone
 * tilt or on-screen buttons into a sideways speed and a lean, and FixedUpdate moves the rigidbody
 * by that speed. A hit on anything tagged Car ends the run. All three handlers act only while the
 * shared gameplay state allows it, and the collision sets GameOver, so the crash is handled once.
 */
using UnityEngine;

public class BikeController : BaseController {
	public GameObject driver;
	public GameObject driverRagDollPrefab;

	void Start () {
		Init();
		if(gameplay.gameSettings.soundEnabled)
			audio.Play();
		// The three pitches come from the clip's pitch as set on the AudioSource, 0.4 lower and
		// 0.5 higher; for example, a pitch of 1 gives 0.6, 1 and 1.5.
		lowSoundPitch = audio.pitch - 0.4f;
		normalSoundPitch = audio.pitch;
		highSoundPitch = audio.pitch + 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
		if(gameplay.gameState != GamePlay.GameState.Playing)
			return;
		// Tilt is sorted into bands by size. For example, acceleration.x of -0.5 falls in the 0.2
		// to 0.8 band and sets the x speed to -xSpeed/2, while anything below 0.1 makes the bike
		// go straight.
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
			// The bike leans by rolling around z, away from the tilt, up to twice maxAngle at full
			// tilt, and eases toward that angle at rotationSpeed.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, -2*maxAngle*Input.acceleration.x), Time.deltaTime*rotationSpeed);
			CheckGUIButtons(false);
		}
		else if(gameplay.gameSettings.controlType == GameSettings.ControlType.Touch) {
			ChangeBikeRotation();
			CheckGUIButtons(true);
		}
	}
	
	void ChangeBikeRotation() {
		if (speed.x > 0) {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, -maxAngle), 
			                                           Time.deltaTime * rotationSpeed);
		}
		else if (speed.x < 0) {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, maxAngle), 
			                                           Time.deltaTime * rotationSpeed);
		}
		else {
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity,
			                                           Time.deltaTime * rotationSpeed);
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
			// Freeing every constraint on both bodies lets physics tumble them after the hit.
			rigidbody.constraints = RigidbodyConstraints.None;
			collision.rigidbody.constraints = RigidbodyConstraints.None;
			BoxCollider col = GetComponent<BoxCollider>();
			col.size = new Vector3(0.1f, col.size.y, col.size.z);
			// Both pushes grow with forward speed: at speed.z 20 the bike gets an impulse of 600
			// against its motion and the ragdoll a force of 10000.
			float torque = speed.z * 500;
			float force = speed.z * 30;
			
			GameObject driverRag = Instantiate(driverRagDollPrefab, driver.transform.position, driver.transform.rotation) as GameObject;
			
			rigidbody.AddForce(-rigidbody.velocity.normalized * force, ForceMode.Impulse);
			driverRag.rigidbody.AddForce(-rigidbody.velocity.normalized * torque);
			driver.SetActive(false);
			
			audio.Stop();
			gameplay.gameState = GamePlay.GameState.GameOver;
			gameplay.ShowGameOverWindow();
		}
	}
}
