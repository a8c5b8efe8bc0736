// Stand-in for DOTween's DG.Tweening.Core: getter/setter delegates, the value tweener and the component that drives the tweens.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> m_Getter;
        private readonly DOSetter<T> m_Setter;
        private readonly T m_EndValue;
        private readonly Func<T, T, float, T> m_Lerp;
        private T m_StartValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Lerp = lerp;
            this.duration = duration;
        }

        internal override void Startup()
        {
            m_StartValue = m_Getter();
        }

        internal override void Render(float time)
        {
            float k = time >= duration ? 1f : DOTween.Evaluate(ease, time / duration);
            m_Setter(m_Lerp(m_StartValue, m_EndValue, k));
        }
    }

    // Lives on the "[DOTween]" object; advances the tweens once per frame
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
