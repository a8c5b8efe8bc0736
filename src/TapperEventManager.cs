/*
 * Sends analytics events by name through a static Java method, keeping each event from firing more
 * often than its mark type allows. The public Tapper methods turn counters read from InitScript
 * into cumulative threshold checks and pass event names to SendEvent. SendEvent looks up the token
 * and mark type in the table, asks CheckNeedToSend, writes the mark with SetSendMark and then
 * calls TrackEvent. Send marks persist in PlayerPrefs, keyed by the prefix, the token and, for
 * daily types, today's short date string. Start must run before any event is sent, because it
 * creates the Java class handle that TrackEvent uses.
 */
using System;
using UnityEngine;

public class TapperEventManager : Manager
{
    /// <summary>
    /// Handle to the Java class whose static trackEvent receives tokens; it is null until Start
    /// runs.
    /// </summary>
    AndroidJavaClass AdjustTapper;
    private SDKManager m_SDKMgr;
    /// <summary>
    /// Prefix shared by every PlayerPrefs send mark, so CheckNeedToSend and SetSendMark build
    /// exactly the same keys.
    /// </summary>
    private readonly string KEY = "/!TAPPEREVENTMANGER~/";

    /// <summary>
    /// Maps the event names used by the Tapper methods to the token that is sent and its mark type.
    /// Single fires once until its PlayerPrefs mark is cleared, SingleAndReset and RepeatAndReset
    /// fire once per calendar day, and Repeat fires on every call. A name missing from this table
    /// makes SendEvent log a warning and send nothing.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, TapperEventDataBase> eventlist = new System.Collections.Generic.Dictionary<string, TapperEventDataBase>()
    {
        {"user_main",new TapperEventDataBase(MarkType.Single,"me1sc7") },
        //游戏入口
        {"user_game",new TapperEventDataBase(MarkType.Single,"e4a1go") },
        //关卡游玩总次数
        {"video_user",new TapperEventDataBase(MarkType.SingleAndReset,"4ej2wq") },
        {"video_times",new TapperEventDataBase(MarkType.Repeat,"bz82lj") },

        { "time_3min",new TapperEventDataBase(MarkType.RepeatAndReset,"makhhy")},
        { "time_5min",new TapperEventDataBase(MarkType.RepeatAndReset,"cxwqe1")},
        { "time_15min",new TapperEventDataBase(MarkType.RepeatAndReset,"k6kqyv")},
        { "time_30min",new TapperEventDataBase(MarkType.RepeatAndReset,"37sf82")},

        //连续登录3、5、7天的用户
        { "daily login_3",new TapperEventDataBase(MarkType.Repeat,"6nqq2w")},
        { "daily login_5",new TapperEventDataBase(MarkType.Repeat,"qrwyve")},
        { "daily login_7",new TapperEventDataBase(MarkType.Repeat,"270ztf")},
        //通关1、5、10，50、100、150、200关的用户
        { "pass lv_1",new TapperEventDataBase(MarkType.Single,"lanzsm")},
        { "pass lv_5",new TapperEventDataBase(MarkType.Single,"u890hn")},
        { "pass lv_10",new TapperEventDataBase(MarkType.Single,"h98gey")},
        { "pass lv_50",new TapperEventDataBase(MarkType.Single,"5av43u")},
        { "pass lv_100",new TapperEventDataBase(MarkType.Single,"ewjlw4")},
        { "pass lv_150",new TapperEventDataBase(MarkType.Single,"53ug6j")},
        { "pass lv_200",new TapperEventDataBase(MarkType.Single,"2gykzq")},
        //商店关卡模式入口1、5、10、15次
        { "open shop_1",new TapperEventDataBase(MarkType.Single,"6a8ib3")},
        { "open shop_5",new TapperEventDataBase(MarkType.Single,"mvfh4e")},
        { "open shop_10",new TapperEventDataBase(MarkType.Single,"z22ol6")},
        { "open shop_15",new TapperEventDataBase(MarkType.Single,"8zw9m7")},
        //商店点击购买100coins金币次数
        { "gold_100 times",new TapperEventDataBase(MarkType.Repeat,"vzuwqw")},
        { "gold_100 user",new TapperEventDataBase(MarkType.SingleAndReset,"svx3sx")},
        //商店点击购买525coins金币次数
        { "gold_525 times",new TapperEventDataBase(MarkType.Repeat,"t24gcc")},
        { "gold_525 user",new TapperEventDataBase(MarkType.SingleAndReset,"tuko7u")},
        //商店点击购买1100coins金币次数
        { "gold_1100 times",new TapperEventDataBase(MarkType.Repeat,"jo8ku0")},
        { "gold_1100 user",new TapperEventDataBase(MarkType.SingleAndReset,"us02ac")},
        //商店点击购买5200coins金币次数
        { "gold_5200 times",new TapperEventDataBase(MarkType.Repeat,"s1f9mj")},
        { "gold_5200 user",new TapperEventDataBase(MarkType.SingleAndReset,"nqs2os")},
        //商店点击购买9800coins金币次数
        { "gold_9800 times",new TapperEventDataBase(MarkType.Repeat,"mumgj3")},
        { "gold_9800 user",new TapperEventDataBase(MarkType.SingleAndReset,"bt9ea5")},
        //关卡3道具免费获得总次数
        { "free coins user",new TapperEventDataBase(MarkType.Repeat,"p9qunq")},
        //关卡3购买1、3、6、12枚道具总次数
        { "buy prop coins_1",new TapperEventDataBase(MarkType.Single,"s9mw5w")},
        { "buy prop coins_3",new TapperEventDataBase(MarkType.Single,"fbfvlu")},
        { "buy prop coins_6",new TapperEventDataBase(MarkType.Single,"83pwya")},
        { "buy prop coins_12",new TapperEventDataBase(MarkType.Single,"o4mter")},
        //用户购买1次、2次、3次、4次、5次及以上
        { "pay 1_user",new TapperEventDataBase(MarkType.Single,"bpdxgu")},
        { "pay 2_user",new TapperEventDataBase(MarkType.Single,"sg8gn6")},
        { "pay 3_user",new TapperEventDataBase(MarkType.Single,"6nkgx6")},
        { "pay 4_user",new TapperEventDataBase(MarkType.Single,"fhlc41")},
        { "pay 5_user",new TapperEventDataBase(MarkType.Single,"8353rl")},
        //玩家打开商品物品的时间为3秒、10秒、17秒
        { "watch time_3s",new TapperEventDataBase(MarkType.SingleAndReset,"8q34q1")},
        { "watch time_10s",new TapperEventDataBase(MarkType.SingleAndReset,"nqp7za")},
        { "watch time_17s",new TapperEventDataBase(MarkType.SingleAndReset,"7t5b61")},
        //付费玩家过关20、40、60、80、100关
        { "pay user lv20",new TapperEventDataBase(MarkType.Single,"2maonk") },
        { "pay user lv40",new TapperEventDataBase(MarkType.Single,"53wdrr") },
        { "pay user lv60",new TapperEventDataBase(MarkType.Single,"bmof5f") },
        { "pay user lv80",new TapperEventDataBase(MarkType.Single,"f3mkpc") },
        { "pay user lv100",new TapperEventDataBase(MarkType.Single,"rjou1t") },
        //拥有300金币的玩家过关，25、50、75、100、150关
        { "gold300_lv25",new TapperEventDataBase(MarkType.Single,"6ziz0r") },
        { "gold300_lv50",new TapperEventDataBase(MarkType.Single,"rzvvbe") },
        { "gold300_lv75",new TapperEventDataBase(MarkType.Single,"7mtxfy") },
        { "gold300_lv100",new TapperEventDataBase(MarkType.Single,"nsebli") },
        { "gold300_lv150",new TapperEventDataBase(MarkType.Single,"ul0m76") },
    };

