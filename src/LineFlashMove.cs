/*
 * Draws a straight line on a LineRenderer, one point per frame, from StartPos to EndPos after an
 * optional delay in seconds. StartMove precomputes evenly spaced waypoints, and Update reveals
 * them one at a time. Update calls onStart, then onFinished at the end. When an effect is set, it
 * also moves the effect to the end point and deactivates this object half a second later. The
 * positions cannot change while a move runs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LineFlashMove : MonoBehaviour
{
    private Vector2 m_StartPos;
    private Vector2 m_EndPos;
    private float Speed { get; set; }

    public Vector2 StartPos
    {
        get { return m_StartPos; }
        set { if (!m_Running)m_StartPos = value; }
    }

    public Vector2 EndPos
    {
        get { return m_EndPos; }
        set { if (!m_Running)m_EndPos = value; }
    }

    bool m_Running;
    public bool Running { get { return m_Running; } }

    Bezier bezier;
    public Action onFinished;
    public Action onUpdate;
    public Action onStart;
    public GameObject effect;

    static float BASE_LENGTH = 10;

    float delay;
    bool started;

    void Awake()
    {
        Speed = 0.015f;
        wayPoints = new List<Vector2>();
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingOrder = 50;
        m_Running = false;
        started = false;
    }

    int current;
    LineRenderer lineRenderer;
    List<Vector2> wayPoints;
    public void StartMove(float delay = 0)
    {
        current = 0;
        this.delay = delay;
        wayPoints.Clear();
        m_Running = true;
        started = false;
        bezier = new Bezier(m_StartPos, m_StartPos, m_StartPos,  m_EndPos);
        Vector2 delta = m_EndPos - m_StartPos;
        // The step in t shrinks as distance grows, so points stay BASE_LENGTH*Speed = 0.15 units
        // apart. For a 3-unit line the step is 10/3*0.015 = 0.05, giving about 20 points plus the
        // end point. If start equals end, the step is infinite and only those two points are
        // added.
        float _speed = BASE_LENGTH / Vector2.Distance(m_StartPos, m_EndPos);
        _speed *= Speed;
        for (float t = 0; t < 1; t += _speed)
        {
            wayPoints.Add(m_StartPos + delta * t);
        }
        wayPoints.Add(m_EndPos);

        lineRenderer.positionCount = 0;
    }

    private void Update()
    {
        if (m_Running && delay <= 0)
        {
            // started is set only when an onStart handler exists, so a missing handler is simply
            // checked again each frame.
            if (!started)
            {
                if (onStart != null)
                {
                    started = true;
                    onStart.Invoke();
                }
            }
            if (current < wayPoints.Count)
            {
                lineRenderer.positionCount = current + 1;
                lineRenderer.SetPosition(current, wayPoints[current++]);
            }
            else
            {
                m_Running = false;
                if (onFinished != null)
                {
                    onFinished.Invoke();
                }
                if(effect != null)
                {
                    effect.SetActive(true);
                    effect.transform.position = EndPos;
                    // SetInActive hides this object, not the effect.
                    Invoke("SetInActive",0.5f);
                }
            }
        }

        // The countdown runs after the drawing check, so drawing begins on the frame after delay
        // reaches zero or below.
        if(delay > 0)
        {
            delay -= Time.deltaTime;
        }
    }

    void SetInActive()
    {
        gameObject.SetActive(false);
    }
}
