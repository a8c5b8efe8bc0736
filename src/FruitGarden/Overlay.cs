/*
 * Shows an overlay cover item's sprite chosen by its remaining life, counting from one.
 */
using UnityEngine;

namespace FruitGarden
{
    public class Overlay : CoverItem
    {
        public override void Refresh()
        {
            itemRender.sprite = itemSprites[life - 1];
        }
    }
}
