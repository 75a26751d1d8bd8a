/*
 * On start, clones the tile prefab numberOfTiles times as children spaced 2 units apart along
 * local Z. It then sizes the ground box collider to cover them.
 */
using UnityEngine;

public class GalnefenBuildTrack : MonoBehaviour {
	public GameObject go;
	public int numberOfTiles = 10;
	private float tileOffset = 2.0f;
	public float colliderWidth = 1.0f;
	public BoxCollider groundBoxCollider;
	private float currentTileOffset;
	
	void Start () {
		GenerateTrack();
	}
	
	void GenerateTrack () {
		for(int i = 0; i < numberOfTiles; i++) {
			currentTileOffset += tileOffset;
			GameObject temp = Instantiate(go, transform.position, Quaternion.identity) as GameObject;
			temp.transform.parent = transform;
			temp.transform.localScale = Vector3.one;
			temp.transform.localRotation = Quaternion.identity;
			temp.transform.localPosition = new Vector3(0, 0, currentTileOffset);
		}
		// With 10 tiles, the tiles sit at Z 2 to 20, the depth is 22 and the center is 10. The box
		// therefore spans Z -1 to 21.
		float maxDepth = currentTileOffset + tileOffset;
		groundBoxCollider.size = new Vector3(colliderWidth, 1, maxDepth);
		groundBoxCollider.center = new Vector3(0, -0.5f, maxDepth / 2.0f - tileOffset / 2.0f);
	}
}
