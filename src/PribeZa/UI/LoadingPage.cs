/*
 * Popup page with a background collider that hands Awake and OnMessage to GamePage and takes no
 * action of its own on LEVEL_PRELOAD_PROGRESS.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class LoadingPage : GamePage
    {
        /// <summary>
        /// Passes PopUp type, DoNothing mode and a background collider to GamePage.
        /// </summary>
        public LoadingPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.WithBg)
        {
        }

        public override void Awake(GameObject go)
        {
            base.Awake(go);
        }

        string[] m_MessageList = new string[]
        {
            "LEVEL_PRELOAD_PROGRESS",
           
        };
        public override void OnMessage(IMessage message)
        {
            base.OnMessage(message);
            switch (message.Name)
            {
                case "LEVEL_PRELOAD_PROGRESS":
                    break;
            }
        }

    }
}
