/*
 * Boots the app once through StartUp. It attaches each manager component to the scene's
 * GameManager object and indexes it by name, then registers two commands, hooks the global button
 * and page callbacks, initialises saved data, starts menu music, creates the login page and runs a
 * short preload coroutine. Other code reaches managers through GetManager with the same name used
 * in AddManager, and sends messages through the shared Controller. StartUp must run before any
 * GetManager call, since the table starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using LuaFramework;
using UnityEngine;

public class AppFacade
{
    private const int PRELOAD_STEPS = 5;

    private static AppFacade _instance;
    public static AppFacade Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AppFacade();
            }
            return _instance;
        }
    }

    private GameObject m_GameManager;
    private readonly Dictionary<string, object> m_Managers = new Dictionary<string, object>();

    public void StartUp()
    {
        // The scene must contain an object named GameManager; each AddManager call below attaches
        // to it.
        m_GameManager = GameObject.Find("GameManager");

        AddManager<SoundManager>(ManagerName.Sound);
        AddManager<ObjectPoolManager>(ManagerName.ObjectPool);
        AddManager<TimerManager>(ManagerName.Timer);
        AddManager<CoroutineManager>(ManagerName.Coroutine);
        AddManager<SDKManager>(ManagerName.SDK);
        AddManager<IAPManager>(ManagerName.IAP);
        AddManager<TapperEventManager>(ManagerName.TapperEvent);
        AddManager<DataManager>(ManagerName.Data);
        AddManager<EffectManager>(ManagerName.Effect);
        m_GameManager.AddComponent<BackKeyListener>();

        RegisterCommand("StartGame", new StartGameCommand());
        RegisterCommand("CAMERA_SHAKE", new CameraShakeCommand());

        GlobalDelegate.OnButtonClick = OnButtonClick;
        GlobalDelegate.OnPageShow = OnPageShow;
        GlobalDelegate.OnPageHide = OnPageHide;

        InitScript.Init();

        GetManager<SoundManager>(ManagerName.Sound).PlayBacksound("Sounds/music_menu", true, true);

        GameObject loginPage = Object.Instantiate(Resources.Load<GameObject>("UI/LoginPage"), PribeZa.UI.TTUIRoot.Instance.Canvas.transform);
        loginPage.name = "LoginPage";

        GetManager<CoroutineManager>(ManagerName.Coroutine).OnStartCoroutine(Preload());
    }

    IEnumerator Preload()
    {
        // The loop runs PRELOAD_STEPS + 1 times, so progress goes 0, 0.2, 0.4, 0.6, 0.8, 1 at 0.1
        // s intervals, and PreloadComplete is sent one frame later.
        for (int i = 0; i <= PRELOAD_STEPS; i++)
        {
            yield return new WaitForSeconds(0.1f);
            SendMessageCommand("PreloadProgress", (float)i / PRELOAD_STEPS);
        }
        yield return null;
        SendMessageCommand("PreloadComplete");
    }

    public T AddManager<T>(string name) where T : Component
    {
        T manager = m_GameManager.AddComponent<T>();
        // Registering a name again replaces the table entry, while the earlier component stays
        // attached to GameManager.
        m_Managers[name] = manager;
        return manager;
    }

    public T GetManager<T>(string name)
    {
        object manager;
        if (m_Managers.TryGetValue(name, out manager))
        {
            // The cast throws if T does not match the stored component's type; an unknown name
            // yields default(T), which is null for classes.
            return (T)manager;
        }
        return default(T);
    }

    public void RegisterCommand(string name, ICommand command)
    {
        Controller.Instance.RegisterCommand(name, command);
    }

    public void SendMessageCommand(string name, object body = null)
    {
        Controller.Instance.ExecuteCommand(new Message(name, body));
    }

    static void OnButtonClick()
    {
        Instance.GetManager<SoundManager>(ManagerName.Sound).Play("Sounds/click", Vector3.zero);
    }

    static void OnPageShow(PribeZa.UI.TTUIPage page)
    {
        Debug.Log("Page show: " + page.GetType().Name);
    }

    static void OnPageHide(PribeZa.UI.TTUIPage page)
    {
        Debug.Log("Page hide: " + page.GetType().Name);
    }
}
