/*
 * Editor helper that keeps a hidden list of prop entries in the generator's Data format and, while
 * selected, outlines a flat 10 by 10 area at its position.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundObjectsGeneratorTool : MonoBehaviour
{
    [HideInInspector]
    public List<BackgroundObjectsGenerator.Data> data;

    // Data TO save
    private string dataString;

    public void SaveObjectData()
    {
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, new Vector3(10, 0, 10) );
    }
}
