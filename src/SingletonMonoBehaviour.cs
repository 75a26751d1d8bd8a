/*
 * Exposes the most recently awakened instance of T as a static instance, which each Awake
 * overwrites. Subclasses extend OnAwake rather than Awake.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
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
        _instance = this as T;
        OnAwake();
    }

    protected virtual void OnAwake()
    {

    }
}
