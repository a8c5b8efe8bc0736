/*
 * Stretches a UI element's width to follow the screen's aspect ratio. On Start it records the
 * original size (sizeDelta for a RectTransform, otherwise localScale) and adjusts once for the
 * current screen. It then subscribes to GlobalDelegate.ScreenChangeEvent, so each later resize
 * recomputes from the recorded original rather than compounding earlier changes.
 */
using UnityEngine;

public class SelfAdaptionImage : MonoBehaviour
{
    private Vector2 originalScale;  // 存储对象的原始缩放值
    private RectTransform rectTransform;  // 存储 RectTransform 引用

    // Start方法
    void Start()
    {
        // 获取 RectTransform 组件
        rectTransform = transform as RectTransform;

        // 存储原始缩放值
        if (rectTransform != null)
        {
            originalScale = rectTransform.sizeDelta;
        }
        else
        {
            originalScale = transform.localScale;
        }

        // 调整对象宽度
        AdjustImage(Screen.width, Screen.height);

        // 监听屏幕尺寸变化事件
        GlobalDelegate.ScreenChangeEvent.AddListener(OnScreenChange);
    }

    // 当屏幕尺寸变化时调用的回调函数
    void OnScreenChange(int width, int height)
    {
        AdjustImage(width, height);
    }

    // 调整对象宽度的方法
    void AdjustImage(int width, int height)
    {
        // 计算物体的初始宽高比
        float initialRatio = 0.6f; // 假设UI初始化默认宽高比为 9/15

        // 根据当前屏幕尺寸和物体原始缩放值计算新的缩放值
        float currentRatio = (float)width / height; // 当前屏幕比例
        if (rectTransform != null)
        {
            Vector2 newScale = originalScale;
            // Only width scales, by currentRatio/0.6; e.g. a 1080x1920 screen gives 0.5625/0.6 =
            // 0.9375, so a width of 600 becomes 562.5 and height is untouched.
            newScale.x *= currentRatio / initialRatio;
            rectTransform.sizeDelta = newScale;
        }
        else
        {
            // z is forced to 1 because only x and y of the original scale were kept.
            Vector3 newScale = new Vector3(originalScale.x, originalScale.y, 1);
            newScale.x *= currentRatio / initialRatio;
            transform.localScale = newScale;
        } 
    }
}
