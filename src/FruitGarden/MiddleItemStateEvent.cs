/*
 * A UnityEvent type that carries one MiddleItem argument to its listeners.
 */
using UnityEngine.Events;

namespace FruitGarden
{
    public class MiddleItemStateEvent : UnityEvent<MiddleItem>
    {
    }
}
