// Stand-in for UnityEngine's Time, Debug, Application, PlayerPrefs (a JSON file at Host.PrefsPath)
// and JsonUtility (handed on to System.Text.Json, public fields only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

public static class Time
{
    public static float deltaTime { get; private set; }
    public static float time { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    internal static float realtimeSinceStartup { get; private set; }

    internal static void Advance(float dt)
    {
        // deltaTime always equals unscaledDeltaTime here because the stub has no timeScale; Unity
        // scales deltaTime by Time.timeScale.
        deltaTime = unscaledDeltaTime = dt;
        time += dt;
        realtimeSinceStartup += dt;
    }

    internal static void Reset() => deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
}

public static class Application
{
    /// <summary>
    /// Only sets a flag for the host to read. Unity's Application.Quit closes the running player
    /// and is ignored in the editor.
    /// </summary>
    public static void Quit() => Host.QuitRequested = true;
}

public static class PlayerPrefs
{
    static Dictionary<string, string> prefs;

    static Dictionary<string, string> Prefs => prefs ??= Load();

    static Dictionary<string, string> Load()
    {
        if (!File.Exists(Host.PrefsPath)) return new Dictionary<string, string>();
        try
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Host.PrefsPath)) ?? new Dictionary<string, string>();
        }
        catch (JsonException)
        {
            Debug.LogWarning($"PlayerPrefs file '{Host.PrefsPath}' is not valid JSON; starting empty.");
            return new Dictionary<string, string>();
        }
    }

    public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string value) ? value : defaultValue;
    public static void SetString(string key, string value) => Prefs[key] = value;
    public static void DeleteKey(string key) => Prefs.Remove(key);
    public static void Save() => File.WriteAllText(Host.PrefsPath, JsonSerializer.Serialize(Prefs));

    internal static void Reset() => prefs = null;
}

public static class JsonUtility
{
    /// <summary>
    /// Only public fields are taken. Unity's JsonUtility also writes and reads private fields
    /// marked [SerializeField].
    /// </summary>
    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
    };

    // Like Unity's: fields, not properties; a class without a parameterless constructor is made
    // without running one.
    static void FieldsOnly(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object) return;
        for (int i = info.Properties.Count - 1; i >= 0; i--)
        {
            if (info.Properties[i].AttributeProvider is not FieldInfo) info.Properties.RemoveAt(i);
        }
        if (info.Type.IsClass && info.Type.GetConstructor(Type.EmptyTypes) == null)
        {
            Type type = info.Type;
            info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
}
