using UnityEngine;

/// <summary>
/// The game's one-shot sounds, played through its AudioSource when sound is on.
/// </summary>
public class SoundManager : MonoBehaviour {
	public AudioClip clickSound;
	public AudioClip shootSound;
	public AudioClip fireSound;
	public AudioClip[] zombieSmashSounds;

	public void PlaySound(AudioClip clip) {
		if(PlayerPrefs.GetInt("sound", 1) == 1)
			audio.PlayOneShot(clip);
	}
}
