/*
 * Lazily attaches one shared component to the main camera that stores a drop point and a remaining
 * duration. DropWater sets both, and Update counts the duration down until it reaches zero or just
 * below.
 */
using UnityEngine;

//主相机上的水波效果：记录水滴的位置（视口坐标）和持续时间
public class CameraEffect : MonoBehaviour
{
    private static CameraEffect _main;

    public Vector2 dropCenter;
    public float dropTime;

    /// <summary>
    /// Created on first access, so Camera.main must exist by then.
    /// </summary>
    public static CameraEffect main
    {
        get
        {
            if (_main == null)
            {
                GameObject cam = Camera.main.gameObject;
                _main = cam.GetComponent<CameraEffect>();
                if (_main == null)
                {
                    _main = cam.AddComponent<CameraEffect>();
                }
            }
            return _main;
        }
    }

    public void DropWater(float x, float y, float time)
    {
        dropCenter = new Vector2(x, y);
        dropTime = time;
    }

    void Update()
    {
        if (dropTime > 0)
        {
            dropTime -= Time.deltaTime;
        }
    }
}
