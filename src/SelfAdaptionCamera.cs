/*
 * Keeps the orthographic camera's size matched to the screen's aspect ratio, computing it in Awake
 * and again whenever the screen width or height changes.
 */
using UnityEngine;
[RequireComponent(typeof(Camera))]
public class SelfAdaptionCamera : MonoBehaviour
{
    private float x;//目前的宽高比
    private float baseX;//需求的宽高比
    //需求的size     
    [SerializeField]
    private float baseSize=4.3f;
    [SerializeField]
    private float minSize = 3.8f;
    [SerializeField]
    private Vector2 ReSolution=new Vector2(1080,1920);//需求分辨率
    private Camera camera;
    private int currentWidth;
    private int currentHeight;
    void Awake()
    {
        currentWidth = Screen.width;
        currentHeight = Screen.height;
        x = (float)currentWidth / (float)currentHeight;
        baseX = ReSolution.x / ReSolution.y;
        camera = GetComponent<Camera>();
        ReSize();
    }
    private void Update()
    {
        if (currentWidth != Screen.width || currentHeight != Screen.height)
        {
            currentWidth = Screen.width;
            currentHeight = Screen.height;
            ReSize();
        }
    }
    void ReSize()
    {
        currentWidth = Screen.width;
        currentHeight = Screen.height;
        x = (float)currentWidth / (float)currentHeight;
        // The size grows as the screen gets narrower than the reference. With a 1080x1920
        // reference (0.5625) and a 1080x2400 screen (0.45), 0.5625/0.45*4.3 gives 5.375. A
        // 1536x2048 screen gives 3.225, which is clamped up to minSize 3.8.
        float size = baseX / x * baseSize;//当前相对size大小
        size = Mathf.Clamp(size, minSize, 10);
        camera.orthographicSize = size;
    }
}
