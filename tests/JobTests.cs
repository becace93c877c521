using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and PlayerPrefs for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job run from the example's scene, as its typed commands do it.
public class JobTests {
	static GamePlay Start(int vehicle, int control = 0, int seed = 1) {
		Engine.levels[1] = Program.BuildGameScene;
		foreach(string line in new[] { "pref tank " + vehicle, "pref control " + control, "pref sound 1", "pref music 1", "seed " + seed, "tilt 0", "load 1" })
			Program.Run(line);
		return Object.FindObjectOfType<GamePlay>();
	}

	static float[] BlocksZ() {
		return Engine.objects.Select(g => g.GetComponent<GroundBlock>()).Where(b => b != null).Select(b => b.transform.position.z).OrderBy(z => z).ToArray();
	}

	[Theory]
	[InlineData(0, typeof(PlayerController))]
	[InlineData(1, typeof(CarController))]
	[InlineData(2, typeof(BikeController))]
	public void StartARun(int vehicle, System.Type controller) {
		GamePlay gp = Start(vehicle);
		Assert.IsType(controller, gp.player.GetComponent<BaseController>());
		Assert.Equal(new Vector3(0, 0.1f, 0), gp.player.position);
		Assert.Equal(GamePlay.GameState.Playing, gp.gameState);
		Assert.Equal(new[] { 90f, 290f }, BlocksZ());
		float[] traffic = Engine.objects.Where(g => g.tag == "Car" || g.tag == "Obstacle").Select(g => g.transform.position.z).ToArray();
		Assert.NotEmpty(traffic);
		Assert.All(traffic, z => Assert.InRange(z, 50, 190));
		Assert.True(SA_Singleton<AndroidAdMobController>.Instance.IsInited);
	}
}
