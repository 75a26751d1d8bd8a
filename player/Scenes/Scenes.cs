// The build's scenes, in build order, as set-ups that create each scene's objects with the game's components.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>
    /// Each of these names is registered as its own scene and built by EventScene.Build with that
    /// name.
    /// </summary>
    public static readonly string[] EventScenes = { "Hurdles", "HighJump", "LongJump", "Shooting", "HorizontalBars", "Diving" };

    public static void RegisterAll()
    {
        // Registration stops early if "intro", the first name registered, already exists, so a
        // repeated call registers nothing again.
        if (SceneManager.Exists("intro"))
            return;
        SceneManager.Register("intro", IntroScene.Build);
        SceneManager.Register("menu", MenuScene.Build);
        SceneManager.Register("map", MapScene.Build);
        foreach (string name in EventScenes)
            SceneManager.Register(name, () => EventScene.Build(name));
        SceneManager.Register("HurdlesBot", BotRace.Build);
        SceneManager.Register("sandbox", SandboxScene.Build);
        Prefabs.RegisterAll();
        BotRace.RegisterPrefabs();
    }

    // A new object under parent with the given local position.
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the next line sets the position relative to the parent.
        // With no parent, the local position is the world position.
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static T Make<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
    {
        return Make(name, parent, position).AddComponent<T>();
    }

    public static Camera MakeCamera(string name, bool orthographic, float size)
    {
        // The camera sits at z -10, looking along +z toward the scene at z 0. The orthographic
        // size is set even when orthographic is false.
        Camera cam = Make<Camera>(name, null, new Vector3(0f, 0f, -10f));
        cam.tag = "MainCamera";
        cam.orthographic = orthographic;
        cam.orthographicSize = size;
        return cam;
    }
}
