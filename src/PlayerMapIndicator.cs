using UnityEngine;

/// <summary>
/// Marks where the player is on the map: sits on a zone or championship button and follows it as the map moves.
/// </summary>
public class PlayerMapIndicator : MonoBehaviour
{
    public float moveDuration = 0.5f;

    public Component currentTarget { get; private set; }
    Vector3 fromOffset;
    float blend = 1f;

    // A null zone leaves the indicator where it is.
    public void MoveTo(MapZone zone)
    {
        if (zone != null)
        {
            SetTarget(zone, false);
        }
    }

    public void MoveTo(ChampionshipButton button, bool animate)
    {
        SetTarget(button, animate);
    }

    void SetTarget(Component target, bool animate)
    {
        LeanTween.cancel(gameObject);
        blend = 1f;
        // The start is kept relative to the new target, so the move stays right while the map pans.
        if (animate && currentTarget != null)
        {
            fromOffset = transform.position - target.transform.position;
            blend = 0f;
            LeanTween.value(gameObject, v => blend = v, 0f, 1f, moveDuration).setEaseInOutQuad();
        }
        currentTarget = target;
        LateUpdate();
    }

    void LateUpdate()
    {
        if (currentTarget != null)
        {
            transform.position = currentTarget.transform.position + fromOffset * (1f - blend);
        }
    }
}
