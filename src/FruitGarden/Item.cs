/*
 * Base behaviour for board pieces. Each piece keeps its square, colour, life and one sprite per
 * life level, and reacts to hits, nudges and guide highlighting. A hit through OnInternalCrush
 * takes one life, then either refreshes the sprite or calls Destroy. Destroy sets the level's
 * state to destroying, reports the item and shrinks it to nothing, and Release then hands the
 * object back to the item factory. Update turns an Impuls set by other code into a short push away
 * from the square's position and back.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace FruitGarden
{
    public class Item : MonoBehaviour
    {
        public const float DESTROY_TIME = 0.2f;
        //颜色名，下标为 color
        public static readonly string[] COLOR = { "red", "orange", "yellow", "green", "blue", "purple" };

        public BaseItemData baseData;
        public Square square;
        public int color;
        public int kinds;
        public int life;
        public bool destroying;
        public bool tweening;
        public bool onForce;
        public bool updateFlag;
        public Vector3 Impuls;
        public float delayCollectTime;
        public SpriteRenderer itemRender;
        public Sprite[] itemSprites;
        public Animator animator;
        public Vector3 originalScale;

        /// <summary>
        /// Captured in Awake so ResetOrder and ResetItem can restore the starting sorting order and
        /// colour.
        /// </summary>
        private int originalOrder;
        private Color originalColor;
        private Tweener shakeTween;
        private bool shaking;

        protected void Awake()
        {
            if (itemRender == null)
            {
                itemRender = GetComponent<SpriteRenderer>();
            }
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            originalScale = transform.localScale;
            originalOrder = itemRender.sortingOrder;
            originalColor = itemRender.color;
        }

        protected void Update()
        {
            // Nothing happens while no impulse is pending or a push is still running; a pending
            // impulse stays stored until the push ends.
            if (Impuls == Vector3.zero || onForce)
            {
                return;
            }
            Vector3 offset = Impuls * 0.01f;
            // The impulse is consumed here even when the checks below cancel the push.
            Impuls = Vector3.zero;
            MiddleItem middle = this as MiddleItem;
            if (square == null || destroying || (middle != null && (middle.isFalling || middle.isSwitching)))
            {
                return;
            }
            float length = offset.magnitude;
            // Caps the push at 0.12 units; e.g. an impulse of (30, 40, 0) gives an offset of (0.3,
            // 0.4, 0) with length 0.5, which scales to (0.072, 0.096, 0).
            if (length > 0.12f)
            {
                offset = offset * (0.12f / length);
            }
            // Set before the tween starts so that new impulses wait until the item is back home.
            onForce = true;
            Vector3 home = square.transform.position;
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOMove(home + offset, 0.08f));
            seq.Append(transform.DOMove(home, 0.12f));
            seq.AppendCallback(() =>
            {
                onForce = false;
            });
            seq.Play();
        }

        public virtual void ResetItem()
        {
            SetShake(false);
            Impuls = Vector3.zero;
            onForce = false;
            delayCollectTime = 0;
            itemRender.color = originalColor;
            ResetGuide();
        }

        public virtual void SetItemData(BaseItemData baseData)
        {
            this.baseData = baseData;
        }

        public virtual void Refresh()
        {
            if (itemSprites != null && itemSprites.Length > 0)
            {
                // Picks the sprite for the current life, clamped to the array; e.g. with three
                // sprites, life 1 shows index 0, life 5 shows index 2, and life 0 or below shows
                // index 0.
                itemRender.sprite = itemSprites[Math.Max(0, Math.Min(life - 1, itemSprites.Length - 1))];
            }
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnMoveFinished()
        {
        }

        //内部消除：扣一次生命，为0时销毁
        public virtual bool OnInternalCrush(CrashType type, Item crushItem = null, bool es = true)
        {
            if (destroying)
            {
                // A hit during the destroy animation is ignored and reports false.
                return false;
            }
            life--;
            if (life <= 0)
            {
                GlobalDelegate.OnItemInterCrash(this);
                Destroy(es);
                // A destroyed item plays the particle with new data built from its id, its colour
                // and 0. A surviving item passes its own data carrying the reduced hp.
                EffectManager.Instance.PlayParticle(new BaseItemData(baseData.id, baseData.color, 0), transform.position);
                return true;
            }
            baseData.hp = life;
            Refresh();
            GlobalDelegate.OnItemInterCrash(this);
            EffectManager.Instance.PlayParticle(baseData, transform.position);
            return true;
        }

        public virtual bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            return false;
        }

        public virtual void Destroy(bool es = true, float delay = 0)
        {
            // This guard stops a second call from reporting the item twice or restarting the
            // shrink.
            if (destroying)
            {
                return;
            }
            destroying = true;
            LevelManager.Instance.GameState = GameState.DESTROYING;
            AppFacade.Instance.SendMessageCommand("ItemDestroy", this);
            LevelManager.Instance.AddItemDestroyData(baseData);
            // Release runs only after the shrink, which starts after delay seconds and lasts
            // DESTROY_TIME.
            transform.DOScale(Vector3.zero, DESTROY_TIME).SetDelay(delay).OnComplete(() =>
            {
                Release();
            });
        }

        public virtual void Release()
        {
            // Clears the flag before pooling so that a reused object can be destroyed again.
            destroying = false;
            ItemFactory.Instance.Release(baseData.id, gameObject);
        }

        public void PlayAnimation(string name, Action onComplete = null)
        {
            tweening = true;
            Tweener tween;
            // Only "MoveToSquare" with a square set tweens the position; any other name pops the
            // item in from zero scale to its original scale.
            if (name == "MoveToSquare" && square != null)
            {
                tween = transform.DOMove(square.transform.position, 0.3f).SetEase(Ease.OutBack);
            }
            else
            {
                transform.localScale = Vector3.zero;
                tween = transform.DOScale(originalScale, 0.3f).SetEase(Ease.OutBack);
            }
            tween.OnComplete(() =>
            {
                tweening = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        public void SetItemMask()
        {
            itemRender.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }

        public void SetOrder(int order)
        {
            // Adds to the current sorting order rather than setting it, so repeated calls
            // accumulate until ResetOrder.
            itemRender.sortingOrder += order;
        }

        public void ResetOrder()
        {
            itemRender.sortingOrder = originalOrder;
        }

        public void DoGuide()
        {
            itemRender.gameObject.layer = LayerMask.NameToLayer("Guide");
        }

        public void ResetGuide()
        {
            itemRender.gameObject.layer = LayerMask.NameToLayer("Default");
        }

        public void DoHide()
        {
            itemRender.DOFade(0f, 0.5f);
        }

        public void SetShake(bool shake)
        {
            if (shake)
            {
                // The looping punch tween is built once, kept alive and paused. Later calls only
                // restart or pause it, and stopping restores the original scale.
                if (shakeTween == null)
                {
                    shakeTween = transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 4, 0.5f);
                    shakeTween.SetAutoKill(false);
                    shakeTween.SetLoops(-1);
                    shakeTween.Pause();
                }
                if (!shaking)
                {
                    shaking = true;
                    shakeTween.Restart();
                }
            }
            else if (shaking)
            {
                shaking = false;
                shakeTween.Pause();
                transform.localScale = originalScale;
            }
        }

        public Sprite GetCurrentSprite()
        {
            return itemRender.sprite;
        }
    }
}
