// Stand-in for Unity's Time, Application and Debug (engine code that cannot run here): a virtual clock.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float deltaTimeInternal;
        static float fixedDeltaTimeInternal = 0.02f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This advances by the same virtual frame length as the other clocks, unlike Unity, where
        /// it reads the real wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// This returns the raw deltaTime, unlike Unity, which smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }
        static float levelLoadTime;

        public static float deltaTime
        {
            get { return Engine.InFixedStep ? fixedDeltaTimeInternal : deltaTimeInternal; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDeltaTimeInternal; }
            set { fixedDeltaTimeInternal = Mathf.Max(value, 0.0001f); }
        }

        /// <summary>
        /// The frame length is used as given and never capped by maximumDeltaTime, unlike Unity,
        /// which clamps deltaTime to that limit.
        /// </summary>
        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            realtimeSinceStartup += frame;
            deltaTimeInternal = frame * timeScale;
            time += deltaTimeInternal;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }

        internal static void ResetClock()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = levelLoadTime = 0f;
            deltaTimeInternal = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTimeInternal = 0.02f;
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage { English = 10, Unknown = 43 }

    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// This always returns the fixed string "1.0", unlike Unity, which returns the version set
        /// for the project.
        /// </summary>
        public static string version
        {
            get { return "1.0"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.GetFullPath("save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Broadcast("OnApplicationQuit", null);
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
        {
        }

        public static void Assert(bool condition, string message = null)
        {
            if (!condition)
                LogError("Assertion failed " + message);
        }
    }
}
