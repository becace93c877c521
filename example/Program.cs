// The start: does Unity's part and no more (see README.md). It reads a typed command a line and
// prints the state after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Program {
	/// <summary>
	/// The order fixes each button's pointer id as its index plus one, so LeftButton is 1 and
	/// SlowButton is 4, and id 0 stays free for the tap command.
	/// </summary>
	static readonly string[] buttons = { "LeftButton", "RightButton", "FastButton", "SlowButton" };

	public static void Main() {
		// Invariant culture makes every number that State interpolates print with a dot whatever
		// the machine's locale, so the output is the same everywhere.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// BuildGameScene becomes the builder stored at index 1 of Engine.levels, the number the
		// load command passes on to Engine.Load.
		Engine.levels[1] = BuildGameScene;
		string line;
		// The loop stops when ReadLine gives null at the end of input; a blank or all-space line
		// is skipped with no echo and no state.
		while((line = Console.ReadLine()) != null)
			if(line.Trim() != "") {
				Console.WriteLine("> " + line.Trim());
				Run(line);
				Console.Write(State());
			}
	}

	/// <summary>
	/// The tag is set in the initializer before the parent, and a null parent leaves the object at
	/// the root.
	/// </summary>
	static GameObject New(string name, Transform parent = null, string tag = "Untagged") {
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.parent = parent;
		return g;
	}

	// A placeholder body: a Renderer without a mesh, and a box collider where it collides.
	static GameObject Body(string name, Transform parent = null, string tag = "Untagged", float w = 0, float h = 0, float l = 0, bool trigger = false) {
		GameObject g = New(name, parent, tag);
		g.AddComponent<Renderer>();
		// A collider is added only for a positive width, so h, l and trigger are ignored when w is
		// 0, as for Body("Tree"), which gets only a Renderer.
		if(w > 0) {
			BoxCollider c = g.AddComponent<BoxCollider>();
			c.size = new Vector3(w, h, l);
			c.isTrigger = trigger;
		}
		return g;
	}

	/// <summary>
	/// Every body starts fully frozen; callers loosen that themselves, as the bullet and the
	/// ragdoll do by setting None and the tank by turning kinematic.
	/// </summary>
	static Rigidbody Rb(GameObject g, float mass) {
		Rigidbody r = g.AddComponent<Rigidbody>();
		r.mass = mass;
		r.constraints = RigidbodyConstraints.FreezeAll;
		return r;
	}

	/// <summary>
	/// A clip carries nothing but its name, which State prints for each one-shot sound.
	/// </summary>
	static AudioClip Clip(string name) => new AudioClip { name = name };

	static AudioSource Audio(GameObject g, string clip) {
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = Clip(clip);
		return a;
	}

	static Animation Anim(GameObject g, string state, float length) {
		Animation a = g.AddComponent<Animation>();
		a.Add(state, length);
		return a;
	}

	static Text Label(string name, Transform parent) => New(name, parent).AddComponent<Text>();

	/// <summary>
	/// blocksRaycasts follows alpha, so a shown panel (alpha 1) blocks and a hidden one (alpha 0)
	/// does not; with a null anim no Animation is added, and State prints "-" for what it played.
	/// </summary>
	static CanvasGroup Panel(string name, Transform parent, float alpha, string anim) {
		GameObject g = New(name, parent);
		if(anim != null)
			Anim(g, anim, 0.5f);
		CanvasGroup c = g.AddComponent<CanvasGroup>();
		c.alpha = alpha;
		c.blocksRaycasts = alpha > 0;
		return c;
	}

	/// <summary>
	/// As a static method with one argument it can be passed straight to Select when the obstacle
	/// prefabs are built.
	/// </summary>
	static GameObject Prefab(GameObject g) => Engine.Prefab(g);

	/// <summary>
	/// The names given here are load-bearing: BaseController.Init looks up the four buttons by name
	/// with GameObject.Find, and State finds "FPS", "Bullet" and "DriverRagdoll" objects by name
	/// and counts zombies and obstacles by tag.
	/// </summary>
	public static void BuildGameScene() {
		GameObject cam = New("Main Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0, 5, -8);
		cam.transform.rotation = Quaternion.Euler(15, 0, 0);
		cam.AddComponent<Camera>();
		cam.AddComponent<SmoothFollow>();
		// State prints this camera animation's last played state, or "still" when none has been
		// played.
		Anim(cam, "CameraShake", 0.5f);

		// Audio returns the AudioSource, so .gameObject leads back to the "Music" object, which
		// also receives the MusicManager.
		Audio(New("Music"), "music").gameObject.AddComponent<MusicManager>();
		New("EventSystem").AddComponent<EventSystem>();

		Transform canvas = New("Canvas").transform;
		CanvasGroup ingame = Panel("IngamePanel", canvas, 1, "hide_panel");
		Text score = Label("Score", ingame.transform);
		score.text = "0";
		// AddComponent<RectTransform> replaces the object's plain Transform, and this has to
		// happen before the parent is set, because the parent is set through that new transform.
		RectTransform lifeBar = new GameObject("LifeBar").AddComponent<RectTransform>();
		lifeBar.parent = ingame.transform;
		// The bar starts at 100 on x, the value State prints as the life bar.
		lifeBar.offsetMax = new Vector2(100, 0);
		Animation energyBar = Anim(New("EnergyBar", ingame.transform), "EnergyBar", 2);
		Label("FPS", ingame.transform).gameObject.AddComponent<HUDFPS>();
		foreach(string b in buttons)
			New(b, ingame.transform).AddComponent<ControlButton>();
		// The game-over panel starts hidden (alpha 0, not blocking raycasts) and carries
		// "show_panel", while the in-game panel starts shown and carries "hide_panel".
		CanvasGroup gameover = Panel("GameoverPanel", canvas, 0, "show_panel");
		Text kills = Label("Kills", gameover.transform), time = Label("Time", gameover.transform);
		// The pause panel has full alpha but starts inactive and has no Animation.
		CanvasGroup pause = Panel("PausePanel", canvas, 1, null);
		pause.gameObject.SetActive(false);

		// One explosion prefab is shared by the tank and the explosive barrel.
		GameObject explosion = Prefab(Body("Explosion"));
		GameObject bullet = Body("Bullet");
		bullet.AddComponent<Bullet>();
		// The bullet's rigidbody is freed from FreezeAll so forces can move it; Prefab(bullet) is
		// called only further down, after its components are in place.
		Rb(bullet, 1).constraints = RigidbodyConstraints.None;

		// The tank has a 2 by 1 by 3 box, the "Player" tag and a kinematic body of mass 1000.
		GameObject tank = Body("Tank", null, "Player", 2, 1, 3);
		Rb(tank, 1000).isKinematic = true;
		Audio(tank, "tank explosion");
		GameObject cannon = Body("Cannon", tank.transform);
		GameObject muzzle = New("BulletStart", cannon.transform);
		// The muzzle sits 2 units ahead along the cannon's local z axis.
		muzzle.transform.localPosition = new Vector3(0, 0, 2);
		PlayerController tc = tank.AddComponent<PlayerController>();
		tc.cannon = cannon.transform;
		tc.bulletStartPoint = muzzle.transform;
		tc.shootFX = New("ShootFX", muzzle.transform).AddComponent<ParticleSystem>();
		tc.bulletPrefab = Prefab(bullet);
		tc.explosionPrefab = explosion;

		GameObject car = Body("Car", null, "Player", 1.6f, 1, 3.5f);
		Rb(car, 1000);
		Audio(car, "car engine");
		CarController cc = car.AddComponent<CarController>();
		// The wheels go in left then right order, and State prints them as [0] then [1].
		cc.frontWheels = new[] { Body("WheelL", car.transform).transform, Body("WheelR", car.transform).transform };

		GameObject bike = Body("Bike", null, "Player", 0.6f, 1, 2);
		Rb(bike, 150);
		Audio(bike, "bike engine");
		BikeController bc = bike.AddComponent<BikeController>();
		bc.driver = Body("Driver", bike.transform);
		GameObject ragdoll = Body("DriverRagdoll");
		// The ragdoll is a free 70-mass body, kept only as the bike's prefab.
		Rb(ragdoll, 70).constraints = RigidbodyConstraints.None;
		bc.driverRagDollPrefab = Prefab(ragdoll);

		// Slots 0 to 3 are traffic cars tagged "Car" with rigidbodies, and slots 4 to 6 are
		// trigger boxes tagged "Obstacle", of which only the barrel explodes.
		GameObject[] obstacles = new GameObject[7];
		for(int i = 0; i < 4; i++) {
			obstacles[i] = Body("TrafficCar" + i, null, "Car", 1.6f, 1, 3.5f);
			Rb(obstacles[i], 1000);
		}
		obstacles[4] = Body("Barrier", null, "Obstacle", 1.8f, 1, 0.5f, true);
		obstacles[5] = Body("Barrel", null, "Obstacle", 1, 1, 1, true);
		obstacles[5].AddComponent<ExplosiveObstacle>().explosionPrefab = explosion;
		obstacles[6] = Body("Wreck", null, "Obstacle", 8, 1, 2, true);
		GameObject zombie = Body("Zombie", null, "Zombie", 0.6f, 2, 0.6f, true);
		zombie.AddComponent<Zombie>();

		GameObject block = New("GroundBlock");
		// With the GroundBlock defaults, GenerateGround gives halfLength 10 * 20 / 2 = 100, so a
		// block centered at z 90 spans z -10 to 190.
		block.transform.position = new Vector3(0, 0, 90);
		GroundBlock gb = block.AddComponent<GroundBlock>();
		gb.groundTile = Prefab(Body("GroundTile"));
		gb.environmentPrefabs = new[] { Prefab(Body("Tree")), Prefab(Body("House")) };

		GameObject game = New("GamePlay");
		// This AudioSource is the one SoundManager plays through, and its recorded one-shots are
		// what State prints and then clears.
		Audio(game, "sounds");
		game.AddComponent<GameSettings>();
		SoundManager sm = game.AddComponent<SoundManager>();
		sm.clickSound = Clip("click");
		sm.shootSound = Clip("shoot");
		sm.fireSound = Clip("fire");
		sm.zombieSmashSounds = new[] { Clip("smash1"), Clip("smash2") };
		GamePlay gp = game.AddComponent<GamePlay>();
		gp.groundBlockObject = block;
		gp.playerPrefabs = new[] { Prefab(tank), Prefab(car), Prefab(bike) };
		gp.obstaclePrefabs = obstacles.Select(Prefab).ToArray();
		gp.zombiePrefabs = new[] { Prefab(zombie) };
		// gp.lanes must already hold at least four entries, since this loop only fills them; x =
		// 2i - 3 puts the lanes at -3, -1, 1 and 3.
		for(int i = 0; i < 4; i++) {
			gp.lanes[i] = New("Lane" + i).transform;
			gp.lanes[i].position = new Vector3(2 * i - 3, 0, 0);
		}
		gp.scoreLabel = score;
		gp.scoreResult = kills;
		gp.timeResult = time;
		gp.lifeBar = lifeBar;
		gp.energyBar = energyBar;
		gp.ingamePanel = ingame;
		gp.gameoverPanel = gameover;
		gp.pausePanel = pause;
	}

	/// <summary>
	/// Bad text throws a FormatException, which Run turns into an error line.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// A touch that begins at p; the pointer position follows it unless a button is held.
	static void AddTouch(int finger, Vector3 p) {
		// Each touch rebuilds the array with one more Began touch, keeping the ones already there.
		Input.touches = Input.touches.Append(new Touch { phase = TouchPhase.Began, fingerId = finger, position = new Vector2(p.x, p.y) }).ToArray();
		// A missing EventSystem counts as no pointers on the UI. For example, "tap 100 200" with
		// nothing pressed moves the pointer to (100, 200, 0), but with LeftButton held the pointer
		// stays where it was.
		if((EventSystem.current?.pointersOnUI.Count ?? 0) == 0)
			Input.mousePosition = p;
	}

	// A press on a ControlButton is a touch that begins on the UI; release and leave lift it.
	static void Pointer(string verb, string name) {
		// An unknown name gives IndexOf -1 and so id 0, and then Find returns null, which throws
		// and ends as an error line.
		int id = Array.IndexOf(buttons, name) + 1;
		IPointerDownHandler b = GameObject.Find(name).GetComponent<ControlButton>();
		PointerEventData e = new PointerEventData();
		if(verb == "press") {
			// The id goes into pointersOnUI before AddTouch, so this touch begins at the current
			// pointer position and does not move it.
			EventSystem.current.pointersOnUI.Add(id);
			AddTouch(id, Input.mousePosition);
			b.OnPointerDown(e);
		}
		else {
			// Release and leave both lift the pointer, but they call different handlers, each with
			// a fresh empty event.
			EventSystem.current.pointersOnUI.Remove(id);
			if(verb == "release")
				((IPointerUpHandler)b).OnPointerUp(e);
			else
				((IPointerExitHandler)b).OnPointerExit(e);
		}
	}

	public static void Run(string line) {
		// Empty entries are dropped, so several spaces separate words like one; a missing argument
		// throws IndexOutOfRange and is reported.
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch(a[0]) {
			case "pref": PlayerPrefs.SetInt(a[1], int.Parse(a[2])); break;
			case "load": Engine.Load(int.Parse(a[1])); break;
			// Reseeding the stub's random generator makes a run repeatable.
			case "seed": Random.seed = int.Parse(a[1]); break;
			// Only the x axis of the tilt is set.
			case "tilt": Input.acceleration = new Vector3(F(a[1]), 0, 0); break;
			case "press": case "release": case "leave": Pointer(a[0], a[1]); break;
			case "tap": AddTouch(0, new Vector3(F(a[1]), F(a[2]), 0)); break;
			case "frames":
				// A count of zero or less steps nothing.
				for(int i = int.Parse(a[1]); i > 0; i--)
					Engine.Step();
				break;
			case "click":
				// The UI buttons' calls on GamePlay; what they load happens at the end of the frame.
				GamePlay gp = Object.FindObjectOfType<GamePlay>();
				switch(a[1]) {
				case "fire": gp.FireButtonEvent(); break;
				case "pause": gp.SetPaused(true); break;
				case "resume": gp.SetPaused(false); break;
				case "restart": gp.RestartGame(); break;
				case "exit": gp.ExitGame(); break;
				default: throw new ArgumentException("no such button: " + a[1]);
				}
				Engine.Settle();
				break;
			default: throw new ArgumentException("unknown command: " + a[0]);
			}
		}
		catch(Exception e) {
			Console.WriteLine("error: " + e.Message);
		}
	}

	static string Panel(CanvasGroup c) {
		return $"alpha {c.alpha} raycasts {c.blocksRaycasts} active {c.gameObject.activeSelf} played {c.animation?.lastPlayed ?? "-"}";
	}

	static string On(bool b) => b ? "on" : "off";

	public static string State() {
		// The first line is always printed; the rest needs an active GamePlay.
		string s = $"level {Application.loadedLevel}  time scale {Time.timeScale}  time {Time.time:F2}\n";
		GamePlay gp = Object.FindObjectOfType<GamePlay>();
		if(gp == null)
			return s;
		// gp.player is used as a Transform, and its BaseController is whichever vehicle was
		// spawned.
		BaseController v = gp.player.GetComponent<BaseController>();
		Rigidbody rb = v.rigidbody;
		s += $"state {gp.gameState}  {v.gameObject.name} at {v.transform.position} rotation {v.transform.eulerAngles} speed {v.speed} pitch {v.audio.pitch:F2} sound {On(v.audio.isPlaying)} shown {On(v.GetComponent<Renderer>().enabled)}\n";
		// The body line is printed only when the vehicle has a Rigidbody.
		if(rb != null)
			s += $"body constraints {rb.constraints} spin {rb.angularVelocity}\n";
		// Exactly one of these three type checks matches, depending on the vehicle.
		if(v is PlayerController tank)
			s += $"health {tank.health} cannon {tank.cannon.forward} life bar {gp.lifeBar.offsetMax.x:F1} energy bar {On(gp.energyBar.IsPlaying("EnergyBar"))} {gp.energyBar["EnergyBar"].time:F2} shot effect {On(tank.shootFX.isPlaying)} bullets {Engine.objects.Count(g => g.name == "Bullet")}\n";
		if(v is CarController car)
			s += $"front wheels {car.frontWheels[0].eulerAngles.y:F1} {car.frontWheels[1].eulerAngles.y:F1}\n";
		if(v is BikeController bike)
			s += $"collider width {bike.GetComponent<BoxCollider>().size.x} driver {On(bike.driver.activeSelf)} ragdolls {Engine.objects.Count(g => g.name == "DriverRagdoll")}\n";
		// First throws if no "FPS" object exists; on the game level BuildGameScene always makes
		// one.
		s += $"camera {Camera.main.animation.lastPlayed ?? "still"}  score {gp.scoreLabel.text}  fps \"{Engine.objects.First(g => g.name == "FPS").GetComponent<Text>().text}\"\n";
		s += $"in-game panel {Panel(gp.ingamePanel)}\ngame-over panel {Panel(gp.gameoverPanel)}\npause panel {Panel(gp.pausePanel)}\n";
		// Both stored bests print as 0 until those preferences are set.
		s += $"results \"{gp.scoreResult.text}\" \"{gp.timeResult.text}\"  best kills {PlayerPrefs.GetInt("kills", 0)} time {PlayerPrefs.GetInt("time", 0)}\n";
		s += $"zombies {Engine.objects.Count(g => g.tag == "Zombie")} obstacles {Engine.objects.Count(g => g.tag == "Car" || g.tag == "Obstacle")} blocks at {string.Join(" ", Engine.objects.Where(g => g.GetComponent<GroundBlock>() != null).Select(g => g.transform.position.z))}\n";
		// The ad controller is a singleton that outlives level loads, so its counts carry across
		// restarts.
		AndroidAdMobController ads = SA_Singleton<AndroidAdMobController>.Instance;
		s += $"music {On(Object.FindObjectOfType<MusicManager>().audio.isPlaying)}  interstitial loaded {ads.interstitialLoaded} shown {ads.interstitialsShown}  sounds {string.Join(" ", gp.audio.oneShots.Select(c => c.name))}\n";
		// The one-shot list is cleared after printing, so each state shows only the sounds played
		// since the previous state.
		gp.audio.oneShots.Clear();
		return s;
	}
}
