/*
 * Wires the button on this object to open the offer wall through SDKManager with the configured
 * page and task type, then calls FreeCoinClickTimes on TapperEventManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowOfferButtonEvent : MonoBehaviour {
    public int taskType = 0;
	public string page = "offer";
    // Use this for initialization
    void Start
    () {
        // This needs a Button component on the same GameObject.
        GetComponent<Button>().onClick.AddListener(ShowOffer);
    }

    /// <summary>
    /// 展示 offerwall
    /// </summary>
    public void ShowOffer()
    {
        ShowOffer(taskType, page);
    }

    /// <summary>
    /// 展示 offerwall
    /// </summary>
    public void ShowOffer(int taskType, string page)
    {
        // A failure here is logged and not rethrown, and FreeCoinClickTimes is skipped.
        try {
            // 打开 offer
            AppFacade.Instance.GetManager<SDKManager>("SDKManager").showOffer(page, taskType);
            AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").FreeCoinClickTimes();
        }catch(Exception e) {
            Debug.LogError(e);
        }
    }
}
