// Stand-in for UnityEngine.UI (Selectable, Button, Graphic, Text, Image, ScrollRect, GridLayoutGroup) and UnityEngine.CanvasGroup:
// the components keep their values; Button invokes onClick on a pointer click.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// The event data is ignored here, while Unity's Button responds only to the left mouse
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public Sprite sprite;
        public FillMethod fillMethod = FillMethod.Radial360;
        public float fillAmount = 1f;
        [SerializeField]
        private Sprite m_OverrideSprite;

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        // Placeholder sprites carry no pixel size, so the rect keeps its size
        public void SetNativeSize()
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition = 1f;

        /// <summary>
        /// Setting this only stores the two values in this stub; Unity's ScrollRect also moves the
        /// content to match.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Corner { UpperLeft }
        public enum Axis { Horizontal }
        public enum Constraint { Flexible, FixedColumnCount }

        public Vector2 cellSize = new Vector2(100, 100);
        public Corner startCorner;
        public Axis startAxis;
        public TextAnchor childAlignment;
        public Constraint constraint;
        public int constraintCount = 2;
    }
}
