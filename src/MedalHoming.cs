using System.Collections;
using UnityEngine;

/// <summary>
/// Medal that flies to the map's medal counter and adds itself to the level manager on arrival.
/// </summary>
public class MedalHoming : MonoBehaviour
{
    public float flyTime = 0.6f;
    Transform target;
    bool flying;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    public void Activate()
    {
        // A medal handed out again while still flying is counted first, so no medal is lost.
        if (flying)
        {
            Land();
        }
        gameObject.SetActive(true);
        flying = true;
        StartCoroutine(FlyRoutine());
    }

    IEnumerator FlyRoutine()
    {
        Vector3 start = transform.position;
        for (float t = 0f; t < 1f; t += Time.deltaTime / flyTime)
        {
            transform.position = Vector3.Lerp(start, target.position, Mathf.SmoothStep(0f, 1f, t));
            yield return null;
        }
        Land();
    }

    void Land()
    {
        flying = false;
        StopAllCoroutines();
        gameObject.SetActive(false);
        SingletonMonoBehaviour<MapController>.instance.levelManager.AddMedal();
    }
}