    void Start()
    {
        m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
        AdjustTapper = new AndroidJavaClass("com.unity3d.android.AdjustTapper");
    }

    /// <summary>
    /// Calls the Java static trackEvent with the token directly. It bypasses both the table and the
    /// send marks, so every call goes out.
    /// </summary>
    public void TrackEvent(string eventID)
    {
        AdjustTapper.CallStatic("trackEvent", eventID);
    }

    /// <summary>
    /// Only VideoTimes is dispatched; any other TapperEventType value falls through the switch and
    /// sends nothing.
    /// </summary>
    public void Tapper(TapperEventType eventType)
    {
        switch (eventType)
        {
            case TapperEventType.VideoTimes:
                TapperVideoTimes(); break;
        }
    }

    /// <summary>
    /// Looks up by event name, not by token. The mark is written before the event is tracked, so a
    /// second call within the mark's lifetime is suppressed.
    /// </summary>
    public void SendEvent(string eventID)
    {
        TapperEventDataBase eventData = null;
        if (eventlist.TryGetValue(eventID, out eventData))
        {
            if (CheckNeedToSend(eventData.eventID, eventData.markType))
            {
                SetSendMark(eventData.eventID, eventData.markType);
                Debug.Log("打点ID:" + eventData.eventID);
                TrackEvent(eventData.eventID);
            }
        }
        else
        {
            Debug.LogWarning(string.Format("event id {0} not found.", eventID));
        }
    }

