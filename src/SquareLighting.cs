/*
 * Flashes a sprite. The object hides itself on Start, and DoLighting shows it, fades its alpha to
 * 0.8 and then to 0 over 0.35 seconds each, and hides it again.
 */
using DG.Tweening;
using UnityEngine;

public class SquareLighting : MonoBehaviour
{
    private Color originalColor;
    private SpriteRenderer spriteRender;

    void Start()
    {
        spriteRender = GetComponent<SpriteRenderer>();
        originalColor = spriteRender.color;
        gameObject.SetActive(false);
    }

    public void DoLighting()
    {
        gameObject.SetActive(true);
        var seq = DOTween.Sequence();
        seq.Append(spriteRender.DOFade(0.8f, 0.35f));
        seq.Append(spriteRender.DOFade(0f, 0.35f));
        seq.AppendCallback(() => { gameObject.SetActive(false); });
        seq.Play();
    }
}
