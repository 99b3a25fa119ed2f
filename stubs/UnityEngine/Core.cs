// Stand-in for Unity's application services (UnityEngine): Debug, Application, QualitySettings,
// the project's layer and tag names (read from the project's settings file, not held here),
// LayerMask, Resources, and AssetBundle, which reads a bundle as a JSON file of prefab trees.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This stub has no Assert member, so Warning, Log and Exception sit one value lower than in
    /// Unity, where Assert follows Error.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0) { }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (type != LogType.Log || !Application.quietLog)
            {
                Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Stand-in only: keeps plain logs off the console (the tests set it).</summary>
        public static bool quietLog;
        public static bool isPlaying => true;
        public static string dataPath => AppDomain.CurrentDomain.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// A fixed folder under the system temp path here, unlike Unity, which picks a per-user
        /// data folder for each platform and product.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Path.GetTempPath(), "persistent");
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, Environment.StackTrace, type);
    }

    public static class QualitySettings
    {
        // Unity's default quality levels; the project keeps them.
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 3;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int GetQualityLevel() => s_Level;
    }

    /// <summary>The project's tag and layer names, read from ProjectSettings/TagManager.asset beside the program.</summary>
    internal static class ProjectSettings
    {
        static readonly string[] s_BuiltinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
        static List<string> s_Tags;
        static string[] s_Layers;

        static void Load()
        {
            if (s_Layers != null)
            {
                return;
            }
            s_Tags = new List<string>(s_BuiltinTags);
            s_Layers = new string[32];
            string section = null;
            foreach (string raw in File.ReadAllLines(Path.Combine(Application.dataPath, "ProjectSettings", "TagManager.asset")))
            {
                string line = raw.Trim();
                if (line.EndsWith(":"))
                {
                    section = line.TrimEnd(':');
                }
                else if (line.StartsWith("- "))
                {
                    if (section == "tags") s_Tags.Add(line.Substring(2).Trim());
                }
                else if (section == "layers" && line.Contains(":"))
                {
                    var parts = line.Split(new[] { ':' }, 2);
                    s_Layers[int.Parse(parts[0])] = parts[1].Trim();
                }
            }
        }

        internal static void CheckTag(string tag)
        {
            Load();
            if (!s_Tags.Contains(tag))
            {
                throw new UnityException("Tag: " + tag + " is not defined.");
            }
        }

        internal static int Layer(string name)
        {
            Load();
            return Array.IndexOf(s_Layers, name);
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => ProjectSettings.Layer(layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Unloads nothing in this stub and returns an operation already done, unlike Unity, which
        /// frees unused assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// A bundle here is a JSON file: asset name to prefab tree. A tree node has "name", optional
    /// "layer", "tag" and "active", "components" (a type name, or an object with "type" and
    /// values for its fields or properties) and "children".
    /// </summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        JObject m_Json;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path), m_Json = JObject.Parse(File.ReadAllText(path)) };
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            if (!m_Assets.TryGetValue(name, out var asset) && m_Json[name] is JObject node)
            {
                asset = m_Assets[name] = Build(node, null);
            }
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Loads at once in this stub, so the request is done on return, unlike Unity, which
        /// finishes the load on a later frame.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object =>
            new AssetBundleRequest { asset = LoadAsset<T>(name), isDone = true };

        /// <summary>
        /// The argument is ignored in this stub: loaded objects are only dropped from the cache,
        /// while Unity with true also destroys every object loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Assets.Clear();
            m_Destroyed = true;
        }

        static GameObject Build(JObject node, Transform parent)
        {
            var go = new GameObject((string)node["name"] ?? "GameObject", true);
            go.layer = (int?)node["layer"] ?? 0;
            go.tag = (string)node["tag"] ?? "Untagged";
            go.m_ActiveSelf = (bool?)node["active"] ?? true;
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            foreach (var entry in node["components"] ?? new JArray())
            {
                JObject values = entry as JObject;
                string typeName = values != null ? (string)values["type"] : (string)entry;
                Component c = go.AddComponent(FindType(typeName));
                foreach (var p in values?.Properties().Where(p => p.Name != "type") ?? Enumerable.Empty<JProperty>())
                {
                    Set(c, p.Name, p.Value);
                }
            }
            foreach (JObject child in node["children"] ?? new JArray())
            {
                Build(child, go.transform);
            }
            return go;
        }

        static void Set(Component c, string member, JToken value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = c.GetType().GetField(member, flags);
            if (f != null)
            {
                f.SetValue(c, value.ToObject(f.FieldType));
                return;
            }
            PropertyInfo p = c.GetType().GetProperty(member, flags);
            p.SetValue(c, value.ToObject(p.PropertyType));
        }

        // Each name is looked up once: scanning every loaded type for each component is slow.
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static Type FindType(string name) => s_Types.TryGetValue(name, out var found) ? found : s_Types[name] =
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .Where(t => typeof(Component).IsAssignableFrom(t))
                .FirstOrDefault(t => t.Name == name) ?? throw new UnityException("No component type " + name);
    }
}
