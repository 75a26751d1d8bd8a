/*
 * On start, instantiates the emblem prefab under the holder and, when an EventController exists,
 * has it show the current event's icon; otherwise the emblem keeps its prefab look.
 */
using Constants;

using UnityEngine;

public class SpawnCourseEmblem : MonoBehaviour
{
    public EventEmblem emblemPrefab;
    public Transform emblemHolder;

    private void Start()
    {
        ShowCurrentEventIcon();
    }

    private void ShowCurrentEventIcon()
    {
        var emblem = Instantiate(emblemPrefab, emblemHolder);
        if(EventController.instance != null) {
            emblem.ShowCurrentEventIcon(EventController.instance.eventRules.eventScene);
        }
    }
}
