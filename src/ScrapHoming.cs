using System.Collections;
using UnityEngine;

/// <summary>
/// Scrap piece that scatters, idles a moment, then flies to the map's scrap target or, in an event, to the player.
/// </summary>
public class ScrapHoming : MonoBehaviour
{
    public float spread = 3f;
    public float flyTime = 0.5f;
    float minIdle = 0.2f, maxIdle = 0.4f;
    bool flying;

    public void SetIdleTime(float min, float max)
    {
        minIdle = min;
        maxIdle = max;
    }

    public void Activate()
    {
        // A piece handed out again while still flying is counted before it restarts.
        if (flying)
        {
            Land();
        }
        gameObject.SetActive(true);
        flying = true;
        StartCoroutine(HomeRoutine());
    }

    IEnumerator HomeRoutine()
    {
        MapController map = SingletonMonoBehaviour<MapController>.instance;
        Transform target = map ? map.scrapTarget : SingletonMonoBehaviour<EventController>.instance.athletes[0].transform;
        Vector3 velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * spread;
        float idle = Random.Range(minIdle, maxIdle);
        for (float t = 0f; t < idle; t += Time.deltaTime)
        {
            transform.position += velocity * Time.deltaTime;
            velocity *= 1f - Mathf.Clamp01(Time.deltaTime * 5f);
            yield return null;
        }
        Vector3 start = transform.position;
        for (float t = 0f; t < 1f; t += Time.deltaTime / flyTime)
        {
            transform.position = Vector3.Lerp(start, target.position, t * t);
            yield return null;
        }
        Land();
    }

    // Event pieces count as picked scrap; deactivating returns the piece to its cache.
    void Land()
    {
        flying = false;
        StopAllCoroutines();
        if (!SingletonMonoBehaviour<MapController>.instance)
        {
            SingletonMonoBehaviour<EventController>.instance.scrapPicked++;
        }
        gameObject.SetActive(false);
    }
}
