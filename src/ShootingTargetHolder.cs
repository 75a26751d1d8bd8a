/*
 * Marker component carrying a flag against randomizing this holder's position.
 */
using UnityEngine;

public class ShootingTargetHolder : MonoBehaviour, ICourseObjectComponent {
    public bool dontRandomizePosition;
}
