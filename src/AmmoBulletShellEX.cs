using UnityEngine;
using System.Collections;

/// <summary>
/// Shows one shell at a time from a pool of pre-placed bullets. A new spawn hides the shell in
/// flight and restarts the arc with the chosen bullet.
/// </summary>
public class AmmoBulletShellEX : MonoBehaviour {
	[System.Serializable]
	public class BulletData {
		public GameObject bulletGO;
		public Vector3 startPos;
		public ParticleSystem[] spawnParticles;
	}

	public BulletData[] bulletsData;
	public AnimationCurve jumpAnimationCurve;

	private GameObject currentBulletGO;

	private Vector3 currentBulletStartPos;
	private float depthIndexValue;
	private bool setupDone;

	//When using this kript make sure bullets are not childed to this script's GameObject. If they are our depth sorting code is going to fuck up.
	public void SpawnShell(BulletData bulletData, int depthIndex, float bulletScale = 1.0f) {
		// On the first call every pooled bullet is hidden, so only the launched one is ever
		// visible.
		if (setupDone == false) {
			setupDone = true;
			gameObject.SetActive(true); //this is done so StartCouroutine dont cause errors
			for (int i = 0; i < bulletsData.Length; i++) {
				bulletsData[i].bulletGO.SetActive (false);
			}
		}
		depthIndexValue = depthIndex;
		if(currentBulletGO != null) {
			currentBulletGO.SetActive(false);
		}
		// Stops the running arc first, so two coroutines never move or hide the same shell.
		StopAllCoroutines();
		StartCoroutine(BulletCoroutine(bulletData, bulletScale));
	}
	IEnumerator BulletCoroutine(BulletData bulletData, float bulletScale) {
		currentBulletGO = bulletData.bulletGO;
		currentBulletGO.transform.localScale = Vector3.one * bulletScale;
		currentBulletGO.transform.localRotation = Quaternion.identity;
		currentBulletStartPos = bulletData.startPos;
		currentBulletGO.transform.localPosition = currentBulletStartPos;
		currentBulletGO.SetActive(true);
		foreach(ParticleSystem ps in bulletData.spawnParticles) {
			ps.Play();
		}
		float height = Random.Range(2.0f, 3.0f); //This is here because we want randomnes
		float randTargetPosX = Random.Range(-2.0f, 2.0f);
		float timeFade = 0.8f;
		//So swell we assume hat jump does not go bellow start pos, for we wont consider random negitive rotations
		float rotDiff = 10.0f;
		Vector3 randRotVectorValue = new Vector3(Random.Range(-rotDiff, rotDiff), Random.Range(-rotDiff, rotDiff) ,Random.Range(-rotDiff, rotDiff));
		currentBulletGO.transform.localRotation *= Quaternion.Euler(new Vector3(-randRotVectorValue.x * (Time.deltaTime * 60), 0.0f, 0.0f)) * Quaternion.Euler(new Vector3(0.0f, 0.0f, -randRotVectorValue.z * (Time.deltaTime * 60)));
		float t = 0.0f;
		// Over timeFade seconds (0.8) t runs from 0 to just past 1. X slides to a random offset in
		// [-2, 2] and Y follows the curve scaled by a random 2–3 height.
		while (t <= 1.0f) {
			t += Time.deltaTime / timeFade;
			// Lerp clamps t, so the last frame past 1 keeps X at the target.
			float posX = Mathf.Lerp(0.0f, randTargetPosX, t);
			float posY = jumpAnimationCurve.Evaluate(t) * height;
			// Each depth index pushes the shell further along Z: index 0 gives 2, index 2 gives 5.
			float posZ = 2.0f + depthIndexValue * 1.5f;
			currentBulletGO.transform.localPosition = currentBulletStartPos + new Vector3(posX, posY, posZ);

			//Set rotation
			currentBulletGO.transform.localRotation *= Quaternion.Euler(new Vector3(randRotVectorValue.x * (Time.deltaTime * 60) , 0.0f, 0.0f)) * Quaternion.Euler(new Vector3(0.0f, 0.0f, randRotVectorValue.z * (Time.deltaTime * 60)));
			yield return null;
		}
		// The shell hides once the arc ends, so the pool entry is free for the next spawn.
		currentBulletGO.SetActive(false);
		yield break;
	}
}
