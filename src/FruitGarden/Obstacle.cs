/*
 * Obstacle pieces that absorb hits. Internal and external crushes both go through OnExternalCrush,
 * which for ids 3, 4, 10, 14 and 18 lowers life, then either refreshes the life-indexed sprite or
 * destroys the piece at zero, and plays a particle. Kind 2 obstacles spread through UpdateVirus
 * while LevelManager's grow flag is set, and any successful hit on a kind 2 obstacle clears that
 * flag. Kinds 3 and 4 destroy themselves when they finish a move on an exit square.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FruitGarden
{
    public class Obstacle : MiddleItem
    {

        public override bool OnInternalCrush(CrashType type, Item crushItem = null, bool es = true)
        {
            return OnExternalCrush(type, crushItem);

        }
        public override bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            bool succ = false;

            switch (baseData.id)
            {
                case 3:
                case 14:
                case 10:
                case 4:
                case 18:
                    // A life already at 0 on a piece not yet destroying counts as a success and
                    // goes straight to destruction. Id 18 with life 2 or more loses life only to
                    // the listed strong crash types; any other type leaves it unchanged and
                    // returns false.
                    if (!destroying && life <= 0)
                    {
                        life = 0;
                        succ = true;
                    }
                    else if (baseData.id == 18 && life >= 2)
                    {
                        if (type == CrashType.STRIPE || type == CrashType.SUDOKU || 
                            type == CrashType.STRIPE_AND_STRIPE ||
                            type == CrashType.STRIPE_AND_SUDOKU ||
                            type == CrashType.SUDOKU_AND_SUDOKU || 
                            type == CrashType.HAMMER)
                        {
                            life --;
                            succ = true;
                        }
                    }
                    else if (life > 0)
                    {
                        life --;
                        succ = true;
                    }

                    if (succ)
                    {
                        // For example, life 2 hit once becomes 1, so Refresh shows itemSprites[0]
                        // and the obstacle stays. Life 1 hit once becomes 0 and Destroy starts.
                        // baseData.hp is synced afterwards so the particle sees the life after the
                        // hit.
                        if (life == 0)
                        {
                            if (kinds == 2)
                            {
                                LevelManager.Instance.SetVirusGrowFlag(false);
                            }
                            GlobalDelegate.OnItemInterCrash.Invoke(this);
                            Destroy(true, 0);
                            baseData.hp = life;
                            EffectManager.Instance.PlayParticle(baseData, transform.position, null);
                            return true;
                        }
                        else if (life > 0)
                        {
                            if (kinds == 2)
                            {
                                LevelManager.Instance.SetVirusGrowFlag(false);
                            }
                            GlobalDelegate.OnItemInterCrash.Invoke(this);
                            Refresh();
                            baseData.hp = life;
                            EffectManager.Instance.PlayParticle(baseData, transform.position, null);
                            return true;
                        }
                    }
                    break;
                default:
                    break;

            }

            return false;
        }

        public override void Refresh()
        {
            // The sprite index is life - 1; a life outside 1 to itemSprites.Length keeps the
            // current sprite.
            if (life >= 1 && life <= itemSprites.Length)
            {
                itemRender.sprite = itemSprites[life - 1];
            }
        }


        public override void OnUpdate()
        {
            if (kinds == 2)
            {
                UpdateVirus();
            }
        }

        public override void OnMoveFinished()
        {
            if (kinds == 3 || kinds == 4)
            {

                if (LevelManager.Instance.CheckOnTheExit(square))
                {
                    Destroy(true, 0);
                }

            }
        }
        public void UpdateVirus()
        {
            // Nothing happens while the level's grow flag is off.
            if (!LevelManager.Instance.GetVirusGrowFlag())
            {
                return;
            }
            // The first call after updateFlag was cleared only sets it again, so a fresh or reset
            // virus waits one update before it spreads.
            if (!updateFlag)
            {
                updateFlag = true;
                return;
            }
            // Clears the flag on every virus with this id, so the other viruses' next calls only
            // re-arm them, and then sets this one's flag again. Random viruses and random
            // neighbours are tried until a neighbour has an uncovered id 0 item, so at most one
            // spread happens per call.
            List<Item> vList = LevelManager.Instance.GetAllItemByID(baseData.id);
            foreach (Item vv in vList)
            {
                vv.updateFlag = false;
            }
            updateFlag = true;
            bool getFlag = false;
            while (!getFlag && vList.Count > 0)
            {
                int rnd = Random.Range(0, vList.Count);
                Item tar = vList[rnd];
                List<Square> neibor = LevelManager.Instance.GetNeighbors(tar.square, true);
                while (neibor.Count > 0)
                {
                    int rnd2 = Random.Range(0, neibor.Count);
                    Square t = neibor[rnd2];
                    if (t != null && t.MiddleItem != null && t.CoverItem == null && t.MiddleItem.baseData.id == 0)
                    {
                        getFlag = true;
                    }
                    if (getFlag)
                    {
                        BaseItemData d = baseData;
                        d.hp = 1;
                        // The new item is built from this obstacle's data with hp 1 and placed on
                        // the chosen square.
                        Item item = ItemFactory.Instance.CreateItem(d);
                        item.updateFlag = false;
                        t.AddItem(item);
                        item.PlayAnimation("ChangeToVirus");
                        AppFacade.Instance.GetManager<LuaFramework.SoundManager>("SoundManager").Play("Sounds/sound_create_chocolate", Vector3.zero, 1, true);
                        break;
                    }
                    else
                    {
                        // A failing neighbour is removed so each is tried only once. A virus with
                        // no neighbours left is removed from vList, and the search ends when the
                        // list is empty.
                        neibor.Remove(t);
                    }
                }
                if (!getFlag)
                {
                    vList.Remove(tar);
                }
            }
        }
    }
}
