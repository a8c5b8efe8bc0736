// Stand-in for UnityEngine.Resources (prefab text files, text assets, placeholder sprites and sound) and the asset types
// Sprite, Texture2D, TextAsset and AudioClip.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static Dictionary<string, Type> componentTypes;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    T asset = Load<T>(path + "/" + Path.GetFileNameWithoutExtension(file));
                    if (asset != null && !list.Contains(asset))
                    {
                        list.Add(asset);
                    }
                }
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Loads synchronously before returning, so the request is already finished; Unity
            // loads in the background and the request completes later.
            return new ResourceRequest { asset = Load<T>(path) };
        }

        internal static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if ((type == typeof(Object) || type == typeof(GameObject)) && File.Exists(file + ".prefab"))
            {
                return Cached(path + ".prefab", () => LoadPrefab(file + ".prefab", path));
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt" })
                {
                    if (File.Exists(file + ext))
                    {
                        return Cached(path + ext, () => new TextAsset(File.ReadAllText(file + ext)) { name = name });
                    }
                }
            }
            if (type == typeof(Sprite) || type == typeof(AudioClip))
            {
                // Any path gives a Sprite or AudioClip here, whether or not a file exists, cached
                // per type name and path so repeated loads return the same object; Unity returns
                // null when no such asset exists.
                return Cached(type.Name + ":" + path, () => type == typeof(Sprite) ? new Sprite { name = name } : (Object)new AudioClip { name = name });
            }
            return null;
        }

        private static Object Cached(string key, Func<Object> make)
        {
            Object asset;
            if (!cache.TryGetValue(key, out asset))
            {
                asset = cache[key] = make();
            }
            return asset;
        }

        // Prefab text: "<path>: <Component> <Component>(<field>=<value>, ...) [inactive]", one line per object, parents first.
        private static GameObject LoadPrefab(string file, string assetPath)
        {
            GameObject root = null;
            Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
            List<KeyValuePair<Component, string>> args = new List<KeyValuePair<Component, string>>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int colon = line.IndexOf(':');
                string path = line.Substring(0, colon).Trim();
                string rest = line.Substring(colon + 1);
                GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
                if (root == null)
                {
                    root = go;
                    byPath[""] = go;
                }
                else
                {
                    int slash = path.LastIndexOf('/');
                    GameObject parent = byPath[slash < 0 ? "" : path.Substring(0, slash)];
                    go.transform.m_Parent = parent.transform;
                    parent.transform.children.Add(go.transform);
                }
                byPath[path] = go;
                ParseComponents(go, rest, args, assetPath);
            }
            foreach (KeyValuePair<Component, string> a in args)
            {
                foreach (string part in SplitArgs(a.Value))
                {
                    int eq = part.IndexOf('=');
                    if (eq < 0)
                    {
                        Debug.LogError(assetPath + ".prefab: bad field " + part);
                        continue;
                    }
                    SetMember(a.Key, part.Substring(0, eq).Trim(), part.Substring(eq + 1).Trim(), byPath, assetPath);
                }
            }
            return root;
        }

        private static void ParseComponents(GameObject go, string s, List<KeyValuePair<Component, string>> args, string assetPath)
        {
            int i = 0;
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i]))
                {
                    i++;
                    continue;
                }
                int start = i;
                while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '(')
                {
                    i++;
                }
                string word = s.Substring(start, i - start);
                string inner = null;
                if (i < s.Length && s[i] == '(')
                {
                    int end = Scan(s, i + 1, ')');
                    inner = s.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                if (word == "inactive" && inner == null)
                {
                    go.m_Active = false;
                    continue;
                }
                Type type = ComponentType(word);
                if (type == null)
                {
                    Debug.LogError(assetPath + ".prefab: unknown component " + word);
                    continue;
                }
                Component c = go.GetComponent(type);
                if (c == null || c.GetType() != type)
                {
                    c = Engine.AddComponent(go, type);
                }
                if (inner != null)
                {
                    args.Add(new KeyValuePair<Component, string>(c, inner));
                }
            }
        }

        // Index of the first 'stop' at nesting level 0 from 'i', skipping quoted strings and brackets.
        private static int Scan(string s, int i, char stop)
        {
            int depth = 0;
            for (; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '"')
                {
                    for (i++; i < s.Length && s[i] != '"'; i++)
                    {
                        if (s[i] == '\\')
                        {
                            i++;
                        }
                    }
                }
                else if (ch == stop && depth == 0)
                {
                    return i;
                }
                else if (ch == '(' || ch == '[')
                {
                    depth++;
                }
                else if (ch == ')' || ch == ']')
                {
                    depth--;
                }
            }
            return s.Length;
        }

        // Fields are split at commas followed by "name="; other commas belong to vector values.
        private static List<string> SplitArgs(string s)
        {
            List<string> parts = new List<string>();
            int start = 0, i = 0;
            while (true)
            {
                i = Scan(s, i, ',');
                if (i >= s.Length)
                {
                    break;
                }
                if (System.Text.RegularExpressions.Regex.IsMatch(s.Substring(i + 1), @"^\s*[A-Za-z_]\w*\s*="))
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
                i++;
            }
            parts.Add(s.Substring(start));
            return parts.FindAll(p => p.Trim().Length > 0);
        }

        private static Type ComponentType(string name)
        {
            Type t;
            if (componentTypes == null || !componentTypes.TryGetValue(name, out t))
            {
                componentTypes = new Dictionary<string, Type>();
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type x in asm.GetTypes())
                    {
                        if (x.IsAbstract || !typeof(Component).IsAssignableFrom(x))
                        {
                            continue;
                        }
                        foreach (string key in new[] { x.Name, x.FullName })
                        {
                            Type old;
                            if (!componentTypes.TryGetValue(key, out old) || old.Assembly == typeof(Component).Assembly)
                            {
                                componentTypes[key] = x;
                            }
                        }
                    }
                }
                componentTypes.TryGetValue(name, out t);
            }
            return t;
        }

        private static void SetMember(Component c, string name, string value, Dictionary<string, GameObject> byPath, string assetPath)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                MemberInfo m = t.GetField(name, flags);
                PropertyInfo p = m == null ? t.GetProperty(name, flags) : null;
                if (m == null && (p == null || !p.CanWrite))
                {
                    continue;
                }
                m = m ?? p;
                try
                {
                    object v = Convert(value, m is FieldInfo f ? f.FieldType : p.PropertyType, byPath);
                    if (m is FieldInfo fi)
                    {
                        fi.SetValue(c, v);
                    }
                    else
                    {
                        p.SetValue(c, v);
                    }
                    if (!(c is Transform))
                    {
                        (c.loaded = c.loaded ?? new List<MemberInfo>()).Add(m);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(assetPath + ".prefab: " + c.GetType().Name + "." + name + "=" + value + ": " + e.Message);
                }
                return;
            }
            Debug.LogError(assetPath + ".prefab: " + c.GetType().Name + " has no field " + name);
        }

        private static object Convert(string raw, Type t, Dictionary<string, GameObject> byPath)
        {
            raw = raw.Trim();
            if (t.IsArray)
            {
                string inner = raw.Substring(1, raw.Length - 2);
                List<object> items = new List<object>();
                for (int i = 0; inner.Trim().Length > 0 && i <= inner.Length;)
                {
                    int end = Scan(inner, i, ';');
                    items.Add(Convert(inner.Substring(i, end - i), t.GetElementType(), byPath));
                    i = end + 1;
                }
                Array array = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (raw.StartsWith("\""))
            {
                return System.Text.RegularExpressions.Regex.Unescape(raw.Substring(1, raw.Length - 2));
            }
            if (raw.StartsWith("@"))
            {
                GameObject g = byPath[raw.Substring(1)];
                if (t == typeof(GameObject))
                {
                    return g;
                }
                return typeof(Transform).IsAssignableFrom(t) ? g.transform : g.GetComponent(t);
            }
            if (raw.StartsWith("sprite:"))
            {
                return Load(raw.Substring(7), typeof(Sprite));
            }
            if (t == typeof(string))
            {
                return raw;
            }
            if (t == typeof(bool))
            {
                return raw == "true";
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, raw, true);
            }
            if (t.IsPrimitive)
            {
                return System.Convert.ChangeType(raw, t, CultureInfo.InvariantCulture);
            }
            float[] n = Array.ConvertAll(raw.Split(','), x => float.Parse(x, CultureInfo.InvariantCulture));
            if (t == typeof(Vector2))
            {
                return new Vector2(n[0], n[1]);
            }
            if (t == typeof(Vector3))
            {
                return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            }
            throw new NotSupportedException("no text form for " + t.Name);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Texture2D : Object
    {
        private readonly Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public int width { get; private set; }

        public int height { get; private set; }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        internal Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Keeps only the texture's name and ignores rect, pivot and pixelsPerUnit; Unity's
            // sprite keeps the texture region and pivot.
            return new Sprite { name = texture.name };
        }
    }

    public class AudioClip : Object
    {
    }
}
