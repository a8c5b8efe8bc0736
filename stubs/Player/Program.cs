// Stands in for the Unity player: holds the scene object "GameManager" with LuaFramework.Main, runs frames and takes
// commands from standard input (wait, click, key, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        new GameObject("GameManager").AddComponent<LuaFramework.Main>();
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "":
                        break;
                    case "wait":
                        float seconds = arg == "" ? 1f : float.Parse(arg, CultureInfo.InvariantCulture);
                        for (int i = (int)Math.Round(seconds / Engine.FrameTime); i > 0; i--)
                        {
                            Engine.Frame();
                        }
                        break;
                    case "click":
                        Click(arg);
                        break;
                    case "key":
                        KeyCode key;
                        if (!Enum.TryParse(arg, true, out key))
                        {
                            Console.WriteLine("no such key: " + arg);
                            break;
                        }
                        Engine.PressKey(key);
                        Engine.Frame();
                        break;
                    case "show":
                        Show(arg);
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (FormatException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
    }

    private static void Click(string arg)
    {
        Match m = Regex.Match(arg, @"^(-?[\d.]+)\s*,\s*(-?[\d.]+)$");
        if (m.Success)
        {
            Press(new Vector3(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), 0));
            return;
        }
        GameObject target = Find(arg);
        if (target == null)
        {
            Console.WriteLine("no such object: " + arg);
            return;
        }
        // Pointer events go straight to the named object and its parents, with no raycast, so an
        // object covered by another one still receives them. In a Unity player the EventSystem
        // sends them to the object that is hit under the pointer.
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.pointerCurrentRaycast.gameObject = target;
        bool down = Send(target, data, ExecuteEvents.pointerDownHandler);
        bool up = Send(target, data, ExecuteEvents.pointerUpHandler);
        if (Send(target, data, ExecuteEvents.pointerClickHandler) || down || up)
        {
            Engine.Frame();
            return;
        }
        BoxCollider2D box = target.GetComponent<BoxCollider2D>();
        if (box == null)
        {
            Console.WriteLine("not clickable: " + arg);
            return;
        }
        Press(target.transform.TransformPoint(box.offset));
    }

    // Like Unity's event bubbling: the nearest object upwards that handles the event gets it.
    private static bool Send<T>(GameObject target, PointerEventData data, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
    {
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            try
            {
                if (ExecuteEvents.Execute(t.gameObject, data, f))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
        }
        return false;
    }

    private static void Press(Vector3 pos)
    {
        Engine.SetMouse(pos, true, true, false);
        Engine.Frame();
        Engine.SetMouse(pos, false, false, true);
        Engine.Frame();
    }

    private static string PathOf(GameObject g)
    {
        string path = g.name;
        for (Transform t = g.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    private static GameObject Find(string path)
    {
        Stack<Transform> todo = new Stack<Transform>();
        List<GameObject> roots = Engine.SceneRoots();
        for (int i = roots.Count - 1; i >= 0; i--)
        {
            todo.Push(roots[i].transform);
        }
        while (todo.Count > 0)
        {
            Transform t = todo.Pop();
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            string full = PathOf(t.gameObject);
            if (full == path || full.EndsWith("/" + path) || path.StartsWith("/") && full == path.Substring(1))
            {
                return t.gameObject;
            }
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                todo.Push(t.GetChild(i));
            }
        }
        return null;
    }

    private static void Show(string arg)
    {
        if (arg == "")
        {
            foreach (GameObject root in Engine.SceneRoots())
            {
                Print(root.transform, 0);
            }
            return;
        }
        GameObject target = Find(arg);
        if (target == null)
        {
            Console.WriteLine("no such object: " + arg);
            return;
        }
        Print(target.transform, 0);
    }

    private static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            if (c is Button b)
            {
                sb.Append(b.interactable ? " [Button]" : " [Button off]");
            }
            else if (c is Text text)
            {
                sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
            else if (c is Image image && image.overrideSprite != null)
            {
                sb.Append(" sprite:").Append(image.overrideSprite.name);
            }
            else if (c is SpriteRenderer r)
            {
                if (r.sprite != null)
                {
                    sb.Append(" sprite:").Append(r.sprite.name);
                }
                Vector3 p = t.position;
                sb.Append(string.Format(CultureInfo.InvariantCulture, " @({0:F2}, {1:F2})", p.x, p.y));
                if (Math.Abs(t.localScale.x - 1) > 0.005f)
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, " scale={0:F2}", t.localScale.x));
                }
            }
            else if (c.GetType().Name == "Slider" && c.GetType().Namespace == null)
            {
                object value = c.GetType().GetProperty("value").GetValue(c);
                sb.Append(string.Format(CultureInfo.InvariantCulture, " value={0:F2}", value));
            }
        }
        Console.WriteLine(sb.ToString());
        for (int i = 0; i < t.childCount; i++)
        {
            Print(t.GetChild(i), depth + 1);
        }
    }
}
