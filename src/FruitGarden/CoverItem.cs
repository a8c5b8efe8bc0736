/*
 * Cover-layer item that takes external crushes only when kinds is 1. Each crush removes one life,
 * refreshing the item while life remains and destroying it at zero. In both cases it syncs
 * baseData.hp, raises the external-crash event and plays a particle. Destroy and Release follow
 * the same flow as the bottom item.
 */
using UnityEngine;
using DG.Tweening;
using FruitGarden;
namespace FruitGarden
{
    public class CoverItem : Item
    {
        public bool CanLock;

        public override bool OnExternalCrush(CrashType type, Item crushItem = null)
        {
            // Any other kinds value leaves life untouched and reports false.
            if (kinds == 1)
            {
                life -= 1;
                // With life 2, the first crush leaves 1 and refreshes, and the second reaches 0
                // and destroys. If life was already 0, it drops to -1 and falls through to false.
                if (life == 0)
                {
                    //消失
                    Destroy();
                    baseData.hp = life;

                    GlobalDelegate.OnItemExterCrash(this);
                    EffectManager.Instance.PlayParticle(baseData, transform.position);
                    return true;
                }
                else if (life > 0)
                {
                    // 刷新状态
                    Refresh();
                    baseData.hp = life;

                    GlobalDelegate.OnItemExterCrash(this);
                    EffectManager.Instance.PlayParticle(baseData, transform.position);

                    return true;
                }
            }
            return false;
        }
        public override void Release()
        {
            // Clears the square's link only if it still points here, so another cover now on that
            // square keeps its link.
            if (square != null && square.CoverItem == this)
            {
                square.CoverItem = null;
            }
            destroying = false;
            ItemFactory.Instance.Release(baseData.id, this.gameObject);
        }

        public override  void Destroy(bool es = true, float delay = 0)
        {
            if (destroying)
            {
                return;
            }
            destroying = true;
            LevelManager.Instance.GameState = GameState.DESTROYING;
            AppFacade.Instance.SendMessageCommand("ItemDestroy", this);
            LevelManager.Instance.AddItemDestroyData(this.baseData);

            //外部消除
            transform.DOScale(Vector3.zero, DESTROY_TIME).OnComplete(() =>
            {
                Release();
            });
        }
    }
}
