// The event scene set-up that all six event scenes share (written with its issue).
using UnityEngine;

public static class EventScene
{
    public static void Build(string sceneName)
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
