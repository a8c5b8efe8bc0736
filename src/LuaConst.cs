/*
 * Holds static paths and switches for the Lua runtime: source folders under the project data path
 * and a runtime folder under persistent storage.
 */
using UnityEngine;

/// <summary>
/// Lua 常量
/// </summary>
public static class LuaConst {
    public static string luaDir = Application.dataPath + "/FruitCandy/Lua";                   //这里是方便调试用的Lua路径
    public static string toluaDir = Application.dataPath + "/FruitCandy/ToLua/Lua";
    public static string osDir = "Android";
    /// <summary>
    /// osDir is fixed, so this resolves to persistentDataPath plus /Android/Lua on any platform.
    /// </summary>
    public static string luaResDir = string.Format("{0}/{1}/Lua", Application.persistentDataPath, osDir); //手机运行时的Lua存放路径
	public static string zbsDir = luaResDir + "/mobdebug/";                            //ZeroBraine路径
	
	public static bool openLuaSocket = true;                    //是否打开Lua Socket库，用于Http通信
    public static bool openZbsDebugger = false;                  //是否打开ZeroBraine Debugger
}
