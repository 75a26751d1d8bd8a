using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cache for instantiated usable components
/// </summary>
[System.Serializable]
public class CacheBlueprint
{
    public Component componentToCache;
    public int size;

    /// <summary>
    /// Instantiated game object will get this name (in the end of the hierarchy)
    /// </summary>
    public string alternativeID;
}

/// <summary>
/// Creates, holds and manages caches of instantiated objects
/// </summary>
public class ObjectCacher : SingletonMonoBehaviour<ObjectCacher>
{
    public CacheBlueprint[] cacheBlueprints;

    Dictionary<string, ObjectCache> _caches;

    void Start()
    {
        _caches = new Dictionary<string, ObjectCache>();
        foreach (CacheBlueprint blueprint in cacheBlueprints)
        {
            AddCache(blueprint);
        }
    }

    public void AddCache(CacheBlueprint blueprint, bool skipIfExisting = false)
    {
        string cacheName = blueprint.alternativeID;
        if (string.IsNullOrEmpty(cacheName))
            cacheName = blueprint.componentToCache.name;
        // A duplicate name is skipped; without skipIfExisting it is also logged.
        if (_caches.ContainsKey(cacheName))
        {
            if (!skipIfExisting)
                Debug.LogError("Duplicate object cache name: " + cacheName + ". Consider using an alternative ID.");
            return;
        }

        // Each cache gets its own container under this object to keep the hierarchy grouped.
        GameObject container = new GameObject(cacheName);
        container.transform.parent = transform;
        ObjectCache objectCache = container.AddComponent<ObjectCache>();
        objectCache.Init(blueprint);

        _caches.Add(cacheName, objectCache);
    }

    /// <summary>
    /// Get first available instance from cache by type with name
    /// </summary>
    /// <typeparam name="T">Expected class of the cached object</typeparam>
    /// <param name="fromCache">Name of cache</param>
    /// <returns>Object of type T</returns>
    public T GetObject<T>(string fromCache) where T : Component
    {
        // A missing cache is logged, and the dictionary lookup that follows throws.
        if (!_caches.ContainsKey(fromCache))
            Debug.LogError("Requested object cache does not exist: " + fromCache);

        return _caches[fromCache].GetObject<T>();
    }
}
