/*
 * Keeps the player's persistent progress, counters and flags in Unity PlayerPrefs, through a
 * static class of key constants and get, set and add helpers. Most Add methods read the current
 * value, add to it and write it back; some clamp negatives and some ignore amounts below one.
 * Per-item values append a suffix to a base key, by bracket formatting, plain concatenation or a
 * colon. Init must run before LevelComplete, because it seeds first-launch defaults, fetches
 * SDKMgr, and loads MaxLevel and CurrentLevel, which LevelComplete reads and updates.
 */
using UnityEngine;
using FruitGarden;
using System;
using DG.Tweening;
public static class InitScript
{
    public const string  GAME_PLAY_TIME_SOMEDAY = "/GAME_PLAY_TIME_SOMEDAY/";
    public const string  BUY_PROP_TIMES = "/BUY_PROP_TIMES/";
    public const string  FREE_COINS_CLICK_TIMES = "/FREE_COINS_CLICK_TIMES/";
    public const string  PURCHASE_ITEM_TIMES = "/PURCHASE_ITEM_TIMES/";
    public const string  CONTINUOUS_LOGIN_DAYS = "/CONTINUOUS_LOGIN_DAYS/";
    public const string  LAUNCH_GAME_SOMEDAY = "/LAUNCH_GAME_SOMEDAY/";
    public const string TOTAL_PAGE_OPEN_TIMES = "/PAGE_OPEN_TIMES/";
    public const string IS_LEVEL_COMPLETE= "/LEVEL_COMPLETE/";
    public const string IS_TASK_REWARD_CLAIM = "/IS_TASK_REWARD_CLAIM/";
    public const string TOTAL_PAY_TIMES = "/TOTAL_PAY_TIMES/";
    public const string ITEM_DESTROY_COUNT = "/ITEM_DESTROY_COUNT/";
    public const string PLAYER_HEAD_IMAGE_INDEX = "/PLAYER_HEAD_IMAGE_INDEX/";
    public const string NEXT_CAN_WATCH_FREE_COINS_TIME = "/NEXT_CAN_WATCH_FREE_COINS_TIME/";
    public const string FREE_COINS_VIDEO_TIMES_TODAY = "/FREE_COINS_VIDEO_TIMES_TODAY/";
    public const string TOTAL_FREE_COINS_VIDEO_TIMES = "/TOTAL_FREE_COINS_VIDEO_TIMES/";
    public const string STAR_REWARDS_HAS_GET = "/STAR_REWARDS_HAS_GET/";
    public const string TOTAL_NEWCOMER_PACKAGE_SHOW_TIMES = "/TOTAL_NEWCOMER_PACKAGE_SHOW_TIMES/";
    public const string NEXT_NEWCOMER_PACKAGE_SHOW_TICKS = "/NEXT_NEWCOMER_PACKAGE_SHOW_TICKS/";
    public const string NEWCOMER_PACKAGE_BUYED = "/NEWCOMER_PACKAGE_BUYED/";
    public const string REMOVE_ADS = "/REMOVE_ADS/";
    public const string TOTAL_LEVEL_WIN_TIME_AFTER15 = "/TOTAL_LEVEL_WIN_TIME_AFTER15/";
    public const string PER_LEVEL_FAILED_TIME = "/PER_LEVEL_FAILED_TIME/";
    public const string PER_LEVEL_WIN_TIME = "/PER_LEVEL_WIN_TIME/";
    public const string LAUNCH_TIME = "/LAUNCH_TIME/";
    public const string FIRST_LAUNCH  = "/FIRST_LAUNCH/";
    public const string FIRST_PLAY = "/FIRST_PLAY/";
    /// <summary>
    /// The stored key text differs from the constant's name, so changing the string would orphan
    /// every saved star count.
    /// </summary>
    public const string STAR_COUNT = "/START_COUNT/";	
	public const string CURRENT_LEVEL = "/CURRENT_LEVEL/";
    public const string SCORE = "/SCORE/";
    public const string MAX_LEVEL = "/MAX_LEVEL/";
    public const string COINS = "/COINS/";
    public const string SHOW_RATE = "/SHOW_RATE/";
    public const string FIRST_SHOW_RATE = "/FIRST_SHOW_RATE/";
    /// <summary>
    /// In-memory level bounds: Init sets MaxLevel, while CurrentLevel is set by Init and then
    /// advanced by LevelComplete.
    /// </summary>
    public static int  MaxLevel = 1;
    public static int CurrentLevel ;
    public static  SDKManager SDKMgr;

