/*
 * Pushes its own rigidbody forward by a given force.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	public void Move(float force) {
		rigidbody.AddForce(transform.forward * force);
	}
}
