// Stand-in for Unity's engine services: Time, Application, Screen, Input, Camera, PlayerPrefs,
// Resources and Debug. The host sets the screen, the input state and the folders.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60f;
    }

    public enum ScreenOrientation { Portrait, AutoRotation }

    public static class Screen
    {
        public static int width = 640;
        public static int height = 1136;
        public static float dpi = 326;
        public static ScreenOrientation orientation;
        public static bool fullScreen;
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string dataPath = "Assets";
        public static string persistentDataPath = ".";
        public static RuntimePlatform platform;

        /// <summary>
        /// Only logs the URL in this stub, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.quit = true; }

        public static void CaptureScreenshot(string filename)
        {
            // Encodes a newly made texture of the screen size and writes it at once, unlike Unity,
            // which captures the rendered frame at the end of the frame.
            File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false).EncodeToPNG());
        }
    }

    public enum KeyCode { None, Escape, R }
    public enum RuntimePlatform { Android, IPhonePlayer }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static KeyCode keyDown;

        /// <summary>
        /// Always 0 in this stub, and GetTouch gives a default Touch for any index, unlike Unity,
        /// which reports the device's touches.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch(); }
        /// <summary>
        /// Only button 0 can be held in this stub; every other button reads false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetKeyDown(KeyCode key) { return key == keyDown; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                    if (camera.gameObject.tag == "MainCamera") return camera;
                return null;
            }
        }

        float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which renders the camera's view.
        /// </summary>
        public void Render() { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null) values = ReadPairs(FilePath);
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string s) ? s : defaultValue;
        }

        public static void Save() { WritePairs(FilePath, Values); }

        // A file of "key<TAB>value" lines in the data folder; the iCloud stand-in keeps its store so too.
        internal static Dictionary<string, string> ReadPairs(string path)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) pairs[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            return pairs;
        }

        internal static void WritePairs(string path, Dictionary<string, string> pairs)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in pairs) lines.Add(pair.Key + "\t" + pair.Value);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, System.Type type)
        {
            if (type == typeof(GameObject))
                return Engine.prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                return new TextAsset { text = File.ReadAllText(file), name = Path.GetFileNameWithoutExtension(file) };
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Out.WriteLine(message); }
        public static void LogError(object message) { Engine.Out.WriteLine("ERROR: " + message); }

        public static void LogException(System.Exception exception)
        {
            string[] stack = (exception.StackTrace ?? "").Split('\n');
            Engine.Out.WriteLine("EXCEPTION: " + exception.GetType().Name + ": " + exception.Message + " " + stack[0].Trim());
        }
    }
}
