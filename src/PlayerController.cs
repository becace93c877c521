/*
 * Drives the player's armed vehicle, with the same tilt or button steering as the other
 * controllers plus a cannon. The cannon turns toward where the player touches and fires one bullet
 * per reload. FixedUpdate moves the rigidbody while the state is Playing. Trigger hits with
 * obstacles cost health, and hits with zombies add score through GamePlay. When health runs out
 * the vehicle is hidden and GamePlay.OnGameOver starts the end of the run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class PlayerController : BaseController {
	public Transform cannon;
	public ParticleSystem shootFX;
	public GameObject bulletPrefab;
	public GameObject explosionPrefab;
	public Transform bulletStartPoint;
	public float cannonRotationSpeed = 15.0f;
	public float reloadSpeed = 1.0f;
	public int health = 100;
	float maxHealth = 100;
	SoundManager soundManager;
	Vector3 cannonDirection = Vector3.zero;
	bool canFire = true;
		
	void Start () {
		Init();
		soundManager = FindObjectOfType<SoundManager>();
		cannonDirection = transform.forward;
		// The health set on the component becomes the full-bar value.
		maxHealth = health;
	}
	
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
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 2 * maxAngle * Input.acceleration.x, 0), Time.deltaTime*rotationSpeed);
			CheckGUIButtons(false);
		}
		else if(gameplay.gameSettings.controlType == GameSettings.ControlType.Touch) {
			ChangeRotation();
			CheckGUIButtons(true);
		}
		foreach(var touch in Input.touches) {
			// Touches over UI do not aim; a touch aims at its own position.
			if(touch.phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(touch.fingerId)) { 
				// The direction runs from the player to the point where the touch ray meets the
				// flat plane through the player. Directions more than 60 degrees from forward are
				// ignored.
				Vector3 dir = getCannonDirection(touch.position);
				if(Vector3.Angle(transform.forward, dir) <= 60.0f) 
					cannonDirection = dir;
			}
		}
		
		RotateCannonToDirection();
	}

	
	public void OnFire() {
		if(!canFire)
			return;
		// canFire stays false until Reload finishes, so presses in between do nothing.
		canFire = false;
		shootFX.Play();

		soundManager.PlaySound(soundManager.shootSound);
		GameObject bullet = Instantiate(bulletPrefab, bulletStartPoint.position, bulletStartPoint.rotation) as GameObject; 
		bullet.GetComponent<Bullet>().Move(2000.0f);
		StartCoroutine(Reload());
	}
	 
	IEnumerator Reload() {
		gameplay.energyBar["EnergyBar"].speed = reloadSpeed;
		gameplay.energyBar.Play("EnergyBar");
		// The wait matches the sped-up bar: a 2 second clip at reloadSpeed 2 plays in 1 second,
		// and canFire returns at that point.
		yield return new WaitForSeconds(gameplay.energyBar["EnergyBar"].length / reloadSpeed);
		canFire = true;
	}
	
	void ChangeRotation() {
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
	
	Vector3 getCannonDirection(Vector3 target) {
		return (getWorldPoint(target) - transform.position) ;

	}
	
	Vector3 getWorldPoint(Vector3 screenPoint) {
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		Plane p = new Plane(Vector3.up, transform.position);
		float x = 0;
		if (p.Raycast(ray, out x)) {
			return ray.GetPoint(x);
		}
		return Vector3.zero;
	}
	
	void RotateCannonToDirection() {
		// A zero direction is skipped because LookRotation needs a non-zero vector, and the cannon
		// stops turning once it is within 0.5 degrees of the target.
		if (cannonDirection != Vector3.zero) {
			Quaternion quatDir = Quaternion.LookRotation(cannonDirection);
			if(Quaternion.Angle(cannon.rotation, quatDir) > 0.5f) {
				cannon.rotation = Quaternion.Slerp(cannon.rotation, quatDir,
				                                            cannonRotationSpeed * Time.deltaTime);
			}
		}
	}
	
	void FixedUpdate() {
		if(gameplay.gameState == GamePlay.GameState.Playing)
			rigidbody.MovePosition(rigidbody.position + speed * Time.deltaTime);
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.tag == "Obstacle") {
			// An ExplosiveObstacle supplies its own damage, while any other obstacle costs a flat
			// 10.
			if(other.GetComponent<ExplosiveObstacle>() != null) {
				Hurt(other.GetComponent<ExplosiveObstacle>().damage);
				other.GetComponent<ExplosiveObstacle>().Explode();
			}
			else {
				Hurt(10);
				soundManager.PlaySound(soundManager.fireSound);
			}
		}
		else if(other.tag == "Zombie") {
			other.GetComponent<Zombie>().Die();
			soundManager.PlaySound(soundManager.zombieSmashSounds[Random.Range(0, soundManager.zombieSmashSounds.Length)]);
			gameplay.AddScore(1);
		}
	}

	void Hurt(int damage) {
		health -= damage;
		if(health > 0) {
			// Because maxHealth is a float, the division is fractional. The bar's right edge
			// starts at offsetMax.x 100 at full health; health 50 of 100 gives val 62.5 and
			// offsetMax.x -62.5, and death sets -240.
			float val = -100 + 325 * (1 - health / maxHealth);
			gameplay.lifeBar.offsetMax = new Vector2(-val, gameplay.lifeBar.offsetMax.y);
			Camera.main.animation.Play("CameraShake");
		}
		else {
			// Disabling the collider stops further trigger hits from reaching Hurt.
			Destroy(GetComponent<Rigidbody>());
			collider.enabled = false;
			foreach(Renderer r in GetComponentsInChildren<Renderer>())
				r.enabled = false;
			foreach(ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
				p.Stop();
			if(PlayerPrefs.GetInt("sound", 1) == 1)
				audio.Play();
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			gameplay.lifeBar.offsetMax = new Vector2(-240, gameplay.lifeBar.offsetMax.y);
			// ShowGameOver sets the state to GameOver before its first wait, so Update and
			// FixedUpdate stop acting straight away.
			gameplay.OnGameOver();
		}
	}
}
