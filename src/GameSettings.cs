using UnityEngine;

/// <summary>
/// The player's choices saved by the menu: tilt or button steering, sound and music.
/// </summary>
public class GameSettings : MonoBehaviour {
	public enum ControlType { Accelerometer, Touch };
	public ControlType controlType;
	public bool soundEnabled;
	public bool musicEnabled;

	void Awake () {
		controlType = PlayerPrefs.GetInt("control", 0) == 1 ? ControlType.Touch : ControlType.Accelerometer;
		soundEnabled = PlayerPrefs.GetInt("sound", 1) == 1;
		musicEnabled = PlayerPrefs.GetInt("music", 1) == 1;
	}
}
