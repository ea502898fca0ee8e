// Stand-in for the engine's static services: Time, Application, Debug, Screen, Cursor, LayerMask,
// QualitySettings, PlayerPrefs (kept in a file) and JsonUtility (over public and [SerializeField] fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
    }

    public static class Application
    {
        /// <summary>Set by the start from its options, as the platform would.</summary>
        public static bool isMobilePlatform { get; set; }
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            get
            {
                // This stub reads the PERSISTENT_DATA_PATH environment variable, else uses a fixed
                // folder under the user profile, and creates that folder on each read; Unity
                // builds the path from the company and product names.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// This stub saves PlayerPrefs and only sets Engine.QuitRequested, so the run goes on until
        /// that flag is acted on; in Unity, Quit ends the built player and is ignored in the
        /// Editor.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// Each message goes to Engine.Output as one line with its line breaks turned into spaces and
    /// no stack trace; Unity's console keeps multi-line text and records a stack trace.
    /// </summary>
    public static class Debug
    {
        static void Write(string kind, object message)
            => Engine.Output.WriteLine(kind + (message?.ToString() ?? "Null").Replace("\r\n", " ").Replace('\n', ' '));
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>
        /// Only the exception's type name and message are written here; Unity also logs the stack
        /// trace.
        /// </summary>
        public static void LogException(Exception exception) => Write("Exception: ", exception.GetType().Name + ": " + exception.Message);
    }

    public static class Screen
    {
        /// <summary>
        /// Settable in this stub; in Unity, Screen.width and Screen.height are read-only and report
        /// the real window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum CursorLockMode { None, Locked }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public struct LayerMask
    {
        /// <summary>The project's layer names, by index, as the project settings hold them.</summary>
        public static string[] Names = new string[32];
        public int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
        public static int GetMask(params string[] layerNames)
            => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class QualitySettings
    {
        /// <summary>One quality level of the project settings.</summary>
        public class Level
        {
            public string name;
            public float lodBias = 1f;
            public float terrainTreeDistance = 5000f;
            public float terrainBillboardStart = 50f;
            public float terrainDetailDistance = 80f;
        }

        public static Level[] Levels = { new Level { name = "Default" } };
        static int current;

        public static string[] names => Levels.Select(l => l.name).ToArray();
        public static int GetQualityLevel() => current;
        /// <summary>
        /// applyExpensiveChanges is ignored here; in Unity it decides whether costly changes such
        /// as anti-aliasing are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => current = Mathf.Clamp(index, 0, Levels.Length - 1);
        public static float lodBias { get => Levels[current].lodBias; set => Levels[current].lodBias = value; }
        public static float terrainTreeDistance => Levels[current].terrainTreeDistance;
        public static float terrainBillboardStart => Levels[current].terrainBillboardStart;
        public static float terrainDetailDistance => Levels[current].terrainDetailDistance;
    }

    /// <summary>
    /// Values are kept in playerprefs.json under persistentDataPath, and only ints can be stored;
    /// Unity keeps them in the platform's own store (registry, plist or a prefs file) and also has
    /// float and string keys.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JsonNode> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, JsonNode>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonNode.Parse(File.ReadAllText(FilePath)).AsObject())
                        values[kv.Key] = kv.Value?.DeepClone();
                return values;
            }
        }

        /// <summary>Drops what was read, so the next access reads the file again (a new run).</summary>
        public static void Reload() => values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out JsonNode v) ? v.GetValue<int>() : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save()
        {
            var obj = new JsonObject();
            foreach (var kv in Values) obj[kv.Key] = kv.Value?.DeepClone();
            File.WriteAllText(FilePath, obj.ToJsonString());
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
            => obj == null ? "" : Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonNode node;
            try { node = JsonNode.Parse(json); }
            catch (JsonException) { throw new ArgumentException("JSON parse error: Invalid value."); }
            if (!(node is JsonObject o)) throw new ArgumentException("JSON must represent an object type.");
            object result = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            Fill(result, o);
            return result;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Cloner.Serializable(f.FieldType)
                        && !typeof(Object).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case bool b: return b;
                case string s: return s;
                case float f: return f;
                case double d: return d;
                case Enum e: return Convert.ToInt32(e);
                case IList list:
                    var arr = new JsonArray();
                    foreach (object item in list) arr.Add(Write(item));
                    return arr;
            }
            if (value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            var obj = new JsonObject();
            foreach (FieldInfo f in Fields(value.GetType())) obj[f.Name] = Write(f.GetValue(value));
            return obj;
        }

        static void Fill(object target, JsonObject o)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (o.TryGetPropertyValue(f.Name, out JsonNode n))
                    f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonNode n, Type type, object current)
        {
            if (n == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return n.GetValue<string>();
            if (type == typeof(bool)) return n.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, n.GetValue<long>());
            if (type.IsPrimitive) return Convert.ChangeType(n.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                JsonArray a = n.AsArray();
                Array result = Array.CreateInstance(type.GetElementType(), a.Count);
                for (int i = 0; i < a.Count; i++) result.SetValue(Read(a[i], type.GetElementType(), null), i);
                return result;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in n.AsArray()) list.Add(Read(item, type.GetGenericArguments()[0], null));
                return list;
            }
            object obj = current ?? (type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type));
            Fill(obj, n.AsObject());
            return obj;
        }
    }
}
