/*
 * Course-object component holding only a hidden offsetFromBar value.
 */
using UnityEngine;

public class FollowHighJumpHeight : MonoBehaviour, ICourseObjectComponent
{
	[HideInInspector] public float offsetFromBar;
}
