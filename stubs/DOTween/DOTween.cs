// Stand-in for DOTween (DG.Tweening): DOTween, Tween, Tweener, Sequence, Ease. Tweens really run: the "[DOTween]" object's
// Update advances every live tween by Time.deltaTime once per frame; a tween starts on the frame after the one that made it.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only seven eases, while DOTween's Ease has many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InQuart,
        InBack,
        OutBack,
        InOutBack
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenComponent s_Driver;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Only int, float, Vector2 and Vector3 overloads exist here, and each returns a plain
        /// Tweener; DOTween covers more value types and returns TweenerCore with plugin options.
        /// </summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, k) => k >= 1 ? b : (int)Math.Round(a + (b - a) * k));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, k) => k >= 1 ? b : a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, k) => k >= 1 ? b : a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, k) => k >= 1 ? b : a + (b - a) * k);
        }

        internal static void Register(Tween t)
        {
            t.createdTime = Time.time;
            Track(t);
            if (s_Driver == null)
            {
                s_Driver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
        }

        internal static void Track(Tween t)
        {
            if (!t.tracked)
            {
                t.tracked = true;
                s_Tweens.Add(t);
            }
        }

        // One frame: advance each playing tween that was made before this frame
        internal static void Step(float deltaTime)
        {
            float now = Time.time;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.targetGone)
                {
                    t.killed = true;
                }
                if (t.killed || t.isSequenced || t.complete || !t.isPlaying || t.createdTime == now)
                {
                    continue;
                }
                t.locked = true;
                try
                {
                    t.Goto(t.position + deltaTime);
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Debug.LogError(e);
                }
                if (t.complete && t.autoKill)
                {
                    t.killed = true;
                }
            }
            s_Tweens.RemoveAll(t =>
            {
                bool drop = t.killed || t.isSequenced || t.complete;
                if (drop)
                {
                    t.tracked = false;
                }
                return drop;
            });
        }

        // Like DOTween's safe mode: an error in a callback is logged and the tween goes on
        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.InBack:
                    return t * t * ((s + 1) * t - s);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    const float s2 = s * 1.525f;
                    t *= 2;
                    if (t < 1)
                    {
                        return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    }
                    t -= 2;
                    return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                default:
                    return t * (2 - t);
            }
        }
    }

    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal bool tracked;
        internal bool isSequenced;
        internal bool locked;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal float createdTime;
        // time since the (re)start, delay included
        internal float position;
        internal int loopsDone;

        internal Tween()
        {
            DOTween.Register(this);
        }

        // The object it animates was destroyed
        internal bool targetGone
        {
            get { return hasTarget && target == null; }
        }

        internal abstract void Startup();

        // Sets the value for a time inside one loop (0..duration)
        internal abstract void Render(float time);

        // Back to the start value (a new loop or a restart)
        internal abstract void Reset();

        internal void Rewind(bool includeDelay)
        {
            complete = false;
            loopsDone = 0;
            position = includeDelay ? 0 : delay;
            Reset();
        }

        // Moves to a time since the (re)start, sets the value and runs the callbacks
        internal void Goto(float time)
        {
            if (complete)
            {
                return;
            }
            if (targetGone)
            {
                complete = killed = true;
                return;
            }
            position = time;
            if (time < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float p = time - delay;
            int done = duration > 0 ? (int)((p + 1e-5f) / duration) : 1;
            if (duration <= 0 || (loops >= 0 && done >= loops))
            {
                complete = true;
                Render(duration);
            }
            else
            {
                if (done > loopsDone)
                {
                    loopsDone = done;
                    // Every new loop restarts from the start value; unlike DOTween's SetLoops,
                    // this stub has no Yoyo or Incremental loop type.
                    Reset();
                }
                Render(Math.Max(0, p - done * duration));
            }
            DOTween.Call(onUpdate);
            if (complete)
            {
                DOTween.Call(onComplete);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal override void Reset()
        {
            if (started && !targetGone)
            {
                Render(0);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private float m_LastAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void InsertTween(float at, Tween t)
        {
            if (locked || t == null || t.locked || t.isSequenced || t.killed)
            {
                return;
            }
            t.isSequenced = true;
            m_Items.Add(new Item { at = at, tween = t });
            m_LastAt = at;
            duration = Math.Max(duration, at + t.delay + t.duration * Math.Max(t.loops, 1));
        }

        internal void InsertCallback(float at, TweenCallback callback)
        {
            if (locked)
            {
                return;
            }
            m_Items.Add(new Item { at = at, callback = callback });
            m_LastAt = at;
            duration = Math.Max(duration, at);
        }

        internal void AppendInterval(float interval)
        {
            if (locked)
            {
                return;
            }
            m_LastAt = duration;
            duration += interval;
        }

        internal float lastAt
        {
            get { return m_LastAt; }
        }

        internal override void Startup()
        {
        }

        /// <summary>
        /// The Sequence's own ease is never applied, because Render receives the raw time; DOTween
        /// eases a whole Sequence's timeline by the Sequence's ease.
        /// </summary>
        internal override void Render(float time)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                Item item = m_Items[i];
                if (time + 1e-5f < item.at)
                {
                    continue;
                }
                if (item.tween != null)
                {
                    item.tween.Goto(time - item.at);
                }
                else if (!item.fired)
                {
                    item.fired = true;
                    DOTween.Call(item.callback);
                }
            }
        }

        internal override void Reset()
        {
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                m_Items[i].fired = false;
                if (m_Items[i].tween != null && !m_Items[i].tween.killed)
                {
                    m_Items[i].tween.Rewind(true);
                }
            }
        }
    }
}
