// Stand-in for UnityEngine.Object, Component, Behaviour, GameObject and the SerializeField / RequireComponent attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        internal static bool Alive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
            {
                return !Alive(a) && !Alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Clone(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, enabledCalled;
        internal List<System.Reflection.MemberInfo> loaded;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(string type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool scene;

        /// <summary>
        /// Stores any int in this stub; Unity accepts only layers 0 to 31 and reports an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name) : this(name, typeof(Transform))
        {
            Engine.MakeLive(this);
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.go = this;
            components.Add(m_Transform);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            Engine.SetActive(this, value);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type || c.GetType().FullName == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject g, List<T> list)
        {
            if (!g.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in g.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in g.m_Transform.children)
            {
                Collect(child.go, list);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (g.activeInHierarchy && Engine.PathMatches(g, name))
                {
                    return g;
                }
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        /// <summary>
        /// Only the one-type constructor exists here; Unity's attribute also takes two or three
        /// required types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }
    }
}