    /// <summary>
    /// Returns true when the token may be sent now. A Single token is checked under
    /// "[prefix][token]" and a daily type under "[prefix][token][date]", so the daily answer resets
    /// when the date string changes. An unset key reads as 0, which means not yet sent. Unknown
    /// mark types fall through to true.
    /// </summary>
    public bool CheckNeedToSend(string eventID, MarkType type)
    {
        if (type == MarkType.Repeat)
        {
            return true;
        }
        else if (type == MarkType.RepeatAndReset || type == MarkType.SingleAndReset)
        {
            // The date part comes from DateTime.Now.ToShortDateString(), which uses the current
            // culture's short date format.
            return PlayerPrefs.GetInt(string.Format("[{0}][{1}][{2}]", KEY, eventID, DateTime.Now.ToShortDateString()), 0) == 0;
        }
        else if (type == MarkType.Single)
        {
            return PlayerPrefs.GetInt(string.Format("[{0}][{1}]", KEY, eventID), 0) == 0;
        }
        return true;
    }
    /// <summary>
    /// Writes 1 under the same key that CheckNeedToSend reads. Repeat tokens are never marked, so
    /// they always pass the check.
    /// </summary>
    private void SetSendMark(string eventID, MarkType type)
    {
        if (type == MarkType.Repeat)
        {
            return;
        }
        else if (type == MarkType.RepeatAndReset || type == MarkType.SingleAndReset)
        {
            PlayerPrefs.SetInt(string.Format("[{0}][{1}][{2}]", KEY, eventID, DateTime.Now.ToShortDateString()), 1);
        }
        else if (type == MarkType.Single)
        {
            PlayerPrefs.SetInt(string.Format("[{0}][{1}]", KEY, eventID), 1);
        }
    }

