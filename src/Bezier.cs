/*
 * Stores four 2D control points, p0 through p3, set once by the constructor.
 */
using UnityEngine;

public class Bezier
{
    public Vector2 p0;
    public Vector2 p1;
    public Vector2 p2;
    public Vector2 p3;

    public Bezier(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3)
    {
        p0 = v0;
        p1 = v1;
        p2 = v2;
        p3 = v3;
    }
}
