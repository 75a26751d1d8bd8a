// What every scene of the build holds, as in the Unity project: the persistent objects (kept over scene loads by
// the game's own SingletonOverScenes, which destroys later copies) and the per-scene services (touch, fade,
// transitions, sounds, caches).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Persistent
{
    // Every sound id the scripts ask the AudioHub for; the clips are blank placeholders.
    static readonly string[] soundIds =
    {
        "CollectMedal", "athleteExplode", "balloon", "bulletDrop", "bumperHit", "buy", "cannonBreak", "cannonEnter",
        "cannonShot", "countdown", "countdownGo", "counterFold", "emptyGun", "equip", "error", "footsteps", "grabBar",
        "gunReloadGui", "highjumpBarFail", "itemSwitch", "land", "landMine", "letGoBar", "levelUp", "logoLoadBullet",
        "logoSwoosh", "medalGet", "obstacleBreak", "reloadGun", "reloadGunFillup", "scoreAnnounce", "scoreAnnounceBig",
        "scrapSpawnMap", "springboard", "startChampionship", "startConfetti", "unlockChampionship",
        "unlockChampionshipFlag", "waterSplashBig", "waterSplashSmall", "weaponLevelUp", "weaponSelected", "windowBreak",
        "bulletHit", "buttonDown", "buttonUp", "lastShot1", "lastShot2", "lastShot3", "physicsImpact",
        "Activate", "CancelPressed", "Enter", "FlagEnter", "Init", "PressDown", "ShootStartFall", "ShootStartWave",
        "Spring", "Wave", "handgunShot", "shotgunShot", "machinegunShot", "crowdAww"
    };

    // The persistent objects: GameController with its event scenes, music, audio, crowd and weapons.
    public static void Build()
    {
        GameController game = Scenes.Make<GameController>("GameController");
        GameController.EventName[] names = (GameController.EventName[])Enum.GetValues(typeof(GameController.EventName));
        game.eventScenes = Array.ConvertAll(names, n => new GameController.EventScene { eventName = n, scene = n.ToString() });
        // As a Unity scene serializes it: an empty championship, never null.
        game.championship = new Championship { screenName = "", flag = "", events = new GameController.EventInfo[0] };

        GameObject music = Scenes.Make("MusicManager");
        MusicClips clips = music.AddComponent<MusicClips>();
        clips.lobby = Clip("Music/lobby", 20f);
        clips.lobbyLoop = Clip("Music/lobbyLoop", 60f);
        clips.ingame = Clip("Music/ingame", 90f);
        clips.map = Clip("Music/map", 60f);
        clips.intro = Clip("Music/intro", 10f);
        music.AddComponent<MusicManager>().sources = new[] { music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>(), music.AddComponent<AudioSource>() };

        AudioManager audio = Scenes.Make<AudioManager>("AudioManager");
        audio.sourceFor3D = Scenes.Make("Source3D", audio.transform);
        audio.sourceFor3D.AddComponent<AudioSource>();
        audio.sourceCount3D = 4;

        CrowdControl crowd = Scenes.Make<CrowdControl>("CrowdControl");
        crowd.ambience = crowd.gameObject.AddComponent<AudioSource>();
        crowd.ambience.clip = Clip("Crowd/ambience", 30f);
        crowd.failSound = Sound("crowdFail");
        crowd.wowSound = Sound("crowdWow");

        UnityEngine.Object.Instantiate(Resources.Load<WeaponManager>("WeaponManager"));
    }

    // The per-scene services: touch through the given cameras, the fade plane, scene transitions and the sound hub.
    public static void BuildServices(params Camera[] touchCameras)
    {
        TouchControls touch = Scenes.Make<TouchControls>("TouchControls");
        touch.layerMask = -1;
        touch.touchCamerasSetup = touchCameras;
        touch.touchRayLength = 1000f;

        FadeTransition fade = Scenes.Make<FadeTransition>("FadeTransition");
        var plane = new GameObject("FadePlane", typeof(RectTransform));
        plane.transform.SetParent(fade.transform, false);
        plane.AddComponent<Image>().color = Color.black;
        fade.fadePlane = (RectTransform)plane.transform;

        Scenes.Make<SceneTransitioner>("SceneTransitioner");

        AudioHub hub = Scenes.Make<AudioHub>("AudioHub");
        hub.soundEffectSlots = Array.ConvertAll(soundIds, id => new SoundEffectSlot { id = id, soundEffect = Sound(id) });
    }

    // A silent clip of the given length: blank art with the timing the music code waits on.
    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    public static SoundEffect Sound(string id)
    {
        SoundEffect effect = ScriptableObject.CreateInstance<SoundEffect>();
        effect.name = id;
        effect.audioClips = new[] { Clip(id, 0.5f) };
        return effect;
    }
}
