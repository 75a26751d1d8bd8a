/*
 * Per-course visual settings: the track colours, plus optional start and tile prop data that
 * BackgroundObjectsGenerator prefers over its own defaults when assigned.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CourseVisualsData", menuName = "Sports/CourseVisualsData", order = 1)]
public class CourseVisualsScriptableObject : ScriptableObject
{
    public TrackColorGenerator.TrackColors trackColors;

    public BackgroundObjectsScriptableObject startBackgroundObjects;
    public BackgroundObjectsScriptableObject tileBackgroundObjects;
}
