/*
 * A zombie whose Die removes its own object.
 */
using UnityEngine;

public class Zombie : MonoBehaviour {
	public void Die() {
		Destroy(gameObject);
	}
}
