/*
 * A board fruit whose sprite is picked by its colour and which, when it has kinds 1, 2 or 3 and is
 * crushed, starts a special clear through LevelManager.
 */
namespace FruitGarden
{
    public class MatchItem : MiddleItem
    {
        public override void Refresh()
        {
            itemRender.sprite = itemSprites[color];
        }

        //条纹和炸弹被消除时触发各自的特效
        public override bool OnInternalCrush(CrashType type, Item crushItem = null, bool es = true)
        {
            bool crushed = base.OnInternalCrush(type, crushItem, es);
            // The special clear runs only when the base crush succeeded, es is true and the item
            // is being destroyed; it starts from this item's square, with the crushing item's
            // square passed as lockSquare when there is one.
            if (crushed && es && destroying && IsSpecialEliminate())
            {
                Square lockSquare = null;
                if (crushItem != null)
                {
                    lockSquare = crushItem.square;
                }
                EliminateType eliminate = EliminateType.THREE_SUDOKU;
                if (kinds == 1)
                {
                    eliminate = EliminateType.SINGLE_HORIZONTAL;
                }
                else if (kinds == 2)
                {
                    eliminate = EliminateType.SINGLE_VERTICAL;
                }
                LevelManager.Instance.SpecialEliminate(square, eliminate, lockSquare, es);
            }
            return crushed;
        }

        public bool IsSpecialEliminate()
        {
            return kinds == 1 || kinds == 2 || kinds == 3;
        }
    }
}
