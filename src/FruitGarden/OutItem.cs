/*
 * Directional item whose data must be an OutItemData: SetItemData casts the data to it, and
 * Refresh picks the sprite and flips from its direction.
 */
using UnityEngine;

namespace FruitGarden
{
    public class OutItem : Item
    {

        public OutItemData outData;
        public bool canLock = false;

        void Start()
        {

        }

        public override void SetItemData(BaseItemData baseData)
        {
            base.SetItemData(baseData);
            outData = (OutItemData)baseData;
        }

        public virtual void OnInternalAcross(Item item)
        {

        }

        public virtual void OnExternalAcross(Item item)
        {

        }

        /// <summary>
        /// Returns the object to the pool by id without the square and flag cleanup that
        /// MiddleItem.Release does.
        /// </summary>
        public override void Release()
        {
            ItemFactory.Instance.Release(baseData.id, this.gameObject);
        }
        public override void Refresh()
        {
            // Directions 0 and 1 use itemSprites[1], with 1 flipped vertically. Directions 2 and 3
            // use itemSprites[0], with 3 flipped horizontally. Any other value leaves the renderer
            // unchanged.
            if (outData.direction == 0)
            {
                itemRender.flipX = false;
                itemRender.flipY = false;
                itemRender.sprite = itemSprites[1];
            }
            else if (outData.direction == 1)
            {
                itemRender.flipX = false;
                itemRender.flipY = true;
                itemRender.sprite = itemSprites[1];
            }
            else if (outData.direction == 2)
            {
                itemRender.flipX = false;
                itemRender.flipY = false;
                itemRender.sprite = itemSprites[0];
            }
            else if (outData.direction == 3)
            {
                itemRender.flipX = true;
                itemRender.flipY = false;
                itemRender.sprite = itemSprites[0];
            }
        }
    }
}
