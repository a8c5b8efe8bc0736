// Stand-in for Unity's static services (PlayerPrefs, Application, Time, Screen, Input, Debug), Camera, the 2D box
// collider hit test (Physics2D, Collider2D, BoxCollider2D) and the UnityEngine.SceneManagement namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string[]> data = new Dictionary<string, string[]>();
        private static string loadedFrom;

        private static Dictionary<string, string[]> Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (file != loadedFrom)
                {
                    data.Clear();
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length == 3)
                            {
                                data[p[0]] = new[] { p[1], p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\") };
                            }
                        }
                    }
                    loadedFrom = file;
                }
                return data;
            }
        }

        /// <summary>
        /// Writes the whole file on every set in this stub; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        private static void Set(string key, string kind, string value)
        {
            Dictionary<string, string[]> d = Data;
            d[key] = new[] { kind, value };
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string[]> kv in d)
            {
                sb.Append(kv.Key).Append('\t').Append(kv.Value[0]).Append('\t')
                  .Append(kv.Value[1].Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n")).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(loadedFrom, sb.ToString());
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string[] v;
            return Data.TryGetValue(key, out v) && v[0] == "i" ? int.Parse(v[1]) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "i", value.ToString());
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string[] v;
            return Data.TryGetValue(key, out v) && v[0] == "s" ? v[1] : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "s", value);
        }
    }

    public static class Application
    {
        public static bool isEditor
        {
            // Always true here; Unity gives true only when running inside the editor.
            get { return true; }
        }

        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("HOME") + "/.config/unity3d/PribeZa/FruitGarden"; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/'); }
        }

        public static string identifier
        {
            get { return "com.pribeza.fruitgarden"; }
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float time
        {
            get { return (float)Engine.time; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 720; }
        }

        public static int height
        {
            get { return 1280; }
        }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool down, held, up;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            // Same test as GetKey here; Unity's GetKeyDown is true only in the frame the key is
            // pressed.
            return keys.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Log("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Log("Exception: " + exception);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled && g.activeInHierarchy)
                    {
                        return c;
                    }
                }
                // Unity returns null when no enabled camera is found; this stub instead creates a
                // new "Main Camera" object with a Camera.
                return new GameObject("Main Camera").AddComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Returns the point unchanged in this stub, as does WorldToScreenPoint; Unity maps it
            // through the camera's projection.
            return position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Tests only enabled BoxCollider2D components, as axis-aligned boxes; Unity's OverlapPoint
        /// tests every 2D collider shape and its rotation.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.components)
                {
                    if (c is BoxCollider2D box && box.enabled)
                    {
                        Vector3 center = g.transform.TransformPoint(box.offset);
                        Vector3 scale = g.transform.lossyScale;
                        if (Math.Abs(point.x - center.x) <= box.size.x * Math.Abs(scale.x) / 2
                            && Math.Abs(point.y - center.y) <= box.size.y * Math.Abs(scale.y) / 2)
                        {
                            return box;
                        }
                    }
                }
            }
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class Placeholder
    {
    }
}
