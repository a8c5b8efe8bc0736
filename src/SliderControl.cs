/*
 * Moves a ScrollRect's content to show a chosen page or item. Awake caches the sibling
 * LoopScrollView and ScrollRect with its content and viewport, and wires each configured button to
 * tween to the page with the same index. ScrollToIndex lines content up with a child page, tweened
 * or instant, and reports the choice through GlobalDelegate.OnHomeButtonSelect. Init can replace
 * the cached references and snapshots the content's children. CenterOnItem places content either
 * by LoopScrollView's item position or by tweening normalizedPosition until a target's centre
 * meets the viewport's centre.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// 滑动条控制类
/// </summary>
public class SliderControl : MonoBehaviour {

    /// <summary>
    /// 滑片内容
    /// </summary>
    private RectTransform contentTransform;



    /// <summary>
    /// 滑片遮罩
    /// </summary>
    private RectTransform viewPointTransform;

    private ScrollRect scrollRect;

    private RectTransform[] childs;

    private LoopScrollView loopScroll;

    [SerializeField]
    private float speed=0.5f;

    [SerializeField]
    private int defaultIndex = 0;

    [SerializeField]
    private Button[] buttons = new Button[0];

    public RectTransform ContentTransform
    {
        get
        {
            return contentTransform;
        }

        set
        {
            contentTransform = value;
        }
    }

    public RectTransform ViewPointTransform
    {
        get
        {
            return viewPointTransform;
        }

        set
        {
            viewPointTransform = value;
        }
    }

    public ScrollRect ScrollRect
    {
        get
        {
            return scrollRect;
        }

        set
        {
            scrollRect = value;
        }
    }

    public RectTransform[] Childs
    {
        get
        {
            return childs;
        }
    }

    private void Awake()
    {
        loopScroll = GetComponent<LoopScrollView>();
        scrollRect = GetComponent<ScrollRect>();
        contentTransform = scrollRect.content;
        viewPointTransform = scrollRect.viewport;
        for (int i = 0; i < buttons.Length; i++)
        {
            // A per-iteration copy is captured because the for variable i is shared across
            // iterations; capturing i would leave every button with its final value.
            int index = i;
            buttons[i].onClick.AddListener(() => ScrollToIndex(index, true));
        }
    }

    public void ScrollToDefaultIndex()
    {
        ScrollToIndex(defaultIndex, false);
    }

    public void ScrollToIndex(int index, bool tween)
    {
        RectTransform page = contentTransform.GetChild(index) as RectTransform;
        // Negating the page's x shifts content so that page sits at the origin; e.g. a page at
        // x=1080 puts content at x=-1080, while y is kept.
        Vector2 goal = new Vector2(-page.anchoredPosition.x, contentTransform.anchoredPosition.y);
        if (tween)
        {
            contentTransform.DOAnchorPos(goal, speed);
        }
        else
        {
            contentTransform.anchoredPosition = goal;
        }
        // Indices beyond the button array are still reported, paired with a null button.
        GlobalDelegate.OnHomeButtonSelect(index < buttons.Length ? buttons[index] : null, index);
    }

    public void Init(RectTransform content, RectTransform viewport, ScrollRect scrollrect)
    {
        // Children are copied once here, so later changes under content are not reflected in
        // Childs.
        childs = new RectTransform[content.childCount];
        for (int i = 0; i < content.childCount; i++)
        {
            childs[i] = content.GetChild(i) as RectTransform;
        }
        this.scrollRect = scrollrect;
        this.contentTransform = content;
        this.viewPointTransform = viewport;
    }

    public void CenterOnItem(int index)
    {
        Vector2 pos = contentTransform.anchoredPosition;
        // Only y changes, set to the negated y that LoopScrollView reports for the item.
        contentTransform.anchoredPosition = new Vector2(pos.x, -loopScroll.getPosByIndex(index).y);
    }

    public void CenterOnItem(RectTransform target)
    {
        Vector3 selectCenter = GetWorldPointInWidget(this.scrollRect.GetComponent<RectTransform>(), GetWidgetWorldPoint(target));
        Vector3 viewSelectCenter = GetWorldPointInWidget(this.scrollRect.GetComponent<RectTransform>(), GetWidgetWorldPoint(viewPointTransform));
        // Both centres are in the ScrollRect's local space, so their difference is how far content
        // must travel to bring the target to the viewport centre.
        Vector3 goalPos = viewSelectCenter - selectCenter;
        goalPos.z = 0;
        // Dividing by the scrollable range converts that distance to normalized units; e.g.
        // content 2000 wide, viewport 1000 and a gap of 250 give 0.25 on x.
        Vector2 offset = new Vector2(goalPos.x / (contentTransform.rect.width - viewPointTransform.rect.width), goalPos.y / (contentTransform.rect.height - viewPointTransform.rect.height));
        offset = scrollRect.normalizedPosition - offset;
        // Clamping keeps the goal inside 0–1, so the tween stops at the scroll limits instead of
        // overshooting.
        offset.x = Mathf.Clamp01(offset.x);
        offset.y = Mathf.Clamp01(offset.y);
        DG.Tweening.DOTween.To(()=> this.scrollRect.normalizedPosition, x=> this.scrollRect.normalizedPosition = x, offset,speed);
    }


    private Vector3 GetWidgetWorldPoint(RectTransform target)
    {
        // Shifts from the pivot to the rect's centre; a pivot of (0,1) on a 200x100 rect adds
        // (100,-50).
        var pivotOffset = new Vector3((0.5f - target.pivot.x) * target.rect.size.x,
                                      (0.5f - target.pivot.y) * target.rect.size.y,
                                      0f);
        var localPosition = target.localPosition + pivotOffset;
        // localPosition is relative to the parent, so the parent's transform converts it to world
        // space.
        return target.parent.TransformPoint(localPosition);
    }

    private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }

    private void CenterToSelected(GameObject selected)
    {
        RectTransform selectedTrans = selected.GetComponent<RectTransform>();
        // The viewport rect's local centre is added directly to its world position to estimate the
        // mask centre.
        Vector3 maskCenterPos = viewPointTransform.position + (Vector3)viewPointTransform.rect.center;
        Debug.Log("Mask Center Pos: " + maskCenterPos);
        Vector3 itemCenterPos = selectedTrans.position;
        Debug.Log("Item Center Pos: " + itemCenterPos);
        Vector3 offset = maskCenterPos - itemCenterPos;
        offset.z = 0;
        // Content moves by the world-space gap between the mask centre and the item's position,
        // tweened over 5 seconds.
        Vector3 goalPos = contentTransform.position + offset;
        DOTween.To(() => contentTransform.position, x => contentTransform.position = x, goalPos, 5);
    }

    private void Update()
    {
    }
}
