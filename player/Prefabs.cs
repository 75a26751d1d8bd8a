// The prefab set-ups that Resources.Load finds by path, as the Unity project's Resources folder holds them.
using System.IO;
using UnityEngine;

public static class Prefabs
{
    public static void RegisterAll()
    {
        Resources.RegisterPrefab("WeaponManager", WeaponManagerPrefab);
        MenuScene.RegisterPrefabs();
        MapScene.RegisterPrefabs();
        EventScene.RegisterPrefabs();
    }

    // The weapon list comes from src/Resources/WeaponList.json.
    static GameObject WeaponManagerPrefab()
    {
        WeaponManager manager = Scenes.Make<WeaponManager>("WeaponManager");
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Resources.Root, "WeaponList.json")), manager);
        return manager.gameObject;
    }
}
