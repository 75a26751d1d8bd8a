// Stand-in for UnityEngine.Object (engine code that cannot run here): names, ids, destroy, instantiate, find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        /// <summary>
        /// IDs count up from 1 in creation order here, whereas Unity gives objects created at run
        /// time negative IDs.
        /// </summary>
        readonly int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;

        // A component shares its GameObject's name, as in Unity.
        public string name
        {
            get { return this is Component c && c.gameObjectInternal != null ? c.gameObjectInternal.name : objectName; }
            set
            {
                if (this is Component c && c.gameObjectInternal != null)
                    c.gameObjectInternal.name = value;
                else
                    objectName = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? ReferenceEquals(this, o) || (destroyed && o.destroyed) : other == null && destroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!obj)
                return;
            Engine.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj)
                return;
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        /// <summary>
        /// This marks the root of whatever hierarchy the target is in, while Unity only honors a
        /// root GameObject and warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, false, position, rotation);
        }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // A non-GameObject original, such as a ScriptableObject, is copied field by field
                // here, with private and unmarked fields included, whereas Unity copies only its
                // serialized fields.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Cloner.CopyFields(original, copy, new Dictionary<Object, Object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            Transform t = clone.transform;
            if (position.HasValue)
            {
                t.localPosition = position.Value;
                t.localRotation = rotation.Value;
            }
            if (parent != null)
                t.SetParent(parent, worldPositionStays || position.HasValue);
            Engine.Activate(clone);
            if (original is GameObject)
                return clone;
            return map[original];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return Engine.LiveObjects().Where(g => g.activeInHierarchy).ToArray();
            return Engine.AllComponents().Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToArray();
        }
    }

    // Copies a GameObject hierarchy with its components' serialized fields, remapping references inside the copy.
    static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Object, Object>>();
            GameObject root = CloneObjects(source, null, map, pairs);
            foreach (var pair in pairs)
                CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Object).Assembly);
            return root;
        }

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Object, Object>> pairs)
        {
            var go = new GameObject(source.name, source.transform is RectTransform, true);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfInternal = source.activeSelf;
            map[source] = go;
            Transform t = go.transform;
            if (parent != null)
                t.SetParentInternal(parent);
            t.CopyLocal(source.transform);
            map[source.transform] = t;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform)
                    continue;
                Component copy = go.AddComponentInternal(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)copy).enabledInternal = b.enabledInternal;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Object, Object>(c, copy));
            }
            foreach (Transform child in source.transform.Children)
                CloneObjects(child.gameObject, t, map, pairs);
            return go;
        }

        static bool IsSerialized(FieldInfo f, bool allFields)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (allFields)
                return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(Component) || type == typeof(Transform) || type == typeof(GameObject))
                    break;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, allFields))
                        continue;
                    object value = CopyValue(f.GetValue(from), f.FieldType, map, allFields, 0);
                    if (value != Skip)
                        f.SetValue(to, value);
                }
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, bool allFields, int depth)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || depth > 8)
                return value;
            if (value is Array array)
            {
                Type element = vt.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object copied = CopyValue(array.GetValue(i), element, map, allFields, depth + 1);
                    copy.SetValue(copied == Skip ? null : copied, i);
                }
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                Type element = vt.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                {
                    object copied = CopyValue(item, element, map, allFields, depth + 1);
                    list.Add(copied == Skip ? null : copied);
                }
                return list;
            }
            if (vt.IsValueType)
                return value;
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt) && vt.GetConstructor(Type.EmptyTypes) != null && !allFields)
            {
                object copy = Activator.CreateInstance(vt);
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object fieldValue = IsSerialized(f, false) ? CopyValue(f.GetValue(value), f.FieldType, map, false, depth + 1) : Skip;
                        if (fieldValue != Skip)
                            f.SetValue(copy, fieldValue);
                    }
                return copy;
            }
            return allFields ? value : Skip;
        }

        static readonly object Skip = new object();
    }
}
