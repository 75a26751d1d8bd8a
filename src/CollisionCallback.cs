using UnityEngine;

/// <summary>
/// Passes this trigger's enter events to a subscriber on another object.
/// </summary>
public class CollisionCallback : MonoBehaviour
{
    public System.Action<Collider> OnTriggerEnterCallback;

    void OnTriggerEnter(Collider other)
    {
        if (OnTriggerEnterCallback != null)
        {
            OnTriggerEnterCallback(other);
        }
    }
}