    /// <summary>
    /// 视频播放打点
    /// </summary>
    public void TapperVideoTimes()
    {
        // video_user is tried only when InitScript's count for DateTime.Now is exactly 1.
        // video_times is Repeat and goes out on every call.
        if (InitScript.GetFreeCoinsVideoTimesSomeday(DateTime.Now) == 1)
        {
            this.SendEvent("video_user");
        }
        this.SendEvent("video_times");
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    /// <param name="level"></param>
    public void TapperStartLevel(int level)
    {
        // Only level 1 triggers user_game, and because it is Single it is sent at most once.
        if (level == 1)
        {
            this.SendEvent("user_game");
        }
    }

    /// <summary>
    /// 完成关卡
    /// </summary>
    /// <param name="level"></param>
    public void TapperFinishLevel(int level)
    {
        // Thresholds are cumulative and checked in ascending order. Each one is Single, so only
        // newly reached thresholds go out. For level 60, pass lv_1, lv_5, lv_10 and lv_50 are
        // checked, and any of them not marked before are sent.
        if (level >= 1)
            this.SendEvent("pass lv_1");
        if (level >= 5)
            this.SendEvent("pass lv_5");
        if (level >= 10)
            this.SendEvent("pass lv_10");
        if (level >= 50)
            this.SendEvent("pass lv_50");
        if (level >= 100)
            this.SendEvent("pass lv_100");
        if (level >= 150)
            this.SendEvent("pass lv_150");
        if (level >= 200)
            this.SendEvent("pass lv_200");

        // The coin check uses the balance at call time. For level 100 with 350 coins,
        // gold300_lv25, lv50, lv75 and lv100 are checked; with 299 coins none of them are.
        if (InitScript.GetCoinsCount() >= 300)
        {
            if (level >= 25)
                SendEvent("gold300_lv25");
            if (level >= 50)
                SendEvent("gold300_lv50");
            if (level >= 75)
                SendEvent("gold300_lv75");
            if (level >= 100)
                SendEvent("gold300_lv100");
            if (level >= 150)
                SendEvent("gold300_lv150");
        }
    }

    //付费玩家过关20、40、60、80、100关
    public void PayUserFinishLevel()
    {
        // Reads the level from InitScript rather than from a parameter, and fires only when at
        // least one payment is recorded.
        int newLevel = InitScript.GetCurrentLevel();
        if (InitScript.GetTotalPayTimes() > 0)
        {
            if (newLevel >= 20)
                this.SendEvent("pay user lv20");
            if (newLevel >= 40)
                this.SendEvent("pay user lv40");
            if (newLevel >= 60)
                this.SendEvent("pay user lv60");
            if (newLevel >= 80)
                this.SendEvent("pay user lv80");
            if (newLevel >= 100)
                this.SendEvent("pay user lv100");
        }
    }

    /// <summary>
    /// 进入页面
    /// </summary>
    /// <param name="page"></param>
    public void TapperEnterPage(string page)
    {
        // Page names other than "home" and "shop" send nothing.
        if (page == "home")
        {
            this.SendEvent("user_main");
        }
        else if (page == "shop")
        {
            // The total comes from InitScript at call time. For 7 opens, open shop_1 and open
            // shop_5 are checked, and each is sent at most once.
            int totalCount = InitScript.GetTotalPageOpenTimes("shop");
            if (totalCount >= 1)
                this.SendEvent("open shop_1");
            if (totalCount >= 5)
                this.SendEvent("open shop_5");
            if (totalCount >= 10)
                this.SendEvent("open shop_10");
            if (totalCount >= 15)
                this.SendEvent("open shop_15");
        }
    }

    /// <summary>
    /// 连续登录
    /// </summary>
    public void ContinuousLoginTapper()
    {
        // These tokens are Repeat, so every call resends all reached thresholds. With 6
        // consecutive days, daily login_3 and daily login_5 both go out each time.
        int continuityLogin = InitScript.GetContinuousLoginDays();
        if (continuityLogin >= 3)
            this.SendEvent("daily login_3");
        if (continuityLogin >= 5)
            this.SendEvent("daily login_5");
        if (continuityLogin >= 7)
            this.SendEvent("daily login_7");
    }

    /// <summary>
    /// 购买次数
    /// </summary>
    public void PurchaseTimesTapper()
    {
        //总购买次数
        int purchaseTimes = InitScript.GetTotalPayTimes();
        // Each threshold is Single. With 3 purchases, pay 1_user through pay 3_user are checked,
        // and each is sent once at most.
        if (purchaseTimes >= 1)
            this.SendEvent("pay 1_user");
        if (purchaseTimes >= 2)
            this.SendEvent("pay 2_user");
        if (purchaseTimes >= 3)
            this.SendEvent("pay 3_user");
        if (purchaseTimes >= 4)
            this.SendEvent("pay 4_user");
        if (purchaseTimes >= 5)
            this.SendEvent("pay 5_user");
    }

    /// <summary>
    /// 获得金币数
    /// </summary>
    /// <param name="skuid"></param>
    public void PurchaseGoldTapper(string skuid)
    {
        //某个商品的购买次数
        int itemTimes = InitScript.GetPurchaseItemTimes(skuid);
        // Each listed SKU sends its times event (Repeat, every call) and its user event
        // (SingleAndReset, once per day). Any other SKU sends nothing.
        switch (skuid)
        {
            case "g7_cpar1712005.coins.0099":
                this.SendEvent("gold_100 times");
                this.SendEvent("gold_100 user");
                break;
            case "g7_cpar1712005.coins.0499":
                this.SendEvent("gold_525 times");
                this.SendEvent("gold_525 user");
                break;
            case "g7_cpar1712005.coins.0999":
                this.SendEvent("gold_1100 times");
                this.SendEvent("gold_1100 user");
                break;
            case "g7_cpar1712005.coins.3999":
                this.SendEvent("gold_5200 times");
                this.SendEvent("gold_5200 user");
                break;
            case "g7_cpar1712005.coins.6999":
                this.SendEvent("gold_9800 times");
                this.SendEvent("gold_9800 user");
                break;
        }
    }


    public void FreeCoinClickTimes()
    {
        // Repeat type, so every call is sent.
        this.SendEvent("free coins user");
    }

    public void BuyPropTimes()
    {
        // Single thresholds 1, 3, 6 and 12 are compared against InitScript's total. With 7 buys,
        // the first three thresholds are eligible.
        int buyPropTimes = InitScript.GetBuyPropTimes();
        if (buyPropTimes >= 1)
            this.SendEvent("buy prop coins_1");
        if (buyPropTimes >= 3)
            this.SendEvent("buy prop coins_3");
        if (buyPropTimes >= 6)
            this.SendEvent("buy prop coins_6");
        if (buyPropTimes >= 12)
            this.SendEvent("buy prop coins_12");
    }

    /// <summary>
    /// 游玩时长
    /// </summary>
    /// <param name="min"></param>
    public void GamePlayTimes(int min)
    {
        // RepeatAndReset is handled like SingleAndReset, so each reached threshold goes out once
        // per day. With min = 20, time_3min, time_5min and time_15min are sent on the first such
        // call that day and on no later call that day.
        if (min >= 3)
            this.SendEvent("time_3min");
        if (min >= 5)
            this.SendEvent("time_5min");
        if (min >= 15)
            this.SendEvent("time_15min");
        if (min >= 30)
            this.SendEvent("time_30min");
    }

    /// <summary>
    /// 打开商店时间
    /// </summary>
    /// <param name="seconds"></param>
    public void OpenShopPageTimes(int seconds)
    {
        // SingleAndReset, so each threshold is sent once per day. A value of 12 seconds makes
        // watch time_3s and watch time_10s eligible.
        if (seconds >= 3)
            this.SendEvent("watch time_3s");
        if (seconds >= 10)
            this.SendEvent("watch time_10s");
        if (seconds >= 17)
            this.SendEvent("watch time_17s");
    }
}
