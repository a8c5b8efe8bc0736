/*
 * Moves the object from one point to another along a quadratic curve, waits the delay first, then
 * invokes the callback once on arrival. Set stores the endpoints, duration and callback. ReStart
 * must follow it to reset the clock and snap the object to the start, after which Update advances
 * the motion each frame.
 */
using System;
using UnityEngine;

// Flies a UI object from one point to another along a curve, after a delay, then calls back
public class BezierMove : MonoBehaviour
{
    public float delay;

    private Vector2 m_From;
    private Vector2 m_To;
    private float m_Duration;
    private Action m_Callback;
    private float m_Time;
    private bool m_Moving = false;

    public void Set(Vector2 from, Vector2 to, float duration, int id, Action callback)
    {
        m_From = from;
        m_To = to;
        m_Duration = duration;
        m_Callback = callback;
    }

    public void ReStart()
    {
        // A negative start time makes Update hold the object at the start point until delay
        // seconds have passed.
        m_Time = -delay;
        m_Moving = true;
        SetPosition(m_From);
    }

    void Update()
    {
        if (!m_Moving)
        {
            return;
        }
        m_Time += Time.deltaTime;
        if (m_Time < 0)
        {
            return;
        }
        // A zero or negative duration jumps straight to the end, t = 1.
        float t = m_Duration > 0 ? Mathf.Clamp01(m_Time / m_Duration) : 1;
        float a = (1 - t) * (1 - t);
        float b = 2 * (1 - t) * t;
        float c = t * t;
        // The control point takes x from the start and y from the target, so the path bends; e.g.
        // from (0,0) to (100,200) at t = 0.5 gives a = 0.25, b = 0.5, c = 0.25 and position (25,
        // 150).
        Vector2 control = new Vector2(m_From.x, m_To.y);
        SetPosition(new Vector2(a * m_From.x + b * control.x + c * m_To.x, a * m_From.y + b * control.y + c * m_To.y));
        if (t >= 1)
        {
            m_Moving = false;
            m_Callback?.Invoke();
        }
    }

    private void SetPosition(Vector2 pos)
    {
        // UI objects are placed by anchored position, others by local position.
        RectTransform rect = transform as RectTransform;
        if (rect != null)
        {
            rect.anchoredPosition = pos;
        }
        else
        {
            transform.localPosition = pos;
        }
    }
}
