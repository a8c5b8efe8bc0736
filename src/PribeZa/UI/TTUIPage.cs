/*
 * Keeps one page object per page type in a static dictionary: ShowPage makes the page on first
 * request, and Show creates its view the first time, placing the loaded prefab under the root
 * canvas and calling Awake once. Every show then activates the view, moves it to the front and
 * calls Active and Refresh, and a HideOther page that is not a popup also hides the other visible
 * normal pages. Closing only hides the view; nothing here destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PribeZa.UI
{
    public enum UIType
    {
        Normal,
        PopUp
    }

    public enum UIMode
    {
        DoNothing,
        HideOther
    }

    public enum UICollider
    {
        None,
        WithBg
    }

    // A page: its view is loaded once from Resources UI/<ClassName> and shown and hidden by page type
    public class TTUIPage : IView
    {
        public const float HIDE_TIME = 0.2f;
        public const float TWEEN_SPEED = 0.5f;

        public static Func<string, Object> delegateSyncLoadUI = null;

        private static Dictionary<Type, TTUIPage> m_AllPages = new Dictionary<Type, TTUIPage>();

        private string m_Name;
        private UIType m_Type;
        private UIMode m_Mode;

        public GameObject gameObject;
        public Transform transform;

        public TTUIPage(UIType type, UIMode mode, UICollider collider)
        {
            m_Type = type;
            m_Mode = mode;
            // The runtime type's name, so a GiftPage loads UI/GiftPage and names its view
            // GiftPage.
            m_Name = GetType().Name;
        }

        public virtual void Awake(GameObject go)
        {
        }

        public virtual void Active()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Refresh()
        {
        }

        public virtual void OnMessage(IMessage message)
        {
        }

        private bool IsActive()
        {
            return gameObject != null && gameObject.activeSelf;
        }

        private void Show()
        {
            if (gameObject == null)
            {
                if (delegateSyncLoadUI == null)
                {
                    TTUIBind.Bind();
                }
                Object prefab = delegateSyncLoadUI("UI/" + m_Name);
                if (prefab == null)
                {
                    Debug.LogError("[UI] no view at UI/" + m_Name);
                    // gameObject stays null after a failed load, so the next show tries to load
                    // again.
                    return;
                }
                GameObject go = Object.Instantiate(prefab, TTUIRoot.Instance.Canvas.transform) as GameObject;
                go.name = m_Name;
                gameObject = go;
                transform = go.transform;
                Awake(go);
            }
            gameObject.SetActive(true);
            // The last sibling draws over the canvas's other children, so a page shown again comes
            // to the front.
            transform.SetAsLastSibling();
            Active();
            Refresh();
            if (m_Mode == UIMode.HideOther && m_Type != UIType.PopUp)
            {
                // Walks a copy of the pages, so a Hide override that shows a new page, adding it
                // to m_AllPages, does not change the dictionary during the loop.
                foreach (TTUIPage page in new List<TTUIPage>(m_AllPages.Values))
                {
                    if (page != this && page.m_Type == UIType.Normal && page.IsActive())
                    {
                        page.Hide();
                    }
                }
            }
        }

        public static void ShowPage<T>() where T : TTUIPage, new()
        {
            TTUIPage page;
            if (!m_AllPages.TryGetValue(typeof(T), out page))
            {
                page = new T();
                m_AllPages[typeof(T)] = page;
            }
            page.Show();
        }

        public static T GetPage<T>() where T : TTUIPage
        {
            TTUIPage page;
            // A page type never shown gives null, and ClosePage then does nothing.
            m_AllPages.TryGetValue(typeof(T), out page);
            return page as T;
        }

        public static void ClosePage<T>() where T : TTUIPage
        {
            ClosePage(GetPage<T>());
        }

        public static void ClosePage(TTUIPage page)
        {
            if (page != null && page.IsActive())
            {
                page.Hide();
            }
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Object.Instantiate(original);
        }

        public static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }
    }
}
