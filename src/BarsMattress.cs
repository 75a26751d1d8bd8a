/*
 * Only exposes a mattress's base collider through a public field.
 */
using UnityEngine;

public class BarsMattress : MonoBehaviour
{
    public Collider baseCollider;
}
