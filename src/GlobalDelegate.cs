/*
 * Holds global static hooks for item events, button clicks, page show and hide, home-button
 * selection and screen changes, so any code can subscribe or raise them. The plain delegate fields
 * start null, while the two properties build their values on first read.
 */
using FruitGarden;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;


public class ScreenChangeEvent : UnityEngine.Events.UnityEvent<int, int>
{
}

public class GlobalDelegate
{
    public delegate void ItemInterCrash(Item item);

    public delegate void ItemExterCrash(Item item);

    public delegate void ButtonClick();

    public delegate void PageShow(TTUIPage page);

    public delegate void PageHide(TTUIPage page);

    public delegate void HomeButtonSelect(Button button, int index);

    static ScreenChangeEvent m_ScreenChangeEvent;

    public static ItemInterCrash OnItemInterCrash;

    public static ItemExterCrash OnItemExterCrash;

    public static ButtonClick OnButtonClick;

    public static PageShow OnPageShow;
    public static PageHide OnPageHide;

    static HomeButtonSelect m_OnHomeButtonSelect;
    /// <summary>
    /// Reading this never gives null, because an unset or null handler is replaced by the empty
    /// OnHomeButtonSelecta, so invoking it unchecked does nothing.
    /// </summary>
    public static HomeButtonSelect OnHomeButtonSelect
    {
        get
        {
            if (m_OnHomeButtonSelect == null)
            {
                m_OnHomeButtonSelect = OnHomeButtonSelecta;
            }
            return m_OnHomeButtonSelect;
        }
        set
        {
            m_OnHomeButtonSelect = value;
        }
    }

    public static void OnHomeButtonSelecta(Button button, int index)
    {

    }

    /// <summary>
    /// Has no setter, so all callers share the one event created on first access and can only add
    /// or remove listeners.
    /// </summary>
    public static ScreenChangeEvent ScreenChangeEvent
    {
        get
        {
            if (m_ScreenChangeEvent == null)
            {
                m_ScreenChangeEvent = new ScreenChangeEvent();
            }
            return m_ScreenChangeEvent;
        }
    }
}
