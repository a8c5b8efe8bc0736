/*
 * An OutItem subtype with a Direction value and two virtual crossing hooks, internal and external,
 * whose base versions do nothing.
 */
using UnityEngine;
using DG.Tweening;
using LuaFramework;
namespace FruitGarden
{
    public class Bar : OutItem
    {
        public int Direction;

        void Start()
        {
            
        }
        public virtual void OnInternalAcross(Item item)
        {
            
        }

        public virtual void OnExternalAcross(Item item)
        {
            
        }
    }
}
