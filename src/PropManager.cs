/*
 * Tracks the prop in use, reads and spends prop counts, and sells props in sets of three for
 * coins. Stored values change through InitScript, and changes in use or in counts are announced
 * through AppFacade messages. The single instance is created on first access.
 */
using FruitGarden;
using UnityEngine;

//道具：使用中的道具、数量（InitScript 的 "{PropType}count" 键）、价格、购买
public class PropManager
{
    private static PropManager _instance;

    public static PropManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PropManager();
            }
            return _instance;
        }
    }

    public PropType Type { get; private set; }

    public void SetUsingProp(PropType type)
    {
        Type = type;
        AppFacade.Instance.SendMessageCommand("PROP_USING_STATE_CHANGE", type);
    }

    public int GetPropCount(PropType type)
    {
        // For example, HAMMER reads the key HAMMERcount; a missing key reads as 0.
        return PlayerPrefs.GetInt(type + "count", 0);
    }

    public bool SpendProp(PropType type)
    {
        int count = GetPropCount(type);
        if (count <= 0)
        {
            return false;
        }
        InitScript.AddProp(type, -1);
        AppFacade.Instance.SendMessageCommand("PropCountChange", type);
        return true;
    }

    //单个道具的金币价格
    public int GetPrice(PropType type)
    {
        switch (type)
        {
            case PropType.HAMMER:
                return 30;
            case PropType.CROSS:
                return 40;
            case PropType.COLORFUL:
                return 50;
        }
        // Any other prop type costs 0, so BuyThreeProp succeeds for it without taking coins.
        return 0;
    }

    //0 成功，-1 金币不足
    public int BuyThreeProp(PropType type)
    {
        // Example: CROSS costs 3 * 40 = 120 coins, so a player with 119 coins gets -1 and nothing
        // changes.
        int price = GetPrice(type) * 3;
        if (InitScript.GetCoinsCount() < price)
        {
            return -1;
        }
        // On success, coins, prop count and purchase counter are updated in that order.
        InitScript.AddCoinsCount(-price);
        InitScript.AddProp(type, 3);
        InitScript.AddBuyPropTimes();
        return 0;
    }
}
