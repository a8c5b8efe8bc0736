/*
 * Normal-type page that registers an empty message list with the controller, so OnMessage has no
 * cases, and whose only action, OnFreeClick, hides the page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PribeZa.UI
{
    public class GradePage : TTUIPage
    {
        private Button button_free;

        string[] m_MessageList = new string[]
       {

       };
        /// <summary>
        /// Passes Normal type, DoNothing mode and no background collider to TTUIPage.
        /// </summary>
        public GradePage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {
        }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
        }
        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {

            }
        }
        public override void Active()
        {
            base.Active();
        }
        private void OnFreeClick()
        {
            Hide();
        }
    }
}
