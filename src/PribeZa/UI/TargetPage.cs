/*
 * Shows a level's collection targets in a popup before play, then starts the game. Refresh fills
 * up to four target slots from LevelManager's current level data. Active plays a DOTween sequence
 * that pops the frame in, holds it and shrinks it out, then hides the page and calls
 * ReadyStartGame. Tapping the Trigger object cuts the sequence short and starts the game at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FruitGarden;

namespace PribeZa.UI
{
    public class TargetPage : TTUIPage
    {
        Image[] targets;
        RectTransform frame;
        CanvasGroup frameGroup;
        GridLayoutGroup gridLayout;

        Sequence seq;
        GameObject trigger;
        public TargetPage()
            : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {
        }
        string[] m_MessageList =
		{
            TinyMessageType.READY_START_GAME
		};
        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            // Four fixed slots, found by the names target1 to target4.
            targets = new Image[4];
            trigger = transform.Find("Trigger").gameObject;
            // The click handler is attached at runtime through an EventTrigger added to the
            // Trigger child.
            EventTrigger eventTrigger = trigger.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(OnTriggerClick);
            eventTrigger.triggers.Add(entry);
            frame = transform.Find("frame") as RectTransform;
            frameGroup = frame.GetComponent<CanvasGroup>();
            Transform target = transform.Find("frame/targets");
            gridLayout = target.GetComponent<GridLayoutGroup>();
            for (int i = 0; i < targets.Length; i++)
            {
                targets[i] = target.Find("target" + (i + 1)).GetComponent<Image>();
            }
        }
        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                // READY_START_GAME is subscribed, but handling it does nothing here.
                case TinyMessageType.READY_START_GAME:
                    break;
            }
        }
        public override void Active()
        {
            frame.transform.localScale = Vector3.one * 0.7f;
            frameGroup.alpha = 0;
            // Timeline: a 0.3 s scale from 0.7 to 1 with a fade in, a 1.8 s hold, then a 0.5 s
            // scale to 0 with a fade out, 2.6 s in total before OnComplete runs.
            seq = DOTween.Sequence();
            seq.Append(frame.DOScale(1, 0.3f).SetEase(Ease.OutBack));
            seq.Join(frameGroup.DOFade(1, 0.3f));
            seq.AppendInterval(1.8f);
            seq.Append(frame.DOScale(0, 0.5f).SetEase(Ease.InBack));
            seq.Join(frameGroup.DOFade(0, 0.5f));
            seq.OnComplete(() =>
            {
                Hide();
                LevelManager.Instance.ReadyStartGame();
            }); //开始游戏

            base.Active();
        }

        public void OnTriggerClick(BaseEventData data)
        {
            // Kill without completion does not run OnComplete, so this path calls ReadyStartGame
            // only once.
            seq.Kill();
            LevelManager.Instance.ReadyStartGame();
            Hide();
        }
        public override void Refresh()
        {
            base.Refresh();
            LevelData levelData = LevelManager.Instance.data;

            for (int i = 0; i < targets.Length; i++)
            {
                // All slots are hidden first, so a level with fewer targets leaves no slots from a
                // previous level visible.
                targets[i].gameObject.SetActive(false);
            }

            if (levelData.targetList != null)
            {
                for (int i = 0; i < levelData.targetList.Count; i++)
                {

                    FruitGarden.CollectData collectData = levelData.targetList[i];
                    targets[i].gameObject.SetActive(transform);
                    // Only items with id 0 use their color for the sprite; every other id is
                    // looked up with color 0.
                    if (collectData.itemData.id == 0)
                    {
                        targets[i].sprite = ItemFactory.Instance.GetItemSprite(collectData.itemData.id, collectData.itemData.color);
                    }
                    else {
                        targets[i].sprite = ItemFactory.Instance.GetItemSprite(collectData.itemData.id, 0);
                    }
                    targets[i].transform.Find("Text").GetComponent<Text>().text = collectData.count.ToString();
                }
            }
        }
    }
}
