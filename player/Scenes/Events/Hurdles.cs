// The "Hurdles" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules HurdlesRules(GameObject holder)
    {
        RunningRules rules = Rules<RunningRules>(holder, GameController.EventName.Hurdles, "Hurdles", "Shoot to jump the hurdles");
        rules.useTimer = true;
        rules.finishLine = Scenes.Make("FinishLine", holder.transform, new Vector3(56f, 0f, 0f)).transform;
        return rules;
    }

    static void RegisterHurdlesPrefabs()
    {
        Resources.RegisterPrefab("Courses/Hurdles/Hurdles1", HurdlesCourse);
    }

    // Hurdles1: a short flat course: two hurdles, a breakable crate with scrap, and the finish arch.
    static GameObject HurdlesCourse()
    {
        Course course = Scenes.Make<Course>("Hurdles1");
        course.maxX = 66f;
        course.defaultQualifyGoal = 30f;
        Obstacle("Hurdle1", course.transform, 14f, 1f);
        Obstacle("Hurdle2", course.transform, 38f, 1f);
        Hitable crate = Art("Crate", course.transform, 24f, 0.5f).gameObject.AddComponent<Hitable>();
        crate.gameObject.AddComponent<BoxCollider>();
        crate.scrap = 3;
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint", course.transform, new Vector3(24f, 3f, 0f));
        SpawnCourseEmblem emblem = Art("Finish", course.transform, 56f, 4f).gameObject.AddComponent<SpawnCourseEmblem>();
        emblem.emblemPrefab = Resources.Load<EventEmblem>("EventObjects/EventEmblem");
        emblem.emblemHolder = emblem.transform;
        return course.gameObject;
    }
}
