/*
 * Applies the sorting layer name and order to this object's renderer at Start, in play mode and
 * edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour
{
    public int _sortingOrder = 0;
    public string _sortingLayerName = "Default";

    void Start()
    {
        GetComponent<Renderer>().sortingLayerName = _sortingLayerName;
        GetComponent<Renderer>().sortingOrder = _sortingOrder;
    }
}
