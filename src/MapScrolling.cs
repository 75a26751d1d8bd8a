/*
 * Drives a pinch-and-drag world map that either shows every MapZone or zooms into one selected
 * zone. Awake gathers the child zones and remembers the base zoomSpeed. Start subscribes to each
 * zone's OnSelected and, unless a zone is already selected, plays an intro that pans toward the
 * player's map indicator. Selecting a zone hides the other zones, derives zoom limits from the
 * zone's size and saves the world-view zoom in scaleInLastView, which TryZoomOut swaps back. While
 * a zone is selected, Update keeps the camera inside it through targetFocusOffset and
 * GetTargetPos. It zooms out when the view leaves the zone or zooms past zoomedInMaxZoom.
 */
using NorreTo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapScrolling : Pinchable
{
    public float dragPause;
    /// <summary>Plane for map. To get Y position for the map.</summary>
    public Transform worldmapPlane;

    /// <summary>
    /// Null while the whole map is shown; Update and TryZoomOut branch on it.
    /// </summary>
    public MapZone selectedZone { get; private set; }
    private List<MapZone> mapZones;
    private bool hasDragged;
    /// <summary>
    /// Offset from the selected zone's center to the point to keep under the camera; with zone
    /// minus button, GetTargetPos puts that button at the camera position.
    /// </summary>
    private Vector3 targetFocusOffset;
    /// <summary>
    /// Time.time of the last focus change. For two seconds after it, Update keeps recentering and
    /// won't auto zoom out. Dragging sets it to 0.
    /// </summary>
    private float zoomInTime;
    /// <summary>
    /// Holds the zoom of the other view: the world zoom while a zone is selected, and the last zone
    /// zoom after TryZoomOut swaps them.
    /// </summary>
    private float scaleInLastView;
    /// <summary>
    /// Zooming past this while in a zone triggers TryZoomOut; SelectZone sets it to four times
    /// minZoom.
    /// </summary>
    private float zoomedInMaxZoom;

    [Header("Map scolling")]
    public float zoneSearchSpeed = 1;

    public AnimatedButton button;
    public Transform exitButtonArt;
    public Transform zoomOutButtonArt;

    /// <summary>Speed for intro zoom in</summary>
    private float initialZoomSpeed;
    private Coroutine introZoom;

    public override void Awake()
    {
        base.Awake();
        // Captured here so the intro and zoom-out routines can override zoomSpeed and restore it
        // afterwards.
        initialZoomSpeed = zoomSpeed;
        mapZones = new List<MapZone>(GetComponentsInChildren<MapZone>());
    }

    protected override void Start()
    {
        base.Start();
        foreach (MapZone mz in mapZones)
        {
            mz.OnSelected += ClickedZone;
        }

        // A zone chosen before Start, for example by ZoomOutFromThis, suppresses the intro.
        if (selectedZone == null)
        {
            IntroZoom();
        }
    }

    public void IntroZoom()
    {
        // Stopping a running intro first keeps a second call from running alongside it.
        if (introZoom != null)
        {
            StopCoroutine(introZoom);
        }
        introZoom = StartCoroutine(IntroZoomRoutine());
    }

    private IEnumerator IntroZoomRoutine()
    {
        yield return new WaitForSeconds(0.2f);

        zoomSpeed = 1.5f;
        ChangeZoom(-5);

        float duration = 5;
        float timer = 0;
        // The pan target is the map shifted by the negated XY position of the indicator's current
        // target; z is zeroed so depth is unchanged.
        Vector3 dist = -SingletonMonoBehaviour<MapController>.instance.playerMapIndicator.currentTarget.transform.position;
        dist.z = 0;
        Vector3 target = transform.position + dist;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            float t = timer / duration;
            // Each frame lerps from the current position, so it closes t*0.5 of the remaining gap:
            // 10% after one second, half at the five-second end.
            Vector3 pos = Vector3.Lerp(transform.position, target , t * 0.5f);
            Vector3 camMin = CameraRelativeMin();
            Vector3 camMax = CameraRelativeMax();
            // Clamped to CameraRelativeMin/Max every frame so the intro pans only within those
            // bounds.
            pos.x = Mathf.Clamp(pos.x, camMin.x, camMax.x);
            pos.y = Mathf.Clamp(pos.y, camMin.y, camMax.y);
            transform.position = pos;
            yield return null;
        }

        // Keeps the faster zoomSpeed for another half second before restoring it.
        yield return new WaitForSeconds(0.5f);
        zoomSpeed = initialZoomSpeed;
    }

    public bool TryZoomOut()
    {
        // Returns false and changes nothing when no zone is selected.
        if (selectedZone)
        {
            foreach (MapZone mz in mapZones)
            {
                if (selectedZone == mz)
                {
                    continue;
                }
                // A delay factor of 0 makes the other zones pop back with no random delay.
                mz.Appear(0.2f,0);
            }
            selectedZone.SetActivated(false);
            // Called before selectedZone is cleared, since MoveTo takes the zone.
            SingletonMonoBehaviour<MapController>.instance.playerMapIndicator.MoveTo(selectedZone);
            selectedZone = null;

            // Swap: restore the world zoom that SelectZone saved and keep the zone zoom so that
            // reselecting can reuse it. For example, world 10 and zone 3 give a target of 10 and a
            // scaleInLastView of 3.
            float oldScale = targetZoom;
            SetTargetZoom(scaleInLastView);
            scaleInLastView = oldScale;

            SingletonMonoBehaviour<TouchControls>.instance.CancelAllTouches(false);

            SingletonMonoBehaviour<MapController>.instance.championshipPresentation.CloseIfFollowingButton();
            SetButtonArtToZoomOut(false);
            return true;
        }
        return false;
    }

    public void ClickedChampionship(ChampionshipButton button)
    {
        // The extra 0.2 on y leaves the button 0.2 units above the camera center once GetTargetPos
        // applies the offset. Resetting zoomInTime restarts the two-second recentering.
        targetFocusOffset = selectedZone.transform.position - button.transform.position
            + new Vector3(0, 0.2f, 0);
        zoomInTime = Time.time;
        SingletonMonoBehaviour<MapController>.instance.championshipPresentation.PresentThis(button);
    }

    public void ZoomOutFromThis(MapZone zone, ChampionshipButton button, bool isOpen = true)
    {
        // Selects without zoomed focus, then snaps the map so the button sits under the camera at
        // minZoom before the routine eases out.
        SelectZone(zone, false);
        targetFocusOffset = selectedZone.transform.position - button.transform.position;
        transform.position = GetTargetPos();
        SetZoom(minZoom);
        SetButtonArtToZoomOut(true);
        // Also stops the intro and any earlier zoom-out routine.
        StopAllCoroutines();
        StartCoroutine(ZoomOutFromButtonRoutine(button, isOpen));
    }

    private IEnumerator ZoomOutFromButtonRoutine(ChampionshipButton button, bool isOpen)
    {
        // Hacky way, but overriding the zoomSpeed swiftly
        // since the way we do it currently, we don't zoom-out from an arbitrary zoom level, only from when
        // we have jumped down to the first zoom level
        zoomSpeed = 2;
        // Waits two frames after the snap to minZoom before widening the target zoom to twice
        // minZoom.
        yield return null;
        yield return null;
        SetTargetZoom(minZoom * 2);

        if(isOpen)
        {
            ClickedChampionship(button);
        }

        yield return new WaitForSeconds(1f);
        zoomSpeed = initialZoomSpeed;
    }

    /// <summary>When zooming in on the selected zone (map), use this to get the position the map should be at</summary>
    private Vector2 GetTargetPos()
    {
        // Adding camera minus zone puts the zone center under the camera, and targetFocusOffset
        // then shifts to the focus point. The Vector2 return drops z, so callers that assign it
        // set z to 0.
        return transform.position + (cam.transform.position - selectedZone.transform.position) + targetFocusOffset;
    }

    private void ClickedZone(MapZone zone)
    {
        // Pro mode follows the clicked zone, so a zone without pro unlocked switches pro mode off
        // before lock states are refreshed.
        SingletonOverScenes<GameController>.instance.proMode = zone.proUnlocked;
        zone.SetLockStatuses(SingletonOverScenes<GameController>.instance.proMode);
        SelectZone(zone);
        zoomSpeed = initialZoomSpeed;
    }

    /// <summary>Stop the zoom intro</summary>
    public void StopPotentialIntro()
    {
        // Does nothing if no intro was ever started.
        if(introZoom != null)
        {
            StopCoroutine(introZoom);
            zoomSpeed = initialZoomSpeed;
        }
    }

    public void SelectZone(MapZone zone, bool zoomedFocus = true)
    {
        SingletonMonoBehaviour<MapController>.instance.championshipPresentation.CloseButton();
        SingletonMonoBehaviour<MapController>.instance.proModeSwitch.SetAvailable(true, zoomedFocus);
        selectedZone = zone;
        SetButtonArtToZoomOut(zoomedFocus);

        zone.SetActivated(true, zoomedFocus);
        foreach (MapZone mz in mapZones)
        {
            if (mz == zone)
            {
                continue;
            }
            mz.Disappear(0.1f);
        }

        // The zoom limits come from the zone's height: a size.y of 8 gives zoneZoom 2, minZoom 1
        // and zoomedInMaxZoom 4.
        float zoneZoom = selectedZone.size.y / 4f;
        minZoom = zoneZoom / 2f;
        zoomedInMaxZoom = minZoom * 4;

        // oldScale is the zoom saved by the last TryZoomOut (0 at first); the current world zoom
        // is stored for the way back.
        float oldScale = scaleInLastView;
        scaleInLastView = targetZoom;

        if (zoomedFocus)
        {
            // Focus goes to the furthest unlocked championship, which needs the zone to have at
            // least one button.
            ChampionshipButton buttonToFollow = zone.GetLatestUnlockedButton();
            targetFocusOffset = zone.transform.position - buttonToFollow.transform.position;
            // Reuses the previous zone zoom only when it is positive and below zoomedInMaxZoom; a
            // larger value would trip the zoom-out check in Update.
            SetTargetZoom(oldScale > 0 && oldScale < zoomedInMaxZoom ? oldScale : zoneZoom);
            zoomInTime = Time.time;
            SingletonMonoBehaviour<MapController>.instance.playerMapIndicator.MoveTo(buttonToFollow, true);
        }
    }

    public void FocusOnThis(ChampionshipButton focus)
    {
        targetFocusOffset = selectedZone.transform.position - focus.transform.position;
        zoomInTime = Time.time;
    }

    protected override void Update()
    {
        base.Update();

        Vector3 positionInWorldSpace = cam.transform.position;

        // Pinch sensitivity and deceleration both drop by a factor of ten inside a zone.
        pinchScale = selectedZone != null ? 0.01f : 0.1f;
        deceleration = selectedZone != null ? 5 : 50;

        // Any press stops the intro.
        if(Input.GetMouseButtonDown(0))
        {
            StopPotentialIntro();
        }

        if (selectedZone)
        {
            Vector2 centerOffset = positionInWorldSpace - selectedZone.transform.position;
            // While dragging or still moving, the focus follows the camera, clamped so the view's
            // half-width and half-height stay inside the zone. A zone width of 10,
            // orthographicSize 2 and aspect 1.5 allow x from -2 to 2. Negation matches the
            // zone-minus-focus sign that GetTargetPos expects.
            if (isBeingDragged || velocity.sqrMagnitude > 0.01f)
            {
                targetFocusOffset = centerOffset;
                targetFocusOffset.x = -Mathf.Clamp(targetFocusOffset.x,
                        selectedZone.size.x * -0.5f + cam.orthographicSize * cam.aspect,
                        selectedZone.size.x * 0.5f - cam.orthographicSize * cam.aspect);
                targetFocusOffset.y = -Mathf.Clamp(targetFocusOffset.y,
                            selectedZone.size.y * -0.5f + cam.orthographicSize,
                            selectedZone.size.y * 0.5f - cam.orthographicSize);
                // Zero ends the two-second grace, so after a drag only the quarter-size rule below
                // recenters.
                zoomInTime = 0;
            }

            // After the grace period, a camera center outside the zone's half-size box zooms out.
            if (Time.time > zoomInTime + 2)
            {
                if (centerOffset.x > selectedZone.size.x * 0.5f
                    || centerOffset.x < -selectedZone.size.x * 0.5f
                    || centerOffset.y > selectedZone.size.y * 0.5f
                    || centerOffset.y < -selectedZone.size.y * 0.5f)
                {
                    TryZoomOut();
                }
            }
            // Checked again because TryZoomOut above may have cleared selectedZone.
            if (selectedZone && !isBeingDragged)
            {
                // Recenters during the grace period, or once the camera drifts past a quarter of
                // the zone size. Velocity is zeroed so leftover drag motion doesn't fight the
                // lerp.
                if (Time.time < zoomInTime + 2
                    || centerOffset.x > selectedZone.size.x * 0.25f
                    || centerOffset.x < -selectedZone.size.x * 0.25f
                    || centerOffset.y > selectedZone.size.y * 0.25f
                    || centerOffset.y < -selectedZone.size.y * 0.25f)
                {
                    velocity = Vector3.zero;
                    Vector2 targetPos = GetTargetPos();
                    transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * zoneSearchSpeed);
                }
            }

            if (targetZoom > zoomedInMaxZoom && !isBeingDragged)
            {
                TryZoomOut();
            }
        }
        else
        {
            // In the world view, zoom is floored at 6, replacing the zone's minZoom.
            minZoom = 6;
            if (targetZoom < minZoom)
            {
                SetTargetZoom(minZoom);
            }
        }
    }

    /// <summary>Either set the exit art on the map button, or the zoom out art</summary>
    private void SetButtonArtToZoomOut(bool toZoomOut)
    {
        button.Activate(0);
        zoomOutButtonArt.gameObject.SetActive(toZoomOut);
        exitButtonArt.gameObject.SetActive(!toZoomOut);
    }
}
