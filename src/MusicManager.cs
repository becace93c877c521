using UnityEngine;

/// <summary>
/// Plays the music on its AudioSource from the start when music is on.
/// </summary>
public class MusicManager : MonoBehaviour {
	void Start () {
		if(PlayerPrefs.GetInt("music", 1) == 1)
			audio.Play();
	}
}
