using System.Collections;
using UnityEngine;

public class TweenPositionArc : MonoBehaviour
{
    public Transform from;
    public Transform to;
    private float mF1;
    private float mF2;
    private float mFloat;
    public bool isYes;

    // Use this for initialization
    void Start()
    {
        mF1 = Random.Range(-5f, 5f);
        mF2 = Random.Range(0f, 1f);

        isYes = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isYes)
        {
            mFloat += Time.deltaTime;
            var pos = (from.position + to.position) * 0.5f;
            
            pos -= new Vector3(mF2, mF1, 0);
            var relativeStart = from.position - pos;
            var relativeEnd = to.position - pos;
            
            transform.position = Vector3.Slerp(relativeStart, relativeEnd, mFloat);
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
