/*
 * Moves this object along an arc between two transforms by slerping positions relative to a
 * randomly offset midpoint. It destroys itself 0.2 seconds after landing on the target.
 */
using System.Collections;
using UnityEngine;

public class TweenPositionArc : MonoBehaviour
{
    public Transform from;
    public Transform to;
    private float mOffsetY;
    private float mOffsetX;
    private float mTime;
    public bool isMoving;

    // Use this for initialization
    void Start()
    {
        mOffsetY = Random.Range(-5f, 5f);
        mOffsetX = Random.Range(0f, 1f);

        isMoving = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            mTime += Time.deltaTime;
            var pos = (from.position + to.position) * 0.5f;
            
            pos -= new Vector3(mOffsetX, mOffsetY, 0);
            var relativeStart = from.position - pos;
            var relativeEnd = to.position - pos;
            
            // Slerp clamps mTime to 1, so the arc takes one second. At 1 the result is
            // relativeEnd, and adding pos gives exactly to.position.
            transform.position = Vector3.Slerp(relativeStart, relativeEnd, mTime);
            transform.position += pos;

            if (transform.position == to.position)
            {
                StartCoroutine(Destroy());
            }
        }
    }
    IEnumerator Destroy()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(this.gameObject);
    }
}
