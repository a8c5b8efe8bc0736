/*
 * Declares the ids and payloads exchanged with the SDK bridge. SDK_TASK names request ids, which
 * SDKManager uses for its log. MsgInfo is an outgoing request whose Data is serialized to JSON,
 * SDKData is the shape of a reply, and ConsumeData is one kind of Data payload.
 */
namespace FruitGarden
{
    public enum SDK_TASK
    {
        USEITEM = 31,
        Rate = 37,
        ShowGameRank = 38,
        IAP_FRUIT_BUNDLE = 40,
        SUBMIT_SCORE = 41,
        POP_GAME = 12,
        CLOSE_OFFER = 42
    }
}

namespace Gaia
{
    // an item spent for the analytics (USEITEM), e.g. ("WATCH_VIDEO_RESURGENCE", 100, 1)
    public class ConsumeData
    {
        public string itemName;
        public int price;
        public int count;

        public ConsumeData(string itemName, int price, int count)
        {
            this.itemName = itemName;
            this.price = price;
            this.count = count;
        }
    }
}

public enum MsgType
{
    ActivateNative = 15,
    DeactivateNative = 16
}

// what the SDK sends and answers
public class SDKData
{
    public int ID;
    public int intValue;
    public string stringValue;
}

// a request to the SDK
public class MsgInfo
{
    public int ID;
    public object Data;

    /// <summary>
    /// Data stays null, which SDKManager sends as an empty string.
    /// </summary>
    public MsgInfo(int id)
        : this(id, null)
    {
    }

    public MsgInfo(int id, object data)
    {
        ID = id;
        Data = data;
    }
}
