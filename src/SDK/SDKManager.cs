/*
 * Sends requests to the Android side through static Java methods and turns its JSON replies into
 * game actions. Each request is a numeric id plus its data serialized to JSON, and it is logged
 * first, with the SDK_TASK name when the id has one. Replies arrive in OnSDKMessage as SDKData.
 * The reply id picks the handler; ids that are not listed are only logged.
 */
using System;
using FruitGarden;
using Newtonsoft.Json;
using UnityEngine;

// the game's bridge to the phone's SDK (ads, billing, sign-in, leaderboards, analytics)
public class SDKManager : Manager
{
    /// <summary>
    /// Reply ids that OnSDKMessage handles.
    /// </summary>
    private const int VIDEO = 3;
    private const int VIDEO_COINS = 20;
    private const int LEADERBOARD = 401;
    private const int PLAYER_LEADERBOARD = 402;

    public AndroidJavaObject AndroidCall;

    void Awake()
    {
        AndroidCall = new AndroidJavaClass("com.unity3d.android.SDKManager");
    }

    public void CallSDK(int id)
    {
        CallSDK(new MsgInfo(id));
    }

    public void CallSDK(MsgInfo msg)
    {
        // Without data, the Java side receives an empty string rather than the JSON text null.
        string json = msg.Data == null ? string.Empty : JsonConvert.SerializeObject(msg.Data);
        // Example: id 41 logs as "SDK request 41 SUBMIT_SCORE" followed by the JSON; an id without
        // an SDK_TASK member logs only its number.
        string task = Enum.IsDefined(typeof(SDK_TASK), msg.ID) ? " " + (SDK_TASK)msg.ID : string.Empty;
        Debug.Log(string.Format("SDK request {0}{1} {2}", msg.ID, task, json));
        AndroidCall.CallStatic("callSDK", msg.ID, json);
    }

    public void showOffer(string page, int taskType)
    {
        Debug.Log(string.Format("SDK request showOffer {0} {1}", taskType, page));
        AndroidCall.CallStatic("showOffer", taskType, page);
    }

    // replies from the SDK, as SDKData JSON
    public void OnSDKMessage(string json)
    {
        Debug.Log("SDK reply " + json);
        SDKData data = JsonConvert.DeserializeObject<SDKData>(json);
        switch (data.ID)
        {
            case VIDEO:
                // A reply that carries no page name falls back to the page kept in
                // ADState.CurrentVideoPage.
                OnVideoWatched(string.IsNullOrEmpty(data.stringValue) ? ADState.CurrentVideoPage : data.stringValue);
                break;
            case VIDEO_COINS:
                AppFacade.Instance.GetManager<IAPManager>("IAPManager").AddCoins(data.intValue);
                break;
            case LEADERBOARD:
                AppFacade.Instance.SendMessageCommand("LOAD_LEADERBOARD_HIGH_LEVELS", data.stringValue);
                break;
            case PLAYER_LEADERBOARD:
                AppFacade.Instance.SendMessageCommand("LOAD_PLAYER_LEADERBOARD_HIGH_LEVELS", data.stringValue);
                break;
        }
    }

    // the reward of a rewarded video, by the page that showed it (ADState.ShowVideo);
    // the free coins video of the main page is answered as VIDEO_COINS with the coins
    private void OnVideoWatched(string page)
    {
        // Pages other than gift and failed trigger nothing here.
        switch (page)
        {
            case "gift":
                AppFacade.Instance.SendMessageCommand("ON_WATCH_GIFT_VIDEO", null);
                break;
            case "failed":
                AppFacade.Instance.SendMessageCommand("VIDEO_RESP");
                break;
        }
    }
}
