/*
 * On start, calls AppFacade's StartUp to launch the game.
 */
using UnityEngine;
namespace LuaFramework {
    public class Main : MonoBehaviour {

        void Start() {
            AppFacade.Instance.StartUp();   //启动游戏
        }
    }
}
