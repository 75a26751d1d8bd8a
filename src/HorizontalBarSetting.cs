/*
 * Per-bar flag that HorizontalBar reads at start to begin with one health.
 */
using UnityEngine;

public class HorizontalBarSetting : MonoBehaviour, ICourseObjectComponent{
    public bool oneHit;
}
