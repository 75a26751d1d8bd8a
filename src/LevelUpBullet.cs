/*
 * Bobs the object vertically in a sine wave whose height falls linearly from 0.2 to zero over 2.2
 * seconds. It then restores the starting Y and disables itself.
 */
using UnityEngine;

public class LevelUpBullet : MonoBehaviour {
	private float timer;
	private Vector3 defaultPos;
	void Start () {
		defaultPos = transform.localPosition;
	}
	
	void Update () {
		float activeTime = 2.2f;
		timer += Time.deltaTime;
		Vector3 currentPos = transform.localPosition;
		currentPos.y = defaultPos.y + Mathf.Sin(timer * 20) * 0.2f * (1.0f - timer / activeTime);
		if (timer >= activeTime) {
			currentPos.y = defaultPos.y;
			this.enabled = false;
		}
		transform.localPosition = currentPos;
	}
}
