// The "LongJump" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules LongJumpRules(GameObject holder)
    {
        TripleJumpRules rules = Rules<TripleJumpRules>(holder, GameController.EventName.LongJump, "Long Jump", "Jump as far as you can");
        rules.startBoard = Art("StartBoard", holder.transform, 24f, 0f).transform;
        rules.shootAgainIndication = Ui("ShootAgain", gui, 0f, 2f).AddComponent<UnityEngine.UI.Text>();
        rules.shootAgainIndication.gameObject.SetActive(false);
        rules.nextObstacleIndicator = NextObstacle();
        rules.scrapPickupPrefab = Engine.BuildAsset(() => LongJumpScrapCrate(null, 0f, 0f).gameObject);
        rules.obstaclePrefab = Resources.Load<GameObject>("CourseObjects/Obstacles/FlyingObstacle");
        return rules;
    }

    static void RegisterLongJumpPrefabs()
    {
        Resources.RegisterPrefab("Courses/LongJump/LongJump1", LongJumpCourse);
    }

    // LongJump1: past the board at x 24, blocks hanging in the air with a scrap crate between them, and two spawn points
    // where pro mode puts small crosswinds. The rules add the seeded end of the course past the last block.
    static GameObject LongJumpCourse()
    {
        Course course = Scenes.Make<Course>("LongJump1");
        course.defaultQualifyGoal = 10f;
        Obstacle("FlyingBlock1", course.transform, 30f, 1f).transform.localPosition += Vector3.up * 9f;
        LongJumpScrapCrate(course.transform, 40f, 6f);
        Obstacle("FlyingBlock2", course.transform, 52f, 1f).transform.localPosition += Vector3.up * 10f;
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint1", course.transform, new Vector3(35f, 4f, 0f));
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint2", course.transform, new Vector3(46f, 8f, 0f));
        return course.gameObject;
    }

    static Hitable LongJumpScrapCrate(Transform parent, float x, float y)
    {
        Hitable crate = Art("ScrapCrate", parent, x, y).gameObject.AddComponent<Hitable>();
        crate.gameObject.AddComponent<BoxCollider>();
        crate.scrap = 2;
        return crate;
    }
}
