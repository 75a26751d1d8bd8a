// Stand-in for Unity's SceneManagement (engine code that cannot run here): scenes are set-ups the player registers
// by name in build order; loading destroys every object not kept by DontDestroyOnLoad, then runs the set-up.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

        public bool isLoaded
        {
            get { return name != null; }
        }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene { name = null, buildIndex = -1 };
        static int pendingLoad = -1;
        static AsyncOperation pendingAsync;
        static int pendingAsyncIndex;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings
        {
            get { return scenes.Count; }
        }

        public static void Register(string name, Action setup)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, setup));
        }

        public static bool Exists(string name)
        {
            return IndexOf(name) >= 0;
        }

        static int IndexOf(string name)
        {
            return scenes.FindIndex(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>
        /// Unlike Unity, which reports an unknown scene name as a logged error, this stub throws an
        /// ArgumentException through Checked; a known name is still only queued, and loads when
        /// LoadPending next runs.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            LoadScene(Checked(IndexOf(sceneName), sceneName));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            pendingLoad = Checked(sceneBuildIndex, "#" + sceneBuildIndex);
        }

        static int Checked(int index, string label)
        {
            if (index < 0 || index >= scenes.Count)
                throw new ArgumentException("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings");
            return index;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(Checked(IndexOf(sceneName), sceneName));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            pendingAsyncIndex = Checked(sceneBuildIndex, "#" + sceneBuildIndex);
            pendingAsync = new AsyncOperation();
            return pendingAsync;
        }

        // Loads a scene at once, as the player does for its first scene.
        public static void LoadNow(string sceneName)
        {
            Load(Checked(IndexOf(sceneName), sceneName));
        }

        // An asynchronous load reaches 0.9 over a few frames and waits there until its activation is allowed.
        internal static void Progress()
        {
            if (pendingAsync == null)
                return;
            pendingAsync.progressInternal = Mathf.Min(0.9f, pendingAsync.progressInternal + 0.3f);
        }

        internal static void LoadPending()
        {
            if (pendingAsync != null && pendingAsync.progressInternal >= 0.9f && pendingAsync.allowSceneActivation)
            {
                AsyncOperation op = pendingAsync;
                pendingAsync = null;
                Load(pendingAsyncIndex);
                op.Complete();
            }
            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                Load(index);
            }
        }

        static void Load(int index)
        {
            Engine.UnloadScene();
            active = new Scene { name = scenes[index].Key, buildIndex = index };
            Time.LevelLoaded();
            Engine.BuildScene(scenes[index].Value);
            // The mode passed is always Single, because every load in this stub replaces the
            // active scene.
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = new Scene { name = null, buildIndex = -1 };
            pendingLoad = -1;
            pendingAsync = null;
        }
    }
}
