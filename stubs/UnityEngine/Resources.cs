// Stand-in for UnityEngine.Resources (prefab text files, text assets, placeholder art and sound) and the asset types
// Sprite, Texture2D, TextAsset and AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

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
            return new ResourceRequest { asset = Load<T>(path) };
        }

        internal static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if ((type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && File.Exists(file + ".prefab"))
            {
                if (!cache.TryGetValue(path + ".prefab", out asset))
                {
                    asset = cache[path + ".prefab"] = LoadPrefab(file + ".prefab", path);
                }
                return typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt" })
                {
                    if (File.Exists(file + ext))
                    {
                        if (!cache.TryGetValue(path + ext, out asset))
                        {
                            asset = cache[path + ext] = new TextAsset(File.ReadAllText(file + ext)) { name = name };
                        }
                        return asset;
                    }
                }
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(AudioClip))
            {
                if (!cache.TryGetValue(type.Name + ":" + path, out asset))
                {
                    asset = type == typeof(Sprite) ? new Sprite(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1))
                        : type == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)new AudioClip();
                    asset.name = name;
                    cache[type.Name + ":" + path] = asset;
                }
                return asset;
            }
            return null;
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
                string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                string rest = colon < 0 ? "" : line.Substring(colon + 1);
                GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
                if (root == null)
                {
                    root = go;
                    byPath[""] = byPath["."] = go;
                }
                else
                {
                    int slash = path.LastIndexOf('/');
                    GameObject parent;
                    if (!byPath.TryGetValue(slash < 0 ? "" : path.Substring(0, slash), out parent))
                    {
                        Debug.LogError(assetPath + ".prefab: no parent for " + path);
                        parent = root;
                    }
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
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type x in types)
                    {
                        if (x == null || x.IsAbstract || !typeof(Component).IsAssignableFrom(x))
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
            Type elem = t.IsArray ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                string inner = raw.StartsWith("[") ? raw.Substring(1, raw.Length - 2) : raw;
                List<object> items = new List<object>();
                for (int i = 0; inner.Trim().Length > 0 && i <= inner.Length;)
                {
                    int end = Scan(inner, i, ';');
                    items.Add(Convert(inner.Substring(i, end - i), elem, byPath));
                    i = end + 1;
                }
                IList list = t.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                }
                return list;
            }
            if (raw.StartsWith("\""))
            {
                raw = System.Text.RegularExpressions.Regex.Unescape(raw.Substring(1, raw.Length - 2));
                if (t == typeof(string) || t == typeof(object))
                {
                    return raw;
                }
            }
            else if (raw.StartsWith("@"))
            {
                GameObject g = byPath[raw.Substring(1)];
                if (t == typeof(GameObject) || t == typeof(Object))
                {
                    return g;
                }
                return typeof(Transform).IsAssignableFrom(t) ? g.transform : g.GetComponent(t);
            }
            else if (raw.StartsWith("sprite:"))
            {
                return Load(raw.Substring(7), typeof(Sprite));
            }
            if (t == typeof(string) || t == typeof(object))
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
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Load(raw, t);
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
            if (t == typeof(Color))
            {
                return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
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

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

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
        internal Sprite(Texture2D texture, Rect rect)
        {
            this.texture = texture;
            this.rect = rect;
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite(texture, rect) { name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length
        {
            get { return 1f; }
        }
    }
}
