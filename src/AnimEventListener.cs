/*
 * Runs a callback once a delay passes or, when the time is negative, once the object's Animation
 * stops playing. The listener attaches itself on demand. AddEvent starts one coroutine per call,
 * so several waits can run side by side, and each wait first starts the Animation if it is idle.
 */
using System;
using System.Collections;
using UnityEngine;

//在动画的某一时刻（time < 0 为播放结束时）回调
public class AnimEventListener : MonoBehaviour
{
    public enum AnimComponentType
    {
        ANIMATION
    }

    /// <summary>
    /// Returns the listener already on go or adds one, so repeated calls share a single component.
    /// </summary>
    public static AnimEventListener Get(GameObject go)
    {
        AnimEventListener listener = go.GetComponent<AnimEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<AnimEventListener>();
        }
        return listener;
    }

    //只有 Animation 组件
    public void SetAnimType(AnimComponentType type)
    {
    }

    public void AddEvent(string clipName, float time, Action callback)
    {
        StartCoroutine(WaitEvent(time, callback));
    }

    private IEnumerator WaitEvent(float time, Action callback)
    {
        Animation anim = GetComponent<Animation>();
        if (anim != null && !anim.isPlaying)
        {
            anim.Play();
        }
        if (time >= 0)
        {
            yield return new WaitForSeconds(time);
        }
        else if (anim != null)
        {
            // Waits one frame before polling isPlaying, then polls once per frame until the
            // animation stops.
            yield return 0;
            while (anim.isPlaying)
            {
                yield return 0;
            }
        }
        else
        {
            // Without an Animation component, a negative time falls back to a fixed one-second
            // wait.
            yield return new WaitForSeconds(1f);
        }
        if (callback != null)
        {
            callback();
        }
    }
}
