/*
 * Drives the game's main tabbed screen: a top bar showing coins and stars, a home tab listing
 * BigLevel entries, a free-coins video panel with a daily cap and cooldown countdown, a rank tab
 * filled from SDK leaderboard replies, and a task tab loaded from a fixed table. Widgets are
 * looked up once in Awake, and Refresh redraws each area. SDK results and other pages reach it as
 * named messages through OnMessage. Tab switches come through the OnHomeButtonChanged handler,
 * which is attached only between Active and Hide. GamePage adds a fade-out helper for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using PribeZa;
using DG.Tweening;
using System.Collections.Generic;
using Newtonsoft.Json;
using FruitGarden;
using System.Collections;

/// <summary>
/// Awake registers this page with the Controller under every name in m_MessageList, so the SDK and
/// other pages drive it through OnMessage rather than by calling it directly.
/// </summary>
public class GameMainPage : GamePage {
    Button btn_connect;
    HeadImage headImage;
    Button btn_settings, btn_freecoins;
    Text tex_wathcVideoTimes, tex_watchVideoRewardCoins;
    Button btn_watchVideo;
    Transform btn_watchVideoTime;
    Text tex_watchVideoTime;
    Text coinsText, starsText;

    public bool hasLogin = false;


    /// <summary>
    /// Holds the leaderboard rows from the last LOAD_LEADERBOARD_HIGH_LEVELS message. It stays null
    /// until one arrives, and while it is null RefreshRank leaves the unconnected panel showing.
    /// </summary>
    List<RankItemData> m_DataList;
    private RefreshableScrollRect rankScrollView;
    private LoopScrollView rankLoopScrollView;
    private LoopScrollView taskLoopScrollView;
    SliderControl sliderControl;
    /// <summary>
    /// These are the two panels swapped on the rank page: UnConnectionTrans holds the connect
    /// button and loading marker, and ConnectionTrans is the rank scroll view itself, as set in
    /// InitRankPage.
    /// </summary>
    Transform UnConnectionTrans;    Transform ConnectionTrans;
    Transform rankLoading;
    BigLevel[] bigLevels;
    Transform playerRankItemTrans;
    RankItem playerRankItem;
    /// <summary>
    /// Holds the signed-in player's own row, parsed from LOAD_PLAYER_LEADERBOARD_HIGH_LEVELS and
    /// shown in the fixed item above the list.
    /// </summary>
    RankItemData playerRankData;

    /// <summary>
    /// This is the daily cap on free-coin videos; RefreshVideo disables the watch button once
    /// today's count reaches it, for example at 3/3.
    /// </summary>
    public const int MAX_WATCH_TIMES = 3;

    /// <summary>
    /// This fixed task table is handed to the task scroll view each time the task tab (index 4) is
    /// entered. Each entry gives an id, a TaskType and two numbers, and DestroyItem entries also
    /// give an item descriptor; TaskData defines what they mean.
    /// </summary>
    List<TaskData> tasklist = new List<TaskData> {
        new TaskData(10001, TaskType.PassLevel, 20,40),
        new TaskData(10002, TaskType.PassLevel, 40,60),
        new TaskData(10003, TaskType.PassLevel, 60,80),
        new TaskData(10004, TaskType.PassLevel, 80,100),
        new TaskData(10005, TaskType.PassLevel, 100,120),
        new TaskData(10006, TaskType.PassLevel, 120,140),
        new TaskData(10007, TaskType.PassLevel, 140,160),
        new TaskData(10008, TaskType.PassLevel, 160,180),
        new TaskData(10009, TaskType.PassLevel, 180,200),

        new TaskData(20001, TaskType.DestroyItem, 500,50,new BaseItemData(0,0,1)),
        new TaskData(20002, TaskType.DestroyItem, 1000,100,new BaseItemData(0,0,1)),
        new TaskData(20003, TaskType.DestroyItem, 2000,200,new BaseItemData(0,0,1)),
        new TaskData(20004, TaskType.DestroyItem, 10,25,new BaseItemData(8,0,1)),
        new TaskData(20005, TaskType.DestroyItem, 30,50,new BaseItemData(8,0,1)),
        new TaskData(20006, TaskType.DestroyItem, 60,75,new BaseItemData(8,0,1)),
        new TaskData(20007, TaskType.DestroyItem, 100,100,new BaseItemData(8,0,1)),
        new TaskData(20008, TaskType.PurchaseTime, 1,100),
        new TaskData(30001, TaskType.PurchaseTime, 3,300),
        new TaskData(30002, TaskType.PurchaseTime, 5,500),
        new TaskData(30003, TaskType.PurchaseTime, 10,1000)
    };

    Button btn_FBInvite;
    /// <summary>
    /// Records the last tab index seen by OnHomeButtonChanged. It starts at 0, so the first switch
    /// to any other index counts as a change.
    /// </summary>
    int currentPageIndex;

    public GameMainPage()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.None) {
    }

    /// <summary>
    /// Lists the message names this page listens for. A name added here without a matching case in
    /// OnMessage falls to the default branch and is ignored.
    /// </summary>
    List<string> m_MessageList = new List<string>()
    {
        "LOAD_LEADERBOARD_HIGH_LEVELS","LOAD_PLAYER_LEADERBOARD_HIGH_LEVELS",
        "COINS_CHANGE","REWARDS_STARS_CHAGED","LOGIN_GOOGLE_PLAY_FAILED","ON_BACK_PRESS",
        "SCROLL_TO_INDEX_PAGE"
    };

    /// <summary>
    /// Every widget is found by a fixed hierarchy path, so renaming or moving a child in the prefab
    /// makes Find return null and the following GetComponent throw. InitRankPage stores the rank
    /// transforms that RefreshRank and OnMessage dereference.
    /// </summary>
    public override void Awake(GameObject go) {
        base.Awake(go);
        Controller.Instance.RegisterViewCommand(this, m_MessageList.ToArray());
        btn_connect = transform.Find("MiddlePanel/Pages/Rank/UnConnection/Button-connect").GetComponent<Button>();
        btn_connect.onClick.AddListener(OnConnectionClick);
        btn_freecoins = transform.Find("TopBarPage/Frame/Button-coins").GetComponent<Button>();
        btn_settings = transform.Find("TopBarPage/Frame/Button-settings").GetComponent<Button>();
        btn_freecoins.onClick.AddListener(OnCoinsClick);
        btn_settings.onClick.AddListener(OnSettingsClick);

        btn_FBInvite = transform.Find("MiddlePanel/Pages/Rank/Button-FBInvite").GetComponent<Button>();
        btn_FBInvite.onClick.AddListener(OnFBInviteClick);

        btn_watchVideo = transform.Find("MiddlePanel/Pages/Video/Frame/Button-watch").GetComponent<Button>();
        btn_watchVideoTime = transform.Find("MiddlePanel/Pages/Video/Frame/Button-remain");
        tex_wathcVideoTimes = transform.Find("MiddlePanel/Pages/Video/Frame/remainTimes").GetComponent<Text>();
        tex_watchVideoRewardCoins = transform.Find("MiddlePanel/Pages/Video/Frame/content/Text").GetComponent<Text>();
        tex_watchVideoTime = btn_watchVideoTime.Find("Text").GetComponent<Text>();
        btn_watchVideo.onClick.AddListener(OnFreeCoinsVideoClick);

        sliderControl = transform.Find("MiddlePanel").GetComponent<SliderControl>();

        coinsText = transform.Find("TopBarPage/Frame/Button-coins/Text").GetComponent<Text>();
        starsText = transform.Find("TopBarPage/Frame/Button-stars/Text").GetComponent<Text>();
        headImage = gameObject.GetComponent<HeadImage>();
        InitHomePage();
        InitRankPage();
    }

    /// <summary>
    /// While the page is visible it subscribes to home tab selection, and Hide removes the same
    /// handler. Each Active must therefore be matched by a Hide, or the handler is added twice and
    /// runs twice per tap.
    /// </summary>
    public override void Active() {
        base.Active();
        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(7);
        sliderControl.ScrollToDefaultIndex();
        GlobalDelegate.OnHomeButtonSelect += OnHomeButtonChanged;
    }

    public override void Hide() {
        GlobalDelegate.OnHomeButtonSelect -= OnHomeButtonChanged;
        base.Hide();
        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(6);
    }

    /// <summary>
    /// Redraws top bar texts, level list, video panel, rank page and the invite button from current
    /// saved state.
    /// </summary>
    public override void Refresh() {
        base.Refresh();
        RefreshTexts();
        RefreshBigLevels();
        RefreshVideo();
        RefreshRank();
        RefreshFBObject();
    }

    private void RefreshFBObject() {
    }

    private void RefreshFBObject(bool isLogin) {
        btn_FBInvite.gameObject.SetActive(isLogin);
    }

    void OnFBInviteClick() {
    }


    #region HomePage
    void InitHomePage() {
        Transform page = transform.Find("MiddlePanel/Pages/Home");
        bigLevels = page.Find("Scroll View/Viewport/Content").GetComponentsInChildren<BigLevel>();
        RefreshBigLevels();
    }

    /// <summary>
    /// Picks one of three states for the video panel. If the cap is reached, or no ad is loaded
    /// outside the editor, the watch button is visible but disabled. Once the cooldown has passed
    /// the button is enabled; otherwise the timer button shows a countdown. In the editor the ad
    /// check is bypassed.
    /// </summary>
    void RefreshVideo() {
        // The displayed reward is a constant 20, the same value the editor path in
        // OnFreeCoinsVideoClick sends as intValue.
        tex_watchVideoRewardCoins.text = 20.ToString();
        int totalFreeCoinsVideoTimes = InitScript.GetFreeCoinsVideoTimesSomeday(System.DateTime.Now);
        tex_wathcVideoTimes.text = totalFreeCoinsVideoTimes + "/" + MAX_WATCH_TIMES;

        if (totalFreeCoinsVideoTimes >= MAX_WATCH_TIMES) {
            btn_watchVideoTime.gameObject.SetActive(false);
            btn_watchVideo.gameObject.SetActive(true);
            btn_watchVideo.interactable = false;
            return;
        }

        bool hasVideo = ADState.hasVideo("main");
        if (!hasVideo && !Application.isEditor) {
            btn_watchVideoTime.gameObject.SetActive(false);
            btn_watchVideo.gameObject.SetActive(true);
            btn_watchVideo.interactable = false;
            return;
        }

        // The stored value is compared against DateTime.Now.Ticks, so both sides are local-time
        // tick counts in 100 ns units.
        long next = InitScript.GetNextCanWatchFreeCoinsTimes();
        long now = System.DateTime.Now.Ticks;

        if (now >= next) {
            btn_watchVideo.gameObject.SetActive(true);
            btn_watchVideo.interactable = true;
            btn_watchVideoTime.gameObject.SetActive(false);
        } else {
            btn_watchVideoTime.gameObject.SetActive(true);
            btn_watchVideo.gameObject.SetActive(false);

            // For example, 14 min 30.7 s left is 8,707,000,000 ticks. TotalSeconds is then 870.7,
            // the cast truncates it to 870, and the first display is 14:30.
            System.TimeSpan ts = new System.TimeSpan(next - now);
            // Stopping coroutines on the text first keeps repeated refreshes from running several
            // countdowns at once. Because the coroutine is hosted on the text, it also stops if
            // that object is deactivated.
            tex_watchVideoTime.StopAllCoroutines();
            tex_watchVideoTime.StartCoroutine(nextWatchFreeCoinsVideoTimer((int)ts.TotalSeconds));
        }
    }

    /// <summary>
    /// Counts down once per real-time second, unaffected by Time.timeScale, from totalSeconds down
    /// to 0 inclusive; an input of 2 shows 00:02, 00:01 and then 00:00. It stops early if the page
    /// is deactivated. It then waits half a scaled second and calls RefreshVideo, which either
    /// enables the button or starts a new countdown.
    /// </summary>
    IEnumerator nextWatchFreeCoinsVideoTimer(int totalSeconds) {
        while (totalSeconds >= 0 && gameObject.activeSelf) {
            int min = totalSeconds / 60;
            int second = totalSeconds % 60;
            tex_watchVideoTime.text = string.Format("{0:D2}:{1:D2}", min, second);
            totalSeconds -= 1;
            yield return new WaitForSecondsRealtime(1.0f);
        }
        yield return new WaitForSeconds(0.5f);
        RefreshVideo();
    }

    /// <summary>
    /// Shows the ad, then at once counts the watch, sends a tracking event and sets the next
    /// allowed time 15 minutes ahead, without waiting for the ad to finish. No coins are added in
    /// this method.
    /// </summary>
    void OnFreeCoinsVideoClick() {
        int totalFreeCoinsVideoTimes = InitScript.GetFreeCoinsVideoTimesSomeday(System.DateTime.Now);
        bool hasVideo = ADState.hasVideo("main");
        if (hasVideo || Application.isEditor) {
            if (totalFreeCoinsVideoTimes <= MAX_WATCH_TIMES) {
                ADState.ShowVideo("main");
                if (Application.isEditor) {
                    // In the editor, this JSON is fed straight to SDKManager.OnSDKMessage where a
                    // device would get the SDK callback.
                    string sdkData = "{\"ID\":" + 20 + ",\"intValue\":" + 20 + ",\"stringValue\":\"video\"}";
                    AppFacade.Instance.GetManager<SDKManager>("SDKManager").OnSDKMessage(sdkData);
                }

                InitScript.AddTotalFreeCoinsVideoTimes(1);
                AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").TapperVideoTimes();
                System.DateTime datetime = System.DateTime.Now.AddMinutes(15d);
                InitScript.SetNextCanWatchFreeCoinsTimes(datetime);
                RefreshVideo();
                return;
            }
        }
        // Reached when no ad is available outside the editor, or the count check fails; the panel
        // is simply redrawn in its current state.
        RefreshVideo();
    }

    public void RefreshTexts() {
        RefreshRewardsStars();
        coinsText.text = InitScript.GetCoinsCount().ToString();
    }

    public void RefreshBigLevels() {
        // The guard covers Refresh being called before InitHomePage has collected the BigLevel
        // components.
        if (bigLevels == null) {
            return;
        }

        for (int i = 0; i < bigLevels.Length; i++) {
            bigLevels[i].Refresh();
        }
    }
    #endregion


    #region Rank
    /// <summary>
    /// The rank page starts unconnected, with the connect button shown and loading hidden. The task
    /// scroll view is also looked up here, from the Task page path.
    /// </summary>
    void InitRankPage() {
        Transform page = transform.Find("MiddlePanel/Pages/Rank");
        playerRankItemTrans = page.Find("PlayerRankItem");
        playerRankItem = playerRankItemTrans.GetComponent<RankItem>();
        rankScrollView = page.Find("Scroll View").GetComponent<RefreshableScrollRect>();
        rankLoopScrollView = page.Find("Scroll View").GetComponent<LoopScrollView>();
        taskLoopScrollView = transform.Find("MiddlePanel/Pages/Task/Scroll View").GetComponent<LoopScrollView>();
        UnConnectionTrans = page.Find("UnConnection");
        
        rankLoading = UnConnectionTrans.Find("loading");
        rankLoading.gameObject.SetActive(false);
        ConnectionTrans = rankScrollView.transform;
        UnConnectionTrans.gameObject.SetActive(true);
        ConnectionTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the connect button, shows the loading marker, then makes three SDK calls: a score
    /// submit, and requests with IDs 402 and 401, both tagged "high_level". The results come back
    /// later as leaderboard messages handled in OnMessage, and LOGIN_GOOGLE_PLAY_FAILED brings the
    /// button back.
    /// </summary>
    void OnConnectionClick() {
        if (Application.isEditor) {
            // In the editor, sample JSON for the list and for the player row is sent through the
            // same message path, so OnMessage and RefreshRank run just as they would on a device.
            string s = @"[{""rank"":1,""score"":""196"",""imageUrl"":""content:// com.google.android.gms.games.background/ images/ 6d5c071d/ 402"",""userName"":""SamplePlayer0001"", ""playerId"":""g1""},
{""rank"":2,""score"":""195"",""imageUrl"":""content:// com.google.android.gms.games.background/ images/ 6d5c071d/ 402"",""userName"":""SamplePlayer0001"", ""playerId"":""g2""},
{""rank"":3,""score"":""194"",""imageUrl"":""content:// com.google.android.gms.games.background/ images/ 6d5c071d/ 402"",""userName"":""SamplePlayer0001"", ""playerId"":""g3""},
{""rank"":4,""score"":""193"",""imageUrl"":""content:// com.google.android.gms.games.background/ images/ 6d5c071d/ 402"",""userName"":""SamplePlayer0001"", ""playerId"":""g4""},
{""rank"":5,""score"":""190"",""imageUrl"":""content:// com.google.android.gms.games.background/ images/ 6d5c071d/ 402"",""userName"":""SamplePlayer0001"", ""playerId"":""g5""}]";
            AppFacade.Instance.SendMessageCommand("LOAD_LEADERBOARD_HIGH_LEVELS", s);

            s = @"{""rank"":50,""score"":""200"",""imageUrl"":""content:// com.google.android.gms.games.background/ images/ 6d5c071d/ 402"",""userName"":""SamplePlayer0001"", ""playerId"":""g3""}";
            AppFacade.Instance.SendMessageCommand("LOAD_PLAYER_LEADERBOARD_HIGH_LEVELS", s);
        }
        btn_connect.gameObject.SetActive(false);
        rankLoading.gameObject.SetActive(true);

        SDKData scoreData = new SDKData();
        scoreData.ID = (int)SDK_TASK.SUBMIT_SCORE;
        // The submitted score is the current level minus one, so a player on level 12 submits 11.
        scoreData.intValue = InitScript.GetCurrentLevel() - 1;
        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(scoreData.ID, scoreData));

        SDKData playerData = new SDKData();
        playerData.ID = 402;
        playerData.stringValue = "high_level";
        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(playerData.ID, playerData));

        SDKData boardData = new SDKData();
        boardData.ID = 401;
        boardData.stringValue = "high_level";
        AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(boardData.ID, boardData));
    }
    #endregion

    void OnCoinsClick() {
        GlobalDelegate.OnButtonClick();

        // Index 1 is the page OnHomeButtonChanged treats as the shop.
        sliderControl.ScrollToIndex(1, false);
    }

    void OnSettingsClick() {
        TTUIPage.ShowPage<SettingsPage>();
    }

    /// <summary>
    /// Any exception from the static Java call through AndroidCall is caught and only its stack
    /// trace is logged.
    /// </summary>
    void ShowOffer(int taskType, string page) {
        try {
            AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic(
                "showOffer", taskType, page);
        } catch (System.Exception e) {
            Debug.LogError(e.StackTrace);
        }
    }

    public override void OnMessage(IMessage message) {
        switch (message.Name) {
            case "LOAD_PLAYER_LEADERBOARD_HIGH_LEVELS":
                string msg = message.Body as string;
                if (msg == null) {
                    Debug.LogWarning("jsonstring is null.");
                    break;
                }
                try {
                    // If parsing fails, the error is logged and playerRankData keeps its previous
                    // value, so the old row stays on screen.
                    playerRankData = JsonConvert.DeserializeObject<RankItemData>(msg);
                    RefreshRank();
                } catch (System.Exception e) {
                    Debug.LogError(e.StackTrace);
                }
                break;
            case "LOAD_LEADERBOARD_HIGH_LEVELS":
                string jsonstring = message.Body as string;
                if (jsonstring == null) {
                    Debug.LogWarning("jsonstring is null.");
                    break;
                }
                // Replaces the whole list on each message; RefreshRank then swaps in the connected
                // panel.
                m_DataList = JsonConvert.DeserializeObject<List<RankItemData>>(jsonstring);
                RefreshRank();
                break;
            case "COINS_CHANGE":
                RefreshTexts();
                break;
            case "REWARDS_STARS_CHAGED":
                RefreshRewardsStars();
                break;
            case "LOGIN_GOOGLE_PLAY_FAILED":
                // Returns the rank page to its initial unconnected state so the player can tap
                // connect again.
                ConnectionTrans.gameObject.SetActive(false);
                UnConnectionTrans.gameObject.SetActive(true);
                btn_connect.gameObject.SetActive(true);
                rankLoading.gameObject.SetActive(false);
                break;
            case "ON_BACK_PRESS":
                // The check keeps a back press from hiding this page and reopening the home page
                // when it is not showing.
                if (gameObject.activeSelf) {
                    OnBackClick();
                }
                break;
            case "SCROLL_TO_INDEX_PAGE":
                // The body must be a boxed int; any other type makes this cast throw.
                int index = (int)message.Body;
                sliderControl.ScrollToIndex(index, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The list and the player row are refreshed independently, so either one can appear before the
    /// other arrives. The player's head image index is saved per playerId. If the saved index is
    /// out of range, a new one is drawn with UnityEngine.Random.Range, whose int upper bound is
    /// exclusive, then saved: with 8 images and a stored -1 the result is 0 to 7.
    /// </summary>
    void RefreshRank() {
        if (m_DataList != null) {
            ConnectionTrans.gameObject.SetActive(true);
            UnConnectionTrans.gameObject.SetActive(false);
            rankLoopScrollView.Data(m_DataList);
        }
        if (playerRankData != null) {
            playerRankItem.SetData(playerRankData);
            playerRankItem.SetPlayerName("You");
            int index = InitScript.GetPlayerHeadImageIndex(playerRankData.playerId);
            if (index < 0 || index >= headImage.HeadImageCount) {
                index = Random.Range(0, headImage.HeadImageCount);
                InitScript.SetPlayerHeadImageIndex(playerRankData.playerId, index);
            }
            playerRankItem.SetImageSprite(headImage.GetSpriteByIndex(index));
        }
    }

    /// <summary>
    /// Hide runs first, which also detaches the tab handler, before the ShowHomePage message is
    /// sent.
    /// </summary>
    void OnBackClick() {
        Hide();
        GlobalDelegate.OnButtonClick();
        AppFacade.Instance.SendMessageCommand("ShowHomePage", true);
    }

    /// <summary>
    /// Sums stars for levels 0 through maxLevel inclusive, counting negative values as 0. The total
    /// is shown against maxLevel * 3, so maxLevel 10 gives a denominator of 30.
    /// </summary>
    public void RefreshRewardsStars() {
        int allStarsCount = 0;
        int maxLevel = InitScript.GetMaxLevel();
        int maxStars = maxLevel * 3;
        for (int i = 0; i <= maxLevel; i++) {
            int stars = InitScript.GetStarCount(i);
            if (stars < 0) {
                stars = 0;
            }
            allStarsCount += stars;
        }
        starsText.text = allStarsCount.ToString() + "/" + maxStars.ToString();
    }

    /// <summary>
    /// Each branch acts only when the tab actually changes: 3 is rank, 4 is tasks and 1 is the
    /// shop. Selecting the current tab again does nothing except reassign currentPageIndex.
    /// </summary>
    public void OnHomeButtonChanged(Button button, int index) {
        // 切换到排行榜页面的时候
        if (index == 3 && currentPageIndex != index) {
            Debug.Log("从其他页面切换到rank页面");
            // 如果当前不显示连接按钮 那么自动登陆一遍
            // 以防有时候前面登陆失败了 切换页面也不会重连
            if (!btn_connect.gameObject.activeSelf) {
                // These three calls repeat OnConnectionClick's request sequence, so any change to
                // that sequence needs making in both places.
                SDKData scoreData = new SDKData();
                scoreData.ID = (int)SDK_TASK.SUBMIT_SCORE;
                scoreData.intValue = InitScript.GetCurrentLevel() - 1;
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(scoreData.ID, scoreData));

                SDKData playerData = new SDKData();
                playerData.ID = 402;
                playerData.stringValue = "high_level";
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(playerData.ID, playerData));

                SDKData boardData = new SDKData();
                boardData.ID = 401;
                boardData.stringValue = "high_level";
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(boardData.ID, boardData));
            }
        } else if (index == 4 && currentPageIndex != index) {
            // The fixed task table is handed over again on every entry, so the view redraws from
            // it each time.
            taskLoopScrollView.Data(tasklist);
        } else if (index == 1 && currentPageIndex != index) {
            AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").TapperEnterPage("shop");
        }

        currentPageIndex = index;
    }

}

public class GamePage : TTUIPage {
    public GamePage(UIType type, UIMode mod, UICollider col) : base(type, mod, col) {
    }

    /// <summary>
    /// Fades the frame's CanvasGroup to 0 over HIDE_TIME, runs the callback, then resets alpha to 1
    /// so the frame is opaque when next shown. Without a CanvasGroup the callback runs at once, and
    /// a null callback is allowed in both paths.
    /// </summary>
    protected void onHide(RectTransform frame, System.Action callback) {
        CanvasGroup canGroup = frame.GetComponent<CanvasGroup>();
        if (canGroup != null) {
            canGroup.DOFade(0, HIDE_TIME).OnComplete(() => {
                callback?.Invoke();
                canGroup.alpha = 1;
            });
        } else {
            callback?.Invoke();
        }
    }
}
