// The "menu" scene set-up (written with its issue).
using UnityEngine;

public static class MenuScene
{
    public static void Build()
    {
    }

    public static void RegisterPrefabs()
    {
    }
}
