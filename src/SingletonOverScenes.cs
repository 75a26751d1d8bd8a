/*
 * Keeps the first instance of T alive across scene loads and immediately destroys any later copy.
 * It detaches from its parent because DontDestroyOnLoad applies to root objects, and OnAwake runs
 * only for the surviving instance.
 */
using UnityEngine;

public class SingletonOverScenes<T> : MonoBehaviour where T : SingletonOverScenes<T>
{
    static T _instance;
    public static T instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
        _instance = this as T;
        OnAwake();
    }

    protected virtual void OnAwake()
    {

    }
}
