/*
 * Keeps one globally reachable instance that, on Awake, copies the sprite from each configured
 * object's SpriteRenderer into an array, then serves those sprites by index along with their
 * count.
 */
using UnityEngine;

public class HeadImage : MonoBehaviour
{
    [SerializeField]
    private GameObject[] headImageObjs;
    private Sprite[] headImageSprites;
    static public HeadImage main { get; private set; }
    public void Awake()
    {
        main = this;      
        if (headImageObjs != null)
        {
            headImageSprites = new Sprite[headImageObjs.Length];
            for (int i = 0; i < headImageObjs.Length; i++)
            {
                // Each object must carry a SpriteRenderer, and its sprite is read only here, so
                // later changes on the renderer are not seen.
                headImageSprites[i] = headImageObjs[i].GetComponent<SpriteRenderer>().sprite;
            }
        }
    }

public int HeadImageCount
{
    get
    {
        if (headImageSprites == null)
        {
            return 0;
        }
        return headImageSprites.Length;
    }
}
public Sprite GetSpriteByIndex(int index)
{
    if (headImageObjs == null)
    {
        return null;
    }
    if (index < 0 || index >= headImageObjs.Length)
    {
        return null;
    }
    return headImageSprites[index];
}
}
