/*
 * A minimal slider that shows a 0–1 value as the fill of an Image. Setting value clamps it, writes
 * it to the fill image and raises onValueChanged with the clamped number. Start copies the
 * configured fill method onto the fill image. While A or D is held, Update nudges the fill by 0.1
 * each frame, up for A and down for D, without touching the stored value or raising the event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SliderEvent : UnityEvent<float> { }
public class Slider: MonoBehaviour {
    //the goal showing area
    [SerializeField]
    protected Image m_Background;

    //the line showing area
    [SerializeField]
    protected Image m_FillArea;

    //the fill method
    [SerializeField]
    protected Image.FillMethod m_fillMethod;

    [SerializeField]
    protected float m_Value;

    [SerializeField]
    protected SliderEvent m_OnValueChanged = new SliderEvent();

    public float value
    {
        get { return m_Value; }
        set { Set(value); }
    }

    public SliderEvent onValueChanged
    {
        get { return m_OnValueChanged; }

    }

    // Use this for initialization
    void Start () {
        m_FillArea.fillMethod = m_fillMethod;
    }
	
	// Update is called once per frame
	void Update () {
        if (UnityEngine.Input.GetKey(KeyCode.A))
        {
            if (m_FillArea != null)
                m_FillArea.fillAmount += 0.1f;
        }
        else if (UnityEngine.Input.GetKey(KeyCode.D)){
            if (m_FillArea != null)
                m_FillArea.fillAmount -= 0.1f;
        }

    }

    void Set(float value)
    {
        // E.g. 1.4 is stored as 1 and -0.2 as 0; the event below fires on every set, even when the
        // value is unchanged.
        float newValue = Mathf.Clamp01(value);
        m_Value = newValue;
        m_FillArea.fillAmount = m_Value;
        m_OnValueChanged.Invoke(m_Value);
    }
}
