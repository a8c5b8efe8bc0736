/*
 * Defines a UnityEvent type whose listeners receive a Square, an int and a CrashType.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;


namespace FruitGarden
{
    public class SquareEvent : UnityEvent<Square, int, CrashType>
    {}


}
