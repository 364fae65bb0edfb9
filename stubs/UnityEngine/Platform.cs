// Stand-in for the Unity engine's platform services: application paths, resources (prefab layouts), device, audio, files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p != ""
                ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".idle-power-station");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/');
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static void Quit() => Engine.QuitRequested = true;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    /// <summary>
    /// Loads prefab layouts from Resources/&lt;path&gt;.txt beside the build: one node a line, its path from the root
    /// ("." for the root) and its components; a leading "-" makes the node start inactive.
    /// Art and sound with no file are blank placeholders.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject cached)) return cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (!File.Exists(file)) return null;
            GameObject root = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string[] words = raw.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                bool inactive = words[0].StartsWith("-");
                string nodePath = words[0].TrimStart('-');
                GameObject node;
                if (nodePath == ".") node = root = new GameObject(Path.GetFileName(path), true, false);
                else
                {
                    int slash = nodePath.LastIndexOf('/');
                    Transform parent = slash < 0 ? root.transform : root.transform.Find(nodePath.Substring(0, slash));
                    node = new GameObject(nodePath.Substring(slash + 1), true, false);
                    node.transform.SetParent(parent, false);
                }
                node.activeSelfValue = !inactive;
                foreach (string typeName in words.Skip(1)) node.AddComponent(FindType(typeName));
            }
            prefabs[path] = root;
            return root;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Load(path) as T;
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in asm.GetExportedTypes().Where(t => t.Name == name && typeof(Component).IsAssignableFrom(t)))
                    return t;
            throw new InvalidOperationException("No component type " + name);
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable on one machine.</summary>
        public static string deviceUniqueIdentifier => Environment.MachineName.ToLowerInvariant() + "-device";
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        /// <summary>Counts the clips played; no sound is made.</summary>
        public int played;
        public void PlayOneShot(AudioClip clip) { if (!mute) played++; }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size from a PNG header.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    /// <summary>Reads file:// addresses at once.</summary>
    public class WWW : IDisposable
    {
        public string text, error;
        public bool isDone = true;

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            while (path.StartsWith("//")) path = path.Substring(1);
            try { text = File.ReadAllText(path); }
            catch (Exception e) { error = e.Message; }
        }

        public void Dispose() { }
    }

    /// <summary>The Android device's Java bridge: here an unsigned package, so no signature is ever given.</summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string method, params object[] args)
        {
            object result = method == "getPackageName" ? "unsigned.package" : (object)new AndroidJavaObject();
            return result is T t ? t : default;
        }
        public T Get<T>(string field) => default;
        public T GetStatic<T>(string field)
        {
            object result = typeof(T) == typeof(int) ? 64 : (object)new AndroidJavaObject();
            return (T)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Present so the pages' using line resolves; no page calls into it.</summary>
    public class UIBehaviour : MonoBehaviour { }
}
