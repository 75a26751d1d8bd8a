/*
 * Destroys its game object at Awake unless the running platform is listed, so an empty list
 * removes it everywhere.
 */
using UnityEngine;

public class PlatformFilter : MonoBehaviour
{
    public RuntimePlatform[] availableOnThesePlatforms;

	void Awake ()
    {
		foreach(RuntimePlatform platform in availableOnThesePlatforms)
        {
            if (Application.platform == platform)
                return;
        }
        Destroy(gameObject);
    }
}
