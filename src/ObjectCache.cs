/*
 * Holds a fixed ring of inactive copies of one component, created once by Init, and hands them out
 * in round-robin order.
 */
using UnityEngine;

public class ObjectCache : MonoBehaviour
{
    Component[] _cache;
    int _size, _index;

    public void Init(CacheBlueprint blueprint)
    {
        _size = blueprint.size;
        _cache = new Component[_size];
        for (int i = 0; i < _size; i++)
        {
            Component newInstance = Instantiate(blueprint.componentToCache);
            newInstance.transform.parent = transform;
            newInstance.gameObject.SetActive(false);
            // A clone name such as "Coin(Clone)" becomes "Coin 2" for slot 2.
            newInstance.name = newInstance.name.Replace("(Clone)", " " + i);
            _cache[i] = newInstance;
        }
    }

    /// <summary>
    /// Get first available instance from object cache
    /// </summary>
    /// <typeparam name="T">Expected class of the cached object</typeparam>
    /// <returns>Object of type T</returns>
    public T GetObject<T>() where T : Object
    {
        if (_size <= 0)
            Debug.LogError("Object cache '" + name + "' was not initialized correctly.");

        // The index advances before reading, so with size 3 the order is 1, 2, 0, 1 and so on.
        // Slots are handed out whether or not they are still in use.
        _index++;
        _index %= _size;

        // The cached component itself is tried as T first, then another component of type T on the
        // same object.
        T obj = _cache[_index] as T;
        if (obj)
            return obj;

        obj = _cache[_index].GetComponent<T>();
        if (!obj)
            Debug.LogError("No component of the desired type on cached object in " + name);

        return obj;
    }
}
