using UnityEngine;

/// <summary>
/// Marks a spot in a course where pro mode places a flying obstacle.
/// </summary>
public class ScrapSpawnPoint : MonoBehaviour
{
}
