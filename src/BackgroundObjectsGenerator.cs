/*
 * Fills a track tile with background props. It picks a BackgroundObjectsScriptableObject for the
 * tile, parses that asset's JSON into named entries with positions and rotations, and instantiates
 * each entry from Resources under a new holder object parented to the tile. Data from the course
 * visuals asset is preferred, then per-event start data, then the defaults. Only the start tile
 * with index 0 and track tiles get props; any other case spawns nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundObjectsGenerator : MonoBehaviour
{
    /// <summary>
    /// Per-event start tile data, used only when the course visuals asset has no
    /// startBackgroundObjects and an EventController exists.
    /// </summary>
    public BackgroundObjectsScriptableObject hurdlesStartData;
    public BackgroundObjectsScriptableObject shootingStartData;
    public BackgroundObjectsScriptableObject barsStartData;
    public BackgroundObjectsScriptableObject longjumpStartData;
    public BackgroundObjectsScriptableObject highjumpStartData;
    public BackgroundObjectsScriptableObject divingStartData;
    [Header("Fallback")]
    public BackgroundObjectsScriptableObject defaultStartData;
    public BackgroundObjectsScriptableObject defaultTrackData;

    [System.Serializable]
    public class DataContainer
    {
        public List<Data> containedData;
    }

    [System.Serializable]
    public class Data
    {
        public string name;
        public Vector3 pos;
        public Vector3 rot;
    }

    public void InstanciateObjectsForTile(TrackArtGenerator.TileType tileType, CourseVisualsScriptableObject courseVisualsData, GameObject parentObject, int tileTypeIndex = 0)
    {
        BackgroundObjectsScriptableObject backgroundObjects = null;
        switch(tileType)
        {
            case TrackArtGenerator.TileType.start:
                // Only the first start tile gets props, so later start tiles with a higher index
                // stay empty.
                if(tileTypeIndex == 0) {
                    backgroundObjects = GetObjectsData(tileType, courseVisualsData);
                }
                break;

            case TrackArtGenerator.TileType.track:
                backgroundObjects = GetObjectsData(tileType, courseVisualsData);
                break;
        }
        
        if(backgroundObjects != null)
        {
            var jsonString = backgroundObjects.jsonString;
            var dataContainer = JsonUtility.FromJson<DataContainer>(jsonString);
            List<Data> data = dataContainer.containedData;

            // The holder is named after the asset and sits at the tile origin, turned -90 degrees
            // about Y, so every entry is laid out in that quarter-turned frame.
            var holderGO = new GameObject();
            holderGO.name = backgroundObjects.name;
            holderGO.transform.parent = parentObject.transform;
            holderGO.transform.localPosition = Vector3.zero;
            holderGO.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));

            for (int i = 0; i < data.Count; i++)
            {
                // For example, the entry name "Tree" loads the prefab at "BackgroundObjects/Tree".
                GameObject obj = Instantiate(Resources.Load("BackgroundObjects/" + data[i].name, typeof(GameObject))) as GameObject;
                obj.transform.parent = holderGO.transform;
                obj.transform.localPosition = data[i].pos;
                obj.transform.localRotation = Quaternion.Euler(data[i].rot);
            }
        }
    }

    private BackgroundObjectsScriptableObject GetObjectsData(TrackArtGenerator.TileType tileType, CourseVisualsScriptableObject courseVisualsData)
    {
        // Track tiles keep this default unless course visuals supplies tile data; start tiles
        // always overwrite it below.
        var backgroundObjects = defaultTrackData;
        if (tileType == TrackArtGenerator.TileType.start) {
            // Prefer data from courseVisuals
            if (courseVisualsData.startBackgroundObjects != null) {
                backgroundObjects = courseVisualsData.startBackgroundObjects;
            } else if (EventController.instance == null) {
                // Editor - when EventController is not preset
                backgroundObjects = defaultStartData;
            } else if (EventController.instance.eventRules.eventScene == GameController.EventName.Hurdles) {
                backgroundObjects = hurdlesStartData;
            } else if (EventController.instance.eventRules.eventScene == GameController.EventName.Shooting) {
                backgroundObjects = shootingStartData;
            } else if (EventController.instance.eventRules.eventScene == GameController.EventName.HorizontalBars) {
                backgroundObjects = barsStartData;
            } else if (EventController.instance.eventRules.eventScene == GameController.EventName.LongJump) {
                backgroundObjects = longjumpStartData;
            } else if (EventController.instance.eventRules.eventScene == GameController.EventName.HighJump) {
                backgroundObjects = highjumpStartData;
            } else if (EventController.instance.eventRules.eventScene == GameController.EventName.Diving) {
                backgroundObjects = divingStartData;
            } else {
                backgroundObjects = defaultStartData;
            }
        } else if (tileType == TrackArtGenerator.TileType.track && courseVisualsData.tileBackgroundObjects != null) {
            // Prefer data from courseVisuals
            backgroundObjects = courseVisualsData.tileBackgroundObjects;
        }
        // May be null if the chosen field is unassigned, in which case the caller spawns nothing.
        return backgroundObjects;
    }


}
