/*
 * Shows one of the BGArray sprites, chosen by index, on this object's SpriteRenderer.
 */
using UnityEngine;

public class GameBG : MonoBehaviour
{
    public Sprite[] BGArray;

    /// <summary>
    /// 背景图
    /// </summary>
    SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// 设置背景图片
    /// </summary>
    public void SetBG(int index)
    {
        // Fetches the renderer itself if called before Awake; a null array or out-of-range index
        // leaves the sprite unchanged.
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (BGArray == null)
        {
            return;
        }
        if (index >= 0 && index < BGArray.Length)
        {
            spriteRenderer.sprite = BGArray[index];
        }
    }
}
