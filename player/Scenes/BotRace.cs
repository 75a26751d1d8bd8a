// The "HurdlesBot" scene: the Hurdles event with four lanes under a PlayerSelector: the player, a RunnerAI bot and two
// lanes switched off. The bot's lane has its own breakable hurdles (triggers: cues the bot jumps at, a missed one does
// not stop it), the first just ahead of the start, since the bot shoots only at a Hitable in front of it.
using UnityEngine;

public static class BotRace
{
    static readonly PlayerSelector.PlayerSetting[] Lanes = { PlayerSelector.PlayerSetting.On, PlayerSelector.PlayerSetting.Bot, PlayerSelector.PlayerSetting.Off, PlayerSelector.PlayerSetting.Off };
    const float LaneWidth = 2f;

    public static void Build()
    {
        EventScene.Build("Hurdles");
        PlayerSelector selector = Scenes.Make<PlayerSelector>("PlayerSelector");
        selector.settings = Lanes;
        for (int i = 0; i < Lanes.Length; i++)
        {
            Athlete athlete = i == 0 ? Object.FindObjectOfType<Athlete>()
                : Object.Instantiate(Resources.Load<Athlete>("Athletes/Athlete"), new Vector3(0f, 0f, LaneWidth * i), Quaternion.identity);
            if (i > 0)
            {
                athlete.name = Lanes[i] == PlayerSelector.PlayerSetting.Bot ? "Bot" : "Athlete" + (i + 1);
                athlete.runButt = "P" + (i + 1) + "Fire1";
                athlete.gunButt = "P" + (i + 1) + "Fire2";
                athlete.gameObject.SetActive(Lanes[i] != PlayerSelector.PlayerSetting.Off);
            }
            RunnerAI ai = athlete.gameObject.AddComponent<RunnerAI>();
            ai.hurdleCheckMask = LayerMask.GetMask("Default");
            ai.enabled = false;
            selector.athletes[i] = athlete;
        }

        Transform lane = Scenes.Make("BotLane", null, new Vector3(0f, 0f, LaneWidth)).transform;
        float finishX = Object.FindObjectOfType<RunningRules>().finishLine.position.x;
        for (float x = 2.5f; x < finishX; x += 12f)
        {
            GameObject hurdle = Scenes.Make("BotHurdle", lane, new Vector3(x, 0f, 0f));
            hurdle.AddComponent<Hitable>().scrap = 0;
            BoxCollider box = hurdle.AddComponent<BoxCollider>();
            box.size = new Vector3(0.3f, 1f, 1f);
            box.center = new Vector3(0f, 0.5f, 0f);
            box.isTrigger = true;
        }
    }

    // The bot race plays the Hurdles courses.
    public static void RegisterPrefabs()
    {
        Resources.RegisterPrefab("Courses/HurdlesBot/Hurdles1", () => Resources.Load<GameObject>("Courses/Hurdles/Hurdles1"));
    }
}
