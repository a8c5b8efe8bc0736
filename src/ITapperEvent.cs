/*
 * Event data keyed by a mark type and an event id, plus an abstract handler over that data. The
 * handler keeps a list, loads it from a JSON string, runs checks and reads or writes per-entry
 * sent flags.
 */
using UnityEngine;
using System.Collections.Generic;
using  LuaInterface;
using  LuaFramework;
public class TapperEventDataBase
{
    public TapperEventType eventType;  //事件类型
    public MarkType markType;       //特殊id
    public string eventID;        //事件id
    public string  eventName;     //事件名称
    public int condition;        //触发条件
    /// <summary>
    /// Only these two fields are set here, and the rest keep their defaults until assigned.
    /// </summary>
    public TapperEventDataBase(MarkType markType,string eventID)
    {
        this.markType = markType;
        this.eventID = eventID;
    }
}
public abstract class ITapperEvent<T> where T: TapperEventDataBase
{
    protected List<T> datalist;
    public abstract void Init(string jsonString);
    public abstract void Check();

    public abstract void SetMarkSent(T userData, bool flag);
    public abstract bool GetMarkSent(T userData);
}
