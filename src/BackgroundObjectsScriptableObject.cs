/*
 * Asset holding the JSON text that BackgroundObjectsGenerator parses into the props it spawns.
 */
using UnityEngine;

public class BackgroundObjectsScriptableObject : ScriptableObject
{
    public string jsonString;
}
