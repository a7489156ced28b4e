// Stand-in for the Unity engine: static services (Application, Debug, Time, Input, Screen, PlayerPrefs, WWW)
// and the editor-only attributes and drawing calls, which draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        // A player build: editor-only paths stay shut.
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get; internal set; }

        public static int loadedLevel
        {
            get { return Engine.SceneNames.IndexOf(loadedLevelName); }
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }

        public static void LoadLevel(int index)
        {
            Engine.LoadLevel(index >= 0 && index < Engine.SceneNames.Count ? Engine.SceneNames[index] : "#" + index);
        }

        /// <summary>
        /// Only logs the address here; Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Only logs the script here; Unity runs it in the web page hosting the player.
        /// </summary>
        public static void ExternalEval(string script)
        {
            Debug.Log("Application.ExternalEval: " + script);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at false, where Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Write(message);
        }

        /// <summary>
        /// The context object is ignored here; Unity uses it to select that object when the message
        /// is clicked in the console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        private static void Write(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            Engine.Logs.Add(line);
            if (Engine.EchoLog)
                Console.WriteLine(line);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            timeSinceLevelLoad += dt;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
            timeSinceLevelLoad = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key))
                down.Add(key);
            else if (!pressed && held.Remove(key))
                up.Add(key);
        }

        internal static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            SetKey(KeyCode.Mouse0, pressed);
        }

        internal static void BeginFrame()
        {
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>One key-value store, kept in memory and written to the file the host names (none: memory only).</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static string file;

        internal static void Open(string path)
        {
            file = path;
            values = new Dictionary<string, string>();
            if (path != null && File.Exists(path))
                values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? values;
        }

        /// <summary>Host part: keep the prefs in this file (null: in memory only).</summary>
        public static void UseFile(string path)
        {
            Open(path);
        }

        private static string Get(string key, char kind)
        {
            string v;
            return values.TryGetValue(key, out v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null;
        }

        public static void SetInt(string key, int value) { values[key] = "i" + value; }
        public static void SetFloat(string key, float value) { values[key] = "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { values[key] = "s" + value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v != null ? int.Parse(v) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, 'f');
            return v != null ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            if (file != null)
                File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    /// <summary>A real HTTP GET; the standard proxy settings apply.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private volatile bool done;

        public string url { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }

        public bool isDone
        {
            get { return done; }
        }

        public WWW(string url)
        {
            this.url = url;
            text = "";
            Fetch();
        }

        private async void Fetch()
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        public void Dispose()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        /// <summary>
        /// Always false here, so code behind a button never runs; in Unity it returns true in the
        /// frame the button is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }
    }
}
