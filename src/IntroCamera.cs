using UnityEngine;
using System.Collections;

/// <summary>
/// Intro camera above Camera.main: pans camerasGroup along the course from the athlete's start to the furthest course object.
/// </summary>
public class IntroCamera : MonoBehaviour
{
    public Transform camerasGroup;
    public Vector3 panOffset = new Vector3(0f, 3f, -14f);
    public float panSpeed = 5f;

    /// <summary>
    /// A negative count pans until Stop; the first pan starts from where the cameras are now, the
    /// last one stays at the course end.
    /// </summary>
    public void LoopPans(int count = -1)
    {
        StopAllCoroutines();
        LeanTween.cancel(camerasGroup.gameObject);
        StartCoroutine(PanRoutine(count));
    }

    IEnumerator PanRoutine(int count)
    {
        EventController controller = SingletonMonoBehaviour<EventController>.instance;
        Vector3 start = controller.athletes[0].transform.position;
        start.z = 0;
        Vector3 end = start;
        if (controller.course)
        {
            foreach (Transform child in controller.course.transform)
            {
                end.x = Mathf.Max(end.x, child.position.x);
            }
        }
        float duration = Mathf.Max(1f, (end.x - start.x) / panSpeed);

        for (int i = 0; count < 0 || i < count; i++)
        {
            Vector3 from = i == 0 ? camerasGroup.position : start + panOffset;
            Quaternion fromRotation = camerasGroup.localRotation;
            for (float t = 0; t < 1; t += Time.deltaTime / duration)
            {
                float s = Mathf.SmoothStep(0, 1, t);
                camerasGroup.position = Vector3.Lerp(from, end + panOffset, s);
                camerasGroup.localRotation = Quaternion.Slerp(fromRotation, Quaternion.identity, s);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Hands the cameras back to the run camera rig.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        LeanTween.cancel(camerasGroup.gameObject);
        camerasGroup.localPosition = Vector3.zero;
        camerasGroup.localRotation = Quaternion.identity;
    }
}
