/*
 * Drives a Button's visuals through Animator triggers instead of its built-in transition. Start
 * fills in any unassigned Animator or Button from the same GameObject and switches the Button's
 * transition to None. Pointer down then fires the pressed trigger and pointer up fires the clicked
 * trigger, and each trigger name must match an Animator parameter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Button))]
public class ButtonTransition : MonoBehaviour ,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler
{
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private Button m_Button;
    private bool m_IsClicking = false;
    [SerializeField]
    private string m_Normal = "Normal";
    [SerializeField]
    private string m_Pressed = "Pressed";
    [SerializeField]
    private string m_Clicked = "Clicked";

    void Start()
    {
        if (m_Animator == null)
        {
            m_Animator = this.GetComponent<Animator>();
        }
        if (m_Button == null)
        {
            m_Button = GetComponent<Button>();
        }
        m_IsClicking = false;
        // Without this, the Button's own tint or sprite swap would run alongside the animator
        // states.
        m_Button.transition = Button.Transition.None;
    }

    void Update()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger(m_Pressed);
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger(m_Clicked);
        }
    }
}
