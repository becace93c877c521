using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One block of road: ground tiles laid end to end, with roadside pieces along both sides. Once the
/// player is past its far end it moves ahead of the other block, so the two blocks leapfrog.
/// </summary>
public class GroundBlock : MonoBehaviour {
	public GameObject groundTile;
	public int tilesCount = 10;
	public float tileLength = 20.0f;
	public GameObject[] environmentPrefabs;
	public int environmentCount = 8;
	public float roadsideX = 8.0f;
	public float endOffset = 10.0f;
	public float halfLength;
	public Transform otherBlock;
	List<GameObject> environment = new List<GameObject>();
	Transform player;

	public void GenerateGround() {
		halfLength = tilesCount * tileLength / 2;
		for(int i = 0; i < tilesCount; i++) {
			GameObject tile = Instantiate(groundTile, transform.position + new Vector3(0, 0, tileLength * (i + 0.5f) - halfLength), transform.rotation) as GameObject;
			tile.transform.parent = transform;
		}
	}

	public void CreateEnvironment() {
		foreach(GameObject piece in environment)
			Destroy(piece);
		environment.Clear();
		for(int i = 0; i < environmentCount; i++) {
			// Pieces alternate between the left and the right side of the road.
			Vector3 position = transform.position + new Vector3(i % 2 == 0 ? -roadsideX : roadsideX, 0, Random.Range(-halfLength, halfLength));
			GameObject piece = Instantiate(environmentPrefabs[Random.Range(0, environmentPrefabs.Length)], position, Quaternion.identity) as GameObject;
			piece.transform.parent = transform;
			environment.Add(piece);
		}
	}

	void Start () {
		player = FindObjectOfType<GamePlay>().player;
	}

	void Update () {
		if(player.position.z > transform.position.z + halfLength + endOffset) {
			transform.position = otherBlock.position + new Vector3(0, 0, 2 * halfLength);
			CreateEnvironment();
		}
	}
}
