using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the layer of every descendant, active or not, and of go itself when includeSelf.
    /// </summary>
    public static void SetLayerOfChildren(this GameObject go, int layer, bool includeSelf)
    {
        if (includeSelf)
        {
            go.layer = layer;
        }
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayerOfChildren(layer, true);
        }
    }
}
