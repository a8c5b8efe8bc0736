/*
 * Decides what a ColorfulItem does when it is crushed or swapped with a neighbouring item. When it
 * is crushed, the base crush runs first, and only if that succeeds does it ask LevelManager for a
 * same-colour special elimination from its square. SwitchWithItem picks an outcome from the
 * partner's type and kinds value. In most cases it crashes its own square first, then transforms
 * and crashes the partner colour's squares once the colourful effect finishes. CheckSwitchWithItem
 * returns true for exactly the partner cases that SwitchWithItem acts on, so callers can test a
 * swap before doing it.
 */
using System.Collections.Generic;
using UnityEngine;
using FruitGarden;
using LuaFramework;

namespace FruitGarden
{
    public class ColorfulItem : MiddleItem
    {
        /// <summary>
        /// Always passes true as es to the base crush but forwards the caller's es to
        /// SpecialEliminate. It returns the base result, so false means no elimination was
        /// requested. The crushing item's square, when one is given, is passed along as lockSquare.
        /// </summary>
        public override bool OnInternalCrush(CrashType type, Item crushItem = null, bool es = true)
        {
            bool crushed = base.OnInternalCrush(type, crushItem, true);
            if (crushed)
            {
                Square lockSquare = null;
                if (crushItem != null)
                {
                    lockSquare = crushItem.square;
                }
                LevelManager.Instance.SpecialEliminate(square, EliminateType.SAME_COLOR, lockSquare, es);
            }
            return crushed;
        }

        /// <summary>
        /// Does nothing unless this item's kinds is 0. The MatchItem test runs before the
        /// ColorfulItem test, so a partner matching both is handled as a MatchItem.
        /// </summary>
        public virtual void SwitchWithItem(MiddleItem item)
        {
            if (item == null)
            {
                return;
            }
            if (kinds == 0)
            {
                if (item is MatchItem)
                {
                    MatchItem match = item as MatchItem;
                    if (match.kinds == 1 || match.kinds == 2)
                    {
                        // The square list is gathered before this square is crashed, and the
                        // callback below walks that captured list only after the effect ends.
                        List<Square> squarelist = LevelManager.Instance.GetSquareByColor(match.color);
                        square.OnInternalCrash(CrashType.COLORFUL, null);
                        EffectManager.Instance.PlayColorfulEffect(square, squarelist, () =>
                        {
                            foreach (var square in squarelist)
                            {

                                // Squares with no item, or whose item is already destroying, are
                                // skipped, and only items with baseData id 0 or 15 are replaced.
                                if (square != null
                                && square.MiddleItem != null && !square.MiddleItem.destroying)
                                {
                                    if (square.MiddleItem.baseData.id == 0 || square.MiddleItem.baseData.id == 15)
                                    {
                                        // UnityEngine's integer Random.Range excludes its upper
                                        // bound, so tmpIndex is 0 or 1, and first value 1 or 2 is
                                        // each chosen about half the time.
                                        int tmpIndex = Random.Range(0, 2);
                                        Item stripe = null;
                                        if (tmpIndex == 0)
                                        {
                                            stripe = ItemFactory.Instance.CreateItem(new BaseItemData(1, match.color, 1));
                                        }
                                        else
                                        {
                                            stripe = ItemFactory.Instance.CreateItem(new BaseItemData(2, match.color, 1));
                                        }
                                        square.AddItem(stripe);
                                        stripe.PlayAnimation("ChangeToStripe");
                                    }
                                }
                            }
                            // Runs after every replacement in the loop, so crushing works on
                            // squares that already hold the new items; the delay and flag here
                            // differ from the kinds 3 branch.
                            LevelManager.Instance.ShundXuInternalCrashItem(squarelist, 0.2f, false);
                        });

                    }
                    else if (match.kinds == 3)
                    {
                        List<Square> squarelist = LevelManager.Instance.GetSquareByColor(match.color);
                        square.OnInternalCrash(CrashType.COLORFUL, null);
                        EffectManager.Instance.PlayColorfulEffect(square, squarelist, () =>
                        {
                            foreach (var square in squarelist)
                            {

                                if (square != null
                                && square.MiddleItem != null && !square.MiddleItem.destroying)
                                {
                                    if (square.MiddleItem.baseData.id == 0 || square.MiddleItem.baseData.id == 15)
                                    {
                                        // Every qualifying item becomes one built from
                                        // BaseItemData with first value 7 in the partner's colour,
                                        // with no random choice.
                                        Item bomb = ItemFactory.Instance.CreateItem(new BaseItemData(7, match.color, 1));
                                        square.AddItem(bomb);
                                        bomb.PlayAnimation("ChangeToSudoku");
                                    }
                                }
                            }
                            LevelManager.Instance.ShundXuInternalCrashItem(squarelist, 0.25f,true);
                        });
                    }
                    else if (match.kinds == 0 || match.baseData.id == 16 || match.baseData.id == 15 || match.baseData.id == 17)
                    {
                        //彩球互换
                        square.OnInternalCrash(CrashType.COLORFUL, match);
                    }
                }
                else if (item is ColorfulItem)
                {
                    ColorfulItem m = item as ColorfulItem;
                    if (m.kinds == 0)
                    {
                        // Swapping with another kinds 0 ColorfulItem crashes every square on the
                        // board at once, with no effect callback or delay.
                        List<Square> s = LevelManager.Instance.GetAllSquares();
                        foreach (var item1 in s)
                        {
                            item1.OnInternalCrash(CrashType.COLORFUL, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must stay in step with SwitchWithItem, since each true here matches a branch there. A
        /// null partner, a non-zero own kinds, or a MatchItem whose kinds is outside 0 to 3 and
        /// whose id is not 15, 16 or 17 gives false.
        /// </summary>
        public virtual bool CheckSwitchWithItem(MiddleItem item)
        {
            if (item == null)
            {
                return false;
            }

            if (kinds == 0)
            {
                if (item is MatchItem)
                {
                    MatchItem match = item as MatchItem;
                    if (match.kinds == 1 || match.kinds == 2)
                    {
                        return true;
                    }
                    else if (match.kinds == 3)
                    {
                        return true;
                    }
                    else if (match.kinds == 0 || match.baseData.id == 16 || match.baseData.id == 15 || match.baseData.id == 17)
                    {
                        return true;
                    }
                }
                else if (item is ColorfulItem)
                {
                    ColorfulItem m = item as ColorfulItem;
                    if (m.kinds == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
