using UnityEngine;

/// <summary>
/// An obstacle that costs the tank its damage and blows up: an explosion stands where it was.
/// </summary>
public class ExplosiveObstacle : MonoBehaviour {
	public int damage = 30;
	public GameObject explosionPrefab;

	public void Explode() {
		Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}
}
