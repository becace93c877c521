using UnityEngine;

/// <summary>
/// Shared by the tank, car and bike: speeds, steering limits, engine pitch bands and the on-screen
/// Left, Right, Fast and Slow buttons.
/// </summary>
public class BaseController : MonoBehaviour {
	public Vector3 speed = new Vector3(0, 0, 15);
	public float xSpeed = 5.0f;
	public float maxAngle = 20.0f;
	public float rotationSpeed = 5.0f;
	public float lowSoundPitch = 0.6f;
	public float normalSoundPitch = 1.0f;
	public float highSoundPitch = 1.5f;
	protected GamePlay gameplay;
	float normalSpeed;
	ControlButton leftButton;
	ControlButton rightButton;
	ControlButton fastButton;
	ControlButton slowButton;

	protected void Init() {
		gameplay = FindObjectOfType<GamePlay>();
		normalSpeed = speed.z;
		leftButton = GameObject.Find("LeftButton").GetComponent<ControlButton>();
		rightButton = GameObject.Find("RightButton").GetComponent<ControlButton>();
		fastButton = GameObject.Find("FastButton").GetComponent<ControlButton>();
		slowButton = GameObject.Find("SlowButton").GetComponent<ControlButton>();
	}

	/// <summary>
	/// With steer, Left or Right held gives -xSpeed or +xSpeed sideways. Fast or Slow held speeds up
	/// or slows down and raises or lowers the engine pitch.
	/// </summary>
	protected void CheckGUIButtons(bool steer) {
		if(steer) {
			if(leftButton.isPressed)
				speed.x = -xSpeed;
			else if(rightButton.isPressed)
				speed.x = xSpeed;
			else
				speed.x = 0;
		}
		if(fastButton.isPressed) {
			speed.z = normalSpeed * 1.5f;
			audio.pitch = highSoundPitch;
		}
		else if(slowButton.isPressed) {
			speed.z = normalSpeed * 0.5f;
			audio.pitch = lowSoundPitch;
		}
		else {
			speed.z = normalSpeed;
			audio.pitch = normalSoundPitch;
		}
	}
}