    public static int GetGamePlayTimesSomeDay(System.DateTime date)
    {
        // The key has the form "[/GAME_PLAY_TIME_SOMEDAY/][short date]". ToShortDateString follows
        // the current culture, so the same day can map to a different key under another culture
        // setting.
        string key = string.Format("[{0}][{1}]", GAME_PLAY_TIME_SOMEDAY, date.ToShortDateString());
        return UnityEngine.PlayerPrefs.GetInt(key,0);
    }
    public static void SetGamePlayTimesSomeDay(System.DateTime date,int time)
    {
        string key = string.Format("[{0}][{1}]", GAME_PLAY_TIME_SOMEDAY, date.ToShortDateString());
        UnityEngine.PlayerPrefs.SetInt(key, time);
    }

    public static int GetFreeCoinsClickTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt(FREE_COINS_CLICK_TIMES, 0);
    }
    public static void AddFreeCoinsClickTimes()
    {
        // GetInt without a default returns 0 for a missing key, so the first call stores 1.
        int t = UnityEngine.PlayerPrefs.GetInt(FREE_COINS_CLICK_TIMES);
        UnityEngine.PlayerPrefs.SetInt(FREE_COINS_CLICK_TIMES,t+1);
    }
    public static int GetPurchaseItemTimes(string skuid)
    {
        // Each sku id gets its own bracketed key, and AddPurchaseItemTimes adds one to it.
        return UnityEngine.PlayerPrefs.GetInt(string.Format("[{0}][{1}]", PURCHASE_ITEM_TIMES, skuid), 0);
    }
    public static void AddPurchaseItemTimes(string skuid)
    {
        int t = GetPurchaseItemTimes(skuid);
        UnityEngine.PlayerPrefs.SetInt(string.Format("[{0}][{1}]", PURCHASE_ITEM_TIMES, skuid), t+1);
    }
    /// <summary>
    /// Adds one to the stored streak, while ResetContinuousLoginDays sets it back to 0; neither
    /// method looks at any date.
    /// </summary>
    public static void AddContinuousLoginDays()
    {
        int days = GetContinuousLoginDays();
        UnityEngine.PlayerPrefs.SetInt(CONTINUOUS_LOGIN_DAYS,days+1);

    }
    public static int GetContinuousLoginDays()
    {
        return UnityEngine.PlayerPrefs.GetInt(CONTINUOUS_LOGIN_DAYS, 0);
    }
    public static void ResetContinuousLoginDays()
    {
        UnityEngine.PlayerPrefs.SetInt(CONTINUOUS_LOGIN_DAYS, 0);

    }

    /// <summary>
    /// Any nonzero stored value counts as launched, and SetLaunchGameSomeday always writes 1.
    /// </summary>
    public static bool IsLaunchGameSomeday(System.DateTime date)
    {
        string launch = date.ToShortDateString();
        int time = UnityEngine.PlayerPrefs.GetInt(string.Format("[{0}][{1}]",LAUNCH_GAME_SOMEDAY,launch),0);
        return time == 0 ? false : true;
    }
    public static void SetLaunchGameSomeday(System.DateTime date)
    {
        string launch = date.ToShortDateString();
        UnityEngine.PlayerPrefs.SetInt(string.Format("[{0}][{1}]", LAUNCH_GAME_SOMEDAY, launch), 1);
    }
    public static int GetTotalPageOpenTimes(string page)
    {
        return UnityEngine.PlayerPrefs.GetInt(string.Format("[{0}][{1}]",TOTAL_PAGE_OPEN_TIMES,page),0);
    }
    /// <summary>
    /// times is added without any check, so a negative value lowers the stored count.
    /// </summary>
    public static void AddTotalPageOpenTimes(string page,int times = 1)
    {
        int process = GetTotalPageOpenTimes(page);
        process += times;
        UnityEngine.PlayerPrefs.SetInt(string.Format("[{0}][{1}]", TOTAL_PAGE_OPEN_TIMES, page),process);
    }

    /// <summary>
    /// A missing key reads as 1, so this stays true until a later launch's Init writes 0.
    /// </summary>
    public static bool IsFirstLaunch()
    {
        int first = UnityEngine.PlayerPrefs.GetInt(FIRST_LAUNCH, 1);
        return first == 0 ? false : true;
    }
    public static int GetMaxLevel()
    {
        return MaxLevel;
    }
    public static int GetTotalFreeCoinsVideoTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt(TOTAL_FREE_COINS_VIDEO_TIMES, 0);
    }
    /// <summary>
    /// Also adds the same amount to the counter for the current day, so the total and daily counts
    /// rise together.
    /// </summary>
    public static void AddTotalFreeCoinsVideoTimes(int times = 1)
    {
        int oldTime = GetTotalFreeCoinsVideoTimes();
        UnityEngine.PlayerPrefs.SetInt(TOTAL_FREE_COINS_VIDEO_TIMES,oldTime+times);
        AddFreeCoinsVideoTimesSomeday(System.DateTime.Now,times);
    }
    public static int GetFreeCoinsVideoTimesSomeday(System.DateTime date)
    {
        string key = date.ToShortDateString ();
        UnityEngine.Debug.Log (key);
        // Unlike the bracketed keys, this key is the prefix joined directly to the
        // culture-dependent short date.
        return UnityEngine.PlayerPrefs.GetInt(FREE_COINS_VIDEO_TIMES_TODAY+ key, 0);
    }
    public static void AddFreeCoinsVideoTimesSomeday(System.DateTime date,int times = 1)
    {
        string key = date.ToShortDateString ();
        UnityEngine.Debug.Log (key);
        int oldTime = GetFreeCoinsVideoTimesSomeday(date);
        UnityEngine.PlayerPrefs.SetInt(FREE_COINS_VIDEO_TIMES_TODAY +key,oldTime+times );
    }
    public static int GetPlayerHeadImageIndex(string PlayerId)
    {
        // -1 marks a player with no stored index.
        return UnityEngine.PlayerPrefs.GetInt(PLAYER_HEAD_IMAGE_INDEX+PlayerId,-1);
    }
    public static void SetPlayerHeadImageIndex(string PlayerId, int index)
    {
         UnityEngine.PlayerPrefs.SetInt(PLAYER_HEAD_IMAGE_INDEX + PlayerId, index);
    }
    /// <summary>
    /// Ticks are kept as a string because PlayerPrefs stores only int, float and string values; a
    /// missing or unparseable entry gives 0.
    /// </summary>
    public static long GetNextCanWatchFreeCoinsTimes()
    {
        long oldTime = 0;
        string key =  UnityEngine.PlayerPrefs.GetString (NEXT_CAN_WATCH_FREE_COINS_TIME, string.Empty);
        if (string.IsNullOrEmpty (key))
        {
            return oldTime;
        }
        if (long.TryParse(key,out oldTime))
        {
            return oldTime;
        }
        return 0;
    }
    /// <summary>
    /// Stores the DateTime's Ticks, which GetNextCanWatchFreeCoinsTimes parses back into a long.
    /// </summary>
    public static void SetNextCanWatchFreeCoinsTimes(System.DateTime date)
    {
        long ticks = date.Ticks;
        UnityEngine.PlayerPrefs.SetString (NEXT_CAN_WATCH_FREE_COINS_TIME, ticks.ToString());
    }
    #region  New Method

    /// <summary>
    /// A missing key reads as 0, so this is true until SetFirstPlay writes 1; CheckFirstShowRate
    /// works the same way.
    /// </summary>
    public static bool CheckFirstPlay()
    {
        int i = UnityEngine.PlayerPrefs.GetInt(FIRST_PLAY , 0);
        return i == 0;
    }

    public static void SetFirstPlay()
    {
        UnityEngine.PlayerPrefs.SetInt(FIRST_PLAY , 1);
    }
    public static bool CheckFirstShowRate()
    {
        int i = UnityEngine.PlayerPrefs.GetInt(FIRST_SHOW_RATE, 0);
        return i == 0;

    }
    public static void SetFirstShowRate()
    {
        UnityEngine.PlayerPrefs.SetInt(FIRST_SHOW_RATE,1);
    }
    public static bool CheckShowRate(int level)
    {
        // The key is the prefix plus the level number, so level 4 reads "/SHOW_RATE/4"; true means
        // SetShowRate has not marked that level yet.
        int i = UnityEngine.PlayerPrefs.GetInt(SHOW_RATE + level, 0);
        return i == 0;

    }
    public static void SetShowRate(int level)
    {
        UnityEngine.PlayerPrefs.SetInt( SHOW_RATE + level , 1);

    }
    /// <summary>
    /// Levels past MaxLevel are ignored. Init must run first, since SDKMgr and CurrentLevel are set
    /// there.
    /// </summary>
    public static void LevelComplete(LevelCompleteData data)
    {
        if (data.level > MaxLevel)
        {
            return ;
        }
        //当前关卡已经通关
        if (CurrentLevel <= data.level)
        {
            //通关统计
            SDKData ds = new SDKData();
            // Reports ID 23 with the level before it advances. Example: with CurrentLevel 5,
            // clearing level 5 reports 5, saves CurrentLevel 6, and zeroes level 6's stars and
            // score; replaying level 3 afterwards skips this block.
            ds.ID = 23;
            ds.intValue = CurrentLevel;
            SDKMgr.CallSDK(new MsgInfo(ds.ID,ds));
            CurrentLevel = data.level + 1;
            PlayerPrefs.SetInt(CURRENT_LEVEL, CurrentLevel);
            PlayerPrefs.SetInt(STAR_COUNT + CurrentLevel, 0);
            PlayerPrefs.SetInt(SCORE + CurrentLevel, 0);
         }
         // Only a better star count is saved and announced with REWARDS_STARS_CHAGED. A missing
         // entry reads as 0 here, unlike GetStarCount's -1.
         int starCount = UnityEngine.PlayerPrefs.GetInt(STAR_COUNT + data.level, 0);
         if (data.starCount > starCount)
         {
             PlayerPrefs.SetInt(STAR_COUNT + data.level, data.starCount);
             AppFacade.Instance.SendMessageCommand("REWARDS_STARS_CHAGED", null);

         }
        // The best score is kept the same way but sends no message.
        int score = UnityEngine.PlayerPrefs.GetInt(SCORE + data.level, 0);
        if (data.score > score)
        {
            PlayerPrefs.SetInt(SCORE + data.level, data.score);
        }


    }

    /// <summary>
    /// Reads the saved value, defaulting to 1; the static CurrentLevel field matches it once Init
    /// or LevelComplete has written both.
    /// </summary>
    public static int GetCurrentLevel()
    {
        return UnityEngine.PlayerPrefs.GetInt(CURRENT_LEVEL, 1);
    }

    public static int GetCoinsCount()
    {
        return UnityEngine.PlayerPrefs.GetInt(COINS, 0);
    }

    /// <summary>
    /// A negative amount spends coins, and the total floors at zero, so 30 plus -50 stores 0.
    /// </summary>
    public static void AddCoinsCount(int coins)
    {
        int count = GetCoinsCount();
        count += coins;
        if (count < 0)
        {
            count = 0;
        }
        UnityEngine.PlayerPrefs.SetInt(COINS, count);
    }

    public static int GetStarCount(int level)
    {
        // -1 means the level has no stored entry; Init and LevelComplete write 0 for levels as
        // they become reachable.
        return UnityEngine.PlayerPrefs.GetInt(STAR_COUNT + level, -1);
    }

    public static int GetStarCountByChapter(int chapter, int baseLevelCount)
    {

        int starCount = 0;
        for (int i = 1; i <= baseLevelCount; i++)
        {
            // Chapters lay their levels end to end: chapter 1 with baseLevelCount 15 sums levels
            // 16 to 30, and levels with no entry add 0.
            int level = i + chapter * baseLevelCount;
            int tmpStarCount = GetStarCount(level);
            if (tmpStarCount < 0)
            {
                tmpStarCount = 0;
            }
            starCount += tmpStarCount;
        }
        return starCount;
    }


    public static int GetScore(int level)
    {
        return UnityEngine.PlayerPrefs.GetInt(SCORE + level, -1);
    }

    /// <summary>
    /// Amounts below 1 are ignored, and a negative stored count restarts from 0; the win and
    /// failure counters below follow the same pattern.
    /// </summary>
    public static void AddLaunchTime(int time = 1)
    {
        if (time < 1)
        {
            return;
        }
        int launchTime = UnityEngine.PlayerPrefs.GetInt(LAUNCH_TIME, 0);
        if (launchTime < 0)
        {
            launchTime = 0;
        }
        launchTime += time;
        UnityEngine.PlayerPrefs.SetInt(LAUNCH_TIME, launchTime);
        UnityEngine.Debug.LogFormat("{0}:{1}", LAUNCH_TIME, launchTime);
    }
    public static int GetLaunchTime()
    {
        return UnityEngine.PlayerPrefs.GetInt(LAUNCH_TIME);
    }
    public static void AddTotalLevelWinTimeAfter15(int time = 1)
    {
        if (time  < 1)
        {
            return;
        }
        int winTimeAfter15 = UnityEngine.PlayerPrefs.GetInt(TOTAL_LEVEL_WIN_TIME_AFTER15 ,0);
        if (winTimeAfter15 < 0)
        {
            winTimeAfter15 = 0;
        }
        winTimeAfter15 += time;
        UnityEngine.PlayerPrefs.SetInt(TOTAL_LEVEL_WIN_TIME_AFTER15, winTimeAfter15);
        Debug.LogFormat("{0}:{1}", TOTAL_LEVEL_WIN_TIME_AFTER15, winTimeAfter15);
    }
    public static int GetTotalLevelWinTimeAfter15()
    {
        return UnityEngine.PlayerPrefs.GetInt(TOTAL_LEVEL_WIN_TIME_AFTER15);
    }
    public static void AddPerLevelWinTime(int level, int time = 1)
    {
        if (time < 1)
        {
            return ;
        }
        int winTime = UnityEngine.PlayerPrefs.GetInt(PER_LEVEL_WIN_TIME + level, 0);
        if (winTime < 0)
        {
            winTime = 0;
        }
        winTime += time;
        UnityEngine.PlayerPrefs.SetInt( PER_LEVEL_WIN_TIME + level, winTime);
        Debug.LogFormat("{0}-{1}:{2}", PER_LEVEL_WIN_TIME, level, winTime);
    }
    public static int GetPerLevelWinTime(int level)
    {
        return UnityEngine.PlayerPrefs.GetInt(PER_LEVEL_WIN_TIME + level,0);
    }

    public static void AddPerLevelFailedTime(int level,int time = 1)
    {
        if (time < 1)
        {
            return ;
        }
        int failedTime = UnityEngine.PlayerPrefs.GetInt(PER_LEVEL_FAILED_TIME + level, 0);
        if (failedTime < 0)
        {
            failedTime = 0;
        }
        failedTime += time;
        UnityEngine.PlayerPrefs.SetInt(PER_LEVEL_FAILED_TIME + level, failedTime);
        Debug.LogFormat("{0}-{1}:{2}", PER_LEVEL_FAILED_TIME,  level,failedTime);

    }
    public static int GetPerLevelFailedTime(int level)
    {
        return UnityEngine.PlayerPrefs.GetInt(PER_LEVEL_FAILED_TIME + level, 0);
    }
    public static void SetRemoveAds(bool flag)
    {
        UnityEngine.PlayerPrefs.SetInt(REMOVE_ADS, flag ? 1 : 0);
    }
    /// <summary>
    /// Only a stored 1 counts as removed, and SetRemoveAds writes either 1 or 0.
    /// </summary>
    public static bool GetRemoveAds()
    {
        return UnityEngine.PlayerPrefs.GetInt(REMOVE_ADS, 0) == 1;
    }
    public static void AddProp(PropType type,int count)
    {
        // Adding an enum to a string uses its ToString, so both lines address the same key, such
        // as "HAMMERcount", which matches the keys Init seeds.
        int c = UnityEngine.PlayerPrefs.GetInt(type.ToString() + "count", 0);
        UnityEngine.PlayerPrefs.SetInt(type + "count", c + count);
    }
    public static int GetBuyPropTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt(BUY_PROP_TIMES,0);
    }
    public static void AddBuyPropTimes()
    {
        int c = GetBuyPropTimes();
        UnityEngine.PlayerPrefs.SetInt(BUY_PROP_TIMES, c + 1);
    }

    public static bool GetNewcomerPackageBuyed()
    {
        return UnityEngine.PlayerPrefs.GetInt(NEWCOMER_PACKAGE_BUYED, 0) == 1;
    }
    public static void SetNewcomerPackageBuyed(bool flag)
    {
        UnityEngine.PlayerPrefs.SetInt(NEWCOMER_PACKAGE_BUYED, flag ? 1 : 0);
    }

    public static int GetNewcomerPackageShowTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt(TOTAL_NEWCOMER_PACKAGE_SHOW_TIMES, 0);
    }
    public static void AddNewcomerPackageShowTimes(int times = 1)
    {
        // A negative amount becomes 0, so this method never lowers the stored count.
        if (times < 0)
        {
            times = 0;
        }
        int c = GetNewcomerPackageShowTimes();
        UnityEngine.PlayerPrefs.SetInt(TOTAL_NEWCOMER_PACKAGE_SHOW_TIMES, c + times);
    }

    public static long GetNewcomerPackageShowTicks()
    {
        // The "0" default and a failed parse both give 0 ticks.
        string  s = UnityEngine.PlayerPrefs.GetString(NEXT_NEWCOMER_PACKAGE_SHOW_TICKS, "0");
        long ticks = 0;
        if (long.TryParse(s,out ticks))
        {
            return ticks;
        }
        return 0;
    }
    /// <summary>
    /// Negative ticks are stored as 0.
    /// </summary>
    public static void SetNewcomerPackageShowTicks(long ticksLong)
    {
        if (ticksLong < 0)
        {
            ticksLong = 0;
        }
        string ticks = ticksLong.ToString();
        UnityEngine.PlayerPrefs.SetString(NEXT_NEWCOMER_PACKAGE_SHOW_TICKS, ticks);
    }
    public static void SetStarRewardHasGet(int chapter, int giftIndex, bool flag)
    {
        // The key is prefix, chapter, colon and gift index, so chapter 2 gift 1 uses
        // "/STAR_REWARDS_HAS_GET/2:1".
        UnityEngine.PlayerPrefs.SetInt(STAR_REWARDS_HAS_GET + chapter + ":" + giftIndex, flag ? 1 : 0);
    }
    public static bool GetStarRewardHasGet(int chapter, int giftIndex)
    {
        return UnityEngine.PlayerPrefs.GetInt(STAR_REWARDS_HAS_GET + chapter + ":" + giftIndex, 0) == 0 ? false : true;
    }
    public static void AddItemDestroyCount(string key, int count)
    {
        int c = GetItemDestroyCount(key);
        // Keys join the prefix and the caller's key with a colon, and the count is added without
        // any clamp.
        UnityEngine.PlayerPrefs.SetInt(string.Format("{0}:{1}", ITEM_DESTROY_COUNT, key), c + count);
    }
    public static int GetItemDestroyCount(string key)
    {
        return UnityEngine.PlayerPrefs.GetInt(string.Format("{0}:{1}", ITEM_DESTROY_COUNT, key), 0);
    }
    public static void AddTotalPayTimes(int times = 1)
    {
        int c = GetTotalPayTimes();
        UnityEngine.PlayerPrefs.SetInt(TOTAL_PAY_TIMES, times + c);
    }
    public static int GetTotalPayTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt(TOTAL_PAY_TIMES, 0);
    }
    /// <summary>
    /// Any nonzero stored value counts as claimed, under the prefix plus the task ID.
    /// </summary>
    public static bool IsTaskRewardClaim(int taskID)
    {
        return UnityEngine.PlayerPrefs.GetInt(IS_TASK_REWARD_CLAIM + taskID, 0) == 0 ? false : true;
    }
    public static void SetTaskRewardClaim(int taskID, bool flag)
    {
        UnityEngine.PlayerPrefs.SetInt(IS_TASK_REWARD_CLAIM + taskID, flag ? 1 : 0);
    }
    /// <summary>
    /// Reads FIRST_LAUNCH with a default of -1 so that a missing key marks the very first launch.
    /// That run seeds level 1, coins and the three prop counts, then writes 1, and every later run
    /// writes 0.
    /// </summary>
    public static void Init()
    {
        int firstLaunch = PlayerPrefs.GetInt(FIRST_LAUNCH, -1);
        if (firstLaunch < 0)
        {
            //init
            UnityEngine.PlayerPrefs.SetInt(FIRST_LAUNCH, 1);
            UnityEngine.PlayerPrefs.SetInt(InitScript.STAR_COUNT + 1, 0);
            UnityEngine.PlayerPrefs.SetInt(InitScript.SCORE + 1, 0);
            UnityEngine.PlayerPrefs.SetInt(InitScript.CURRENT_LEVEL, 1);
            if (!LuaFramework.AppConst.LevelDebugMode)
            {
                UnityEngine.PlayerPrefs.SetInt(InitScript.COINS, LuaFramework.AppConst.CoinCount);
                UnityEngine.PlayerPrefs.SetInt(PropType.HAMMER + "count", LuaFramework.AppConst.Prop1Count);
                UnityEngine.PlayerPrefs.SetInt(PropType.CROSS + "count", LuaFramework.AppConst.Prop2Count);
                UnityEngine.PlayerPrefs.SetInt(PropType.COLORFUL + "count", LuaFramework.AppConst.Prop3Count);

            }
            else
            {
                // Debug mode seeds 100000 coins and 99 of each prop in place of the AppConst
                // amounts.
                UnityEngine.PlayerPrefs.SetInt(InitScript.COINS, 100000);
                UnityEngine.PlayerPrefs.SetInt(PropType.HAMMER + "count", 99);
                UnityEngine.PlayerPrefs.SetInt(PropType.CROSS + "count", 99);
                UnityEngine.PlayerPrefs.SetInt(PropType.COLORFUL + "count", 99);

            }



        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt(FIRST_LAUNCH, 0);
        }
        SDKMgr = AppFacade.Instance.GetManager<SDKManager> ("SDKManager");
        // With no stored MAX_LEVEL, probes Levels/1, Levels/2 and so on in Resources until one
        // fails to load. If levels 1 to 3 exist, count stops at 4 and MaxLevel becomes 3. The
        // result is not written back, so the probe repeats on each Init.
        MaxLevel = UnityEngine.PlayerPrefs.GetInt(InitScript.MAX_LEVEL, -1);
        if (MaxLevel == -1)
        {
            int count = 1;
            while (Resources.Load("Levels/" + count) != null)
            {
                count++;
            }
            MaxLevel = count -1;
        }
	    // Loaded after the first-launch seeding, so a new player starts at level 1.
	    InitScript.CurrentLevel = UnityEngine.PlayerPrefs.GetInt(InitScript.CURRENT_LEVEL, 1);
 
	}
    #endregion

}
