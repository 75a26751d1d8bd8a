/*
 * Fires five bullets per shot: one straight, and four rotated -10, -5, 5 and 10 degrees about
 * world z, each nudged up to 0.1 units. Only the straight bullet is returned.
 */
using UnityEngine;

public class Shotgun : Gun {

	public override Bullet ShootBullet () {
		Bullet bullet = SpawnBullet(bulletPrefab);
		SpawnBullet (-10f);
		SpawnBullet (-5f);
		SpawnBullet (5f);
		SpawnBullet (10f);
		return bullet;
	}

	void SpawnBullet (float rot) {
		Bullet bullet = SpawnBullet(bulletPrefab);
		bullet.transform.Rotate (Vector3.forward * rot, Space.World);
		float spawnOffset = 0.1f;
		bullet.transform.position += new Vector3 (Random.Range (-spawnOffset, spawnOffset), Random.Range (-spawnOffset, spawnOffset));
	}

}
