// Stand-in for Unity's Resources and JsonUtility (engine code that cannot run here): prefab set-ups registered by
// the player, game data from Resources/<path>.json (src/Resources, copied beside the program) read with
// Newtonsoft.Json into the asked type, and blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] artTypes = { "Texture", "Sprite", "Material", "AudioClip", "Mesh", "AnimationClip", "Font", "TMP_FontAsset", "Shader", "PhysicMaterial" };

        public static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources") : dir;
            }
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabs[path] = build;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (cache.TryGetValue(key, out Object found))
                return found;
            Object result = LoadUncached(path, type);
            if (result != null)
                cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out Func<GameObject> build))
            {
                GameObject go;
                if (!cache.TryGetValue(path + "|prefab", out Object asset))
                {
                    go = Engine.BuildAsset(build);
                    go.name = Path.GetFileName(path);
                    cache[path + "|prefab"] = go;
                }
                else
                    go = (GameObject)asset;
                if (type.IsAssignableFrom(typeof(GameObject)))
                    return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            string file = Path.Combine(Root, path + ".json");
            if (File.Exists(file))
                return JsonUtility.LoadAsset(File.ReadAllText(file), type, Path.GetFileName(path));
            // Art types yield a fresh empty object named after the last path segment even when no
            // such asset exists, where Unity returns null for a missing path.
            for (Type t = type; t != null; t = t.BaseType)
                if (artTypes.Contains(t.Name) && !type.IsAbstract)
                {
                    var art = (Object)Activator.CreateInstance(type, true);
                    art.name = Path.GetFileName(path);
                    return art;
                }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            var result = new List<T>();
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f))
                    if (Load(path + "/" + Path.GetFileNameWithoutExtension(file), typeof(T)) is T t)
                        result.Add(t);
            foreach (string key in prefabs.Keys.Where(k => Path.GetDirectoryName(k).Replace('\\', '/') == path.TrimEnd('/')).ToArray())
                if (Load(key, typeof(T)) is T t)
                    result.Add(t);
            return result.ToArray();
        }

        /// <summary>
        /// This does nothing and returns void here, while Unity unloads unreferenced assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        internal static void Reset()
        {
            cache.Clear();
        }
    }

    public static class JsonUtility
    {
        // Unity's rules: fields that are public or [SerializeField], not [NonSerialized]; engine objects by Resources path.
        class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                            members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                if (typeof(Object).IsAssignableFrom(p.PropertyType))
                    p.Converter = new AssetPathConverter();
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                    c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        /// <summary>
        /// Engine-object fields are written as the object's name and read back as a Resources path,
        /// unlike Unity's JsonUtility, which stores an instance ID.
        /// </summary>
        class AssetPathConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.TokenType == JsonToken.String ? Resources.Load((string)reader.Value, objectType) : null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(value is Object o && o ? o.name : null);
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            // Any type is created and filled here, engine objects included, whereas Unity's
            // FromJson rejects types derived from UnityEngine.Object.
            object target = Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(json, target, settings);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        // A data asset: the type comes from the file's "$type" (a class name) when the caller does not ask for one.
        internal static Object LoadAsset(string json, Type type, string name)
        {
            var head = Newtonsoft.Json.Linq.JObject.Parse(json);
            string typeName = (string)head["$type"];
            if (typeName != null)
            {
                Type declared = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                if (declared != null && type.IsAssignableFrom(declared))
                    type = declared;
                head.Remove("$type");
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = name;
            JsonConvert.PopulateObject(head.ToString(), asset, settings);
            Engine.SendMessageTo(asset, "OnEnable", null);
            return asset;
        }
    }
}
