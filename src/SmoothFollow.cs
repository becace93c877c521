using UnityEngine;

/// <summary>
/// On the camera: keeps the offset it had from its target at the start, easing toward it each frame.
/// </summary>
public class SmoothFollow : MonoBehaviour {
	public Transform target;
	public float damping = 5.0f;
	Vector3 offset;

	void Start () {
		offset = transform.position - target.position;
	}

	void LateUpdate () {
		transform.position = Vector3.Lerp(transform.position, target.position + offset, damping * Time.deltaTime);
	}
}
