// Stand-in for DOTween's extension methods: tween settings, Sequence building, control, and the shortcuts on Unity components.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    // Like DOTween, the settings and controls do nothing on a null tween (the game calls them on tweens it never made)
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.isSequenced)
            {
                t.delay = delay;
            }
            return t;
        }

        // -1: forever
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.isSequenced)
            {
                // This stub sets the loop count at any time unless the tween is in a Sequence;
                // DOTween ignores SetLoops once the tween has started.
                t.loops = loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null)
            {
                t.autoKill = autoKillOnCompletion;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onUpdate = action;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.InsertTween(s.duration, t);
            }
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.InsertTween(s.lastAt, t);
            }
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null)
            {
                s.InsertTween(atPosition, t);
            }
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null)
            {
                s.AppendInterval(interval);
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null)
            {
                s.InsertCallback(s.duration, callback);
            }
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null)
            {
                s.InsertCallback(atPosition, callback);
            }
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed && !t.isSequenced)
            {
                t.isPlaying = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed && !t.isSequenced)
            {
                t.isPlaying = true;
            }
            return t;
        }

        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                // Here Kill only marks the tween killed and takes no complete argument; DOTween's
                // Kill(true) first sends the tween to its end.
                t.killed = true;
            }
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed || t.isSequenced)
            {
                return;
            }
            t.Rewind(includeDelay);
            t.isPlaying = true;
            DOTween.Track(t);
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Target(Tweener t, Object target)
        {
            t.target = target;
            t.hasTarget = true;
            return t;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => target.position, x => target.position = Snap(x, snapping), endValue, duration), target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Target(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Shakes the scale by punch and comes back to the start scale
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Target(new TweenerCore<Vector3>(() => target.localScale, x => target.localScale = x, punch, duration, (start, p, k) =>
            {
                float swing = System.MathF.Sin(k * System.MathF.PI * vibrato);
                return start + p * ((swing < 0 ? swing * elasticity : swing) * (1 - k));
            }), target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Target(DOTween.To(() => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration), target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Target(DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration), target);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Target(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration), target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Target(DOTween.To(() => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration), target);
        }
    }
}
