/*
 * Base for views that receive controller messages. OnMessage does nothing unless overridden, and
 * the manager properties look up the facade on each access.
 */
using UnityEngine;

public class View : MonoBehaviour, IView
{
    protected LuaFramework.SoundManager SoundManager
    {
        get { return AppFacade.Instance.GetManager<LuaFramework.SoundManager>(LuaFramework.ManagerName.Sound); }
    }

    protected SDKManager SDKMgr
    {
        get { return AppFacade.Instance.GetManager<SDKManager>(LuaFramework.ManagerName.SDK); }
    }

    public virtual void OnMessage(IMessage message)
    {
    }
}
