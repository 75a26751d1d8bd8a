// The "map" scene set-up (written with its issue).
using UnityEngine;

public static class MapScene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
