// Stand-in for the Unity player loop (engine code that cannot run here): a fixed virtual frame of 1/60 s with
// messages found by reflection, coroutines, fixed steps, deferred destroys and scene loads. Driven by player/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static List<Component> deferred;
        static float fixedAccumulator;
        internal static bool BuildingAsset;
        internal static bool InFixedStep;

        public static bool QuitRequested { get; set; }

        // Exceptions that scripts threw: Unity logs them and goes on, so does this loop.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
                objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => !g.destroyed).ToArray();
        }

        public static IEnumerable<Component> AllComponents()
        {
            var result = new List<Component>();
            foreach (GameObject go in objects)
                if (!go.destroyed)
                    foreach (Component c in go.ComponentList)
                        if (!c.destroyed)
                            result.Add(c);
            return result;
        }

        internal static IEnumerable<T> All<T>()
        {
            return AllComponents().OfType<T>();
        }

        // Runs fn with objects created as assets (prefabs): they get no messages and belong to no scene.
        public static GameObject BuildAsset(Func<GameObject> fn)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try
            {
                return fn();
            }
            finally
            {
                BuildingAsset = was;
            }
        }

        // Runs a scene set-up: Awake and OnEnable wait until every object of the set-up exists, as in a loaded scene.
        public static void BuildScene(Action setup)
        {
            deferred = new List<Component>();
            try
            {
                setup();
            }
            finally
            {
                List<Component> pending = deferred;
                deferred = null;
                foreach (Component c in pending)
                    if (!c.destroyed && c.gameObject.activeInHierarchy)
                        Awaken(c);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null)
                    break;
            }
            methods[key] = found;
            return found;
        }

        internal static bool SendMessageTo(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    StartCoroutine(mb, routine, name);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            return true;
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // Sends a message to every MonoBehaviour of the object, disabled ones too, as Unity does for SendMessage and
        // collision and trigger messages; true when one had the method.
        public static bool SendMessageToAll(GameObject go, string method, object arg)
        {
            bool any = false;
            foreach (Component c in go.ComponentList.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    any |= SendMessageTo(mb, method, arg);
            return any;
        }

        internal static void Awaken(Component c)
        {
            if (deferred != null)
            {
                deferred.Add(c);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour)
                    SendMessageTo(c, "Awake", null);
            }
            if (!c.destroyed && c is Behaviour b && b.enabled && !c.enableCalled && c.gameObject.activeInHierarchy)
            {
                c.enableCalled = true;
                if (c is MonoBehaviour)
                    SendMessageTo(c, "OnEnable", null);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy)
                return;
            foreach (Component c in go.ComponentList.ToArray())
                if (!c.destroyed && go.activeInHierarchy)
                    Awaken(c);
            foreach (Transform child in go.transform.Children.ToArray())
                Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            go.activeSelfInternal = false;
            DeactivateSubtree(go);
        }

        internal static void DeactivateSubtree(GameObject go)
        {
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    if (c is MonoBehaviour)
                        SendMessageTo(c, "OnDisable", null);
                }
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, co => true);
            }
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf)
                    DeactivateSubtree(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                Awaken(b);
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                if (b is MonoBehaviour)
                    SendMessageTo(b, "OnDisable", null);
            }
        }

        internal static void DestroyLater(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
            // refuses to destroy a Transform and logs an error.
            if (obj is Transform tr)
                obj = tr.gameObject;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    go.activeSelfInternal = false;
                    DeactivateSubtree(go);
                }
                DestroyTree(go);
                go.transform.SetParentInternal(null);
            }
            else if (obj is Component c)
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    SendMessageTo(c, "OnDisable", null);
                }
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, co => true);
                c.destroyed = true;
                if (c.awoken)
                    SendMessageTo(c, "OnDestroy", null);
                c.OnDestroyedInternal();
                c.gameObject.ComponentList.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.Children.ToArray())
                DestroyTree(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.ComponentList.ToArray())
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, co => true);
                if (c.awoken)
                    SendMessageTo(c, "OnDestroy", null);
                c.OnDestroyedInternal();
            }
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, name);
            coroutines.Add(co);
            Run(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Owner == owner && match(co))
                    Finish(co);
        }

        internal static bool HasCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            return coroutines.Any(co => co.Owner == owner && match(co));
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            coroutines.Remove(co);
        }

        static void Run(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Done)
                    return;
                if (!more)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Wait = current;
                co.WaitFrame = Time.frameCount;
                co.WaitInEndOfFrame = InEndOfFrame;
                if (current is WaitForSeconds w)
                    co.WaitUntilTime = Time.time + w.Seconds;
                else if (current is WaitForSecondsRealtime wr)
                    co.WaitUntilTime = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }

        static bool InEndOfFrame;

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done || !co.Owner || co.Owner.destroyed)
                {
                    Finish(co);
                    continue;
                }
                if (ready(co))
                    Run(co);
            }
        }

        static bool ReadyInUpdate(Coroutine co)
        {
            object w = co.Wait;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate)
                return false;
            if (co.WaitFrame == Time.frameCount)
                return false;
            switch (w)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.time >= co.WaitUntilTime;
                case WaitForSecondsRealtime _:
                    return Time.realtimeSinceStartup >= co.WaitUntilTime;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        public static void Frame()
        {
            Input.BeginFrame();
            Time.Advance(FrameTime);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime && steps++ < 8)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                InFixedStep = true;
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                InFixedStep = false;
                Time.fixedTime += Time.fixedDeltaTime;
                ResumeCoroutines(co => co.Wait is WaitForFixedUpdate);
            }
            if (steps >= 8)
                fixedAccumulator = 0f;
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(ReadyInUpdate);
            LeanTween.Tick();
            CallAll("LateUpdate");
            SceneManager.Progress();
            InEndOfFrame = true;
            ResumeCoroutines(co => co.Wait is WaitForEndOfFrame && !(co.WaitInEndOfFrame && co.WaitFrame == Time.frameCount));
            InEndOfFrame = false;
            foreach (var pair in destroyQueue.ToArray())
                if (Time.time >= pair.Value)
                {
                    destroyQueue.Remove(pair);
                    DestroyNow(pair.Key);
                }
            SceneManager.LoadPending();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        static void RunStarts()
        {
            foreach (Component c in AllComponents())
            {
                if (c.started || !c.awoken || !(c is MonoBehaviour mb) || !mb.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                c.started = true;
                SendMessageTo(c, "Start", null);
            }
        }

        static void CallAll(string message)
        {
            foreach (Component c in AllComponents())
                if (c is MonoBehaviour mb && c.started && !c.destroyed && mb.enabled && c.gameObject.activeInHierarchy)
                    SendMessageTo(c, message, null);
        }

        // Sends an application message (OnApplicationQuit, OnApplicationPause ...) to every live script.
        public static void Broadcast(string message, object arg)
        {
            foreach (Component c in AllComponents())
                if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    SendMessageTo(c, message, arg);
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
                    DestroyNow(go);
            destroyQueue.RemoveAll(p => !p.Key);
        }

        // Clears every object, coroutine and clock: a fresh player, for tests.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Exceptions.Clear();
            fixedAccumulator = 0f;
            QuitRequested = false;
            Time.ResetClock();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            LeanTween.Reset();
            Random.InitState(0);
        }
    }
}
