/*
 * Base for manager components. It fetches the object pool manager from the facade on first use and
 * keeps that reference.
 */
using UnityEngine;

public class Manager : MonoBehaviour
{
    private LuaFramework.ObjectPoolManager m_ObjPoolManager;

    protected LuaFramework.ObjectPoolManager ObjPoolManager
    {
        get
        {
            if (m_ObjPoolManager == null)
            {
                m_ObjPoolManager = AppFacade.Instance.GetManager<LuaFramework.ObjectPoolManager>(LuaFramework.ManagerName.ObjectPool);
            }
            return m_ObjPoolManager;
        }
    }
}
