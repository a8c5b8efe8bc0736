/*
 * Bottom-layer item whose destruction runs once. Destroy flags it, sets the destroying game state,
 * sends an ItemDestroy message, records the data and scales it to zero. When the tween finishes,
 * Release unlinks it from its square and hands the object back to ItemFactory by id.
 */
using UnityEngine;
using DG.Tweening;
using FruitGarden;

namespace FruitGarden
{
    public class BottomItem : Item
    {
        public override void Release()
        {
            if (square != null && square.BottomItem == this)
            {
                square.BottomItem = null;
            }
            // Cleared before handing back so a reused instance can be destroyed again.
            destroying = false;
            ItemFactory.Instance.Release(baseData.id, this.gameObject);
        }

        public override  void Destroy(bool es = true , float delay  = 0)
        {
            if (destroying)
            {
                return;
            }
            destroying = true;
            LevelManager.Instance.GameState = GameState.DESTROYING;
            AppFacade.Instance.SendMessageCommand("ItemDestroy", this);
            LevelManager.Instance.AddItemDestroyData(this.baseData);

            transform.DOScale(Vector3.zero, DESTROY_TIME).OnComplete(() =>
            {
                Release();
            });
        }
    }
}
