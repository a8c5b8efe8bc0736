/*
 * Guide overlay driven by the DO_GUIDE message. Awake registers for it and caches the frame and
 * its two images. Each message moves the frame to the given point and loads the content and text
 * sprites from Resources under Textures. Hiding runs onHide first and only then the base hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class GuidePage : GamePage
    {

        private RectTransform frame;
        private Image content;
        private Image text;

        public GuidePage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {

        }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            frame = transform.Find("Frame") as RectTransform;
            content = transform.Find("Frame/Content").GetComponent<Image>();
            text = transform.Find("Frame/Text").GetComponent<Image>();
        }

        string[] m_MessageList = new string[]
       {
            "DO_GUIDE"
       };
        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "DO_GUIDE":
                    // The body must be LevelGuideData; any other type makes this cast throw an
                    // InvalidCastException.
                    LevelGuideData data = (LevelGuideData)message.Body;
                    frame.anchoredPosition = new Vector2((float)data.pagePoint.x, (float)data.pagePoint.y);
                    content.sprite = Resources.Load<Sprite>("Textures/" + data.imageUrl);
                    // Each image resizes to its sprite's native size, so the frame's layout
                    // follows the loaded art.
                    content.SetNativeSize();
                    text.sprite = Resources.Load<Sprite>("Textures/" + data.textUrl);
                    text.SetNativeSize();
                    break;
            }
        }

        public override void Active()
        {
            base.Active();
        }
        public override void Hide()
        {
            onHide(transform as RectTransform, () =>
            {
                // base.Hide inside the callback calls GamePage's Hide, not this override, so it
                // runs once after onHide calls back, with no recursion.
                base.Hide();
            });
        }
    }
}
