/*
 * Runs one game session. Awake spawns the chosen player vehicle, lays two ground blocks end to end
 * and fills the first with traffic. Start then keeps spawning rows of obstacles and zombies one
 * block ahead of the player while the state is Playing. gameState is the flag the controllers
 * read, and SetPaused, the game-over path and the scene reloads change it along with
 * Time.timeScale. Game over records the best kills and time in PlayerPrefs and may show an
 * interstitial ad that was loaded earlier at random.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GamePlay : MonoBehaviour {
	public enum GameState { Playing, Paused, GameOver, Loading };
	const float distanceZ = 25.0f; 
	const float playerY = 0.1f;
	const float carY = 0.5f;
	const float coinY = 0.4f;
	const float magnetY = 0.8f;
	public GameObject groundBlockObject;
	public GameObject[] playerPrefabs;
	public GameObject[] obstaclePrefabs;
	public GameObject[] zombiePrefabs;
	public Transform[] lanes = new Transform[4];
	float endOffset = 10;
	GameObject groundBlockObjectCopy;
	public Transform player;
	float halfGroundSize;

	public float minTrafficDelay = 30.0f;
	public float maxTrafficDelay = 60.0f;
	public bool hasMagnet;
	
	int score;
	public Text scoreLabel;
	public Text scoreResult;
	public Text timeResult;
	public RectTransform lifeBar;
	public Animation energyBar;
	public GameState gameState;
	public CanvasGroup ingamePanel;
	public CanvasGroup gameoverPanel;
	public CanvasGroup pausePanel;
	public GameSettings gameSettings;
	float animTime = -1;
	float startTime;	
	SoundManager soundManager;

	const string MY_INTERSTITIAL_ID  = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
	bool isInterstitialReady;
	
	void Awake() {
		// The prefab index comes from the saved "tank" key, or 0 if none was saved, so the saved
		// value must stay within playerPrefabs.
		GameObject playerObj = Instantiate(playerPrefabs[PlayerPrefs.GetInt("tank", 0)]) as GameObject;
		playerObj.transform.position = new Vector3(0, playerY, 0);
		player = playerObj.transform;
		Camera.main.GetComponent<SmoothFollow>().target = player;
		
		gameSettings = GetComponent<GameSettings>();
		groundBlockObject.GetComponent<GroundBlock>().GenerateGround();
		halfGroundSize = groundBlockObject.GetComponent<GroundBlock>().halfLength;
		// копируем GroundBlock
		groundBlockObjectCopy = Instantiate(groundBlockObject, groundBlockObject.transform.position, groundBlockObject.transform.rotation) as GameObject;
		// The copy starts one full length (twice halfLength) ahead, so the two blocks meet end to
		// end.
		groundBlockObjectCopy.transform.position = groundBlockObject.transform.position + new Vector3(0, 0, halfGroundSize*2);
		// привязываем копии окружения
		groundBlockObject.GetComponent<GroundBlock>().otherBlock = groundBlockObjectCopy.transform;
		groundBlockObjectCopy.GetComponent<GroundBlock>().otherBlock = groundBlockObject.transform;
		groundBlockObject.GetComponent<GroundBlock>().CreateEnvironment();
		groundBlockObjectCopy.GetComponent<GroundBlock>().CreateEnvironment();
		// добавляем объекты
		float start = player.position.z + 50.0f;
		float end = groundBlockObject.transform.position.z + halfGroundSize;
		while(start <= end) {
			AddTrafficObjects(start);
			start += Random.Range(minTrafficDelay, maxTrafficDelay);
		}
	}
	
	void Start () {
		soundManager = FindObjectOfType<SoundManager>();
		startTime = Time.time;
		// The coroutine is started by name so SetPaused can stop it by the same name.
		StartCoroutine("GenerateTrafficObjects");
		// Init only runs once per process; the unit ID and handlers are set on every scene load,
		// and OnDestroy takes the handlers off again.
		if(!SA_Singleton<AndroidAdMobController>.Instance.IsInited) {		
			SA_Singleton<AndroidAdMobController>.instance.Init(string.Empty, MY_INTERSTITIAL_ID);
		}		
		SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(MY_INTERSTITIAL_ID);
		SA_Singleton<AndroidAdMobController>.instance.OnInterstitialLoaded += OnInterstisialsLoaded;
		SA_Singleton<AndroidAdMobController>.instance.OnInterstitialOpened += OnInterstisialsOpen;

		// загружаем шанс
		if(Random.Range(0, 2) == 1) {
			SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
		}
	}
	void OnDestroy() {
		SA_Singleton<AndroidAdMobController>.instance.OnInterstitialLoaded -= OnInterstisialsLoaded;
		SA_Singleton<AndroidAdMobController>.instance.OnInterstitialOpened -= OnInterstisialsOpen;
	}
	void OnInterstisialsLoaded() {
		isInterstitialReady = true;
	}
	void OnInterstisialsOpen() {
		if(gameState == GameState.Playing)
			SetPaused(true);
	}
	
	void ShowAd() {
		if(Random.Range(0, 3) == 1) {
			SA_Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
		}
	}
	
	public void SetPaused(bool paused) {
		// Stopping the animation resets it, so its time is saved in animTime and restored on
		// resume; -1 means nothing is saved.
		if(energyBar.animation.IsPlaying("EnergyBar")) {
			animTime = energyBar.animation["EnergyBar"].time;
			energyBar.animation.Stop("EnergyBar");
		}
		ingamePanel.gameObject.SetActive(!paused);
		pausePanel.gameObject.SetActive(paused);
		if(paused) {
			gameState = GameState.Paused;
			StopCoroutine("GenerateTrafficObjects");
			if(gameSettings.soundEnabled)
				player.audio.Pause();
			if(gameSettings.musicEnabled)
				FindObjectOfType<MusicManager>().audio.Pause();
			// timeScale 0 freezes physics and WaitForSeconds; RestartGame and ExitGame set it back
			// to 1 before loading a scene.
			Time.timeScale = 0;
		}
		else {
			// The state must be Playing before the coroutine starts, because otherwise its loop
			// exits at once.
			Time.timeScale = 1;
			gameState = GameState.Playing;
			StartCoroutine("GenerateTrafficObjects");
			if(gameSettings.soundEnabled)
				player.audio.Play();
			if(gameSettings.musicEnabled)
				FindObjectOfType<MusicManager>().audio.Play();
			if(animTime >= 0) {
				energyBar.animation["EnergyBar"].time = animTime;
				energyBar.animation.Play("EnergyBar");
				animTime = -1;
			}
		}
		soundManager.PlaySound(soundManager.clickSound);
	}
	
	IEnumerator GenerateTrafficObjects() {
		while(gameState == GameState.Playing) {
			// Dividing the distance gap by forward speed keeps rows 30 to 60 units apart at any
			// speed; for example, a 45 unit gap at speed.z 15 means a 3 second wait.
			float sec = Random.Range(minTrafficDelay, maxTrafficDelay) / player.GetComponent<BaseController>().speed.z;
			yield return new WaitForSeconds(sec);
			AddTrafficObjects(player.transform.position.z + halfGroundSize * 2);
		}
   }

	void  AddTrafficObjects(float zPos) {
		// r runs from 0 to 9: values 0 to 6 (70%) place one obstacle and one zombie group, and
		// values 7 to 9 (30%) fill every lane.
		int r = Random.Range(0, 10);
		// машина с зомби
 		if(0 <= r && r < 7) {
			int l = Random.Range(0, lanes.Length);
			AddObstacle(new Vector3(lanes[l].transform.position.x, 0, zPos), Random.Range(0, obstaclePrefabs.Length));
			int zombieLane = 0;
  			// The zombie lane is always a different lane from the obstacle for lanes 0 to 2. For
  			// any other lane zombieLane stays 0.
  			if(l == 0)
  				zombieLane = Random.Range(0, 2) == 1 ? 1 : 2;
  			else if(l == 1)
  				zombieLane = Random.Range(0, 2) == 1 ? 0 : 2;
  			else if(l == 2)
  				zombieLane = Random.Range(0, 2) == 1 ? 0 : 1;
			AddZombies(new Vector3(lanes[zombieLane].transform.position.x , 0.15f, zPos)); 
		}
		else if(r >= 7) {
			int zombieLane = -1;
			// In a full row each lane flips a coin between an obstacle and zombies, but once a
			// lane has zombies every later lane gets an obstacle. stopsC limits how many types
			// above 3 can appear. The last prefab is never picked here, and once stopsC reaches 0
			// only the first Length-3 prefabs are used.
			int stopsC = lanes.Length - 1;
			for(int i = 0; i < lanes.Length; i++) {
				int t = Random.Range(0, 2);
				if(zombieLane >= 0)
					t = 0;
				if(t == 0) {
					int type = 0;
					if(stopsC > 0) {
						type= Random.Range(0, obstaclePrefabs.Length-1);
						if(type > 3)
							stopsC--;
					}
					else  {
						type = Random.Range(0, obstaclePrefabs.Length-3);
					}
					AddObstacle(new Vector3(lanes[i].transform.position.x , 0, zPos), type);
				}
				else {
					AddZombies(new Vector3(lanes[i].transform.position.x , 0.15f, zPos)); 
					zombieLane = i;
				}
			}
			
		}
	}

	void AddObstacle(Vector3 position, int type) {
		GameObject obst = Instantiate(obstaclePrefabs[type], position, Quaternion.identity) as GameObject;
		// r picks the side: types 0 and 1 yaw by ±20 degrees, type 3 by ±170, types 2, 4 and 5
		// flip on x, and type 6 is centred at x 0.
		bool r = Random.Range(0, 2) == 1;
		
		switch(type) {
		case 0:
			obst.transform.rotation = Quaternion.Euler(0, r ? -20 : 20, 0);
			break;
		case 1:
			obst.transform.rotation = Quaternion.Euler(0, r ? -20 : 20, 0);
			break;
		case 2:
			obst.transform.localScale = new Vector3(r ? -1 : 1, 1, 1);
			break;
		case 3:
			obst.transform.rotation = Quaternion.Euler(0, r ? -170 : 170, 0);
			break;
		case 4:
			obst.transform.localScale = new Vector3(r ? -1 : 1, 1, 1);
			break;
		case 5:
			obst.transform.localScale = new Vector3(r ? -1 : 1, 1, 1);
			break;
		case 6:
			obst.transform.localScale = new Vector3(1, 1, 1);
			position.x = 0;
			obst.transform.position = position;
			break;
		}
		obst.transform.position = position;
	}

	void AddZombies(Vector3 position) {
		// Spawns one to three zombies. The offset is multiplied by i twice, so the first zombie
		// stands exactly at position and later ones spread wider. For example, the third with a z
		// draw of 5 lands 20 units ahead and up to 1 unit to the side.
		int count = Random.Range(0, 3) + 1;
		for(int i = 0; i < count; i++) {
			Vector3 offset = new Vector3(Random.Range(-0.5f, 0.5f), 0, Random.Range(1.0f, 10.0f)*i);
			Instantiate(zombiePrefabs[Random.Range(0, zombiePrefabs.Length)], position+offset*i, Quaternion.identity);
		}
	}
		
	public void AddScore(int s) {
		score += s;
		scoreLabel.text = score.ToString();
	}
	
	public void ShowGameOverWindow() {
		ingamePanel.alpha = 0;
		ingamePanel.blocksRaycasts = false;
		gameoverPanel.alpha = 1;
		gameoverPanel.blocksRaycasts = true;
	}
	
	public void RestartGame() {
		Time.timeScale = 1;
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void ExitGame() {
		Time.timeScale = 1;
		Application.LoadLevel(0);
	}
	
	 IEnumerator ShowGameOver(float delay) {
		gameState = GameState.GameOver;
		scoreResult.text = "Killed: " + score.ToString();
		// Time.time is scaled, so paused stretches are not counted. Each best is saved only when
		// beaten, and time is stored in whole rounded seconds.
		float time = Time.time - startTime;
		timeResult.text = "Time: " + Mathf.FloorToInt(time / 60)+":"+Mathf.FloorToInt(time % 60);
		if(PlayerPrefs.GetInt("kills", 0) < score)
			PlayerPrefs.SetInt("kills", score);
		if(PlayerPrefs.GetInt("time", 0) < Mathf.RoundToInt(time))
			PlayerPrefs.SetInt("time", Mathf.RoundToInt(time));
 		yield return new WaitForSeconds(delay);
		ingamePanel.animation.Play("hide_panel");
		gameoverPanel.gameObject.SetActive(true);
		gameoverPanel.animation.Play("show_panel");
		// Raycasts are enabled only after the show animation ends, so the panel's buttons cannot
		// be hit while it is still sliding in.
		yield return new WaitForSeconds(gameoverPanel.animation["show_panel"].length);
		gameoverPanel.blocksRaycasts = true;
		if(isInterstitialReady) {
			SA_Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
			
		}
	}
	
	public void OnGameOver() {
		StartCoroutine(ShowGameOver(2));
	}
	public void FireButtonEvent() {
		player.GetComponent<PlayerController>().OnFire();
	}
}
