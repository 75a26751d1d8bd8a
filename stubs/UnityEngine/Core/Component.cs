// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject (engine code that cannot run here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectInternal;
        internal bool awoken, started, enableCalled;

        public GameObject gameObject
        {
            get { return gameObjectInternal; }
        }

        public Transform transform
        {
            get { return gameObjectInternal.transform; }
        }

        public string tag
        {
            get { return gameObjectInternal.tag; }
            set { gameObjectInternal.tag = value; }
        }

        internal virtual void OnAddedInternal()
        {
        }

        internal virtual void OnDestroyedInternal()
        {
        }

        public bool CompareTag(string t)
        {
            return gameObject.CompareTag(t);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            gameObject.GetComponents(results);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            gameObject.GetComponentsInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.BroadcastMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledInternal = true;

        public bool enabled
        {
            get { return enabledInternal; }
            set
            {
                if (value == enabledInternal)
                    return;
                enabledInternal = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledInternal && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, c => c.Routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, c => c.MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.StartCoroutine(this, InvokeLater(methodName, time, -1f), "<invoke>");
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.StartCoroutine(this, InvokeLater(methodName, time, repeatRate), "<invoke>");
        }

        public void CancelInvoke()
        {
            Engine.StopCoroutines(this, c => c.MethodName == "<invoke>");
        }

        /// <summary>
        /// IsInvoking ignores methodName and is true while any Invoke or InvokeRepeating of this
        /// script is pending, whereas Unity checks only invokes of the named method.
        /// </summary>
        public bool IsInvoking(string methodName)
        {
            return Engine.HasCoroutine(this, c => c.MethodName == "<invoke>");
        }

        IEnumerator InvokeLater(string methodName, float time, float repeat)
        {
            // When time is zero or less, the method runs at once inside Invoke, because a started
            // coroutine runs up to its first yield; Unity defers the call to a later frame.
            if (time > 0f)
                yield return new WaitForSeconds(time);
            do
            {
                Engine.FindMethod(GetType(), methodName).Invoke(this, null);
                if (repeat >= 0f)
                    yield return new WaitForSeconds(repeat);
            }
            while (repeat >= 0f);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.SendMessageTo(so, "Awake", null);
            Engine.SendMessageTo(so, "OnEnable", null);
            return so;
        }
    }
}
