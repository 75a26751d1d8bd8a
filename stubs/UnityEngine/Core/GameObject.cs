// Stand-in for Unity's GameObject (engine code that cannot run here): components, activity, tags, layers, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool activeSelfInternal = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        Transform transformInternal;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), false)
        {
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool cloning)
        {
            this.name = name;
            isAsset = Engine.BuildingAsset;
            transformInternal = rect ? new RectTransform() : new Transform();
            transformInternal.gameObjectInternal = this;
            transformInternal.name = name;
            ComponentList.Add(transformInternal);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return transformInternal; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string works as a tag here, so setting, comparing or finding by an undefined tag
        /// just proceeds, whereas Unity reports an error for a tag missing from its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept as the layer in this stub; Unity only allows 0 to 31 and reports an
        /// error otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfInternal; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfInternal)
                    return false;
                Transform p = transformInternal.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            // Always the active scene here, unlike Unity, where an object reports the scene it
            // belongs to, such as the DontDestroyOnLoad scene.
            get { return SceneManager.GetActiveScene(); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfInternal)
                return;
            if (value)
            {
                activeSelfInternal = true;
                Engine.Activate(this);
            }
            else
            {
                Engine.Deactivate(this);
                activeSelfInternal = false;
            }
        }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            if (!isAsset && activeInHierarchy)
                Engine.Awaken(c);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            if (type == typeof(RectTransform) && !(transformInternal is RectTransform))
            {
                var rect = new RectTransform();
                rect.gameObjectInternal = this;
                rect.name = name;
                rect.CopyLocal(transformInternal);
                foreach (Transform child in transformInternal.Children.ToArray())
                    child.SetParentInternal(rect);
                rect.SetParentInternal(transformInternal.parent);
                transformInternal.SetParentInternal(null);
                ComponentList[0] = transformInternal = rect;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return transformInternal;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectInternal = this;
            c.name = name;
            ComponentList.Add(c);
            c.OnAddedInternal();
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && GetComponent(t) == null && !t.IsAbstract)
                        AddComponentInternal(t);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            return ComponentList.FirstOrDefault(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            return ComponentList.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.Children)
                Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too in this stub, while Unity's parameterless
            // GetComponentInParent skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !c.Equals(null))
                    return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            // includeInactive is ignored, so components on inactive parents are always collected;
            // Unity leaves them out when it is false.
            for (Transform t = transform; t != null; t = t.parent)
                result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessageToAll(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // Each object gets the message without requiring a receiver, so options never leads to
            // an error here; Unity reports one under RequireReceiver when nothing in the hierarchy
            // takes the message.
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match)
                    return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
