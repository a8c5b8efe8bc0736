/*
 * Base behaviour for pieces that occupy a square's MiddleItem slot and can fall or be swapped.
 * Falling happens in two phases. First the board calls FallTo or AddPath for each step, which
 * moves square ownership at once and queues FallInfo entries. Then FallAtPath turns that queue
 * into one DOTween sequence whose end runs OnFallFinished, which raises OnEndFall and clears the
 * queue. Swaps tween the object and, when asked, exchange the two squares' MiddleItem references
 * once the move finishes. Destroy plays a shrink or hides the object, then Release detaches it
 * from its square and returns it to the ItemFactory pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using LuaFramework;
using UnityEngine;

namespace FruitGarden {
    public class MiddleItem : Item {
         protected static string SOUND_FALL   = "Sounds/sound_throw";
        /// <summary>
        /// These events are static, so every MiddleItem shares the same listeners. FallAtPath
        /// raises the begin event and OnFallFinished the end event, each passing the item itself.
        /// </summary>
        protected static MiddleItemStateEvent m_OnBeginFall = new MiddleItemStateEvent();
        protected static MiddleItemStateEvent m_OnEndFall = new MiddleItemStateEvent();
        //下落路径列表
        List<FallInfo> _fallPath;
        //自定义下落路径列表
        List<Vector3> _v3FallPath;
        SoundManager soundMgr;
        public static MiddleItemStateEvent OnBeginFall {
            get {
                return m_OnBeginFall;
            }
        }
        public static MiddleItemStateEvent OnEndFall {
            get {
                return m_OnEndFall;
            }
        }
        //中间物是否能下落
        public bool canFall = false;
        //是否在下落
        public bool isFalling = false;
        //是否可以交换
        public bool CanSwitch = false;
        //是否在交换
        public bool isSwitching = false;
        //在消除和下落时不能再被交换
        public bool busy = false;
        //新生成
        public bool newGen;

        /// <summary>
        /// The fall path lists are created here, so FallTo, AddPath and FallAtPath depend on Awake
        /// having run first.
        /// </summary>
        protected virtual void Awake () {
            soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
            base.Awake();
            _fallPath = new List<FallInfo>();
            _v3FallPath = new List<Vector3>();
        }

        public override void ResetItem()
        {
            // A reused pooled item also has any hint pulse stopped and its scale restored through
            // StopTips.
            base.ResetItem();
            StopTips();
        }

        //是否能无匹配交换
        public virtual bool CanNoMoreMatchSwitch()
        {
            // True only for ids 0 and 15; subclasses can override this.
            return baseData.id == 0 || baseData.id == 15;
        }

        //是否特殊
        public virtual bool IsSpecial()
        {
            // Ids 0, 15, 16 and 17 count as special here.
            return baseData.id == 0 || baseData.id == 15 || baseData.id == 16 || baseData.id == 17;
        }

        //是否普通
        public virtual bool IsNormal()
        {
            // Any id except 0 counts as normal, so ids 15, 16 and 17 are both special and normal,
            // while id 0 is special only.
            return baseData.id != 0;
        }
        //下落
        //返回false表示道具在下落中
        //trans为下一个下落的目标
        //返回true表示开始下落
        public virtual bool FallTo(Square target, FallInfo info)
        {
            // Refuses while busy. Within this class busy is cleared only by Release, so an item
            // accepts just one FallTo step per life.
            if(target == null || busy)
            {
                return false;
            }
            busy = true;
            //目前途径的道具，下落不会销毁
            square.MiddleItem = null;
            // The item leaves its old square and claims the target before any animation starts, so
            // board logic sees the new position while the tween still runs. The step is queued for
            // FallAtPath.
            square = target;
            target.MiddleItem = this;
            _fallPath.Add(info);
            return true;
        }

        public virtual void OnFalling() {

        }
        //一次下落已结束
        protected virtual void OnFallFinished()
        {
            isFalling = false;
            // Animator parameters are set only when the animator is initialized. Listeners run
            // next, then OnMoveFinished for subclasses, and finally the path is cleared so the
            // next fall starts empty.
            if (animator.isInitialized) {
                animator.SetBool("onfalling", isFalling);
                animator.SetTrigger("fallfinished");
            }
            m_OnEndFall.Invoke(this);
            float land = transform.position.y;
            OnMoveFinished();
            _fallPath.Clear();

        }

        //播放交换动画
        public virtual void SwitchTo(Square target, bool callOnComplete = false)
        {
            if(target == null)
            {
                return;
            }
            // Sets GameState to SWITCHING and tweens over 0.3 seconds. Without callOnComplete no
            // slots are exchanged and isSwitching is cleared at once while the tween still plays,
            // so only a call with callOnComplete true updates the board.
            float time = 0.3f;
            isSwitching = true;
            LevelManager.Instance.GameState = GameState.SWITCHING;
            Tweener mover = transform.DOMove(target.transform.position, time);
            if (callOnComplete)
            {
                mover.OnComplete(() =>
                {
                    // Inside the callback, square still refers to this item's starting square. The
                    // items' square links are swapped first and then the squares' slots, so sq
                    // ends up holding the target's item and targetSq holds this one.
                    // CheckSwitchType then receives the squares in that order.
                    int row = square.row;
                    int targetRow = target.row;
                    int col = square.col;
                    int targetCol = target.col;

                    Square sq = LevelManager.Instance.GetSquare(row, col);
                    Square targetSq = LevelManager.Instance.GetSquare(targetRow, targetCol);

                    square = targetSq;
                    target.MiddleItem.square=sq;

                    MiddleItem temp = sq.MiddleItem;
                    sq.MiddleItem = targetSq.MiddleItem;
                    targetSq.MiddleItem = temp;

                    isSwitching = false;
                    LevelManager.Instance.CheckSwitchType(sq,targetSq);
                });
            }
            else
            {
                isSwitching = false;
            }
        }
        public void SwitchWithSquare(Square target)
        {
            // Performs the same exchange as the SwitchTo callback, with no tween, state change or
            // CheckSwitchType. The target must already hold a MiddleItem.
            int row = square.row;
            int targetRow = target.row;
            int col = square.col;
            int targetCol = target.col;

            Square sq = LevelManager.Instance.GetSquare(row, col);
            Square targetSq = LevelManager.Instance.GetSquare(targetRow, targetCol);
            square = targetSq;
            target.MiddleItem.square = sq;

            MiddleItem temp = sq.MiddleItem;
            sq.MiddleItem = targetSq.MiddleItem;
            targetSq.MiddleItem = temp;
        }

        /// <summary>
        /// Built once and kept alive with auto-kill off, so ShowTips can restart it and StopTips
        /// can pause it. It punches the scale by 0.08 on each axis over 4 seconds and loops forever
        /// after a 2 second delay.
        /// </summary>
        private Tweener tipsTween;
        public void ShowTips()
        {
            if (tipsTween == null)
            {
                tipsTween = transform.DOPunchScale(Vector3.one * 0.08f, 4, 2, 0.01f);
                tipsTween.SetAutoKill(false);
                tipsTween.SetLoops(-1);
                tipsTween.SetDelay(2f);
                tipsTween.SetEase(Ease.Linear);
                tipsTween.Pause();
            }
            // Restart replays the tween from the start, delay included, so each call waits again
            // before pulsing.
            tipsTween.Restart();
        }
        public void StopTips()
        {
            if (tipsTween == null)
            {
                return;
            }
            // Scale is reset to originalScale because pausing in the middle of a punch would leave
            // the item resized.
            transform.localScale = originalScale;
            tipsTween.Pause();
        }
        //返回交换
        public virtual void ReSwitchTo(Square target, bool callOnComplete = false)
        {
            if (target == null)
            {
                return;
            }
            // Works like SwitchTo but sets RESWITCHING and never calls CheckSwitchType, so the
            // swap back only restores the slots.
            float time = 0.3f;
            isSwitching = true;
            LevelManager.Instance.GameState = GameState.RESWITCHING;
            Tweener mover = transform.DOMove(target.transform.position, time);
            if (callOnComplete)
            {
                mover.OnComplete(() =>
                {
                    int row = square.row;
                    int targetRow = target.row;
                    int col = square.col;
                    int targetCol = target.col;

                    Square sq = LevelManager.Instance.GetSquare(row, col);
                    Square targetSq = LevelManager.Instance.GetSquare(targetRow, targetCol);

                    square = targetSq;
                    target.MiddleItem.square = sq;

                    MiddleItem temp = sq.MiddleItem;
                    sq.MiddleItem = targetSq.MiddleItem;
                    targetSq.MiddleItem = temp;

                    isSwitching = false;
                });
            }
            else
            {
                isSwitching = false;
            }
        }

        //下落
        public virtual void FallAtPath(List<FallInfo> squareList = null)
        {
            // For each step, time is that leg's duration and DeltaTime is its start offset in the
            // sequence. Below step 4 each leg is 0.014 seconds shorter than the one before it,
            // starting from 0.135, and the offset is the sum of the earlier legs. For step 2, time
            // is 0.135 - 0.028 = 0.107 and DeltaTime is 0.27 - 0.014 = 0.256, which equals 0.135 +
            // 0.121. From step 4 on every leg lasts 0.079, starting at 0.456, so step 6 begins at
            // 0.456 + 2 × 0.079 = 0.614.
            float speed1Time = 0.135f;
            float deltaSpeed = 0.014f;
            int decSpeedCount = 4;

            // Null means use the queue built by FallTo and AddPath. An empty list returns without
            // touching isFalling or raising any events.
            if(squareList == null)
            {
                squareList = _fallPath;
            }
            if(squareList.Count <= 0)
            {
                return;
            }
            Sequence tweenSeq = DOTween.Sequence();
            for (int i = 0; i < squareList.Count; i++)
            {
                FallInfo info = squareList[i];
              
                //下降时间
                float time;
                //下降的总时间
                float DeltaTime;
                if (info.Step < decSpeedCount)
                {
                    //从最高速下降
                    time = speed1Time - info.Step * deltaSpeed;
                    DeltaTime = info.Step * speed1Time - info.Step * (info.Step - 1) * deltaSpeed / 2;
                }
                else
                {
                    time = speed1Time - decSpeedCount * deltaSpeed;
                    DeltaTime = decSpeedCount * speed1Time - decSpeedCount * (decSpeedCount - 1) * deltaSpeed / 2;
                    DeltaTime += (info.Step - decSpeedCount) * time;
                }

                //第一个且为门则构造上一个的抛去
                if (info.IsDoor && i == 0)
                {
                    // When the first leg goes through a door, a pooled copy of this item drops
                    // 0.512 units from the current spot and is then destroyed, while this item
                    // jumps to the target's GetUpPos and falls from there.
                    Item item = ItemFactory.Instance.CreateItem(baseData);
                    item.transform.position = transform.position;
                    Tweener tweener = item.transform.DOMove(item.transform.position + Vector3.down * 0.512f, time).SetEase(Ease.Linear).OnComplete(() =>
                     {
                         GameObject.Destroy(item.gameObject);
                     });
                    transform.position = info.Target.GetUpPos();
                    tweenSeq.Insert(DeltaTime, tweener);
                }

                Tweener tween = transform.DOMove(info.Target.transform.position, time);
                // When the next leg goes through a door, the same copy-and-jump happens only once
                // this leg's tween completes, and the copy's tween is inserted into the already
                // running sequence at the next leg's offset.
                if (i + 1 < squareList.Count)
                {
                    FallInfo next = squareList[i + 1];
                    if (next.IsDoor)
                    {
                        float nextSpeed;
                        float nextDeltaT;
                        if (next.Step < decSpeedCount)
                        {
                            //从最高速下降
                            nextSpeed = speed1Time - next.Step * deltaSpeed;
                            nextDeltaT = next.Step * speed1Time - next.Step * (next.Step - 1) * deltaSpeed / 2;
                        }
                        else
                        {
                            nextSpeed = speed1Time - decSpeedCount * deltaSpeed;
                            nextDeltaT = decSpeedCount * speed1Time - decSpeedCount * (decSpeedCount - 1) * deltaSpeed / 2;
                            nextDeltaT += (next.Step - decSpeedCount) * nextSpeed;
                        }

                        tween.OnComplete(() =>
                        {
                            Item item = ItemFactory.Instance.CreateItem(baseData);
                            item.transform.position = transform.position;
                            Tweener t = item.transform.DOMove(item.transform.position + Vector3.down * 0.512f, nextSpeed).SetEase(Ease.Linear).OnComplete(() =>
                            {
                                GameObject.Destroy(item.gameObject);
                            });
                            transform.position = next.Target.GetUpPos();
                            tweenSeq.Insert(nextDeltaT, t);
                        });
                    }
                }

                // Every leg is inserted at an absolute offset, so the order of the Insert calls
                // does not affect timing.
                tweenSeq.Insert(DeltaTime, tween);

                //线性
                tween.SetEase(Ease.Linear);

            }
            // OnFallFinished is appended after the last leg, so it runs once per FallAtPath call.
            tweenSeq.AppendCallback(OnFallFinished);
            isFalling = true;
            animator.SetBool("onfalling", isFalling);
            m_OnBeginFall.Invoke(this);
            // newGen is cleared the first time the item falls.
            if (newGen)
            {
                newGen = false;
            }
            tweenSeq.Play();
        }

        public void AddPath(Square next, int step)
        {
            _fallPath.Add(new FallInfo(step, next));
        }

        public override void Release()
        {
            // Resets the flags so the pooled object comes back clean. The square slot is cleared
            // only if it still points here, which leaves alone a square that another item has
            // already taken.
            isFalling = false;
            isSwitching = false;
            busy = false;
            newGen = false;
            if (square != null && square.MiddleItem == this)
            {
                square.MiddleItem = null;
            }
            destroying = false;
            ItemFactory.Instance.Release(baseData.id, this.gameObject);
        }

        public override void Destroy(bool es = true, float delay = 0)
        {
            // The destroying flag turns repeat calls into no-ops until Release clears it.
            if(destroying)
            {
                return;
            }
            destroying = true;
            // Marks the square dirty, sets GameState to DESTROYING, notifies ItemDestroy listeners
            // and records the destroy, all before the target check.
            if(square != null)
            {
                square.dirty = true;
            }
           
            LevelManager.Instance.GameState = GameState.DESTROYING;
            AppFacade.Instance.SendMessageCommand("ItemDestroy", this);
            LevelManager.Instance.AddItemDestroyData(baseData);

            //查看该障碍物是否是目标
            int targetID = LevelManager.Instance.CheckTarget(baseData);
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.02f);
            // If the item counts toward a target that still needs pieces, it is hidden at once and
            // the sequence simply waits. Otherwise it shrinks to zero with InQuart. Either way
            // Release runs after 0.02 seconds plus DESTROY_TIME.
            if (targetID !=-1 && LevelManager.Instance.gameData.targetCount[targetID] > 0)
            {
                gameObject.SetActive(false);
                seq.AppendInterval(DESTROY_TIME);

            }else
            {
                seq.Append( transform.DOScale(Vector3.zero, DESTROY_TIME).SetEase(Ease.InQuart));
            }

            seq.AppendCallback(() =>
            {
                Release();
            });
            seq.Play();
          
        }


    }
}
