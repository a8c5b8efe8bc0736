// Stand-in for UnityEngine.Transform, RectTransform and RectTransformUtility: a parent/child tree with local position,
// rotation and scale composed into world values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            Engine.SetParent(this, parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Engine.SetParent(this, parent, worldPositionStays);
        }

        public void SetAsLastSibling()
        {
            if (m_Parent != null)
            {
                m_Parent.children.Remove(this);
                m_Parent.children.Add(this);
            }
            else if (Engine.roots.Remove(go))
            {
                Engine.roots.Add(go);
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
        }

        internal Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_Parent != null)
            {
                point = m_Parent.InverseTransformPoint(point);
            }
            Vector3 p = Inverse(m_LocalRotation) * (point - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Unlike Unity, where anchoredPosition is the pivot's offset from the anchors, this stub
        /// reads and writes the local x and y directly and ignores anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>
        /// Size comes from sizeDelta alone here, whereas Unity adds the anchors' span of the parent
        /// rect; sizeDelta 100x100 with pivot 0.5 gives x and y of -50.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and the result is always true in this stub; Unity projects the
        /// screen point through the camera onto the rectangle's plane and returns false when that
        /// fails.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
