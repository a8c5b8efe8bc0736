// Stand-in for the Unity player loop: the host API (Engine), the lifecycle messages, Instantiate/Destroy, coroutines
// and MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Frame call advances game time by this fixed step, so time is always frame × 1/30 s.
        /// For example, frame 90 gives 3.0 s, whatever the wall-clock time. Unity's Time.deltaTime
        /// instead follows real elapsed time.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int frame;
        internal static double time;
        private static bool endPhase;
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[][]> fieldCache = new Dictionary<Type, FieldInfo[][]>();
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double at;
            public int frame;
        }

        /// <summary>
        /// A frame here runs Start, Update, coroutines, Invoke calls and destroys. Unlike Unity, it
        /// never calls FixedUpdate or LateUpdate, so code placed in those methods never runs under
        /// this stub.
        /// </summary>
        public static void Frame()
        {
            frame++;
            time = frame * (double)FrameTime;
            foreach (Component c in Components())
            {
                if (c.awoken && !c.started && Runs(c))
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (Component c in Components())
            {
                if (c.started && Runs(c))
                {
                    Call(c, "Update");
                }
            }
            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.done && Ready(co))
                {
                    Step(co);
                }
            }
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.frame < frame && time + 1e-5 >= inv.at)
                {
                    invokes.Remove(inv);
                    if (Object.Alive(inv.target))
                    {
                        Call(inv.target, inv.method);
                    }
                }
            }
            ProcessDestroys();
            endPhase = true;
            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.done && co.endOfFrame && co.frame <= frame)
                {
                    Step(co);
                }
            }
            endPhase = false;
            ProcessDestroys();
            routines.RemoveAll(co => co.done);
            Input.down = Input.held = Input.up = false;
            Input.keys.Clear();
        }

        public static List<GameObject> SceneRoots()
        {
            return roots.FindAll(g => Object.Alive(g));
        }

        public static void SetMouse(Vector3 screenPos, bool down, bool held, bool up)
        {
            Input.mouse = screenPos;
            Input.down = down;
            Input.held = held;
            Input.up = up;
        }

        public static void PressKey(KeyCode key)
        {
            Input.keys.Add(key);
        }

        private static List<Component> Components()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject g in objects.ToArray())
            {
                list.AddRange(g.components);
            }
            return list;
        }

        private static bool Runs(Component c)
        {
            return !c.destroyed && c.go.scene && c.go.activeInHierarchy && Enabled(c);
        }

        // A component that is not a Behaviour is always enabled
        private static bool Enabled(Component c)
        {
            return !(c is Behaviour b && !b.m_Enabled);
        }

        internal static bool PathMatches(GameObject g, string path)
        {
            string full = g.name;
            for (Transform t = g.transform.m_Parent; t != null; t = t.m_Parent)
            {
                full = t.name + "/" + full;
            }
            if (path.StartsWith("/"))
            {
                return full == path.Substring(1);
            }
            return full == path || full.EndsWith("/" + path);
        }

        private static MethodInfo Method(Type type, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                for (Type t = type; m == null && !IsBase(t); t = t.BaseType)
                {
                    m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static object Call(object target, string name)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                object r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb)
                {
                    return StartCoroutine(mb, e, name);
                }
                return r;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return null;
        }

        internal static void MakeLive(GameObject g)
        {
            g.scene = true;
            objects.Add(g);
            if (g.transform.m_Parent == null)
            {
                roots.Add(g);
            }
        }

        // Lifecycle

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.m_Active == value)
            {
                return;
            }
            bool was = g.activeInHierarchy;
            g.m_Active = value;
            if (g.scene && !g.destroyed)
            {
                Changed(g, was);
            }
        }

        private static void Changed(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was)
            {
                Activate(g);
            }
            else if (was && !now)
            {
                Deactivate(g);
            }
        }

        private static void Activate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!g.activeInHierarchy)
                {
                    return;
                }
                if (!c.destroyed)
                {
                    Wake(c);
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.go.m_Active && g.activeInHierarchy)
                {
                    Activate(child.go);
                }
            }
        }

        private static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Disable(c);
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.go.m_Active)
                {
                    Deactivate(child.go);
                }
            }
        }

        // Awake once, then OnEnable if enabled (Awake may have switched the object off or destroyed the component)
        private static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.enabledCalled && Enabled(c) && c.go.activeInHierarchy && !c.destroyed)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        private static void Disable(Component c)
        {
            StopCoroutines(c, null);
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.go.scene || !b.awoken || !b.go.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
            else if (!b.m_Enabled && b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(g.transform is RectTransform))
                {
                    Transform old = g.m_Transform;
                    RectTransform rt = new RectTransform();
                    rt.go = g;
                    rt.m_LocalPosition = old.m_LocalPosition;
                    rt.m_LocalRotation = old.m_LocalRotation;
                    rt.m_LocalScale = old.m_LocalScale;
                    rt.m_Parent = old.m_Parent;
                    rt.children = old.children;
                    foreach (Transform child in rt.children)
                    {
                        child.m_Parent = rt;
                    }
                    if (rt.m_Parent != null)
                    {
                        rt.m_Parent.children[rt.m_Parent.children.IndexOf(old)] = rt;
                    }
                    g.components[0] = rt;
                    g.m_Transform = rt;
                    old.destroyed = true;
                }
                return g.transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in req.types)
                {
                    if (g.GetComponent(t) == null)
                    {
                        AddComponent(g, t);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            if (g.scene && g.activeInHierarchy)
            {
                Wake(c);
            }
            return c;
        }

        internal static void SetParent(Transform t, Transform parent, bool keepWorld)
        {
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            Vector3 scale = t.lossyScale;
            bool was = t.go.activeInHierarchy;
            if (t.m_Parent != null)
            {
                t.m_Parent.children.Remove(t);
            }
            else
            {
                roots.Remove(t.go);
            }
            t.m_Parent = parent;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            else if (t.go.scene)
            {
                roots.Add(t.go);
            }
            if (keepWorld)
            {
                t.position = pos;
                t.rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                t.m_LocalScale = new Vector3(Transform.Div(scale.x, ps.x), Transform.Div(scale.y, ps.y), Transform.Div(scale.z, ps.z));
            }
            if (t.go.scene && !t.go.destroyed)
            {
                Changed(t.go, was);
            }
        }

        // Instantiate: a deep copy of the object tree; serialized fields copied, references inside the tree remapped

        internal static Object Clone(Object original, Transform parent)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                return original.ShallowCopy();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> pairs = new List<Component>();
            GameObject copy = CopyTree(src, map, pairs);
            for (int i = 0; i < pairs.Count; i += 2)
            {
                CopyFields(pairs[i], pairs[i + 1], map);
            }
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            else
            {
                t.m_LocalPosition = src.transform.position;
                t.m_LocalRotation = src.transform.rotation;
            }
            LiveTree(copy);
            if (copy.activeInHierarchy)
            {
                Activate(copy);
            }
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            GameObject g = new GameObject(src.name, src.transform.GetType());
            g.m_Active = src.m_Active;
            g.layer = src.layer;
            Transform a = src.transform, b = g.transform;
            b.m_LocalPosition = a.m_LocalPosition;
            b.m_LocalRotation = a.m_LocalRotation;
            b.m_LocalScale = a.m_LocalScale;
            if (a is RectTransform ra && b is RectTransform rb)
            {
                rb.m_SizeDelta = ra.m_SizeDelta;
                rb.m_Pivot = ra.m_Pivot;
            }
            map[src] = g;
            map[a] = b;
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = src.components[i];
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
                pairs.Add(c);
                pairs.Add(n);
            }
            foreach (Transform child in a.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject cg = CopyTree(child.go, map, pairs);
                cg.transform.m_Parent = b;
                b.children.Add(cg.transform);
            }
            return g;
        }

        private static void LiveTree(GameObject g)
        {
            MakeLive(g);
            foreach (Transform child in g.transform.children)
            {
                LiveTree(child.go);
            }
        }

        private static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
        {
            if (a is Behaviour ba)
            {
                ((Behaviour)b).m_Enabled = ba.m_Enabled;
            }
            FieldInfo[][] fields = Fields(a.GetType());
            foreach (FieldInfo f in fields[0])
            {
                f.SetValue(b, CopyValue(f.GetValue(a), map, 0));
            }
            foreach (FieldInfo f in fields[1])
            {
                if (f.GetValue(b) == null)
                {
                    f.SetValue(b, Activator.CreateInstance(f.FieldType));
                }
            }
            b.loaded = a.loaded;
            if (a.loaded != null)
            {
                foreach (MemberInfo m in a.loaded)
                {
                    if (m is FieldInfo f)
                    {
                        f.SetValue(b, CopyValue(f.GetValue(a), map, 0));
                    }
                    else if (m is PropertyInfo p)
                    {
                        p.SetValue(b, CopyValue(p.GetValue(a), map, 0));
                    }
                }
            }
        }

        // [0]: serialized fields (public or [SerializeField], of a type Unity serializes); [1]: UnityEvent fields
        private static FieldInfo[][] Fields(Type type)
        {
            FieldInfo[][] r;
            if (fieldCache.TryGetValue(type, out r))
            {
                return r;
            }
            List<FieldInfo> plain = new List<FieldInfo>(), events = new List<FieldInfo>();
            for (Type t = type; !IsBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                    {
                        continue;
                    }
                    if (IsEvent(f.FieldType))
                    {
                        events.Add(f);
                    }
                    else if (Serializable(f.FieldType))
                    {
                        plain.Add(f);
                    }
                }
            }
            r = new[] { plain.ToArray(), events.ToArray() };
            fieldCache[type] = r;
            return r;
        }

        private static bool IsBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        private static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Serializable(Type t)
        {
            // Every value type passes this check, including custom structs without [Serializable].
            // Unity serializes only structs marked [Serializable], so on Instantiate it leaves
            // such fields at their defaults, while this stub copies them.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e != null)
            {
                return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
            }
            return UserSerializable(t);
        }

        private static bool UserSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !IsEvent(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                Object r;
                return map.TryGetValue(o, out r) ? r : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string)
            {
                return v;
            }
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v)
                {
                    n.Add(CopyValue(x, map, depth));
                }
                return n;
            }
            if (depth < 8 && UserSerializable(t))
            {
                object n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in Fields(t)[0])
                {
                    f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                }
                return n;
            }
            return v;
        }

        // Destroy at the end of the frame

        internal static void Destroy(Object o)
        {
            if (!Object.Alive(o) || pendingDestroy.Contains(o))
            {
                return;
            }
            GameObject g = o as GameObject ?? (o as Component)?.go;
            // Destroying a Transform, or an object that was never made live in the scene (such as
            // a prefab), is silently ignored here. Unity reports an error in both cases.
            if (g != null && !g.scene || o is Transform)
            {
                return;
            }
            pendingDestroy.Add(o);
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    if (!Object.Alive(o))
                    {
                        continue;
                    }
                    if (o is GameObject g)
                    {
                        if (g.activeInHierarchy)
                        {
                            Deactivate(g);
                        }
                        DestroyTree(g);
                        if (g.transform.m_Parent != null)
                        {
                            g.transform.m_Parent.children.Remove(g.transform);
                        }
                        roots.Remove(g);
                    }
                    else if (o is Component c)
                    {
                        DestroyComponent(c);
                        c.go.components.Remove(c);
                    }
                    else
                    {
                        o.destroyed = true;
                    }
                }
            }
        }

        private static void DestroyComponent(Component c)
        {
            Disable(c);
            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }
            c.destroyed = true;
            invokes.RemoveAll(i => i.target == (object)c);
        }

        private static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                DestroyTree(child.go);
            }
            g.destroyed = true;
            objects.Remove(g);
        }

        // Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (!mb.go.scene || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, method = method };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Component owner, string method)
        {
            foreach (Coroutine co in routines)
            {
                if (co.owner == (object)owner && (method == null || co.method == method))
                {
                    co.done = true;
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator e = co.stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.frame = frame;
                // WaitForSecondsRealtime is measured against the stub's fixed game time, exactly
                // like WaitForSeconds. In Unity it counts unscaled real time.
                co.until = y is WaitForSeconds ws ? time + ws.seconds : y is WaitForSecondsRealtime wr ? time + wr.seconds : 0;
                co.endOfFrame = y is WaitForEndOfFrame;
                if (co.endOfFrame && endPhase)
                {
                    co.frame = frame + 1;
                }
                co.waitFor = y as Coroutine;
                return;
            }
        }

        internal static bool Ready(Coroutine co)
        {
            if (co.endOfFrame)
            {
                return false;
            }
            if (co.waitFor != null)
            {
                return co.waitFor.done;
            }
            return co.frame < frame && time + 1e-5 >= co.until;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add(new Invocation { target = mb, method = method, at = time + delay, frame = frame });
        }
    }
}
