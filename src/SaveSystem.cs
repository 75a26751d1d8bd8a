/*
 * Persists a string-keyed dictionary of values to one binary file in the persistent data path.
 * SaveData writes each entry as its own serialization field and rebuilds the dictionary from those
 * fields. Saving holds the single shared SaveData, and Load must create it before values are
 * stored or saved. On load, type names pass through VersionDeserializationBinder, which binds them
 * to the running assembly and rejects types outside an allowed set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class SaveData : ISerializable
{
    /// <summary>
    /// The dictionary is excluded from automatic serialization because GetObjectData and the
    /// deserialization constructor handle it entry by entry.
    /// </summary>
    [NonSerialized]
    Dictionary<string, System.Object> values;

    public SaveData()
    {
        values = new Dictionary<string, System.Object>();
    }

    /// <summary>
    /// This is the deserialization constructor. Each stored field becomes one dictionary entry with
    /// the same name.
    /// </summary>
    public SaveData(SerializationInfo info, StreamingContext ctxt)
    {
        values = new Dictionary<string, System.Object>();
        SerializationEntry entry;
        var enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            entry = (SerializationEntry)enumerator.Current;
            values.Add(entry.Name, entry.Value);
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        foreach (var v in values)
        {
            info.AddValue(v.Key, v.Value);
        }
    }

    /// <summary>
    /// A missing key is stored with defaultValue first, so later saves include it. A stored value
    /// that cannot be cast to T is replaced by defaultValue, so defaultValue must itself be
    /// castable to T for the final cast.
    /// </summary>
    public T GetValue<T>(string key, System.Object defaultValue)
    {
        if (values.ContainsKey(key) == false)
        {
            AddValue(key, defaultValue);
        }
        try
        {
            T tmp = (T)values[key];
        }
        catch
        {
            values[key] = defaultValue;
            Debug.LogWarning("Value couldn't be cast, setting defaultValue");
        }
        return (T)values[key];
    }

    public void AddValue(string key, System.Object value)
    {
        if (values.ContainsKey(key))
        {
            values[key] = value;
        }
        else
        {
            values.Add(key, value);
        }
    }

    public void Clear()
    {
        values.Clear();
    }
}

public class Saving
{
    public static SaveData data { get; private set; }

    static string fileName
    {
        get
        {
            string saveFileName = "data.sav";
            string str = string.Empty;

            str = Application.persistentDataPath + "/";

            return str + saveFileName;
        }
    }

    public static void Save()
    {
        SetEnvironmentVariables();
        // FileMode.Create overwrites any earlier save file.
        using (var s = File.Open(fileName, FileMode.Create))
        {
            var bf = new BinaryFormatter();
            bf.Binder = new VersionDeserializationBinder(); // For backwards compatability, important for on-going games
            bf.Serialize(s, data);
        }
    }

    public static void Load()
    {
        // Starting from an empty SaveData means data is set after Load even when no file exists.
        data = new SaveData();
        if (File.Exists(fileName))
        {
            SetEnvironmentVariables();
            using (var s = File.Open(fileName, FileMode.Open))
            {
                var bf = new BinaryFormatter();
                bf.Binder = new VersionDeserializationBinder(); // For backwards compatability, important for on-going games
                data = (SaveData)bf.Deserialize(s);
            }
        }
        else
        {
            Debug.Log("No save file exists");
        }
    }

    /// <summary>
    /// Before Load, defaultValue is returned cast to T and is not stored.
    /// </summary>
    public static T GetValue<T>(string key, System.Object defaultValue)
    {
        if (data != null)
        {
            return data.GetValue<T>(key, defaultValue);
        }
        Debug.Log("Save file is not loaded");

        return (T)defaultValue;
    }

    static void SetEnvironmentVariables()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    /// <summary>
    /// Load runs first if needed so there is a SaveData to empty. Nothing is written to disk here.
    /// </summary>
    public static void Clear()
    {
        if (data == null)
        {
            Load();
        }
        data.Clear();
    }
}

public sealed class VersionDeserializationBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
        {
            Type typeToDeserialize = null;
            string originalAssemblyName = assemblyName;

            // The type name is tried against the running assembly first, so saves recorded under
            // another assembly name can still bind. The recorded assembly is the fallback.
            assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

            // The following line of code returns the type.
            typeToDeserialize = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

            if (typeToDeserialize == null)
                typeToDeserialize = Type.GetType(string.Format("{0}, {1}", typeName, originalAssemblyName));

            // Only plain data types and the game's own types may be restored from a save file
            if (!IsAllowedType(typeToDeserialize))
                throw new SerializationException("Type not allowed in save data: " + typeName);

            return typeToDeserialize;
        }

        return null;
    }

    /// <summary>
    /// Arrays are checked by element type. A System.Collections.Generic type passes only if all its
    /// type arguments pass, so List&lt;int&gt; passes and Dictionary&lt;string, Type&gt; fails.
    /// </summary>
    static bool IsAllowedType(Type type)
    {
        if (type == null)
            return false;
        if (type.IsArray)
            return IsAllowedType(type.GetElementType());
        if (type.Assembly == typeof(VersionDeserializationBinder).Assembly)
            return true;
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan))
            return true;
        if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
        {
            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowedType(argument))
                    return false;
            }
            return true;
        }
        return false;
    }
}
