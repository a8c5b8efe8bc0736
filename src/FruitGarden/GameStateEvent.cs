/*
 * Declares concrete UnityEvent types for a pair of game states and for a parameterless signal.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FruitGarden
{
    /// <summary>
    /// 游戏状态本地化-为了不再外部初始化
    /// </summary>
    public class GameStateEvent : UnityEvent<GameState, GameState>
    {

    }

    public class VoidEvent : UnityEvent
    {

    }
}
