/*
 * Match item with a countdown: SetItemData moves hp into remainData and fixes life at 1, and for
 * id 17 each OnUpdate lowers the count and redraws its sprite.
 */
using UnityEngine;

namespace FruitGarden
{
    public class RemainItem : MatchItem
    {
        public RemainData remainData;
        public SpriteRenderer remainRenderer;
        public Sprite[] remainSprite;
        public override void Refresh()
        {
            itemRender.sprite = itemSprites[color];
            remainRenderer.sprite = remainSprite[remainData.remain];
        }

        public override void OnUpdate()
        {
            if(baseData.id == 17)
            {
                remainData.remain--;
                // Once remain drops below zero, Refresh is skipped, so remainSprite is never
                // indexed with a negative value.
                if (remainData.remain >= 0)
                {
                    Refresh();
                }
            }
        }

        public override void SetItemData(BaseItemData baseData)
        {
            base.SetItemData(baseData);
            remainData = new RemainData(baseData.hp, baseData.id, baseData.color);
            life = 1;
            baseData.hp = 1;
        }
    }
}
