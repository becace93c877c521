/*
 * Each test drives a whole game run through typed command lines passed to Program.Run, and Start
 * sets one up by writing prefs, seed and tilt before loading level 1. The fields gp, v, tank and
 * sounds, and the Traffic and Blocks queries, read the live scene through Engine.objects. Tests
 * advance frames and compare concatenated ToString output of positions, speeds and UI text, so
 * formatting and ordering matter. Engine and PlayerPrefs persist across tests, so Start first
 * pauses and exits any run still open.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and PlayerPrefs for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job run from the example's scene, as its typed commands do it.
public class JobTests {
	/// <summary>
	/// Set by Start; it must be looked up again after anything that reloads the scene, as
	/// RestartAndExit does.
	/// </summary>
	GamePlay gp;
	/// <summary>
	/// Evaluated on every access, so it follows gp.player; the tank cast throws unless the player
	/// is a PlayerController, which is why tests using tank start with vehicle 0.
	/// </summary>
	BaseController v => gp.player.GetComponent<BaseController>();
	PlayerController tank => (PlayerController)v;
	/// <summary>
	/// Clip names in the order played, space-separated; it is an empty string when nothing played,
	/// which SoundAndMusicOff relies on.
	/// </summary>
	string sounds => string.Join(" ", gp.audio.oneShots.Select(c => c.name));
	static AudioSource music => Object.FindObjectOfType<MusicManager>().audio;
	static int Count(string name) => Engine.objects.Count(g => g.name == name);

	static void Do(params string[] lines) {
		foreach(string line in lines)
			Program.Run(line);
	}

	// A run left open is paused and exited first, as a player leaves it.
	void Start(int vehicle, int control = 0, int seed = 1, int sound = 1) {
		// Registered before any load so that "load 1" builds the game scene.
		Engine.levels[1] = Program.BuildGameScene;
		if(Object.FindObjectOfType<GamePlay>() != null)
			Do("click pause", "click exit");
		// Prefs are written before the load so the new scene reads them; the seed fixes the random
		// traffic, and the one sound argument sets both sound and music.
		Do("pref tank " + vehicle, "pref control " + control, "pref sound " + sound, "pref music " + sound, "seed " + seed, "tilt 0", "load 1");
		gp = Object.FindObjectOfType<GamePlay>();
	}

	// Takes the traffic away and puts one thing from a prefab dz ahead of the player.
	GameObject Put(GameObject prefab, float dz = 3) {
		// Cars, obstacles and zombies are removed so that only the placed object can meet the
		// player.
		foreach(GameObject g in Traffic().Concat(Engine.objects.Where(g => g.tag == "Zombie")))
			Object.Destroy(g);
		Engine.Settle();
		// Placed dz units ahead on z, for example at z 3 when the player stands at z 0 with the
		// default dz.
		return (GameObject)Object.Instantiate(prefab, gp.player.position + new Vector3(0, 0, dz), Quaternion.identity);
	}

	static GameObject[] Traffic() => Engine.objects.Where(g => g.tag == "Car" || g.tag == "Obstacle").ToArray();

	/// <summary>
	/// Ground block z positions in ascending order, for example "90 290" at the start of a run.
	/// </summary>
	static string Blocks() => string.Join(" ", Engine.objects.Where(g => g.GetComponent<GroundBlock>() != null).Select(g => g.transform.position.z).OrderBy(z => z));

	[Theory]
	[InlineData(0, "Tank")]
	[InlineData(1, "Car")]
	[InlineData(2, "Bike")]
	public void StartARun(int vehicle, string name) {
		Start(vehicle);
		Assert.Equal(name + " (0.00, 0.10, 0.00) Playing 90 290", v.gameObject.name + " " + v.transform.position + " " + gp.gameState + " " + Blocks());
		// Appending 50 means the collection always has at least one element to check.
		Assert.All(Traffic().Select(g => g.transform.position.z).Append(50), z => Assert.InRange(z, 50, 190));
		Assert.True(SA_Singleton<AndroidAdMobController>.Instance.IsInited);
	}

	// Tank and car yaw toward 2 x maxAngle x tilt, the bike rolls the other way; Fast still works.
	[Theory]
	[InlineData(0, "(0.00, 10.00, 0.00)")]
	[InlineData(1, "(0.00, 10.00, 0.00)")]
	[InlineData(2, "(0.00, 0.00, 350.00)")]
	public void SteerByTilt(int vehicle, string rotation) {
		Start(vehicle);
		Do("tilt 0.25", "press FastButton", "frames 120");
		Assert.Equal("(2.50, 0.00, 22.50) 1.5 " + rotation, v.speed + " " + v.audio.pitch + " " + v.transform.eulerAngles);
	}

	// From a quarter (1.25): exactly 0.1, and 1.0 and over, keep it.
	[Theory]
	[InlineData("0.05", 0)]
	[InlineData("-0.15", -1.25)]
	[InlineData("-0.7", -2.5)]
	[InlineData("0.9", 5)]
	[InlineData("0.1", 1.25)]
	[InlineData("-1.2", 1.25)]
	public void TiltBands(string tilt, float x) {
		// Start exits the previous vehicle's run on each pass.
		for(int vehicle = 0; vehicle < 3; vehicle++) {
			Start(vehicle);
			// Tilt 0.15 first sets speed.x to 1.25; one frame at the new tilt then moves it, for
			// example -0.15 gives -1.25 while exactly 0.1 leaves it at 1.25.
			Do("tilt 0.15", "frames 1", "tilt " + tilt, "frames 1");
			Assert.Equal(x, v.speed.x);
		}
	}

	[Theory]
	[InlineData(0, "(0.00, 340.00, 0.00)")]
	[InlineData(1, "(0.00, 340.00, 0.00) 330.0")]
	[InlineData(2, "(0.00, 0.00, 20.00)")]
	public void SteerByButtons(int vehicle, string rotation) {
		Start(vehicle, 1);
		Do("press LeftButton", "press SlowButton", "frames 120");
		CarController car = v as CarController;
		// car is null for the tank and the bike, so Trim removes the trailing space and only the
		// car adds its front wheel yaw.
		Assert.Equal("(-5.00, 0.00, 7.50) 0.6 " + rotation, (v.speed + " " + v.audio.pitch + " " + v.transform.eulerAngles + " " + car?.frontWheels[0].eulerAngles.y.ToString("F1")).Trim());
		Do("leave LeftButton", "release SlowButton", "frames 120");
		Assert.Equal("(0.00, 0.00, 15.00)", v.speed.ToString());
		Assert.InRange(Quaternion.Angle(Quaternion.identity, v.transform.rotation), 0, 0.1f);
	}

	[Fact]
	public void DriveOn() {
		Start(0, 1, 2);
		// Raised so that collisions over 900 frames don't end the run.
		tank.health = 10000;
		Do("frames 240");
		// The first new traffic, 2 to 4 s in, stands one block length (200) ahead of the player.
		Assert.Contains(Traffic(), g => g.transform.position.z >= 230 && g.transform.position.z <= 260);
		Do("frames 660");
		// 240 + 660 = 900 frames is 15 s at 60 frames per second, and at speed 15 the player
		// reaches z 225 while the first block has moved from 90 to 490.
		Assert.Equal("290 490 225", Blocks() + " " + v.transform.position.z);
	}

	// A row fills all four lanes, zombies in at most one; else one obstacle and zombies in another lane.
	[Fact]
	public void TrafficRows() {
		for(int seed = 1; seed <= 40; seed++) {
			Start(0, 0, seed);
			foreach(var row in Traffic().GroupBy(g => g.transform.position.z)) {
				float[] zombies = Engine.objects.Where(g => g.tag == "Zombie" && g.transform.position.z == row.Key).Select(g => g.transform.position.x).ToArray();
				// The allowed (traffic count, zombie count) pairs for a row that share one z.
				Assert.Contains((row.Count(), zombies.Length), new[] { (1, 1), (3, 1), (4, 0) });
				Assert.Empty(row.Select(g => g.transform.position.x).Intersect(zombies));
			}
		}
	}

	// Taps outside 60 degrees or on a button don't aim, one beside a held button does; fire before the bar ends does nothing.
	[Fact]
	public void AimAndFire() {
		Start(0, 1);
		// A tap right of centre at 700, 240 aims the cannon 45 to 60 degrees to the right.
		Do("tap 700 240", "frames 60");
		Vector3 aim = tank.cannon.forward;
		Assert.InRange(Vector3.Angle(Vector3.forward, aim), 45, 60);
		// The second fire falls while the energy bar plays, so only one bullet exists.
		Do("tap 0 0", "press FastButton", "frames 60", "click fire", "click fire");
		Assert.Equal(aim.ToString() + " True True shoot 1", tank.cannon.forward + " " + tank.shootFX.isPlaying + " " + gp.energyBar.IsPlaying("EnergyBar") + " " + sounds + " " + Count("Bullet"));
		// The bullet's velocity lies within 1 degree of the cannon's aim.
		Assert.Equal(0, Vector3.Angle(aim, Engine.objects.Single(g => g.name == "Bullet").rigidbody.velocity), 1);
		// After 120 more frames the bar has ended, so fire works, and a tap at 200, 240 aims left.
		Do("frames 120", "click fire", "tap 200 240", "frames 60");
		Assert.True(Count("Bullet") == 2 && tank.cannon.forward.x < 0);
	}

	[Fact]
	public void SmashZombies() {
		Start(0);
		GameObject zombie = Put(gp.zombiePrefabs[0]);
		Do("frames 30");
		Assert.DoesNotContain(zombie, Engine.objects);
		Assert.Matches("^1 smash.$", gp.scoreLabel.text + " " + sounds);
	}

	// Best kills and time are saved only when beaten: here the time is, the kills are not.
	[Fact]
	public void TakeDamageAndLose() {
		Start(0);
		Do("pref kills 5", "pref time 0");
		var ads = SA_Singleton<AndroidAdMobController>.Instance;
		ads.LoadInterstitialAd();
		int shown = ads.interstitialsShown;
		Put(gp.obstaclePrefabs[4]);
		Do("frames 30");
		Assert.Equal("90 67.5 fire CameraShake", tank.health + " " + gp.lifeBar.offsetMax.x.ToString("F1") + " " + sounds + " " + Camera.main.animation.lastPlayed);
		GameObject barrel = Put(gp.obstaclePrefabs[5]);
		Do("frames 30");
		Assert.True(tank.health == 60 && !Engine.objects.Contains(barrel));
		tank.health = 10;
		Put(gp.obstaclePrefabs[4]);
		Do("frames 30");
		// With health at 10, one more hit from the same obstacle ends the run.
		Assert.Equal("GameOver -240 2", gp.gameState + " " + gp.lifeBar.offsetMax.x + " " + Count("Explosion"));
		Assert.All(tank.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Do("frames 120");
		Assert.Equal("Killed: 0 Time: 0:1 hide_panel False", gp.scoreResult.text + " " + gp.timeResult.text + " " + gp.ingamePanel.animation.lastPlayed + " " + gp.gameoverPanel.blocksRaycasts);
		Do("frames 30");
		Assert.True(gp.gameoverPanel.blocksRaycasts);
		// Zero kills don't beat the saved 5, but a time of 1 beats 0.
		Assert.Equal((shown + 1, 5, 1), (ads.interstitialsShown, PlayerPrefs.GetInt("kills", 0), PlayerPrefs.GetInt("time", 0)));
	}

	// A second hit changes nothing.
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void Crash(int vehicle) {
		Start(vehicle);
		GameObject other = Put(gp.obstaclePrefabs[0], 5);
		Do("frames 30");
		// OR-ing both constraints gives None only if neither body is constrained.
		Assert.Equal("GameOver None False 1", gp.gameState + " " + (v.rigidbody.constraints | other.rigidbody.constraints) + " " + v.audio.isPlaying + " " + gp.gameoverPanel.alpha);
		if(v is BikeController bike)
			Assert.True(bike.GetComponent<BoxCollider>().size.x == 0.1f && !bike.driver.activeSelf && Count("DriverRagdoll") == 1);
		else
			Assert.True(v.rigidbody.angularVelocity.magnitude > 0 && Camera.main.animation.lastPlayed == "CameraShake");
		// A second obstacle put straight on the vehicle must stay frozen.
		GameObject second = (GameObject)Object.Instantiate(gp.obstaclePrefabs[1], v.transform.position, Quaternion.identity);
		Do("frames 30");
		Assert.Equal(RigidbodyConstraints.FreezeAll, second.rigidbody.constraints);
		// Car (1) expects 0 ragdolls, bike (2) expects exactly the one from the first crash.
		Assert.Equal(vehicle - 1, Count("DriverRagdoll"));
	}

	[Fact]
	public void PauseAndResume() {
		Start(0, 1);
		Do("click fire", "frames 30", "click pause");
		float z = v.transform.position.z;
		// Position and object count are captured after pausing and must hold through 600 frames.
		int count = Engine.objects.Count;
		Do("frames 600");
		Assert.True(Time.timeScale == 0 && gp.pausePanel.gameObject.activeSelf && !gp.ingamePanel.gameObject.activeSelf && !music.isPlaying);
		Assert.Equal((z, count), (v.transform.position.z, Engine.objects.Count));
		Do("click resume");
		// The 30 frames before the pause are 0.5 s, and the bar does not advance while paused.
		Assert.Equal(0.5f, gp.energyBar["EnergyBar"].time, 3);
		Do("frames 60");
		Assert.True(gp.energyBar.IsPlaying("EnergyBar") && music.isPlaying && sounds == "shoot click click");
		// 60 frames are 1 s at speed 15.
		Assert.Equal(z + 15, v.transform.position.z, 2);
	}

	[Fact]
	public void RestartAndExit() {
		Start(0);
		Put(gp.zombiePrefabs[0]);
		Do("pref kills 7", "frames 30", "click pause", "click restart", "frames 60");
		gp = Object.FindObjectOfType<GamePlay>();
		// The score resets to 0 while the saved 7 kills stand, and 60 frames move the player to z
		// 15.
		Assert.Equal("0 7 15", gp.scoreLabel.text + " " + PlayerPrefs.GetInt("kills", 0) + " " + v.transform.position.z);
		Do("click pause", "click exit");
		Assert.True(Application.loadedLevel == 0 && Time.timeScale == 1 && Engine.objects.Count == 0);
	}

	[Fact]
	public void FramesPerSecond() {
		Start(0);
		Do("frames 31");
		// After 31 frames the counter shows the fixed 60 frames per second.
		Assert.Equal("60.00 FPS", Object.FindObjectOfType<HUDFPS>().GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void SoundAndMusicOff() {
		Start(1, 0, 1, 0);
		Do("frames 10", "click pause", "click resume", "frames 10");
		Assert.False(v.audio.isPlaying || music.isPlaying || sounds != "");
	}
}
