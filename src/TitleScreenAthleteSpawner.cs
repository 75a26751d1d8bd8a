/*
 * After three seconds, loops forever, launching pooled title-screen athletes from spawn points in
 * a fixed rhythm. Each cycle uses points 0 and 1 or 4 and 5 in turn, then points 2 and 3. Athletes
 * are reused round-robin; each spawn copies the point's settings, takes the next outfit and a
 * random weapon, activates the athlete and fires at once.
 */
using System.Collections;
using UnityEngine;

public class TitleScreenAthleteSpawner : MonoBehaviour
{
    private int athleteIndex;
    public string[] weapons;
    public string[] outfits;

    private int outfitIndex;

    public TitleScreenAthlete[] athletes;
    public TitleScreenSpawnPoint[] spawnPoints;

    void Start()
    {
        StartCoroutine(SpawnRoutine());
    }

    private IEnumerator SpawnRoutine()
    {
        // A cycle takes 2.8 + 4 + 0.8 + 4 = 11.6 seconds; spawnPoints needs at least six entries.
        yield return new WaitForSeconds(3);

        var straight = true;

        while (true)
        {
            SpawnAtPoint(straight ? 0 : 4);

            yield return new WaitForSeconds(2.8f);

            SpawnAtPoint(straight ? 1 : 5);

            yield return new WaitForSeconds(4f);

            SpawnAtPoint(2);

            yield return new WaitForSeconds(0.8f);

            SpawnAtPoint(3);

            yield return new WaitForSeconds(4f);

            straight = !straight;
        }
    }

    private void SpawnAtPoint(int pointIndex)
    {
        var spawnPoint = spawnPoints[pointIndex];

        // Athletes are reused in order whatever their current state, so with three athletes the
        // fourth spawn moves the first one again.
        var athlete = athletes[athleteIndex];

        athlete.transform.position = spawnPoint.transform.position;
        athlete.transform.up = Vector3.up;
        athlete.transform.forward = spawnPoint.transform.forward;
        athlete.shootBelowY = spawnPoint.shootBelowY;
        // The athlete faces the point's forward axis but moves along its right axis.
        athlete.forward = spawnPoint.transform.right;
        athlete.moveVelocity = spawnPoint.moveVelocity;
        athlete.ignoreRecoil = spawnPoint.ignoreRecoil;

        // Outfits cycle in order; with three outfits, the fourth spawn gets outfit 0.
        athlete.appearance.LoadOutfit(outfits[outfitIndex % outfits.Length]);
        outfitIndex++;

        athlete.LoadGun(weapons[Random.Range(0, weapons.Length)]);

        athlete.gameObject.SetActive(true);
        // Shoot launches the athlete at once, setting its upward speed and spin.
        athlete.Shoot();

        athleteIndex = (athleteIndex + 1) % athletes.Length;
    }
}
