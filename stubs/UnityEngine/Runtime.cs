// Stand-in for Unity's runtime services: Time, Input, Application, Debug, PlayerPrefs, scenes and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; } = 0.02f;
        public static float time { get { return (float)now; } }
        /// <summary>
        /// Both values read the same clock here, whereas in Unity realtimeSinceStartup is
        /// wall-clock time that keeps running when time is scaled or paused.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)now; } }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Space, Escape, Alpha1, Alpha2, F2, F3, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseDown;
        internal static float scroll;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// GetKeyDown and GetKey both read the same set here, whereas in Unity GetKeyDown is true
        /// only on the frame a key goes down and GetKey is true while it is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>
        /// Only "mouse 0" is recognised here, and by name only button 0, whereas Unity accepts any
        /// key name and every mouse button.
        /// </summary>
        public static bool GetKey(string name) { return name == "mouse 0" && mouseDown; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        /// <summary>
        /// Only the scroll-wheel axis is known here, and any other name gives 0, whereas Unity
        /// reads whichever axes the Input Manager defines.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }
    }

    public static class Application
    {
        internal static readonly List<string> openedUrls = new List<string>();

        public static bool isPlaying { get; internal set; } = true;

        /// <summary>
        /// Only raises a host flag here, whereas Unity shuts the player down.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Console.WriteLine("[Application] open URL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        private static string PathFor() { return Host.PlayerPrefsPath; }

        private static Dictionary<string, int> Load()
        {
            var prefs = new Dictionary<string, int>();
            if (File.Exists(PathFor()))
                foreach (var line in File.ReadAllLines(PathFor()))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int value))
                        prefs[line.Substring(0, tab)] = value;
                }
            return prefs;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out int value) ? value : defaultValue;
        }

        /// <summary>
        /// Each call rewrites the whole file here and each read reloads it, whereas Unity keeps
        /// prefs in memory and writes them on Save or on quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(PathFor())));
            File.WriteAllLines(PathFor(), prefs.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height) { }
    }

    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public sealed class SelectionBaseAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type;

        public RequireComponent(Type type) { m_Type = type; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName) { menuItem = itemName; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    public struct Scene
    {
        internal SceneRecord record;

        public string name { get { return record != null ? record.name : null; } }
        public int buildIndex { get { return record != null ? record.buildIndex : -1; } }
        public bool isLoaded { get { return record != null && World.loadedScenes.Contains(record); } }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return World.loadedScenes.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene { record = World.loadedScenes[index] }; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            World.activeScene = scene.record;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = World.buildOrder.FindIndex(s => s.name == sceneName);
            if (index < 0)
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else
                World.QueueLoad(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return World.QueueLoad(sceneBuildIndex, mode);
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            var record = World.loadedScenes.FirstOrDefault(s => s.name == sceneName);
            if (record == null)
                return false;
            World.Unload(record);
            return true;
        }
    }
}
