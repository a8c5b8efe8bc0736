/*
 * Holds game-wide settings on a single component reached through Instance, which creates a
 * GameSetting object on first access if none exists.
 */
using UnityEngine;

public class GameSetting : MonoBehaviour
{


    /// <summary>
    /// 测试模式
    /// </summary>
    public bool DebugMode = true;

    public int TestLevel = 1;

    static GameSetting instance;
    public static GameSetting Instance
    {
        get
        {
            if (instance == null)
            {

                GameObject obj = new GameObject("GameSetting");

                instance = obj.AddComponent<GameSetting>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The awakening component replaces any earlier instance, and DebugMode is forced off whatever
    /// the inspector value.
    /// </summary>
    void Awake()
    {
        instance = this;
        DebugMode = false;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
