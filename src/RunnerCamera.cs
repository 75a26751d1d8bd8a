using UnityEngine;

/// <summary>
/// Run camera rig above Camera.main: follows the player athlete (or, for a while, another object), zooming out with speed and height.
/// </summary>
public class RunnerCamera : MonoBehaviour
{
    public Vector3 cameraOffset = new Vector3(2.0f, 1.7f, 0.0f);
    public Vector3 speedCameraOffset = new Vector3(0.3f, 0.1f, 0.0f);
    public float speedZoomAmount = 0.5f;
    public float verticalAdapting = 0.5f;
    public float secondaryFocusWeight = 0.3f;
    public float slowMotionZoom = 3f;
    public float followSpeed = 8f;
    public float zoomSpeed = 2f;
    public Transform tiltGroup;
    public Transform cameraGroup;
    public Transform secondaryFocusObject;
    public float extraZoom;
    public bool hasMaxX;
    public float maxX;
    public float maxY;

    float defaultZoom;
    float lerpedSpeed;
    bool zoomOffsetExited;

    bool following;
    Transform followTarget;
    Vector3 followOffset;
    bool followSmooth;
    bool followSlowMotion;
    float followUntil;

    void Awake()
    {
        defaultZoom = cameraGroup.localPosition.z;
        // EventController turns the camera on once the intro camera has stopped.
        enabled = false;
    }

    public void AddExtraVerticalAdapting(float amount)
    {
        verticalAdapting += amount;
    }

    /// <summary>
    /// Drops the slow-motion zoom-in now instead of when time is back to normal speed.
    /// </summary>
    public void ExitZoomOffset()
    {
        zoomOffsetExited = true;
    }

    /// <summary>
    /// Follows target at offset (z is the camera distance) until it is destroyed or inactive, or for maxDuration seconds if above 0.
    /// </summary>
    public void FollowObjectUntilDeath(Transform target, bool slowMotion, Vector3 offset, bool smooth, float maxDuration)
    {
        following = true;
        followTarget = target;
        followOffset = offset;
        followSmooth = smooth;
        followSlowMotion = slowMotion;
        followUntil = maxDuration > 0 ? Time.time + maxDuration : float.MaxValue;
        if (slowMotion) SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale(0.3f, 0.1f);
    }

    public void AbortFollowIfFollowingThis(Transform target)
    {
        if (following && followTarget == target) StopFollow();
    }

    void StopFollow()
    {
        following = false;
        followTarget = null;
        if (followSlowMotion) SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale(1f, 0.2f);
    }

    void LateUpdate()
    {
        EventController controller = SingletonMonoBehaviour<EventController>.instance;
        if (controller.isPaused) return;
        if (following && (!followTarget || !followTarget.gameObject.activeInHierarchy || Time.time > followUntil))
        {
            StopFollow();
        }

        Vector3 targetPosition;
        float zoom;
        bool snap = false;
        if (following)
        {
            targetPosition = followTarget.position + new Vector3(followOffset.x, followOffset.y, 0);
            zoom = followOffset.z;
            snap = !followSmooth;
        }
        else
        {
            Athlete athlete = controller.athletes[0];
            Vector3 focus = athlete.transform.position;
            // Speed is capped at 10 before smoothing, as in GalnefenCamera.
            lerpedSpeed = Mathf.Lerp(lerpedSpeed, Mathf.Min(athlete.body.velocity.magnitude, 10f), Time.deltaTime);
            zoom = defaultZoom - lerpedSpeed * speedZoomAmount - extraZoom - Mathf.Max(0, focus.y) * verticalAdapting;

            if (secondaryFocusObject)
            {
                Vector3 secondary = secondaryFocusObject.position;
                zoom -= Vector3.Distance(focus, secondary) * secondaryFocusWeight;
                focus = Vector3.Lerp(focus, secondary, secondaryFocusWeight);
            }
            if (maxY > 0) focus.y = Mathf.Min(focus.y, maxY);

            targetPosition = focus + cameraOffset + lerpedSpeed * speedCameraOffset;
            if (hasMaxX) targetPosition.x = Mathf.Min(targetPosition.x, maxX);
        }

        // Slow motion zooms in; the zoom eases in real time so it also moves in slow motion.
        if (Time.timeScale >= 1) zoomOffsetExited = false;
        if (!zoomOffsetExited) zoom += slowMotionZoom * (1 - Mathf.Clamp01(Time.timeScale));

        transform.position = snap ? targetPosition : Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * followSpeed);
        Vector3 local = cameraGroup.localPosition;
        local.z = snap ? zoom : Mathf.Lerp(local.z, zoom, Time.unscaledDeltaTime * zoomSpeed);
        cameraGroup.localPosition = local;
    }
}
