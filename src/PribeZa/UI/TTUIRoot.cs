/*
 * Gives a lazily built UI root singleton. The first read of Instance creates the root object with
 * two children that have RectTransforms, and takes the current main camera as the UI camera. Later
 * reads return the same component. Once that component is destroyed, the next read builds a new
 * root.
 */
using UnityEngine;

namespace PribeZa.UI
{
    // The UI root: "UIRoot" holds "Canvas" (the parent of the pages) and "WordRoot" (the praise words over the board)
    public class TTUIRoot : MonoBehaviour
    {
        private static TTUIRoot m_Instance;

        public GameObject Canvas;
        public Camera uiCamera;
        public Transform wordRoot;

        public static TTUIRoot Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject go = new GameObject("UIRoot");
                    m_Instance = go.AddComponent<TTUIRoot>();
                    m_Instance.Canvas = CreateChild("Canvas", go.transform);
                    m_Instance.wordRoot = CreateChild("WordRoot", go.transform).transform;
                    // Camera.main is read only once, here; if no camera is tagged MainCamera at
                    // that moment, uiCamera stays null.
                    m_Instance.uiCamera = Camera.main;
                }
                return m_Instance;
            }
        }

        private static GameObject CreateChild(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent);
            return go;
        }
    }
}
