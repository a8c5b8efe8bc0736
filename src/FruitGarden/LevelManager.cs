/*
 * Runs one match-three level. StartGame builds a board of Square objects from LevelData over
 * several frames. After that, the GameState setter runs each state's entry action, and
 * HandleGameState, polled from Update, waits for each state's exit condition. A move goes from
 * PLAYING through SWITCHING, or RESWITCHING when nothing matches, then DESTROYING, TWEENING and
 * FALLING. FALLING repeats global matching and refilling until the board is stable, then returns
 * to PLAYING or, after a win, fires leftover specials and bonus moves. Every query reads
 * _squareArray, the cached allSquares list and data, so StartGameCor must have finished first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FruitGarden;
using LuaFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util = LuaFramework.Util;

namespace FruitGarden
{
    /// <summary>
    /// Scene component that owns the grid, the game state and the scoring of one level. Only one
    /// instance is kept in _instance: the Instance getter creates it lazily, Awake stores itself
    /// when the field is empty, and OnDestroy clears the field only when it points at this
    /// component.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// World units between the centres of neighbouring cells. StartGameCor shifts the grid
        /// origin by half the grid size in these units, and CalculateItemFall spawns new items one
        /// gap above their generator. The door effect offset of 0.256 in SetAsDoor is exactly half
        /// of this gap.
        /// </summary>
        private const float CellGap = 0.512f;
        /// <summary>
        /// Stored singleton. Written by the Instance getter and by Awake, cleared by OnDestroy.
        /// </summary>
        private static LevelManager _instance;
        /// <summary>
        /// Lock object for the double-checked creation in the Instance getter.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// Set by PauseGame and cleared by ResumeGame and InitGameData. Only HandleInput reads it,
        /// so pausing blocks clicks but leaves the state machine running.
        /// </summary>
        private bool m_IsPause;
        /// <summary>
        /// Cache of every existing square in row-major order, filled lazily by GetAllSquares and
        /// reset to null near the end of StartGameCor. Every caller receives this same list object,
        /// so sorting or changing it alters what all later callers see.
        /// </summary>
        private List<Square> allSquares;
        /// <summary>
        /// Door lookup keyed by the entrance square. A non-null entry at [row, col] means items
        /// falling from that square continue at the entry's end square instead of the square below.
        /// AdjustDoor rebuilds it for each level.
        /// </summary>
        private RelationData[,] doorMap;
        /// <summary>
        /// Reverse door lookup keyed by the end square. CheckVerticalAccess uses it to walk upward
        /// from an end square back to the door's entrance.
        /// </summary>
        private RelationData[,] doorEndMap;
        private GameObject BG;
        private GameBG m_GameBG;
        public int locationLevel;
        /// <summary>
        /// Counts destroyed items through AddItemDestroyData. StartGameCor creates a new one per
        /// level, and OnGameWin saves it only when the level had no stars stored before the win.
        /// </summary>
        private ItemDestroyData itemDestroyData;
        public Transform startPos;
        public Transform cell;
        public Transform itemsRoot;
        public Transform selectFrame;
        /// <summary>
        /// While true, HandleInput ignores clicks and IsTweeningDone reports false, so TWEENING
        /// cannot advance to FALLING. Sequential crashes, the three-line effects, the colour clear
        /// and prop animations set it and clear it again when they finish.
        /// </summary>
        private bool m_TweenFlag;
        public LevelData data;
        public GameData gameData;
        public TextAsset levelJson;
        /// <summary>
        /// Read and written through GetVirusGrowFlag and SetVirusGrowFlag. It is reset to true on
        /// every entry into PLAYING while the game has no result yet.
        /// </summary>
        private bool VirusCanGrow;
        /// <summary>
        /// Result of the last CheckWinOrLose. While either flag is set, CheckWinOrLose returns at
        /// once and the PLAYING entry skips combo praise and hints. StartGame and ContinueLife
        /// clear both flags.
        /// </summary>
        private bool m_IsWin;
        private bool m_IsLose;
        public LuaFramework.SoundManager SoundMgr;
        public GameObject squarePrefab;
        public GameObject itemPrefab;
        public GameObject cellMaskPrefab;
        public GameObject interBarPrefab;
        public GameObject outerBarPrefab;
        public GameObject doorPrefab;
        public GameObject exitPrefab;
        public Transform barRoot;
        /// <summary>
        /// Grid indexed [row, col]. Entries are null where the level has no cell, so all lookups go
        /// through GetSquare, which also checks the bounds.
        /// </summary>
        private Square[,] _squareArray;
        private SpriteMask m_SpriteMask;
        private GameObject m_MaskObj;
        /// <summary>
        /// The square picked first in a two-step swap. Both the pointer-event path and HandleInput
        /// use it, and ResetSelect clears it.
        /// </summary>
        private Square _selectSquare;
        private GameObject _selectObj;
        /// <summary>
        /// True between the first OnSquareDown and the swap attempt that follows. Only the
        /// pointer-event path reads it.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Set by the first OnGameFailed of an attempt so the failure message goes out once.
        /// OnGameWin sends its own message only while this flag is still false.
        /// </summary>
        private bool hasFirstLose;
        /// <summary>
        /// A successful swap clears this flag. Once the cascade settles, FALLING then passes
        /// through UPDATE exactly once before returning to PLAYING. StartGameCor sets it, so the
        /// first settle after setup skips that pass.
        /// </summary>
        private bool m_IsUpdate;
        /// <summary>
        /// Squares of row 0, collected while the grid is built.
        /// </summary>
        private List<Square> _createrList;
        /// <summary>
        /// Passed to Square.FindMatchAround by GetMatch so that squares already placed in a found
        /// group are skipped as starting points. GetMatch and the parameterless DoGlobalMatch clear
        /// it at their start.
        /// </summary>
        private Dictionary<int, Square> _globalMatchMap;
        private Transform m_ObjsRoot;
        private Transform m_HidePos;
        private Transform m_ShowPos;
        private List<List<MiddleItem>> newGenItem;
        /// <summary>
        /// Recomputed on every pass of CalculateItemFall for item ids 11 and 13. A flag is true
        /// when that target is still open and no such item is on the board.
        /// </summary>
        public bool NeedGenExitItem1;
        public bool NeedGenExitItem2;
        private LayerMask m_SquareLayer;
        /// <summary>
        /// Current and previous state. Only the GameState setter writes them, so
        /// m_OnGameStateChanged listeners always receive the pair (new, previous).
        /// </summary>
        private GameState m_GameState;
        private GameState m_PreGameState;
        private GameObject hammerAnimObj;
        private GameObject crossAnimObj;
        private bool m_NeedUpdateSpriteMask;
        private Square currentSelect;
        /// <summary>
        /// Solutions found by DoGlobalMatch(true) in the FALLING poll. The DESTROYING poll resolves
        /// one entry per frame and removes it.
        /// </summary>
        private List<Solution> currentSolutions;
        private Vector3 cellHasAdsPos = default(Vector3);
        private Vector3 cellNoAdsPos = default(Vector3);

        /// <summary>
        /// Raised at the end of every entry into PLAYING and PAUSE respectively.
        /// </summary>
        private readonly VoidEvent m_OnGamePlaying = new VoidEvent();
        private readonly VoidEvent m_OnGamePause = new VoidEvent();
        /// <summary>
        /// Raised by the GameState setter with (new, previous) on each real change of state. Awake
        /// subscribes GameStateChanged to it.
        /// </summary>
        private readonly GameStateEvent m_OnGameStateChanged = new GameStateEvent();

        private List<Item> destroyList = new List<Item>();
        private List<MiddleItem> fallList = new List<MiddleItem>();
        private Sprite[] roadSprites = new Sprite[12];
        /// <summary>
        /// Door and exit effect objects made during setup. EndGame destroys them and clears the
        /// list.
        /// </summary>
        private List<GameObject> cellMaskList = new List<GameObject>();
        /// <summary>
        /// Per-cell flags used by DoGlobalMatch(bool) to keep accepted solutions from sharing
        /// squares. Because the array is fixed at 9 by 9, that method needs a grid of at most 9
        /// rows and 9 columns.
        /// </summary>
        private bool[,] solutionMask = new bool[9, 9];
        /// <summary>
        /// Scratch lists for MatchAnaliz. Key 0 holds the run found upward, 1 downward, 2 leftward
        /// and 3 rightward. Every call clears and refills them, so their contents are only valid
        /// until the next call; the Solution copies what it needs.
        /// </summary>
        private Dictionary<int, List<Square>> sides = new Dictionary<int, List<Square>>()
        {
            { 0, new List<Square>() },
            { 1, new List<Square>() },
            { 2, new List<Square>() },
            { 3, new List<Square>() }
        };
        /// <summary>
        /// Step directions for the ring walk in SukuElliminateCor, which adds a vector's x to the
        /// row and its y to the column. So up moves one column right, right moves one row down,
        /// down moves one column left and left moves one row up.
        /// </summary>
        private Vector3[] dirVector = new Vector3[] { Vector3.up, Vector3.right, Vector3.down, Vector3.left };
        
        /// <summary>
        /// Returns the live instance, creating it from the Prefabs/Level resource on first use
        /// behind a double-checked lock.
        /// </summary>
        public static LevelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockObject)
                    {
                        if (_instance == null)
                        {
                            // When the prefab is active, its Awake runs inside Instantiate and may
                            // already store the new component in _instance. The lookup below then
                            // returns that same component.
                            GameObject prefab = Resources.Load<GameObject>("Prefabs/Level");
                            GameObject go = Instantiate(prefab);
                            go.name = "Level";
                            if (go == null)
                            {
                                return null;
                            }

                            _instance = go.GetComponent<LevelManager>();
                            // Adds the component when the prefab lacks one, so a loaded prefab
                            // always yields a LevelManager.
                            if(_instance == null)
                                _instance = go.AddComponent<LevelManager>();
                            return _instance;
                        }
                    }
                }
                return _instance;
            }
        }
        
        public bool IsWin
        {
            get { return m_IsWin; }
        }
        public bool IsLose
        {
            get { return m_IsLose; }
        }

        public GameStateEvent OnGameStateChanged
        {
            get { return m_OnGameStateChanged; }
        }

        /// <summary>
        /// Item waiting to be dropped onto the board. ReadyStartGame consumes it and sets it back
        /// to null.
        /// </summary>
        public BaseItemData GiftData = null;
        
        /// <summary>
        /// Central state switch. The setter runs the entry action for a new state, while
        /// HandleGameState polls the current state every frame for its exit condition.
        /// </summary>
        public GameState GameState
        {
            get
            {
                return m_GameState;
            }

            set
            {
                // Assigning the current value is ignored: no event fires and no entry action runs.
                // Code that needs FALLING to plan falls again must first move to another state.
                if(m_GameState == value)
                    return;
                
                m_PreGameState = m_GameState;
                m_GameState = value;

                // Listeners run before the entry action below, so GameStateChanged sees that
                // PLAYING was left before any new work starts.
                m_OnGameStateChanged.Invoke(m_GameState, m_PreGameState);
                

                if (value == FruitGarden.GameState.PLAYING)
                {
                     // CheckWinOrLose may assign Win or OVER from inside this branch. That
                     // re-enters the setter and runs that entry action first. The rest of this
                     // branch still runs afterwards, including ResetSelect and m_OnGamePlaying.
                     CheckWinOrLose();
                     ResetSelect();

                    // Only a game that is still in progress gets combo praise, the per-move flag
                    // reset and a fresh guide or hint search.
                    if (!m_IsWin && !m_IsLose)
                    {
                        ResetGameData();
                        ReSetGameFlag();
                        LevelGuideManager.Instance.ResetGuide();
                        // The AI hint search runs only when no guide step started.
                        if (!LevelGuideManager.Instance.CheckDoGuide())
                        {
                            AI.Instance.OnCheckPossibleCombines();
                        }
                    }

                    m_OnGamePlaying.Invoke();
                }
                else if (value == FruitGarden.GameState.PAUSE)
                {
                    m_OnGamePause.Invoke();
                }
                else if (value == FruitGarden.GameState.SWITCHING)
                {
                }
                else if (value == FruitGarden.GameState.FALLING)
                {
                    // Entering FALLING plans and starts new falls only when every middle item has
                    // landed; the FALLING poll then waits for those falls before matching. If
                    // items are still falling, the state drops to TWEENING, which returns to
                    // FALLING once tweens and destroys are done.
                    if (IsAllItemsFallFinish())
                    {
                        CalculateItemFall();
                        StartItemFallAnim();
                    }
                    else
                    {
                        this.GameState = GameState.TWEENING;
                    }
                }
                else if (value == FruitGarden.GameState.OVER)
                {
                    // Reports the failure, once per attempt, and shows the out-of-moves page.
                    Instance.OnGameFailed();
                    PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.OutOfLimitPage>();
                }
                else if (value == GameState.Win)
                {
                    // Win plays the bonus sound and starts HandleBonusTime once the praise word
                    // has finished.
                    SoundMgr.Play("Sounds/sound_bonus_time", Vector3.zero, 1, true);
                    EffectManager.Instance.PopPraiseWord(EffectName.MOVE_BONUS, 0, () =>
                    {
                        HandleBonusTime();
                    });
                }
                else if (value == FruitGarden.GameState.UPDATE)
                {
                    // UPDATE runs the per-square updates and road rotation right away. The UPDATE
                    // poll then moves straight on to TWEENING.
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// True only while PLAYING, with no win or loss recorded and no guide running.
        /// </summary>
        public bool CanShowUI()
        {
            return !(Instance.IsWin || Instance.IsLose || Instance.GameState != GameState.PLAYING || LevelGuideManager.Instance.guideing);
        }
        
        /// <summary>
        /// Leaving PLAYING for any other state clears the AI hints.
        /// </summary>
        protected void GameStateChanged(GameState current, GameState pre)
        {
            if (pre == FruitGarden.GameState.PLAYING)
            {
                if(current != FruitGarden.GameState.PLAYING)
                {
                    AI.Instance.ResetTips();
                }
            }
        }
        
        /// <summary>
        /// Finds child transforms by fixed names and loads prefabs from Resources. The Level prefab
        /// must therefore contain ObjsRoot, ObjsRoot/Cells, ObjsRoot/BarRoot, ObjsRoot/CellMask,
        /// HidePos, ShowPos, StartPos, SelectFrame and BGs, or the lookups here and in
        /// initSpriteMask fail.
        /// </summary>
        protected void Awake()
        {
            // Keeps the first instance. A second component leaves _instance unchanged but still
            // wires itself up below.
            if (_instance == null)
            {
                _instance = this;
            }
            
            m_ObjsRoot = transform.Find("ObjsRoot");
            m_HidePos = transform.Find("HidePos");
            m_ShowPos = transform.Find("ShowPos");
            
            squarePrefab = Resources.Load<GameObject>("Prefabs/Square");
            startPos =  transform.Find("StartPos");
            cell = transform.Find("ObjsRoot/Cells");
            barRoot = m_ObjsRoot.Find("BarRoot");
            selectFrame = transform.Find("SelectFrame");
            m_SquareLayer = LayerMask.NameToLayer("Square");
            
            cellMaskPrefab = Resources.Load<GameObject>("Prefabs/CellMask");
            interBarPrefab = Resources.Load<GameObject>("Prefabs/inter_bar");
            outerBarPrefab = Resources.Load<GameObject>("Prefabs/outer_bar");
            doorPrefab = Resources.Load<GameObject>("Effects/Common/effect_WarpGate");
            exitPrefab = Resources.Load<GameObject>("Prefabs/exit"); // 收集口

            newGenItem = new List<List<MiddleItem>>();
            _globalMatchMap = new Dictionary<int, Square>();

            SoundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");

            // These crash callbacks are static delegates, so whichever LevelManager ran Awake last
            // receives them.
            GlobalDelegate.OnItemInterCrash = OnItemInterCrash;
            GlobalDelegate.OnItemExterCrash = OnItemExterCrash;
            m_OnGameStateChanged.AddListener(GameStateChanged);
            
            hammerAnimObj = Resources.Load<GameObject>("Prefabs/Hammer");
            crossAnimObj = Resources.Load<GameObject>("Prefabs/Cross");

            // The background stays hidden until StartGame shows it; EndGame hides it again.
            BG = transform.Find("BGs").gameObject;
            m_GameBG = BG.GetComponent<GameBG>();
            BG.SetActive(false);
            
            // Runs last so the mask references exist before any level starts.
            initSpriteMask();
        }

        /// <summary>
        /// Halts state polling by setting NONE, then slides the board to the hide point over one
        /// second and runs callback, if given, when the slide ends.
        /// </summary>
        public void ExitGame(System.Action callback)
        {
            GameState = GameState.NONE;
            m_ObjsRoot.DOMove(m_HidePos.transform.position,1,false).SetEase(Ease.InOutBack).OnComplete(()=>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Keeps the level object hidden until StartGame activates it.
        /// </summary>
        public void init()
        {
            gameObject.SetActive(false);
        }
        
        private void ReSetGameFlag()
        {
            VirusCanGrow = true;
        }

        /// <summary>
        /// Stars earned by the current score, never fewer than 1. Example: with thresholds 1000,
        /// 3000 and 5000, a score of 3500 passes the first two tests and returns 2. A score of 500
        /// passes none and is raised to 1.
        /// </summary>
        public int GetCurrentStarCount()
        {
            int current = 0;
            if (gameData.totalScore >= data.star1)
            {
                current = 1;
            }
            if (gameData.totalScore >= data.star2)
            {
                current = 2;
            }
            if (gameData.totalScore >= data.star3)
            {
                current = 3;
            }

            if (current < 1)
            {
                current = 1;
            }
            return current;
        }

        /// <summary>
        /// Caches the mask object, its SpriteMask and the item root beneath it. SetMaskTexture and
        /// StartGameCor rely on these.
        /// </summary>
        private void initSpriteMask()
        {
            itemsRoot = transform.Find("ObjsRoot/CellMask/Items");
            m_MaskObj = transform.Find("ObjsRoot/CellMask").gameObject;
            m_SpriteMask = m_MaskObj.GetComponent<SpriteMask>();
        }

        /// <summary>
        /// Wraps the whole texture in a sprite with a centre pivot and 99.6 pixels per world unit
        /// and gives it to the mask, which limits where items are drawn.
        /// </summary>
        private void SetMaskTexture(Texture2D tex2d)
        {
            this.m_SpriteMask.sprite = Sprite.Create(tex2d,new Rect(0,0,tex2d.width,tex2d.height),new Vector2(0.5f,0.5f),99.6f);
        }
        
        public void SetVirusGrowFlag(bool flag)
        {
            VirusCanGrow = flag;
        }

        public bool GetVirusGrowFlag()
        {
            return VirusCanGrow;
        }
        
        /// <summary>
        /// Starts the bonus-moves coroutine. It is called after the Win praise word and from the
        /// FALLING poll when a won board has no specials left but moves remain.
        /// </summary>
        public void HandleBonusTime()
        {
            StartCoroutine(OnHandleBonusTime());
        }

        /// <summary>
        /// Spends every remaining move turning a random eligible item into a special. Example: 3
        /// moves and 10 eligible items convert three items, add 600 to the score and leave 0 moves.
        /// With 3 moves and only 1 eligible item, one item converts and 2 moves stay, which the
        /// FALLING poll later spends again.
        /// </summary>
        private IEnumerator OnHandleBonusTime()
        {
            yield return new WaitForSeconds(0.5f);

            // Eligible items are middle items that are not falling, not being destroyed, and whose
            // IsSpecial() returns true.
            List<Item> itemlist = GetAllNormalMatchItem();
            List<Item> bonuslist = new List<Item>();

            int remain = gameData.remainStep;
            int currentStep = 0;

            if (gameData.remainStep > 0)
            {
                // Each pass spends one move, publishes the new count, and removes the chosen item
                // from the list so it cannot be picked twice.
                while (gameData.remainStep > 0 && itemlist.Count > 0)
                {
                    int random = UnityEngine.Random.Range(0, itemlist.Count);
                    gameData.remainStep--;
                    currentStep++;
                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
                
                    // Random.Range with int bounds excludes the upper bound, so the new item id is
                    // 1 or 2.
                    int r = UnityEngine.Random.Range(1, 3);

                    var selectItem = itemlist[random];
                    // The new item keeps the chosen item's colour and is added to the same square.
                    Item fakeStripe = ItemFactory.Instance.CreateItem(new BaseItemData(r, selectItem.color));
                    selectItem.square.AddItem(fakeStripe);

                    fakeStripe.PlayAnimation("ChangeToStripe");
                    bonuslist.Add(fakeStripe);
                    gameData.totalScore += 200;
                    
                    AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", gameData);

                    SoundMgr.Play("Sounds/sound_create", Vector3.zero, 1, true);

                    itemlist.Remove(itemlist[random]);

                    yield return new WaitForSeconds(0.15f);
                }
                yield return new WaitForSeconds(0.05f);
                // TWEENING lets the converted items settle through the normal cascade. When the
                // FALLING poll finds the win flag set, it fires them one by one.
                GameState = FruitGarden.GameState.TWEENING;
            }
            else
            {
                //クリア演出のスキップ防止用
                yield return new WaitForSeconds(0.5f);
                
                OnGameWin();
            }
        }

        /// <summary>
        /// Records the win, reports it, then slides the board out and shows the win page. Stars are
        /// counted here from the second and third thresholds only, so the result is at least 1.
        /// </summary>
        private void OnGameWin()
        {
            int current = 1;
            if (gameData.totalScore >= data.star2)
            {
                current = 2;
            }
            if (gameData.totalScore >= data.star3)
            {
                current = 3;
            }

            // Item statistics are saved and the first finish is reported only when no stars were
            // stored for this level before this win.
            if (InitScript.GetStarCount(data.level) <= 0)
            {
                itemDestroyData.Save();
                AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").TapperFinishLevel(data.level);
            }
            

            var levelData = new LevelCompleteData(data.level, current, gameData.totalScore);
            InitScript.LevelComplete(levelData);
            AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").PayUserFinishLevel();
            // An extra win counter is updated once the current level number is 15 or higher.
            if (InitScript.GetCurrentLevel() >= 15)
            {
                InitScript.AddTotalLevelWinTimeAfter15(1);
            }
            InitScript.AddPerLevelWinTime(data.level, 1);

            // Message 30 is sent only when this attempt had no earlier failure.
            if (!hasFirstLose)
            {
                SDKData sdkData = new SDKData();
                sdkData.ID = 30;
                sdkData.intValue = data.level;

                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(30,sdkData));
            }

            // The win page appears only after the board has finished sliding out.
            ExitGame(()=>
            {
                PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.GameWinPage>();
            });
        }

        /// <summary>
        /// Sends message 29 once per attempt. StartGame resets hasFirstLose for the next attempt.
        /// </summary>
        public void OnGameFailed()
        {
            if (!hasFirstLose)
            {
                hasFirstLose = true;
                SDKData sdkData = new SDKData();
                sdkData.ID = 29;
                sdkData.intValue = data.level;

                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(29,sdkData));
            }
        }
        
        /// <summary>
        /// Only raises a flag; Update resets it on the next frame.
        /// </summary>
        public void UpdateSpriteMask()
        {
            m_NeedUpdateSpriteMask = true;
        }
        
        /// <summary>
        /// Square crash events are static. Subscribing here and unsubscribing in OnDisable means
        /// only an enabled manager adds crash scores.
        /// </summary>
        protected void OnEnable()
        {
            Square.OnSquareInterCrash.AddListener(OnSquareInterCruash);
            Square.OnSquareExterCrash.AddListener(OnSquareExterCruash);
        }
        
        /// <summary>
        /// Starts each scene with nothing selected and the frame hidden.
        /// </summary>
        protected void Start()
        {
            ResetSelect();
        }

        /// <summary>
        /// Entry action of UPDATE: each square runs its own update, roads shift their contents one
        /// step, and currentCombo restarts at 1.
        /// </summary>
        private void OnUpdate()
        {
            // Reads the cached list, so the set of squares is the one built for the current level.
            List<Square> squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];
                if (square != null)
                {
                    square.OnUpdate();
                }
            }
            UpdateRoad();
            gameData.currentCombo = 1;
        }

        /// <summary>
        /// Rotates every road by one cell. Each square takes the bottom, middle and cover items of
        /// the square before it, and the first square takes the items the last one held. Example:
        /// for road A, B, C, C gets B's items, B gets A's and A gets C's old items. Roads with
        /// fewer than two cells are skipped.
        /// </summary>
        private void UpdateRoad()
        {
            foreach (var roadData in data.roadList )
            {
                if(roadData.Count<2)
                    continue;
                
                // The last square's three layers are saved before the loop overwrites them.
                var lastItemData = roadData[roadData.Count - 1];
                var lastSquare = GetSquare(lastItemData.row, lastItemData.col);
                var lastBottom = lastSquare.BottomItem;
                var lastMiddle = lastSquare.MiddleItem;
                var lastCover = lastSquare.CoverItem;
                
                // Walking backwards leaves each source square untouched until its items have been
                // copied forward.
                for (int i = roadData.Count-2; i >=0 ; i--)
                {
                    var preItemData = roadData[i];
                    var preSquare = GetSquare(preItemData.row, preItemData.col);
                    var current = GetSquare(roadData[i + 1].row, roadData[i + 1].col);

                    current.BottomItem = preSquare.BottomItem;
                    current.MiddleItem = preSquare.MiddleItem;
                    current.CoverItem =  preSquare.CoverItem;

                    // Each moved item's square reference is pointed at its new square, so later
                    // crashes and falls find it there.
                    if(current.BottomItem != null)
                        current.BottomItem.square = current;
                    if(current.MiddleItem != null)
                        current.MiddleItem.square = current;
                    if(current.CoverItem != null)
                        current.CoverItem.square = current;
                    // TransferTo is called only after the items are assigned to their new square.
                    current.TransferTo(preSquare);
                }

                var first = roadData[0];
                var firstSquare = GetSquare(first.row, first.col);

                firstSquare.BottomItem = lastBottom;
                firstSquare.MiddleItem = lastMiddle;
                firstSquare.CoverItem = lastCover;
                
                if(firstSquare.BottomItem != null)
                    firstSquare.BottomItem.square = firstSquare;
                if(firstSquare.MiddleItem != null)
                    firstSquare.MiddleItem.square = firstSquare;
                if(firstSquare.CoverItem != null)
                    firstSquare.CoverItem.square = firstSquare;
                
                // Wrap-around move. When the last and first squares are adjacent, the call passes
                // no road directions (-1, -1). Otherwise it passes the stored direction of the
                // last cell and of the first cell, because the items jump between squares that do
                // not touch.
                if (IsNeighbor(firstSquare, lastSquare))
                {
                    firstSquare.TransferTo(lastSquare, -1, -1);
                }
                else
                {
                    firstSquare.TransferTo(lastSquare, lastItemData.direction, first.direction);
                }
            }
        }

        /// <summary>
        /// Marks each road cell with its stored direction value. Only the SetAsRoad call changes
        /// the square.
        /// </summary>
        private void SetSquareAsRoad()
        {
            if (data.roadList != null)
            {
                foreach (var roadData in data.roadList)
                {
                    foreach (OutItemData itemData in roadData)
                    {
                        Square square = GetSquare(itemData.row, itemData.col);
                        square.SetAsRoad(itemData.direction);
                        
                        
                        if(itemData.direction == 0 || itemData.direction == 8 || itemData.direction == 10 )
                        {
                            Square up = GetUpNeighbor(square);
                            if (up == null)
                            {
                            }
                        }
                        else if(itemData.direction == 1 || itemData.direction == 9 || itemData.direction == 11 )
                        {
                            continue;
                        }
                        else if(itemData.direction == 2 || itemData.direction == 4 || itemData.direction == 6 )
                        {
                            continue;
                        }else if(itemData.direction == 3 || itemData.direction == 5 || itemData.direction == 7 )
                        {    
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts border pieces on every cell position inside the grid, holes included. Positions
        /// outside the grid get none.
        /// </summary>
        public void AdjustSquaresFrame()
        {
            for (int i = 0; i < data.maxRows; i++)
            {
                for (int j = 0; j < data.maxCols; j++)
                {
                    Square square = GetSquare(i, j);
                    AdjustSquareFrame(i, j);
                }
            }
        }
        
        /// <summary>
        /// Builds at most one bar object per cell, created on the first piece it needs. An existing
        /// square gets outer-bar pieces for each corner where neighbours are missing. A hole gets
        /// inner-bar corners wherever two orthogonal neighbours exist.
        /// </summary>
        private void AdjustSquareFrame(int row, int col)
        {
            int index = 0;
            int count = 0;
            
            Square square = GetSquare(row, col);
            Transform itemRoot = barRoot;
            GameObject barObj = null;
            if(square != null)
            {
                Square left = GetLeftNeighbor(square);
                Square up = GetUpNeighbor(square);
                Square right = GetRightNeighbor(square);
                Square bottom = GetBottomNeighbor(square);

                Square lu = GetLUNeighbor(square);
                Square lb = GetLBNeighbor(square);
                Square ru = GetRUNeighbor(square);
                Square rb = GetRBNeighbor(square);
                
                // Top-left corner test. If left, up and upper-left are all missing, the piece is a
                // corner. If only up and upper-left are missing, it is a top edge. If only left
                // and upper-left are missing, it is a left edge. Example: the top-left cell of a
                // full rectangle has none of the three neighbours and gets upLeftFrame.
                if (left == null && up == null && lu == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("upLeftFrame").gameObject.SetActive(true);
                }
                else if (lu == null && left != null && up == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("upFrame_1").gameObject.SetActive(true);
                }
                else if (lu == null && left == null && up != null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("leftFrame_1").gameObject.SetActive(true);
                }

                // The same three-way test for the top-right corner, using the right, up and
                // upper-right neighbours.
                if (right == null && up == null && ru == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("upRightFrame").gameObject.SetActive(true);
                }else if (ru == null && right != null && up == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("upFrame_2").gameObject.SetActive(true);
                }
                else if (ru == null && right == null && up != null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("rightFrame_1").gameObject.SetActive(true);
                }

                // The same test for the bottom-left corner, using the left, bottom and lower-left
                // neighbours.
                if (left == null && bottom == null && lb == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("bottomLeftFrame").gameObject.SetActive(true);
                }
                else if (lb == null && left != null && bottom == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("bottomFrame_1").gameObject.SetActive(true);
                }
                else if (lb == null && left == null && bottom != null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("leftFrame_2").gameObject.SetActive(true);
                }

                // The same test for the bottom-right corner, using the right, bottom and
                // lower-right neighbours.
                if (right == null && bottom == null && rb == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("bottomRightFrame").gameObject.SetActive(true);
                }
                else if (rb == null && right != null && bottom == null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("bottomFrame_2").gameObject.SetActive(true);
                }
                else if (rb == null && right == null && bottom != null)
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(outerBarPrefab,itemRoot);
                        barObj.transform.position = square.transform.position;
                    }
                    barObj.transform.Find("rightFrame_2").gameObject.SetActive(true);
                }
            }
            else
            {
                // Hole case. GetSquare returns null outside the grid, so a hole on the grid edge
                // sees no neighbour on that side.
                Square left = GetSquare(row,col-1);
                Square up = GetSquare(row-1,col);
                Square right = GetSquare(row,col+1);
                Square bottom = GetSquare(row+1,col);
                // Each pair of existing orthogonal neighbours adds one inner corner. The bar is
                // placed at the edge of the first neighbour that needs it: the right edge of the
                // left square, or the left edge of the right square.
                if (left != null && up != null )
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(interBarPrefab,itemRoot);
                        barObj.transform.position = left.GetRightPos();
                    }
                    barObj.transform.Find("upLeftFrame").gameObject.SetActive(true);
                }
                if (right != null && up != null )
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(interBarPrefab,itemRoot);
                        barObj.transform.position = right.GetLeftPos();
                    }
                    barObj.transform.Find("upRightFrame").gameObject.SetActive(true);
                }
                if (left != null && bottom != null )
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(interBarPrefab,itemRoot);
                        barObj.transform.position = left.GetRightPos();
                    }
                    barObj.transform.Find("bottomLeftFrame").gameObject.SetActive(true);
                }
                if (right != null && bottom != null )
                {
                    if (barObj == null)
                    {
                        barObj = Instantiate(interBarPrefab,itemRoot);
                        barObj.transform.position = right.GetLeftPos();
                    }
                    barObj.transform.Find("bottomRightFrame").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Drops any selection from either input path and hides the select frame. It also works
        /// when nothing is selected.
        /// </summary>
        public void ResetSelect()
        {
            _isSelected = false;
            if (_selectSquare != null)
            {
                _selectSquare.OnDeSelected();
                _selectSquare = null;
            }
            selectFrame.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Resets the counters for a new level. ItemFactory is reset before a new GameData is built
        /// from data.
        /// </summary>
        private void InitGameData()
        {
            ItemFactory.Instance.ResetData();
            m_IsPause = false;
            m_TweenFlag = false;
            gameData = new GameData(data);
        }

        /// <summary>
        /// The praise level comes from matchCombo: 3 shows level 0, 4 shows level 1, 5 shows level
        /// 2, and 6 or more shows level 3. Lower values show nothing. Both combo counters are then
        /// set to zero whether or not the game has ended.
        /// </summary>
        private void ResetGameData()
        {
            if(!m_IsWin && !m_IsLose)
            {
                if (gameData.matchCombo == 3)
                {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD,0);
                    SoundMgr.Play("Sounds/word/word_good1", Vector3.zero, 1, true);
                }
                else if (gameData.matchCombo == 4)
                {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 1);
                    SoundMgr.Play("Sounds/word/word_good2", Vector3.zero, 1, true);
                }
                else if (gameData.matchCombo == 5)
                {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 2);
                    SoundMgr.Play("Sounds/word/word_good3", Vector3.zero, 1, true);
                }
                else if (gameData.matchCombo >= 6)
                {
                    EffectManager.Instance.PopPraiseWord(EffectName.COMBO_WORD, 3);
                    SoundMgr.Play("Sounds/word/word_good4", Vector3.zero, 1, true);
                }
            }
            gameData.matchCombo = 0;
            gameData.currentCombo = 0;
        }
        
        /// <summary>
        /// Plays the item's sound on an inner crash. Ids 9, 6 and 3 play at half volume with the
        /// last argument false. Items with no ItemInfos entry stay silent.
        /// </summary>
        private void OnItemInterCrash(Item item)
        {
            if(item == null)
                return;

            ItemInfo itemInfo = null;
            if (Data.ItemInfos.TryGetValue(item.baseData.id, out itemInfo))
            {
                float volume = 1;
                if (item.baseData.id == 9 || item.baseData.id == 6 || item.baseData.id == 3)
                {
                    SoundMgr.Play("Sounds/"+itemInfo.soundName, Vector3.zero, 0.5f,false);
                }
                else
                {
                    SoundMgr.Play("Sounds/"+itemInfo.soundName, Vector3.zero, volume,true);
                }
            }
        }

        /// <summary>
        /// Plays the item's sound on an outer crash. Ids 9, 6 and 3 are lowered to 0.2 volume.
        /// </summary>
        private void OnItemExterCrash(Item item)
        {
            if(item == null)
                return;

            ItemInfo itemInfo = null;
            if (Data.ItemInfos.TryGetValue(item.baseData.id, out itemInfo))
            {
                float volume = 1;
                if (item.baseData.id == 9 || item.baseData.id == 6 || item.baseData.id == 3)
                {
                    volume = 0.2f;
                }
                SoundMgr.Play("Sounds/" + itemInfo.soundName, Vector3.zero, volume, true);
            }
        }
        
        /// <summary>
        /// Forwards the background index to GameBG.
        /// </summary>
        public void SetBG(int index)
        {
            m_GameBG.SetBG(index);
        }

        /// <summary>
        /// Builds the board over many frames. It first shows the loading page, starts the music and
        /// sets up the guide. It then yields one frame per cell position, and one frame after each
        /// of doors, exits, roads and generator defaults. Last, it adds border frames, rebuilds the
        /// square cache, hands data to the factory and slides the board in.
        /// </summary>
        private IEnumerator StartGameCor()
        {
            PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.LoadingPage>();
            SoundMgr.PlayBacksound("Sounds/music_gaming", true, true);

            itemDestroyData = new ItemDestroyData();

            yield return new WaitForSeconds(0.3f);

            LevelGuideManager.Instance.Init(data.guideDataList);

            // Moves the origin left and up by half the grid so the board is centred on startPos.
            // Example: 9 columns and 9 rows shift it by 0.512 × 4.5 = 2.304 units each way.
            Vector3 pos = startPos.localPosition;
            pos.x -= CellGap* (data.maxCols / 2f);
            pos.y += CellGap* (data.maxRows / 2f);

            _squareArray = new Square[data.maxRows, data.maxCols];
            _createrList = new List<Square>();
            for (int i = 0; i < data.maxRows; ++i)
            {
                for (int j = 0; j < data.maxCols; ++j)
                {
                    if(_squareArray[i,j] != null)
                        continue;
                    
                    // Level arrays are row-major: the flag and item entries for (i, j) sit at i ×
                    // maxCols + j. With 9 columns, cell (2, 3) is index 21.
                    int index = i * data.maxCols + j;
                    if (data.squareFlag[index])
                    {
                        GameObject go = Instantiate(squarePrefab);
                        var square = go.GetComponent<Square>();
                        square.transform.SetParent(cell);
                        square.SetPosition(i, j, pos);
                        _squareArray[i, j] = square;
                        // Row 0 squares are kept in _createrList.
                        if (i == 0)
                        {
                            _createrList.Add(square);
                        }
                        
                        // Bottom, middle and cover items are added in that order.
                        if(data.bottomItems[index] != null)
                        {
                            Item bottomItem = ItemFactory.Instance.CreateItem(data.bottomItems[index]);
                            square.AddItem(bottomItem);
                        }
                        
                        if(data.middleItems[index]!=null)
                        {
                            int color = data.middleItems[index].color;
                            Item middleItem = ItemFactory.Instance.CreateItem(data.middleItems[index]);
                            square.AddItem(middleItem);
                            
                            // Middle id 0 with colour -1 leaves the colour open. If the placed
                            // item completes a line of three with cells built earlier, colours 0,
                            // 1, 2 and so on are tried in turn until no line remains or colorLimit
                            // is reached. Example: an item matching the two cells above it is
                            // remade with colour 0; if that also matches, colour 1 follows.
                            if (data.middleItems[index].id == 0 && color == -1)
                            {
                                var c = 0;
                                Item newItem = null;
                                var matchList = square.FindMatchAround();
                                while (matchList.Count > 2 && c < data.colorLimit)
                                {
                                    // The chosen colour is also written back into the level data.
                                    data.middleItems[index].color = c;
                                    newItem = ItemFactory.Instance.CreateItem(new BaseItemData(0, c));
                                    square.AddItem(newItem);
                                    middleItem = newItem;
                                    c++;
                                    // Each search result comes from a pool and is handed back
                                    // before the next search.
                                    Square.SquareListPool.Release(matchList);
                                    matchList = square.FindMatchAround();
                                }
                            }

                            // Plain id 0 items play the Show animation as they appear.
                            if (middleItem.baseData.id == 0)
                            {
                                middleItem.PlayAnimation("Show");
                            }
                        }
                        
                        if(data.coverItems[index]!=null)
                        {
                            Item coverItem = ItemFactory.Instance.CreateItem(data.coverItems[index]);
                            square.AddItem(coverItem);
                        }
                    }

                    // Yielding after each cell spreads construction over one frame per grid
                    // position, holes included. A 9 by 9 grid therefore takes 81 frames.
                    yield return (0);
                }
            }
            
            // The mask texture is built from which cells exist, so items are clipped to the
            // board's shape.
            Texture2D tex2d = LuaFramework.Util.CreateMaskTexture(_squareArray,data.maxRows,data.maxCols);
            SetMaskTexture(tex2d);
            
            
            // Out items are placed only on squares that exist.
            if (data.outItems != null)
            {
                foreach (var outItem in data.outItems)
                {
                    var square = GetSquare(outItem.row, outItem.col);
                    if (square != null)
                    {
                        Item item = ItemFactory.Instance.CreateItem(outItem);
                        square.AddItem(item);
                    }
                }
            }

            // Doors, exits, roads and default generators are set up one per frame. AdjustDoor also
            // builds the two door maps that CalculateItemFall and CheckVerticalAccess read.
            AdjustDoor();
            yield return 0;

            AdjustExit();
            yield return 0;

            SetSquareAsRoad();
            yield return 0;

            AdjustLevelData();
            yield return 0;

            // Frames come after all squares exist because each piece depends on neighbours.
            AdjustSquaresFrame();
            // Clearing the cache makes GetAllSquares rebuild it from the finished grid.
            allSquares = null;

            GetAllSquares();

            ItemFactory.Instance.levelData = data;
            // The first settle after setup therefore goes from FALLING to PLAYING without an
            // UPDATE pass.
            m_IsUpdate = true;

            // The board starts at the hide point and slides to the show point over one second. The
            // target page opens when the slide ends.
            m_ObjsRoot.position = m_HidePos.position;
            m_ObjsRoot.transform.DOMove(m_ShowPos.transform.position,1,false).SetEase(Ease.InOutBack).OnComplete(()=>{
                PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.TargetPage>();
            });

            // The play page opens and the loading page closes right away, while the slide is still
            // running.
            PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.GamePlayPage>();
            PribeZa.UI.TTUIPage.ClosePage<PribeZa.UI.LoadingPage>();
        }
        
        /// <summary>
        /// Starts a level. It reports the start, clears any previous board, installs the new data
        /// and counters, and then builds the board in StartGameCor.
        /// </summary>
        public void StartGame(LevelData levelData)
        {
            // Message ids 28 and 23 both carry the level number.
            SDKData sdkData = new SDKData();
            sdkData.ID = 28;
            sdkData.intValue = levelData.level;

            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(28, sdkData));


            SDKData sdkData24 = new SDKData();
            sdkData24.ID = 23;
            sdkData24.intValue = levelData.level;
            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(sdkData24.ID, sdkData24));
            
            AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").TapperStartLevel(levelData.level);
            // Passes the inverse of the remove-ads setting.
            SetCellPosByAds(!InitScript.GetRemoveAds());
            // EndGame runs before data is replaced, so it clears the previous level's squares and
            // items.
            EndGame();
            BG.SetActive(true);
            // EndGame deactivates this object, and Unity cannot start a coroutine on an inactive
            // object, so the object is activated again before StartCoroutine.
            gameObject.SetActive(true);
            data = levelData;
            // The game data is built from the new data, so this must follow the assignment above.
            InitGameData();
            m_IsLose = false;
            m_IsWin = false;

            hasFirstLose = false;
            
            StartCoroutine(StartGameCor());
        }

        private void DelayDoSomething(float delay, System.Action callback)
        {
            StartCoroutine(OnDelayDoSomething(delay, callback));
        }

        private IEnumerator OnDelayDoSomething(float delay, System.Action callback)
        {
            yield return new WaitForSeconds(delay);
            if (callback != null)
            {
                callback();
            }
        }
        
        /// <summary>
        /// Places the pending GiftData item, if any, then starts the first settle. The host square
        /// is a random square whose middle item has id 0, or failing that id 15. The gift takes
        /// that item's colour unless the gift id is 8.
        /// </summary>
        public void ReadyStartGame()
        {
            if (GiftData != null)
            {
                Square sq = null;
                List<Item> list = GetAllItemByID(0);
                if (list.Count > 0)
                {
                    int rand = UnityEngine.Random.Range(0, list.Count);
                    if (list[rand] != null)
                    {
                        sq = list[rand].square;
                    }
                }
                if (sq == null)
                {
                    list = GetAllItemByID(15);
                    if (list.Count > 0)
                    {
                        int rand = UnityEngine.Random.Range(0, list.Count);
                        if (list[rand] != null)
                        {
                            sq = list[rand].square;
                        }
                    }
                }

                // sq is non-null here, so its middle item supplies the colour.
                if (sq != null && GiftData.id != 8)
                {
                    GiftData.color = sq.MiddleItem.color;
                }

                // With no host square the gift is discarded and play goes to FALLING as if there
                // were none.
                if (sq == null)
                {
                    this.GameState = GameState.FALLING;
                }
                else
                {
                    // TWEENING waits for the new item's animation before moving to FALLING.
                    this.GameState = GameState.TWEENING;
                    Item item = ItemFactory.Instance.CreateItem(GiftData);
                    sq.AddItem(item);
                    item.PlayAnimation("ChangeToStripe");
                }
            
                // The gift is used at most once.
                GiftData = null;
            }
            else
            {
                this.GameState = GameState.FALLING;
            }
        }

        /// <summary>
        /// Spawns a door effect half a cell outside the square. Sign 0, the entrance, puts it below
        /// the square's centre. Sign 1, the end, puts it above. Any other sign leaves the prefab's
        /// own position.
        /// </summary>
        private void SetAsDoor(Square target, int sign)
        {
            if (target == null)
            {
                return;
            }

            GameObject go = Instantiate(doorPrefab);
            if (sign == 0)
            {
                go.transform.position = target.transform.position - (Vector3.up * 0.256f);
            }
            else if (sign == 1)
            {
                go.transform.position = target.transform.position - (Vector3.down * 0.256f);
            }
            go.transform.SetParent(m_ObjsRoot);
            // Tracked so EndGame can destroy it.
            cellMaskList.Add(go);
        }

        /// <summary>
        /// Puts the exit marker 0.12 units above the square's bottom edge.
        /// </summary>
        private void SetAsExit(Square target)
        {
            if (target == null)
            {
                return;
            }

            GameObject go = Instantiate(exitPrefab, m_ObjsRoot);
            go.transform.position = target.GetBottomPos() + (Vector3.up * 0.12f);

            cellMaskList.Add(go);
        }

        /// <summary>
        /// One exit marker for each exit entry whose square exists.
        /// </summary>
        private void AdjustExit()
        {
            if (data.exitList != null)
            {
                foreach (OutItemData outData in data.exitList)
                {
                    SetAsExit(GetSquare(outData.row, outData.col));
                }
            }
        }

        /// <summary>
        /// Recreates both door maps at grid size. For each door whose two ends exist, it adds the
        /// effects and stores the door under its entrance in doorMap and under its end in
        /// doorEndMap. A later door on the same square replaces the earlier entry.
        /// </summary>
        private void AdjustDoor()
        {
            doorMap = new RelationData[data.maxRows, data.maxCols];
            doorEndMap = new RelationData[data.maxRows, data.maxCols];
            if (data.doorList != null)
            {
                foreach (RelationData rdata in data.doorList)
                {
                    Square square = GetSquare(rdata.beginRow, rdata.beginCol);
                    Square square1 = GetSquare(rdata.endRow, rdata.endCol);
                    if (square != null && square1 != null)
                    {
                        SetAsDoor(square, 0);
                        SetAsDoor(square1, 1);


                        doorMap[square.row, square.col] = rdata;
                        doorEndMap[square1.row, square1.col] = rdata;
                    }
                }
            }
        }
        
        private void AddMaskCell()
        {
            foreach (GenSquareData genSquare in data.genSquareList)
            {
                Square square = GetSquare(genSquare.row, genSquare.col);
                if (square == null)
                {
                    continue;
                }

                GameObject go = Instantiate(cellMaskPrefab);
                cellMaskList.Add(go);
                go.transform.position = square.GetUpPos();
            }

            if (data.doorList != null)
            {
                foreach (RelationData rdata in data.doorList)
                {
                    Square square = GetSquare(rdata.beginRow, rdata.beginCol);
                    Square square1 = GetSquare(rdata.endRow, rdata.endCol);
                    if (square != null)
                    {
                        GameObject go = Instantiate(cellMaskPrefab);
                        cellMaskList.Add(go);
                        go.transform.position = square.GetBottomPos();
                    }

                    if (square1 != null)
                    {
                        GameObject go = Instantiate(cellMaskPrefab);
                        cellMaskList.Add(go);
                        go.transform.position = square1.GetUpPos();
                    }
                }
            }

            if (data.roadList != null)
            {
                foreach (var roadData in data.roadList)
                {
                    foreach (OutItemData itemData in roadData)
                    {
                        Square square = GetSquare(itemData.row,itemData.col);
                        if (itemData.direction == 0 || itemData.direction == 1)
                        {
                            Square up = GetUpNeighbor(square);
                            if (up == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetUpPos();
                            }
                            Square bottom = GetBottomNeighbor(square);
                            if (bottom == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetBottomPos();
                            }
                        }
                        else if(itemData.direction == 2 || itemData.direction == 3)
                        {
                            Square left = GetLeftNeighbor(square);
                            if (left == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetLeftPos();
                            }
                            Square right = GetRightNeighbor(square);
                            if (right == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetRightPos();
                            }
                        }
                        else if(itemData.direction == 4 || itemData.direction == 11 )
                        {
                            Square bottom = GetBottomNeighbor(square);
                            if (bottom == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetBottomPos();
                            }
                            Square left = GetLeftNeighbor(square);
                            if (left == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetLeftPos();
                            }
                        }
                        else if(itemData.direction == 5 || itemData.direction == 9 )
                        {
                            Square right = GetRightNeighbor(square);
                            if (right == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetRightPos();
                            }
                            Square bottom = GetBottomNeighbor(square);
                            if (bottom == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetBottomPos();
                            }
                        }
                        else if(itemData.direction == 6 || itemData.direction == 10)
                        {
                            Square left = GetLeftNeighbor(square);
                            if (left == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetLeftPos();
                            }
                            Square up = GetUpNeighbor(square);
                            if (up == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetUpPos();
                            }
                        }
                        else if(itemData.direction == 7 || itemData.direction == 8)
                        {
                            Square up = GetUpNeighbor(square);
                            if (up == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetUpPos();
                            }
                            Square right = GetRightNeighbor(square);
                            if (right == null)
                            {
                                GameObject go = Instantiate(cellMaskPrefab);
                                cellMaskList.Add(go);
                                go.transform.position = square.GetRightPos();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Normalises generator data. Null entries are removed, and a level with no generators gets
        /// one per column on row 0. Example: 9 columns give generators (0,0) through (0,8).
        /// </summary>
        private void AdjustLevelData()
        {
            if (data.genSquareList != null)
            {
                data.genSquareList.RemoveAll(genData => genData == null);
            }
            if (data.genSquareList == null || data.genSquareList.Count == 0)
            {
                if (data.genSquareList == null)
                {
                    data.genSquareList = new List<GenSquareData>();
                }

                for (int i = 0; i < data.maxCols; i++)
                {
                    GenSquareData genData = new GenSquareData(0, i);
                    data.genSquareList.Add(genData);
                }
            }
        }

        /// <summary>
        /// Crashes the listed squares' middle items one at a time, with time seconds between them.
        /// </summary>
        public void ShundXuInternalCrashItem(List<Square> squarelist, float time = 0.25f, bool es = true)
        {
            StartCoroutine(OnShunXuInternalCrashItem(squarelist, time, es));
        }
        
        private IEnumerator OnShunXuInternalCrashItem(List<Square> squarelist, float time, bool es = true)
        {
            // m_TweenFlag keeps TWEENING waiting until the last crash has been issued.
            m_TweenFlag = true;

            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];
                // Skips empty squares and items already being destroyed, and only waits after a
                // crash has happened.
                if (square.MiddleItem != null && !square.MiddleItem.destroying)
                {
                    square.OnInternalCrash(CrashType.MATCH, null, es);
                    yield return new WaitForSeconds(time);
                }
            }

            m_TweenFlag = false;
        }

        /// <summary>
        /// Tears down the board. It releases items, destroys squares, door and exit objects and
        /// frame bars, then hides the level and closes the play page. The lists come from
        /// GetAllSquares, so they are the cached squares of the level being ended.
        /// </summary>
        public void EndGame()
        {
            BG.SetActive(false);
            List<Item> itemlist = GetAllItems();
            List<Square> squarelist = GetAllSquares();
            for (int i = 0; i < itemlist.Count; i++)
            {
                if (itemlist[i] == null)
                {
                    continue;
                }

                itemlist[i].Release();
            }

            for (int i = 0; i < squarelist.Count; i++)
            {
                if (squarelist[i] == null)
                {
                    continue;
                }

                Destroy(squarelist[i].gameObject);
            }

            foreach (GameObject go in cellMaskList)
            {
                Destroy(go);
            }


            // Destroy takes effect at the end of the frame, so the children stay in place and
            // indexing up to childCount still reaches each one.
            for (int i = 0; i < barRoot.childCount; ++i)
            {
                Transform go = barRoot.GetChild(i);
                if (go != null)
                {
                    Destroy(go.gameObject);
                }
            }

            // The list is cleared only after every object in it was passed to Destroy.
            cellMaskList.Clear();
            gameObject.SetActive(false);
            PribeZa.UI.TTUIPage.ClosePage<PribeZa.UI.GamePlayPage>();
        }

        public bool IsPause()
        {
            return m_IsPause;
        }

        /// <summary>
        /// The pause flag only stops HandleInput; effects and state polling keep running.
        /// </summary>
        public void PauseGame()
        {
            m_IsPause = true;
        }

        public void ResumeGame()
        {
            m_IsPause = false;
        }

        /// <summary>
        /// Sets m_IsWin when every target count is 0 or less; an empty target list counts as won.
        /// Sets m_IsLose when moves are out or any id 17 item that is not being destroyed has a
        /// remain of 0 or less. Win is checked first, so clearing the last target on the last move
        /// wins. Once a result is set, later calls return at once.
        /// </summary>
        private bool CheckWinOrLose()
        {
            if(m_IsWin || m_IsLose)
                return true;
            
            bool isWin = true;
            bool isLose = false;
            foreach (int count in gameData.targetCount)
            {
                if (count > 0)
                {
                    isWin = false;
                }
            }

            if (gameData.remainStep <= 0)
            {
                isLose = true;
            }
            
            // Uses GetAllItemByID's default, so items already being destroyed are not in this
            // list.
            var remainItems = GetAllItemByID(17);
            for(int index=0; index < remainItems.Count;index ++)
            {
                var item = remainItems[index];
                var remain = item as RemainItem;
                if (remain != null && remain.remainData.remain <= 0 && !remain.destroying)
                {
                    isLose = true;
                    break;
                }
            }
            
            m_IsLose = isLose;
            m_IsWin = isWin;
            
            // Assigning Win or OVER runs their entry actions through the setter.
            if (isWin)
            {
                GameState = GameState.Win;
                return true;
            }
            
            if (isLose)
            {
                GameState = GameState.OVER;
            }
            
            return true;
        }
        
        /// <summary>
        /// Puts the grid origin and the mask at fixed local offsets. Does nothing until Awake has
        /// found both objects.
        /// </summary>
        public void SetCellPosByAds(bool hasAds)
        {
            if(startPos == null ||
                m_MaskObj == null)
                return;
            
            startPos.transform.localPosition = new Vector3(0.25f, -0.15f, 0);
            m_MaskObj.transform.localPosition = new Vector3(0, 0.1f, 0);
        }

        /// <summary>
        /// Done when no effect holds m_TweenFlag and no item on any layer is tweening or under
        /// force.
        /// </summary>
        private bool IsTweeningDone()
        {
            List<Item> itemlist = GetAllItems();
            if (m_TweenFlag)
            {
                return false;
            }

            for (int i = 0; i < itemlist.Count; i++)
            {
                if (itemlist[i].tweening || itemlist[i].onForce)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Pushes each middle item within radius of center outward, adding offset × force ×
        /// ((radius − distance) / radius)² to its Impuls. Example: with radius 2 and force 10, an
        /// item 1 unit away gets 1 × 10 × 0.25 = 2.5 units of push. An item exactly at the centre
        /// has a zero offset and gets none.
        /// </summary>
        public void Explode(Vector3 center, float radius, float force)
        {
            List<MiddleItem> itemlist = GetAllMiddleItems();
            for (int i = 0; i < itemlist.Count; i++)
            {
                Item item = itemlist[i];
                Vector3 dir;
                if ((item.transform.position - center).magnitude <= radius)
                {

                    dir = (item.transform.position - center) * force;
                    dir *= Mathf.Pow((radius - (item.transform.position - center).magnitude) / radius, 2);
                    item.Impuls += dir;
                }
            }
            
        }
        
        /// <summary>
        /// True when no middle item reports isSwitching.
        /// </summary>
        private bool IsSwitchingDone()
        {
            List<MiddleItem> itemlist = GetAllMiddleItems();
            for (int i = 0; i < itemlist.Count; i++)
            {
                if (itemlist[i].isSwitching)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// True when no item on any layer, out items included, is still destroying.
        /// </summary>
        private bool IsDestroyingDone()
        {
            List<Item> itemlist = GetAllItems();
            for (int i = 0; i < itemlist.Count; i++)
            {
                lock(itemlist[i])
                {
                    if (itemlist[i].destroying)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Returns null for an unbuilt grid, for any row or column outside data's size, and for a
        /// hole. Every neighbour and scan helper relies on this instead of checking bounds itself.
        /// </summary>
        public Square GetSquare(int row, int col)
        {
            if(_squareArray == null)
                return null;
            
            if (row < 0 || row >= data.maxRows || col < 0 || col >= data.maxCols)
            {
                return null;
            }

            return _squareArray[row, col];
        }

        /// <summary>
        /// Orthogonal neighbours: up is row − 1, bottom is row + 1, left is col − 1 and right is
        /// col + 1. Each returns null for a null target or where GetSquare finds nothing.
        /// </summary>
        public Square GetUpNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row - 1, target.col);
        }

        public Square GetBottomNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row + 1, target.col);
        }

        public Square GetLeftNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row, target.col - 1);
        }

        public Square GetRightNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row, target.col + 1);
        }

        /// <summary>
        /// Diagonal neighbours: LU is up-left, LB is bottom-left, RU is up-right and RB is
        /// bottom-right. Null rules match the orthogonal helpers.
        /// </summary>
        public Square GetLUNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row - 1, target.col - 1);
        }

        public Square GetLBNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row + 1, target.col - 1);
        }

        public Square GetRUNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row - 1, target.col + 1);
        }

        public Square GetRBNeighbor(Square target)
        {
            if (target == null)
            {
                return null;
            }

            return GetSquare(target.row + 1, target.col + 1);
        }

        /// <summary>
        /// True only for the four orthogonal neighbours. Diagonal squares and the same square are
        /// not neighbours.
        /// </summary>
        public bool IsNeighbor(Square square1, Square square2)
        {
            if (square1 == null || square2 == null)
            {
                return false;
            }

            if (GetUpNeighbor(square1) == square2)
            {
                return true;
            }

            if (GetBottomNeighbor(square1) == square2)
            {
                return true;
            }

            if (GetLeftNeighbor(square1) == square2)
            {
                return true;
            }

            if (GetRightNeighbor(square1) == square2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Neighbours in the order up, bottom, left, right. With safe, missing ones are left out.
        /// Without it, the list always has four entries, some of which may be null.
        /// </summary>
        public List<Square> GetNeighbors(Square target, bool safe = true)
        {
            List<Square> squareList = new List<Square>();
            if (target == null)
            {
                return squareList;
            }

            Square up = GetUpNeighbor(target);
            Square bottom = GetBottomNeighbor(target);
            Square left = GetLeftNeighbor(target);
            Square right = GetRightNeighbor(target);
            if (safe)
            {
                if (up != null)
                {
                    squareList.Add(up);
                }

                if (bottom != null)
                {
                    squareList.Add(bottom);
                }

                if (left != null)
                {
                    squareList.Add(left);
                }

                if (right != null)
                {
                    squareList.Add(right);
                }
            }
            else
            {
                squareList.Add(up);
                squareList.Add(bottom);
                squareList.Add(left);
                squareList.Add(right);
            }

            return squareList;
        }

        /// <summary>
        /// Slides the board out, clears it, and asks the app to start the same level again.
        /// </summary>
        public void Retry()
        {
            ExitGame(
                () =>
                {
                    Instance.EndGame();
                    AppFacade.Instance.SendMessageCommand("StartGame", data.level);
                });
        }

        /// <summary>
        /// Continues a lost game. When moves ran out, 5 moves are added and each id 17 item at 0 or
        /// less gets 5 more. Otherwise every id 17 item gets 5 more. The result flags are then
        /// cleared and PLAYING is entered, which runs CheckWinOrLose again.
        /// </summary>
        public void ContinueLife(int step)
        {
            if (gameData.remainStep <= 0)
            {
                gameData.remainStep += 5;

                var remainItems = GetAllItemByID(17);
                for(int index=0; index < remainItems.Count;index ++)
                {
                    var item = remainItems[index];
                    var remain = item as RemainItem;
                    if (remain == null)
                        continue;
                    
                    if (remain.remainData.remain <= 0)
                    {
                        remain.remainData.remain += 5;
                        remain.Refresh();
                    }
                }   
            }
            else
            {
                var remainItems = GetAllItemByID(17);
                for(int index=0; index < remainItems.Count;index ++)
                {
                    var item = remainItems[index];
                    var remain = item as RemainItem;
                    if (remain == null)
                        continue;
                    
                    remain.remainData.remain += 5;
                    remain.Refresh();
                }
            }
            
            m_IsWin = false;
            m_IsLose = false;
            AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
            
            this.GameState = FruitGarden.GameState.PLAYING;
        }
        
        /// <summary>
        /// Adds five moves and updates the moves display without touching the result flags.
        /// </summary>
        public void Add5()
        {
            gameData.remainStep += 5;
            AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
        }
        
        /// <summary>
        /// Pointer-event selection. The first down selects target, and a later down tries to swap
        /// the selected square with target.
        /// </summary>
        public void OnSquareDown(Square target, PointerEventData eventData)
        {
            UnityEngine.Debug.LogFormat("On ({0},{1}) Down", target.row, target.col);

            if (!_isSelected)
            {
                _isSelected = true;
                _selectSquare = target;
                _selectSquare.OnSelected();
                selectFrame.gameObject.SetActive(true);
                selectFrame.position = _selectSquare.transform.position;
            }
            else
            {
                HandleItemSwitch(_selectSquare,target);
            }
        }

        /// <summary>
        /// Dragging onto another square while one is selected tries the swap.
        /// </summary>
        public void OnSquareEnter(Square target, PointerEventData eventData)
        {
            if (!_isSelected)
            {
                return;
            }

            HandleItemSwitch(_selectSquare,target);

            UnityEngine.Debug.LogFormat("On ({0},{1}) Enter", target.row, target.col);
        }
        
        
        /// <summary>
        /// Middle items of all squares in cache order. A passed itemlist is cleared and reused.
        /// With sort, the cached allSquares list itself is sorted in place, which changes the order
        /// every later GetAllSquares caller sees.
        /// </summary>
        public List<MiddleItem> GetAllMiddleItems(List<MiddleItem> itemlist = null, bool sort = false)
        {
            if (itemlist == null)
            {
                itemlist = new List<MiddleItem>();
            }

            itemlist.Clear();
            List<Square> squarelist = GetAllSquares();
            if (sort)
            {
                squarelist.Sort();
            }

            for (int index = 0; index < squarelist.Count; ++index)
            {
                if(squarelist[index].MiddleItem == null)
                    continue;
                
                itemlist.Add(squarelist[index].MiddleItem);
            }

            return itemlist;
        }
        
        /// <summary>
        /// Squares whose middle item is a MatchItem of the given colour.
        /// </summary>
        public List<Square> GetSquareByColor(int color)
        {
            List<Square> squarelist = new List<Square>();
            List<Square> allsquares = GetAllSquares();
            foreach (Square square in allsquares)
            {
                if (square.MiddleItem is MatchItem && square.MiddleItem.color == color)
                {
                    squarelist.Add(square);
                }
            }

            return squarelist;
        }

        /// <summary>
        /// Items on every layer of every square, including each non-null out item.
        /// </summary>
        public List<Item> GetAllItems()
        {
            List<Item> itemlist = new List<Item>();
            List<Square> squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];
                if (square.BottomItem != null)
                {
                    itemlist.Add(square.BottomItem);
                }

                if (square.MiddleItem != null)
                {
                    itemlist.Add(square.MiddleItem);
                }

                if (square.CoverItem != null)
                {
                    itemlist.Add(square.CoverItem);
                }

                if (square.OutItems != null)
                {
                    for (int j = 0; j < square.OutItems.Length; ++j)
                    {
                        if (square.OutItems[j] != null)
                        {
                            itemlist.Add(square.OutItems[j]);
                        }
                    }
                }
            }

            return itemlist;
        }

        /// <summary>
        /// Items of one id on the bottom, middle and cover layers. Items being destroyed are left
        /// out unless includeDestroying is set. On the middle layer, id 1000 matches ids 1, 2 and 7
        /// together.
        /// </summary>
        public List<Item> GetAllItemByID(int id, bool includeDestroying = false)
        {
            List<Item> itemlist = new List<Item>();
            List<Square> squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];
                if (square.BottomItem != null && square.BottomItem.baseData.id == id)
                {
                    if (includeDestroying)
                    {
                        itemlist.Add(square.BottomItem);
                    }
                    else if (!includeDestroying && !square.BottomItem.destroying)
                    {
                        itemlist.Add(square.BottomItem);
                    }
                }

                if (square.MiddleItem != null)
                {
                    if (square.MiddleItem.baseData.id == id
                        || (id == 1000 && (square.MiddleItem.baseData.id == 1 || square.MiddleItem.baseData.id == 2 || square.MiddleItem.baseData.id == 7)))
                    {
                        if (includeDestroying)
                        {
                            itemlist.Add(square.MiddleItem);
                        }
                        else if (!includeDestroying && !square.MiddleItem.destroying)
                        {
                            itemlist.Add(square.MiddleItem);
                        }
                    }
                }

                if (square.CoverItem != null && square.CoverItem.baseData.id == id)
                {
                    if (includeDestroying)
                    {
                        itemlist.Add(square.CoverItem);
                    }
                    else if (!includeDestroying && !square.CoverItem.destroying)
                    {
                        itemlist.Add(square.CoverItem);
                    }
                }
            }

            return itemlist;
        }

        /// <summary>
        /// Middle MatchItems that are not falling and, unless includeDestroying is set, not being
        /// destroyed.
        /// </summary>
        public List<Item> GetAllMatchItem(bool includeDestroying = false)
        {
            var itemlist = new List<Item>();
            var squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];

                if (square.MiddleItem is MatchItem && !square.MiddleItem.isFalling)
                {
                    if (includeDestroying)
                    {
                        itemlist.Add(square.MiddleItem);
                    }
                    else if (!includeDestroying && !square.MiddleItem.destroying)
                    {
                        itemlist.Add(square.MiddleItem);
                    }
                }
            }
            
            return itemlist;
        }
        
        /// <summary>
        /// Middle items that are not falling and whose IsSpecial() returns true. Unless
        /// includeDestroying is set, items being destroyed are left out. OnHandleBonusTime draws
        /// its targets from this list.
        /// </summary>
        public List<Item> GetAllNormalMatchItem(bool includeDestroying = false)
        {
            var itemlist = new List<Item>();
            var squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];

                if (square.MiddleItem != null && !square.MiddleItem.isFalling && square.MiddleItem.IsSpecial())
                {
                    if (includeDestroying)
                    {
                        itemlist.Add(square.MiddleItem);
                    }
                    else if (!includeDestroying && !square.MiddleItem.destroying)
                    {
                        itemlist.Add(square.MiddleItem);
                    }
                }
            }
            
            return itemlist;
        }
        
        /// <summary>
        /// A swap starts only between two distinct orthogonal neighbours, and only when SwitchWith
        /// returns true. It then marks that an UPDATE pass is due and enters SWITCHING. The
        /// selection is cleared either way.
        /// </summary>
        public void HandleItemSwitch(Square beSelect, Square beSwitch)
        {
            if (beSelect == null ||
                beSwitch == null ||
                beSelect == beSwitch)
            {
                return;
            }

            if (IsNeighbor(beSelect, beSwitch) && beSelect.SwitchWith(beSwitch))
            {
                m_IsUpdate = false;
                GameState = FruitGarden.GameState.SWITCHING;
            }
            
            ResetSelect();
        }
        
        /// <summary>
        /// Picks a set of non-overlapping match solutions. All solutions are found, sorted by count
        /// with the largest first, and accepted greedily as long as none of their squares was
        /// claimed by an earlier pick.
        /// </summary>
        public List<Solution> DoGlobalMatch(bool b)
        {
            List<Solution> list = FindSolutions();
            // List.Sort is not stable, so solutions with equal counts come out in no fixed order.
            list.Sort(this.SolutionCompare);
            // Only squares holding a MatchItem start out available.
            for (int row = 0; row < data.maxRows; row++)
            {
                for (int col = 0; col < data.maxCols; col++)
                {
                    solutionMask[row, col] = false;
                    Square square = GetSquare(row,col);
                    if (square != null && square.MiddleItem is MatchItem)
                    {
                        solutionMask[row, col] = true;
                    }
                }
            }

            List<Solution> result = new List<Solution>();
            for (int i = 0; i < list.Count; i++)
            {
                // Here canDestroy means the solution is rejected because it touches a null,
                // non-match or already claimed square.
                bool canDestroy = false;
                Solution solution = list[i];
                for (int j = 0; j < solution.squares.Count; j++)
                {
                    Square square = solution.squares[j];
                    if (square == null || !solutionMask[square.row, square.col])
                    {
                        canDestroy = true;
                        break;
                    }
                }

                if (canDestroy)
                {
                    continue;
                }
                
                result.Add(solution);

                // Claiming the squares stops any later, smaller solution from using them. Example:
                // when a larger solution and a smaller one share a square, only the larger is
                // kept.
                for (int j = 0; j < solution.squares.Count; j++)
                {
                    Square square = solution.squares[j];
                    solutionMask[square.row, square.col] = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Comparison that sorts by count, larger first.
        /// </summary>
        public int SolutionCompare(Solution x, Solution y)
        {
            if (x.count == y.count)
            {
                return 0;
            }

            if (x.count > y.count)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Runs MatchAnaliz on every square and keeps solutions with a count of at least 3. Every
        /// square of a run produces its own solution, so the list holds overlapping entries that
        /// DoGlobalMatch(bool) then filters.
        /// </summary>
        public List<Solution> FindSolutions()
        {
            List<Solution> sulutions = new List<Solution>();
            List<Square> squarelist = GetAllSquares();
            for (int i = 0; i < squarelist.Count; i++)
            {
                Square square = squarelist[i];
                Solution solution = MatchAnaliz(square);
                if (solution != null && solution.count >= 3)
                {
                    sulutions.Add(solution);
                }
            }

            return sulutions;
        }

        /// <summary>
        /// Measures the same-colour runs through one square. Returns null when the square holds no
        /// usable MatchItem, or when no line of three forms through it.
        /// </summary>
        public Solution MatchAnaliz(Square square)
        {
            if (square == null)
            {
                return null;
            }

            if (square.MiddleItem == null || !(square.MiddleItem is MatchItem))
            {
                return null;
            }

            MatchItem source = square.MiddleItem as MatchItem;
            if (source == null || source.isFalling || source.destroying)
            {
                return null;
            }

            

            Square target = null;
            // Walks outward in each direction until a missing square, a non-match item, a falling
            // or destroying item, or a different colour stops it.
            for (int i = 0; i < 4; i++)
            {
                sides[i].Clear();
                int step = 1;
                int row = square.row;
                int col = square.col;
                while (true)
                {
                    
                    switch (i)
                    {
                    case 0:
                    {
                        target = GetSquare(row - step, col);
                        break;
                    }
                    case 1:
                    {
                        target = GetSquare(row + step, col);
                        break;
                    }
                    case 2:
                    {
                        target = GetSquare(row, col - step);
                        break;
                    }
                    case 3:
                    {
                        target = GetSquare(row, col + step);
                        break;
                    }
                    }
                    if (target == null)
                    {
                        break;
                    }

                    if (target.MiddleItem == null ||!(target.MiddleItem is MatchItem))
                    {
                        break;
                    }

                    MatchItem match = target.MiddleItem as MatchItem;
                    if (match == null || match.isFalling || match.destroying)
                    {
                        break;
                    }

                    if (match.color != source.color)
                    {
                        break;
                    }

                    sides[i].Add(target);
                    step++;
                }
            }
            
            // The counts exclude the square itself. Example: the middle of a horizontal five has
            // two cells on each side, so horizontalCount is 4 and both horizontal and colorful are
            // true. The corner of an L with two cells up and two to the right has both vertical
            // and horizontal true.
            var verticalCount = sides[0].Count + sides[1].Count;
            var horizontalCount = sides[2].Count + sides[3].Count;


            // Four other same-colour cells on one axis means a line of at least five.
            var coloful = verticalCount >= 4 || horizontalCount >= 4;
            
            // At least two other cells on an axis make a line of three there. An axis with fewer
            // adds no squares.
            var horizontal = horizontalCount >= 2;
            var vertical = verticalCount >= 2;
            var result = horizontal || vertical || coloful;

            if (result)
            {
                Solution solution = new Solution();
                solution.target = square;
                solution.color = source.color;
                solution.vertical = vertical;
                solution.horizontal = horizontal;
                solution.colorful = coloful;

                // The square list starts with the source and then adds only the axes that
                // qualified.
                solution.squares = new List<Square>();
                solution.squares.Add(square);
                if (vertical)
                {
                    solution.squares.AddRange(sides[0]);
                    solution.squares.AddRange(sides[1]);
                }

                if (horizontal)
                {
                    solution.squares.AddRange(sides[2]);
                    solution.squares.AddRange(sides[3]);
                }

                return solution;
            }

            return null;
        }
        
        /// <summary>
        /// Clears every current match and creates special items for long or crossing runs. Groups
        /// of three are destroyed directly. For longer runs and crossings, a GenInfo records the
        /// target square, the new item and the squares that feed it. Returns whether any match
        /// existed.
        /// </summary>
        public bool DoGlobalMatch()
        {
            _globalMatchMap.Clear();
            List<List<Square>> matchList = null;

            matchList = GetMatch();
            int count = matchList.Count;

            List<GenInfo> genList = new List<GenInfo>();

            // Horizontal runs. Five or more give id 8 with colour 0 at the first square. Otherwise
            // the first square that also lies in a vertical run of three or four gives id 7, and
            // one in a vertical run of five or more gives id 8, both in that square's colour. A
            // plain four gives id 2.
            List<List<Square>> rows = GetMatch(FindSeparating.HORIZONTAL);
            foreach (List<Square> row in rows)
            {
                if (row.Count >= 5)
                {
                    BaseItemData data = new BaseItemData(8,0);
                    genList.Add(new GenInfo(row[0], data,row));
                }
                else
                {
                    var suitable = false;
                    foreach (Square sq in row)
                    {
                        var fs = sq.FindMatchAround(FindSeparating.VERTICAL);
                        if (fs.Count > 2 && fs.Count < 5)
                        {
                            suitable = true;
                            BaseItemData data = new BaseItemData(7,sq.MiddleItem.color);
                            List<Square> merged = new List<Square>();
                            merged.AddRange(row);
                            // Crossing group: the row without its first square plus the vertical
                            // run, with the crossing square as the target.
                            merged.Remove(row[0]);
                            merged.AddRange(fs);
                            genList.Add(new GenInfo(sq, data,merged));
                            break;
                        }
                        else if (fs.Count >= 5)
                        {
                            suitable = true;
                            BaseItemData data = new BaseItemData(8,sq.MiddleItem.color);
                            List<Square> merged = new List<Square>();
                            merged.AddRange(row);
                            merged.Remove(row[0]);
                            merged.AddRange(fs);
                            genList.Add(new GenInfo(sq, data,merged));
                            break;
                        }
                        Square.SquareListPool.Release(fs);
                    }
                    // Reached only when no square of the row crossed a vertical run.
                    if (!suitable && row.Count == 4)
                    {
                        BaseItemData data = new BaseItemData(2,row[0].MiddleItem.color);
                        genList.Add(new GenInfo(row[0], data,row));
                    }
                }
            }
            
            // Vertical runs are skipped when any square also lies in a horizontal run of three or
            // more, since the row pass already handled that crossing. Otherwise five or more give
            // id 8 with colour 0, and exactly four give id 1.
            List<List<Square>> columns = GetMatch(FindSeparating.VERTICAL);
            foreach (List<Square> sqs in columns)
            {

                var suitable = false;
                foreach (Square sq in sqs)
                {
                    var fs = sq.FindMatchAround(FindSeparating.HORIZONTAL);
                    if (fs.Count > 2)
                    {
                        suitable = true;
                        Square.SquareListPool.Release(fs);
                        break;
                    }
                    Square.SquareListPool.Release(fs);
                }
                if (!suitable && sqs.Count >= 5)
                {
                    BaseItemData data = new BaseItemData(8,0);
                    genList.Add(new GenInfo(sqs[0], data,sqs));
                }
                else if (!suitable && sqs.Count == 4)
                {
                    BaseItemData data = new BaseItemData(1,sqs[0].MiddleItem.color);
                    genList.Add(new GenInfo(sqs[0], data,sqs));
                }
            }

            // currentCombo grows once per match group. Groups larger than three are left to the
            // GenInfo step below.
            for (int i = 0; i < matchList.Count; i++)
            {
                gameData.currentCombo++;
                List<Square> list = matchList[i];
                if (list.Count > 3)
                {
                    continue;
                }

                DestroyByMatchItems(list);
            }

            // For each special, the target square is crashed, the new item is added and animated,
            // and each other match item in the group slides to the target and is destroyed when
            // the slide ends. Items on a square with a cover item are destroyed at once without
            // sliding.
            foreach (GenInfo info in genList)
            {
                info.target.OnInternalCrash();
                
                Item item = ItemFactory.Instance.CreateItem(info.data);

                info.target.AddItem(item);

                item.PlayAnimation("ChangeToStripe");

				for(int i=0;i<info.squarelist.Count;++i)
				{
					Square sq = info.squarelist [i];
					if (sq == null)
						continue;
					
					MatchItem mitem = sq.MiddleItem as MatchItem;
					if (mitem == null)
						continue;
                        
                    if (sq.CoverItem == null)
                    {
                        mitem.transform
                            .DOMove(info.target.transform.position, 0.3f)
                            .SetEase(Ease.InQuad)
                            .OnComplete(()=>
                            {
                                // Skipped when the item has since reached the target square or
                                // lost its square.
                                if(mitem.square != null && mitem.square != info.target)
                                    DestroyByMatchItems(new List<Square>() { mitem.square });
                            });
                    }
                    else
                    {
                        DestroyByMatchItems(new List<Square>() { mitem.square });
                    }
				}
            }

            // Pooled lists from GetMatch go back to the pool. GenInfo entries built directly from
            // them should not be read after this point.
            for (int i = 0; i < matchList.Count; i++)
            {
                Square.SquareListPool.Release(matchList[i]);
            }   
            for (int i = 0; i < rows.Count; i++)
            {
                Square.SquareListPool.Release(rows[i]);
            }   
            for (int i = 0; i < columns.Count; i++)
            {
                Square.SquareListPool.Release(columns[i]);
            }   
            // count was taken before anything was destroyed.
            return count > 0;
        }

		/// <summary>
		/// Groups of at least matchs same-coloured squares found by Square.FindMatchAround, limited
		/// to one axis by separating. A square already recorded in _globalMatchMap is not used to
		/// start another group. Lists below the threshold go back to the pool.
		/// </summary>
		public List<List<Square>> GetMatch(FindSeparating separating = FindSeparating.NONE, int matchs = 3)
        {
            _globalMatchMap.Clear();
            List<List<Square>> matchList = new List<List<Square>>();
            List<Square> squarelist = GetAllSquares();
            List<Square> matchElem = null;
            for (int cur = 0; cur < squarelist.Count; cur++)
            {
                Square square = squarelist[cur];
                // ContainsValue scans the whole dictionary, so this check takes longer as more
                // squares are matched.
                if (_globalMatchMap.ContainsValue(square))
                {
                    continue;
                }
                matchElem = square.FindMatchAround(separating,matchs,_globalMatchMap);
                if (matchElem.Count >= matchs)
                {
                    matchList.Add(matchElem);
                }
                else
                {
                    Square.SquareListPool.Release(matchElem);
                }
            }

            return matchList;
        }

        /// <summary>
        /// Decides what a finished swap does. Two MatchItems whose kinds form a known pair combine
        /// into a special effect. A swap with a ColorfulItem that accepts the other item runs that
        /// item's effect. Everything else goes to FindSwitchMatch.
        /// </summary>
        public void CheckSwitchType(Square beSelect, Square beSwitch)
        {
            MatchItem mi1 = beSelect.MiddleItem as MatchItem;
            MatchItem mi2 = beSwitch.MiddleItem as MatchItem;

            ColorfulItem ci1 = beSelect.MiddleItem as ColorfulItem;
            ColorfulItem ci2 = beSwitch.MiddleItem as ColorfulItem;

            EliminateType type = EliminateType.NONE;
            // Kinds pairs: 1+1 gives CROSS_HORIZONTAL, 2+2 gives CROSS_VERTICAL, 1+2 gives
            // HORIZONTAL_VERTICAL, 1+3 gives THREE_HORIZONTAL, 2+3 gives THREE_VERTICAL and 3+3
            // gives FIVE_SUDOKU. Other pairs are judged as ordinary matches.
            if (mi1 != null && mi2 != null)
            {
                if (mi1.kinds == 1 && mi2.kinds == 1)
                {
                    type = EliminateType.CROSS_HORIZONTAL;
                }
                else if (mi1.kinds == 2 && mi2.kinds == 2)
                {
                    type = EliminateType.CROSS_VERTICAL;
                }
                else if ((mi1.kinds == 1 && mi2.kinds == 2)
                         ||
                         (mi1.kinds == 2 && mi2.kinds == 1))
                {
                    type = EliminateType.HORIZONTAL_VERTICAL;
                }
                else if ((mi1.kinds == 1 && mi2.kinds == 3)
                         ||
                         (mi1.kinds == 3 && mi2.kinds == 1))
                {
                    type = EliminateType.THREE_HORIZONTAL;
                }
                else if ((mi1.kinds == 2 && mi2.kinds == 3)
                         ||
                         (mi1.kinds == 3 && mi2.kinds == 2))
                {
                    type = EliminateType.THREE_VERTICAL;
                }
                else if (mi1.kinds == 3 && mi2.kinds == 3)
                {
                    type = EliminateType.FIVE_SUDOKU;
                }
                else
                {
                    FindSwitchMatch(beSelect,beSwitch);
                }
                    
                // Combo path. Both swapped items are replaced by plain id 0 items of the same
                // colour and life, those copies are destroyed as a pair, and the effect centred on
                // the selected square follows. One move is spent.
                if(type != EliminateType.NONE)
                {
                    beSelect.MiddleItem.OnMoveFinished();
                    beSwitch.MiddleItem.OnMoveFinished();
                        
                    var m1 = new BaseItemData()
                    {
                        id = 0,
                        color = mi1.color,
                        hp = mi1.life,
                    };
                        
                    var m2 = new BaseItemData()
                    {
                        id = 0,
                        color = mi2.color,
                        hp = mi2.life,
                    };
                        
                    beSelect.AddItem(ItemFactory.Instance.CreateItem(m1));
                    beSwitch.AddItem(ItemFactory.Instance.CreateItem(m2));
                        
                    // Both squares are in one list, so neither sends an outer crash to the other.
                    DestroyByMatchItems(new List<Square>() { beSelect, beSwitch });

                    
                    SpecialEliminate(beSelect, type, null,true);
                    gameData.remainStep --;     
                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
                    AI.Instance.ResetTips();
                    LevelGuideManager.Instance.ResetGuide();
                }
            }
            else if(ci1 != null || ci2 != null)
            {
                // The selected colourful item is tried first. If it rejects the other item, the
                // other side is tried.
                if (ci1!= null && ci1.CheckSwitchWithItem(beSwitch.MiddleItem))
                {
                    beSelect.MiddleItem.OnMoveFinished();
                    beSwitch.MiddleItem.OnMoveFinished();
                 
                    ci1.SwitchWithItem(beSwitch.MiddleItem);
                    
                    gameData.remainStep -=1;
                    AI.Instance.ResetTips();
                    LevelGuideManager.Instance.ResetGuide();
                    
                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
                }
                else if(ci2!= null && ci2.CheckSwitchWithItem(beSelect.MiddleItem))
                {
                    beSelect.MiddleItem.OnMoveFinished();
                    beSwitch.MiddleItem.OnMoveFinished();
                 
                    ci2.SwitchWithItem(beSelect.MiddleItem);
                    gameData.remainStep -=1;
                    AI.Instance.ResetTips();
                    LevelGuideManager.Instance.ResetGuide();
                    
                    AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
                }
                else
                {
                    FindSwitchMatch(beSelect,beSwitch);
                }
            }
            else
            {
                FindSwitchMatch(beSelect,beSwitch);
            }
        }
        
        /// <summary>
        /// Checks both swapped squares for matches. With none, the swap is reversed through
        /// RESWITCHING. Otherwise each solution is resolved by its type, one move is spent,
        /// matchCombo grows and its combo sound plays. Returns true in both cases.
        /// </summary>
        public bool FindSwitchMatch(Square beSelect, Square beSwitch)
        {
            Solution solution1 = MatchAnaliz(beSelect);
            Solution solution2 = MatchAnaliz(beSwitch);

            int t1 = CheckMatchType(solution1);
            int t2 = CheckMatchType(solution2);
            
            
            if (t1 == 0 && t2 == 0)
            {
                GameState = FruitGarden.GameState.RESWITCHING;
                HandleItemReSwitch(beSelect, beSwitch);
            }
            else
            {
                beSelect.MiddleItem.OnMoveFinished();
                beSwitch.MiddleItem.OnMoveFinished();
                if (solution1 != null)
                {
                    HandleMatchType(solution1.squares, solution1.target, t1);
                }

                if (solution2 != null)
                {
                    HandleMatchType(solution2.squares, solution2.target, t2);
                }

                // The DESTROYING poll waits for IsDestroyingDone and then moves on to TWEENING.
                GameState = GameState.DESTROYING;
                gameData.remainStep -= 1;
                gameData.matchCombo ++;
                SoundMgr.Play("Sounds/sound_combo"+gameData.matchCombo, Vector3.zero, 1, true);
                AI.Instance.ResetTips();
                LevelGuideManager.Instance.ResetGuide();
                AppFacade.Instance.SendMessageCommand("UPDATE_MOVES", gameData);
            }
            
            return true;
        }

        /// <summary>
        /// Type codes: 0 none, 1 three in a line, 2 vertical four or more, 3 horizontal four or
        /// more, 4 five in a line, 5 crossing runs. The tests run in that order of priority, so a
        /// crossing that also contains five in a line returns 4.
        /// </summary>
        public int CheckMatchType(Solution solution)
        {
            if (solution == null || solution.squares == null || solution.count < 3)
            {
                return 0;
            }

            if (solution.count > 3)
            {
                if (solution.colorful)
                {
                    return 4;
                }
                if (solution.vertical && solution.horizontal)
                {
                    return 5;
                }

                if (solution.vertical)
                {
                    return 2;
                }

                if (solution.horizontal)
                {
                    return 3;
                }
            }

            if (solution.count == 3)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Shape type from a plain square list. Under three gives 0 and exactly three gives 1. Four
        /// squares give 3 in one row and 2 otherwise. Five or more give 4 when in one row or
        /// column, or seven or more, else 5. Example: a T of five squares spread over rows and
        /// columns returns 5.
        /// </summary>
        public int CheckMatchType(List<Square> squarelist)
        {
            bool isRow = InTheSameRow(squarelist);
            bool isCol = InTheSameCol(squarelist);

            if (squarelist.Count < 3)
            {
                return 0;
            }
            else if (squarelist.Count == 3)
            {
                return 1;
            }
            else if (squarelist.Count == 4)
            {
                if (isRow)
                {
                    return 3;
                }
                return 2;
            }
            else
            {
                if (isRow || isCol || squarelist.Count >= 7)
                {
                    return 4;
                }

                return 5;
            }
        }

        /// <summary>
        /// Shows the no-matches word and asks the AI for new matches once it finishes.
        /// </summary>
        public void NoMatches()
        {
            EffectManager.Instance.PopPraiseWord(EffectName.NO_MATCHES, 0, ()=>
            {
                AI.Instance.OnFindNewMatch();
            });
        }

        /// <summary>
        /// Resolves one solution by type. Type 1 destroys the squares directly. Types 2, 3, 4 and 5
        /// create id 1, 2, 8 or 7 on target in its colour, then pull the other squares' match items
        /// into it before destroying them.
        /// </summary>
        public void HandleMatchType(List<Square> squarelist, Square target, int type)
        {

            int n = -1;
            if (type == 1)
            {
                DestroyByMatchItems(squarelist);
            }
            else if (type == 2)
            {
                n = 1;
            }
            else if (type == 3)
            {
                n = 2;
            }
            else if (type == 4)
            {
                n = 8;
            }
            else if (type == 5)
            {
                n = 7;
            }

            if (n != -1)
            {
                SoundMgr.Play("Sounds/sound_create", Vector3.zero, 1, true);
                // The colour is read before the target square is crashed.
                int color = target.MiddleItem.color;
                target.OnInternalCrash();
                BaseItemData data = new BaseItemData(n, color, 1);
                Item item = ItemFactory.Instance.CreateItem(data);
                target.AddItem(item);
                item.PlayAnimation("ChangeToStripe");

                // delayCount is captured by the lambdas, so items that finish sliding share one
                // counter. The first to land gets 0 s of collect delay, the next 0.12 s, and so
                // on, in landing order.
                int delayCount = 0;
                foreach (Square sq in squarelist)
                {
                    if (sq == null || sq == target)
                    {
                        continue;
                    }
                    sq.DoLighting();
                    MatchItem mitem = sq.MiddleItem as MatchItem;
                    if (mitem != null)
                    {
                        // Items under a cover, or marked by IsSpecialEliminate, are destroyed in
                        // place without sliding.
                        if (sq.CoverItem == null && !mitem.IsSpecialEliminate())
                        {
                            mitem.transform
                                .DOMove(target.transform.position, 0.3f)
                                .SetEase(Ease.InQuad)
                                .OnComplete(()=>
                                {	
                                    DestroyByMatchItems(mitem.square, squarelist,(delayCount++)*0.12f);
                                });
                        }
                        else
                        {
                            DestroyByMatchItems(mitem.square, squarelist, (delayCount++) * 0.12f);
                        }
                    }
                }
            }
        }

        public void SetTweenFlag(bool flag)
        {
            m_TweenFlag = flag;
        }

        public bool GetTweenFlag()
        {
            return m_TweenFlag;
        }

        /// <summary>
        /// False for an empty list; true for a single square.
        /// </summary>
        public bool InTheSameRow(List<Square> squarelist)
        {
            if (squarelist.Count == 0)
            {
                return false;
            }

            Square target = squarelist[0];
            for (int i = 1; i < squarelist.Count; i++)
            {
                if (target.row != squarelist[i].row)
                {
                    return false;
                }
            }

            return true;
        }

        public bool InTheSameCol(List<Square> squarelist)
        {
            if (squarelist.Count == 0)
            {
                return false;
            }

            Square target = squarelist[0];
            for (int i = 1; i < squarelist.Count; i++)
            {
                if (target.col != squarelist[i].col)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Destroys the match item on one square with a collect delay. Neighbours outside desList
        /// get an outer crash, then the square gets an inner match crash. A square with no
        /// MatchItem only triggers the score update.
        /// </summary>
        public void DestroyByMatchItems(Square destroySquare, List<Square> desList,float delayCountTime = 0)
        {
            if(destroySquare == null)
                return;
            
            var destSquare = destroySquare;
            
            MatchItem item = destSquare.MiddleItem as MatchItem;
            if (item != null)
            {
                List<Square> neighbors = GetNeighbors(destSquare);
                for (int index = 0; index < neighbors.Count; ++index)
                {
                    Square tempSquare = neighbors[index];
                    if (!desList.Contains(tempSquare))
                    {
                        tempSquare.OnExternalCrash(CrashType.MATCH);
                    }
                }

                destSquare.MiddleItem.delayCollectTime = delayCountTime;
                destSquare.OnInternalCrash(CrashType.MATCH, null, true);
            }

            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", null);
        }

        /// <summary>
        /// Destroys a whole group. Each match item's neighbours outside the group get an outer
        /// crash, then the item is crashed with collect delays of 0, 0.08, 0.16 s and so on in list
        /// order. Squares inside the group never crash each other from outside.
        /// </summary>
        public void DestroyByMatchItems(List<Square> destroyList)
        {
            int delay = 0;
            if (destroyList == null)
            {
                return;
            }

            for (int i = 0; i < destroyList.Count; i++)
            {
                Square destSquare = destroyList[i];
                MatchItem item = destSquare.MiddleItem as MatchItem;
                if (item != null)
                {
                    List<Square> neighbors = GetNeighbors(destSquare);
                    for (int j = 0; j < neighbors.Count; j++)
                    {
                        Square temp = neighbors[j];
                        if (!destroyList.Contains(temp))
                        {
                            temp.OnExternalCrash(CrashType.MATCH);
                        }
                    }

                    // The delay counts only squares that actually held a match item.
                    destSquare.MiddleItem.delayCollectTime = delay ++ * 0.08f;
                    destSquare.OnInternalCrash(CrashType.MATCH, null, true);
                }
            }

            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", null);
        }

        /// <summary>
        /// Squares of the row scanned from column 0. The scan stops after the first square whose
        /// middle id is 4, which is included. Example: with id 4 at column 3, only columns 0 to 3
        /// come back, even when col is 6. Without includeSelf, (row, col) is removed if present.
        /// </summary>
        public List<Square> GetRowSquares(int row, int col, bool includeSelf = true)
        {
            List<Square> rowlist = new List<Square>();
            for (int i = 0; i < data.maxCols; i++)
            {
                Square target = GetSquare(row, i);
                if (target != null)
                {
                    if (target.MiddleItem != null)
                    {
                        if (target.MiddleItem.baseData.id == 4)
                        {
                            rowlist.Add(target);
                            break;
                        }
                    }
                    
                    rowlist.Add(target);
                }
            }

            if (!includeSelf)
            {
                Square target = GetSquare(row, col);
                if (target != null && rowlist.Contains(target))
                {
                    rowlist.Remove(target);
                }
            }

            return rowlist;
        }

        /// <summary>
        /// Same as GetRowSquares for the column, scanned from row 0 downward.
        /// </summary>
        public List<Square> GetColSquares(int row, int col, bool includeSelf = true)
        {
            List<Square> collist = new List<Square>();
            for (int i = 0; i < data.maxRows; i++)
            {
                Square target = GetSquare(i, col);
                if (target != null)
                {
                    if (target.MiddleItem != null)
                    {
                        if (target.MiddleItem.baseData.id == 4)
                        {
                            collist.Add(target);
                            break;
                        }
                    }
                    
                    collist.Add(target);
                }
            }

            if (!includeSelf)
            {
                Square target = GetSquare(row, col);
                if (target != null && collist.Contains(target))
                {
                    collist.Remove(target);
                }
            }

            return collist;
        }

        /// <summary>
        /// Block of (2d+1)² cells around target plus the four cells one step beyond it in each
        /// orthogonal direction, skipping holes and off-grid cells. Example: d = 1 at (4,4) gives
        /// rows 3 to 5 by columns 3 to 5 plus (4,6), (4,2), (6,4) and (2,4), 13 squares when all
        /// exist.
        /// </summary>
        public List<Square> GetSudokuSquares(Square target, int d = 1)
        {
            List<Square> blockList = new List<Square>();
            int miniRow = target.row - d;
            int maxRow = target.row + d;
            int mixCol = target.col - d;
            int maxCol = target.col + d;
            for (int row = miniRow; row <= maxRow; row++)
            {
                for (int col = mixCol; col <= maxCol; col++)
                {
                    Square square = GetSquare(row, col);
                    if (square != null)
                    {
                        blockList.Add(square);
                    }
                }
            }

            Square eliminateSquare = GetSquare(target.row, target.col + d + 1);
            if (eliminateSquare != null)
            {
                blockList.Add(eliminateSquare);
            }

            eliminateSquare = GetSquare(target.row, target.col - d - 1);
            if (eliminateSquare != null)
            {
                blockList.Add(eliminateSquare);
            }

            eliminateSquare = GetSquare(target.row + d + 1, target.col);
            if (eliminateSquare != null)
            {
                blockList.Add(eliminateSquare);
            }

            eliminateSquare = GetSquare(target.row - d - 1, target.col);
            if (eliminateSquare != null)
            {
                blockList.Add(eliminateSquare);
            }

            return blockList;
        }

        /// <summary>
        /// Bomb blast that grows outward one square ring at a time, dimension rings in all, 0.07 s
        /// apart. The centre is crashed first, then each ring is lit and crashed.
        /// </summary>
        private IEnumerator SukuElliminateCor(int row, int col, int dimension)
        {
            Square target = GetSquare(row, col);
            int maxRows = data.maxRows;
            int maxCols = data.maxCols;
            float interval = 0.07f;
            int step = 1;
            
            if (target != null)
            {
                target.DoLighting();
                target.OnInternalCrash(CrashType.SUDOKU, target.MiddleItem);
            }

            // The first push radius is dimension + 1.3, so 2.3 for a single ring.
            Explode(target.transform.position,1 + dimension + 0.3f, 10f);
            yield return new WaitForSeconds(interval);

            // Ring number step covers 8 × step cells. For step 1 at (4,4) it visits (3,3), (3,4),
            // (3,5), (4,5), (5,5), (5,4), (5,3), (4,3).
            while (step <= dimension)
            {
                int currentRow = row - step;
                int currentCol = col - step;
                
                // Each side starts at a corner and walks step × 2 cells. Between sides, the walk
                // adds the previous side's vector once to reach the next corner.
                for (int index = 0; index < dirVector.Length; index++)
                {
                    if (index == 0)
                    {
                        currentRow = row - step;
                        currentCol = col - step;
                    }
                    else
                    {
                        currentRow += (int)dirVector[index - 1].x;
                        currentCol += (int)dirVector[index - 1].y;
                    }

                    for (int time = 0; time < step * 2; time++)
                    {
                        if (time != 0)
                        {
                            currentRow += (int)dirVector[index].x;
                            currentCol += (int)dirVector[index].y;
                        }

                        Square square = GetSquare(currentRow, currentCol);

                        if (square != null)
                        {
                            square.DoLighting();
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, 2.5f, 7f);
                            }
                            
                            // Squares whose middle id is 8 are lit but not crashed.
                            if (square.MiddleItem == null || square.MiddleItem.baseData.id != 8)
                            {
                                square.OnInternalCrash(CrashType.SUDOKU, square.MiddleItem);
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(interval);
                step++;
            }
        }

        public void GetSideSqures(int row,int col, int dir)
        {
            switch (dir)
            {
                case 1:
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    break;
                case 8:
                    break;
            }
        }

        public void SetSquareImplues(Square square, Square source)
        {
            if (square == null || source == null)
            {
                return;
            }
            
        }
        
        /// <summary>
        /// Sweeps outward from (row, col) one step every 0.04 s along the chosen axes, crashing
        /// both ends of each axis at each step. Id 8 middles are passed over. An id 4 middle is
        /// crashed and stops that one direction. The loop runs until all four grid edges are
        /// passed, whichever axes were chosen.
        /// </summary>
        private IEnumerator LineElliminateCor(int row, int col, bool horizontal, bool vertical, bool leftDiagonal = false, bool rightDiagonal = false)
        {
            float range = 1.3f;
            float force = 10f;
            Square target = GetSquare(row, col);
            int maxRows = data.maxRows;
            int maxCols = data.maxCols;
            int step = 0;

            bool leftTermination = false;
            bool rightTermination = false;
            bool upTermination = false;
            bool downTermination = false;

            bool leftUpTermination = false;
            bool leftDownTermination = false;
            bool rightUpTermination = false;
            bool rightDownTermination = false;

            // Step 0 reaches the centre square once for each chosen axis.
            while ((col - step >= 0) || (col + step < maxCols) || (row - step >= 0) || (row + step < maxRows))
            {
                if (horizontal) 
                {
                    Square square = GetSquare(row, col - step);
                    Square square1 = GetSquare(row, col + step);
                    if (square != null && !leftTermination)
                    {
                        if (square.MiddleItem != null && square.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4)
                        {
                            leftTermination = true;
                            square.DoLighting();
                            // The target test uses Unity's object-to-bool conversion, so a
                            // destroyed target passes null as the crash source.
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                    }

                    if (square1 != null && !rightTermination)
                    {
                        if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 4)
                        {
                            rightTermination = true;
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                    }
                }

                if (vertical)
                {
                    Square square = GetSquare(row - step, col);
                    Square square1 = GetSquare(row + step, col);
                    if (square != null && !upTermination)
                    {
                        if (square.MiddleItem != null && square.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4)
                        {
                            upTermination = true;
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                    }

                    if (square1 != null && !downTermination)
                    {
                        if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 4)
                        {
                            downTermination = true;
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                    }
                }
                
                // leftDiagonal runs from top-left to bottom-right; rightDiagonal runs from
                // bottom-left to top-right.
                if (leftDiagonal)
                {
                    Square square = GetSquare(row - step, col - step);
                    Square square1 = GetSquare(row + step, col + step);
                    if (square != null && !leftUpTermination)
                    {
                        if (square.MiddleItem != null && square.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4)
                        {
                            leftUpTermination = true;
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                    }

                    if (square1 != null && !rightDownTermination)
                    {
                        if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 4)
                        {
                            rightDownTermination = true;
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                    }
                }

                if (rightDiagonal)
                {
                    Square square = GetSquare(row + step, col - step);
                    Square square1 = GetSquare(row - step, col + step);
                    if (square != null && !leftDownTermination)
                    {
                        if (square.MiddleItem != null && square.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square.MiddleItem != null && square.MiddleItem.baseData.id == 4)
                        {
                            leftDownTermination = true;
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square.DoLighting();
                            square.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square.MiddleItem != null)
                            {
                                Explode(square.MiddleItem.transform.position, range, force);
                            }
                        }
                    }

                    if (square1 != null && !rightUpTermination)
                    {
                        if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 8)
                        {
                            
                        }
                        else if (square1.MiddleItem != null && square1.MiddleItem.baseData.id == 4)
                        {
                            rightUpTermination = true;
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                        else
                        {
                            square1.DoLighting();
                            square1.OnInternalCrash(CrashType.STRIPE, target ? target.MiddleItem : null);
                            if (square1.MiddleItem != null)
                            {
                                Explode(square1.MiddleItem.transform.position, range, force);
                            }
                        }
                    }
                }

                // Each step is one cell further on every open direction.
                step++;
                yield return new WaitForSeconds(0.04f);
            }
        }

        /// <summary>
        /// Starts the effect for a special type centred on target. Line and ring effects run as
        /// coroutines. The three-line effects and the colour clear hold m_TweenFlag so that
        /// TWEENING waits for them.
        /// </summary>
        public void SpecialEliminate(Square target, EliminateType type,Square source = null,bool eliminateSpecial = true)
        {
            switch (type)
            {
                case EliminateType.SINGLE_HORIZONTAL:
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position);
                    StartCoroutine(LineElliminateCor(target.row, target.col, true, false));
                    break;
                case EliminateType.SINGLE_VERTICAL:
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(new Vector3(0, 0, 90)));
                    StartCoroutine(LineElliminateCor(target.row, target.col, false, true));
                    break;
                // Three rows at once, then 0.5 s later three columns. Rows and columns off the
                // grid are skipped.
                case EliminateType.THREE_HORIZONTAL:
                    SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                    if (target.row - 1 >= 0)
                    {
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetUpPos());
                        StartCoroutine(LineElliminateCor(target.row - 1, target.col, true, false));
                    }

                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position);
                    StartCoroutine(LineElliminateCor(target.row, target.col, true, false));
                    if (target.row + 1 < data.maxRows)
                    {
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetBottomPos());
                        StartCoroutine(LineElliminateCor(target.row + 1, target.col, true, false));
                    }

                    Sequence sequence = DOTween.Sequence();
                    sequence.AppendInterval(0.5f);
                    sequence.AppendCallback(() =>
                    {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                        if (target.col - 1 >= 0)
                        {
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetLeftPos(), Quaternion.Euler(0, 0, 90));
                            StartCoroutine(LineElliminateCor(target.row, target.col - 1, false, true));
                        }

                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 90));
                        StartCoroutine(LineElliminateCor(target.row, target.col, false, true));
                        if (target.col + 1 < data.maxCols)
                        {
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetRightPos(), Quaternion.Euler(0, 0, 90));
                            StartCoroutine(LineElliminateCor(target.row, target.col + 1, false, true));
                        }
                    });
                
                    // OnUpdate sets the flag again on every tick, so it stays true until the
                    // sequence completes even if something else clears it in between.
                    sequence.OnUpdate(() =>
                    {
                        SetTweenFlag(true);
                    });
                
                    sequence.OnComplete(() =>
                    {
                        SetTweenFlag(false);
                    });
                    break;
                // Mirror of THREE_HORIZONTAL: three columns first, then three rows 0.5 s later.
                case EliminateType.THREE_VERTICAL:
                    
                    SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                    if (target.col - 1 >= 0)
                    {
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetLeftPos(), Quaternion.Euler(0, 0, 90));
                        StartCoroutine(LineElliminateCor(target.row, target.col - 1, false, true));
                    }

                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 90));
                    StartCoroutine(LineElliminateCor(target.row, target.col, false, true));
                    if (target.col + 1 < data.maxCols)
                    {
                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetRightPos(), Quaternion.Euler(0, 0, 90));
                        StartCoroutine(LineElliminateCor(target.row, target.col + 1, false, true));
                    }

                    Sequence sequence1 = DOTween.Sequence();
                    sequence1.AppendInterval(0.5f);
                    sequence1.AppendCallback(() =>
                    {
                        SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                        if (target.row - 1 >= 0)
                        {
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetUpPos());
                            StartCoroutine(LineElliminateCor(target.row - 1, target.col, true, false));
                        }

                        EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position);
                        StartCoroutine(LineElliminateCor(target.row, target.col, true, false));

                        if (target.row + 1 < data.maxRows)
                        {
                            EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.GetBottomPos());
                            StartCoroutine(LineElliminateCor(target.row + 1, target.col, true, false));
                        }
                    });
                
                    sequence1.OnUpdate(() =>
                    {
                        SetTweenFlag(true);
                    });
                
                    sequence1.OnComplete(() =>
                    {
                        SetTweenFlag(false);
                    });
                    break;
                // A ring radius of 1 covers a 3×3 block. FIVE_SUDOKU uses radius 2 for a 5×5
                // block.
                case EliminateType.THREE_SUDOKU:
                    EffectManager.Instance.PlayParticle(EffectName.BOMB, target.transform.position);
                    StartCoroutine(SukuElliminateCor(target.row, target.col, 1));
                    AppFacade.Instance.SendMessageCommand("CAMERA_SHAKE", null);
                    break;
                case EliminateType.FIVE_SUDOKU:
                    SoundMgr.Play("Sounds/sound_tool_bomb", Vector3.zero, 1, true);
                    SoundMgr.Play("Sounds/sound_tool_bomb", Vector3.zero, 1, true);
                    EffectManager.Instance.PlayParticle(EffectName.BOMB, target.transform.position);
                    StartCoroutine(SukuElliminateCor(target.row, target.col, 2));
                    AppFacade.Instance.SendMessageCommand("CAMERA_SHAKE", null);
                    break;
                // Once the colour effect ends, clears every square whose MatchItem has source's
                // colour, and each cleared square also sends outer crashes to its neighbours. With
                // no source, or a source without a MatchItem, nothing happens.
                case EliminateType.SAME_COLOR:
                    if (source != null)
                    {
                        if (source.MiddleItem is MatchItem)
                        {
                            List<Square> squarelist = GetSquareByColor(source.MiddleItem.color);
                            Explode(target.transform.position,2f, 10f);
                            m_TweenFlag = true;
                            EffectManager.Instance.PlayColorfulEffect(target, squarelist, () =>
                            {
                                foreach (Square square in squarelist)
                                {
                                    if (square != null)
                                    {
                                        square.OnInternalCrash(CrashType.COLORFUL, source.MiddleItem,eliminateSpecial);
                                        List<Square> tempSquareList = GetNeighbors(square);
                                        for (int i = 0; i < tempSquareList.Count; i++)
                                        {
                                            tempSquareList[i].OnExternalCrash(CrashType.COLORFUL);
                                        }
                                    }
                                }

                                m_TweenFlag = false;
                            });
                        }
                    }

                    break;
                // Inner crash on every square except those whose middle id is 8.
                case EliminateType.ALL_ITEMS:
                    var allSquers = GetAllSquares();
                    foreach (var square in allSquers)
                    {
                        if (square.MiddleItem != null && square.MiddleItem.baseData.id == 8)
                        {
                            continue;
                        }
                        square.OnInternalCrash(CrashType.COLORFUL,null,true);
                    }
                    break;
                // Horizontal line plus both diagonals. CROSS_VERTICAL uses the vertical line
                // instead.
                case EliminateType.CROSS_HORIZONTAL:
                    SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 0));
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 45));
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 135));
                    StartCoroutine(LineElliminateCor(target.row, target.col, true, false, true, true));
                    break;
                case EliminateType.CROSS_VERTICAL:
                    SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 90));
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 45));
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 135));
                    StartCoroutine(LineElliminateCor(target.row, target.col, false, true,true,true));
                    break;
                // Row and column through target, used by the two-stripe combo and by the cross
                // prop.
                case EliminateType.HORIZONTAL_VERTICAL:
                    SoundMgr.Play("Sounds/sound_tool_bomb_line", Vector3.zero, 1, true);
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 0));
                    EffectManager.Instance.PlayAnimation(EffectName.STRIPE, target.transform.position, Quaternion.Euler(0, 0, 90));
                    StartCoroutine(LineElliminateCor(target.row, target.col, true, true));
                    break;
            }
        }
        
        /// <summary>
        /// Swaps the two items back and waits in RESWITCHING until the RESWITCHING poll sees
        /// IsSwitchingDone and returns to PLAYING.
        /// </summary>
        private void HandleItemReSwitch(Square beSelect, Square beSwitch)
        {
            GameState = FruitGarden.GameState.RESWITCHING;
            beSelect.ReSwitchWith(beSwitch);
        }

        /// <summary>
        /// Plans every fall before any animation runs. Each pass is one depth step in which items
        /// drop one cell, pass through a door or slide diagonally, and generators spawn new items.
        /// Items record their paths through FallTo and AddPath with the depth, and
        /// StartItemFallAnim plays them back.
        /// </summary>
        public void CalculateItemFall()
        {
            bool tweeningFlag = true;
            int depth = 0;
            
            newGenItem.Clear();
            List<MiddleItem> itemlist = new List<MiddleItem>();

            // A pass repeats while tweeningFlag ends up true. It is overwritten by each FallTo
            // result and each exit-item attempt, and forced to true by any spawn.
            while (tweeningFlag)
            {
                tweeningFlag = false;
                itemlist = GetAllMiddleItems(itemlist);
                // Clearing busy lets every item move again in the new pass.
                for (int i = 0; i < itemlist.Count; ++i)
                {
                    itemlist[i].busy = false;
                }

                // Up to three sweeps per pass, from the bottom row up and the last column back.
                // Lower cells empty first, so items above can follow within the same pass.
                for (int safeTime = 0; safeTime < 3; safeTime++)
                {
                    for (int col = data.maxCols - 1; col >= 0; col--)
                    {
                        for (int row = data.maxRows - 1; row >= 0; row--)
                        {
                            Square square = GetSquare(row, col);
                            // Skips holes, squares with no fallable item, and items that already
                            // moved in this pass.
                            if (square == null || !square.HaveFallableItem() || (square.MiddleItem != null && square.MiddleItem.busy))
                            {
                                continue;
                            }

                            bool needEffect = false;
                            Square bottomNeighor = null;
                            // A door entrance sends the item to the door's end square instead of
                            // the square below, with the door effect.
                            if (doorMap[row, col] != null)
                            {
                                if (row == 6 && col == 7)
                                {
                                    Debug.Log(string.Empty);
                                }

                                needEffect = true;
                                RelationData doordata = doorMap[row, col];
                                bottomNeighor = GetSquare(doordata.endRow, doordata.endCol);
                            }
                            else
                            {
                                bottomNeighor = GetBottomNeighbor(square);
                            }

                            // Straight fall when the target can take an item and neither square
                            // blocks downward movement.
                            if (bottomNeighor != null && bottomNeighor.CanBeFalled() &&
                                square.CanBeCross(Direction.DOWN))
                            {
                                tweeningFlag = square.FallTo(bottomNeighor, new FallInfo(depth, bottomNeighor, needEffect));
                                bottomNeighor.dirty = true;
                                square.dirty = true;
                            }
                            else
                            {
                                Square rb = null;
                                needEffect = false;
                                
                                // Diagonal right. Through a door, the target is the end square's
                                // right neighbour; otherwise it is the lower-right cell.
                                var door = doorMap[row, col];
                                if (door != null)
                                {
                                    needEffect = true;
                                    RelationData doordata = doorMap[row, col];
                                    bottomNeighor = GetSquare(doordata.endRow, doordata.endCol);
                                    if (bottomNeighor != null)
                                    {
                                        bottomNeighor = GetRightNeighbor(bottomNeighor);
                                        if (bottomNeighor != null)
                                        {
                                            rb = GetUpNeighbor(bottomNeighor);
                                        }
                                    }
                                }
                                else
                                {
                                    bottomNeighor = GetRBNeighbor(square);
                                    rb = GetRightNeighbor(square);
                                }
                           
                                // Diagonal moves only go into cells where CheckVerticalAccess
                                // finds no supply above. A column that can fill from above is left
                                // to do so.
                                if (bottomNeighor != null &&
                                    bottomNeighor.CanBeFalled()
                                    && !CheckVerticalAccess(bottomNeighor)
                                    && square.CanBeCross(Direction.RIGHT_DOWN)
                                         && bottomNeighor.CanBeCross(Direction.LEFT_UP))
                                {
                                    tweeningFlag =
                                        square.FallTo(bottomNeighor, new FallInfo(depth, bottomNeighor, needEffect));
                                    bottomNeighor.dirty = true;
                                    square.dirty = true;
                                    // After a diagonal move, the loop indices jump back to the
                                    // last column and last row. The inner loop's decrement runs
                                    // next, so scanning resumes one row above the bottom of the
                                    // last column.
                                    if (tweeningFlag)
                                    {
                                        row = data.maxRows - 1;
                                        col = data.maxCols - 1;
                                    }
                                }
                                else
                                {
                                    needEffect = false;
                                    
                                    door = doorMap[row, col];
                                    if (door != null)
                                    {
                                        needEffect = true;
                                        RelationData doordata = doorMap[row, col];
                                        bottomNeighor = GetSquare(doordata.endRow, doordata.endCol);
                                        if (bottomNeighor != null)
                                        {
                                            bottomNeighor = GetLeftNeighbor(bottomNeighor);
                                            if (bottomNeighor != null)
                                            {
                                                rb = GetUpNeighbor(bottomNeighor);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bottomNeighor = GetLBNeighbor(square);
                                        rb = GetLeftNeighbor(square);
                                    }

                                    // Diagonal left, tried only after the straight and right moves
                                    // failed.
                                    if (bottomNeighor != null &&
                                        bottomNeighor.CanBeFalled()
                                        && !CheckVerticalAccess(bottomNeighor)
                                        && square.CanBeCross(Direction.LEFT_DOWN)
                                             && bottomNeighor.CanBeCross(Direction.RIGHT_UP)
                                    )
                                    {
                                        tweeningFlag =
                                            square.FallTo(bottomNeighor, new FallInfo(depth, bottomNeighor, needEffect));
                                        bottomNeighor.dirty = true;
                                        square.dirty = true;
                                        if (tweeningFlag)
                                        {
                                            row = data.maxRows - 1;
                                            col = data.maxCols - 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Exit items for ids 11 and 13 are added at a random generator only when
                // CheckNeedGenExitItem asks for them.
                NeedGenExitItem1 = CheckNeedGenExitItem(11);
                NeedGenExitItem2 = CheckNeedGenExitItem(13);

                if (NeedGenExitItem1)
                {
                    tweeningFlag = GenExitItemAtRandomGenSquare(11, depth);
                }
                
                if (NeedGenExitItem2)
                {
                    tweeningFlag = GenExitItemAtRandomGenSquare(13, depth);
                }
                
                // Every generator square that can take an item spawns one. After a win, the
                // factory's nativeCreator is passed in to choose it.
                for (int i = 0; i < data.genSquareList.Count; i++)
                {
                    GenSquareData genSquare = data.genSquareList[i];
                    Square square = GetSquare(genSquare.row, genSquare.col);
                    if (square == null)
                    {
                        continue;
                    }

                    if (square.CanBeFalled())
                    {
                        ItemRandomCreator creator = null;
                        if (m_IsWin)
                        {
                            creator = ItemFactory.Instance.nativeCreator;
                        }
                        MiddleItem item = ItemFactory.Instance.GenRandomItem(genSquare, creator) as MiddleItem;
                        item.square = square;
                        square.MiddleItem = item;

                        // 生成新的block之后,需要移动到genSquare的最上头
                        Vector3 pos = square.transform.localPosition;
                        pos.y += CellGap;
                        item.transform.localPosition = pos;
                        item.transform.position = square.GetUpPos();
                        
                        // newGen and the path step at this depth let StartItemFallAnim drop the
                        // item in from above its generator.
                        item.newGen = true;
                        item.AddPath(square, depth);

                        tweeningFlag = true;
                    }
                }

                // depth counts the passes, which orders each item's path steps.
                ++depth;
            }
        }

        /// <summary>
        /// True when id is a level target, that target is not yet met, its required count is
        /// positive, and no item of that id that is not being destroyed is on the board.
        /// </summary>
        public bool CheckNeedGenExitItem(int id)
        {
            if (data.targetList == null)
            {
                return false;
            }

            int index = CheckTarget(new BaseItemData(id));
            if (index == -1)
            {
                return false;
            }

            // 目标已经达成
            if (gameData.targetCount[index] <= 0)
            {
                return false;
            }

            CollectData collectData = data.targetList[index];
            // 需要但场上没有需要收集的元素
            if (collectData.count > 0 && GetAllItemByID(id).Count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Spawns an item of id on a random generator square that can take one, trying the others
        /// until one fits. Returns whether it placed an item. step becomes the item's path depth.
        /// </summary>
        public bool GenExitItemAtRandomGenSquare(int id, int step)
        {
            List<Square> genList = new List<Square>();
            for (int i = 0; i < data.genSquareList.Count; i++)
            {
                GenSquareData genData = data.genSquareList[i];
                Square square = GetSquare(genData.row, genData.col);
                if (square != null)
                {
                    genList.Add(square);
                }
            }

            Square target = null;
            if (genList.Count == 1)
            {
                target = genList[0];
            }
            else
            {
                target = genList[UnityEngine.Random.Range(0, genList.Count)];
            }

            // Squares that cannot take an item are dropped. If all of them fail, target stays on
            // the last failed square and the test below returns false.
            while (!target.CanBeFalled() && genList.Count > 0)
            {
                genList.Remove(target);
                if (genList.Count > 0)
                {
                    target = genList[UnityEngine.Random.Range(0, genList.Count)];
                }
            }

            if (target.CanBeFalled())
            {
                MiddleItem item =
                    ItemFactory.Instance.CreateItem(new BaseItemData(id)) as MiddleItem;
                item.square = target;
                target.MiddleItem = item;

                // 生成新的block之后,需要移动到genSquare的最上头
                Vector3 pos = target.transform.localPosition;
                pos.y += CellGap;
                item.transform.localPosition = pos;
                item.newGen = true;
                item.AddPath(target, step);

                return true;
            }

            return false;
        }


        /// <summary>
        /// True when target is one of the level's exit squares.
        /// </summary>
        public bool CheckOnTheExit(Square target)
        {
            if (target == null)
                return false;
            if (data.exitList != null)
            {
                for (int i = 0; i < data.exitList.Count; i++)
                {
                    OutItemData exitData = data.exitList[i];
                    if (target == GetSquare(exitData.row, exitData.col))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Whether anything can still fall into target from above. It walks up the column, jumping
        /// back to a door's entrance at a door end, until it reaches a generator or a square with a
        /// fallable item (true), a fixed item or a side that cannot be crossed (false), or the grid
        /// edge (false).
        /// </summary>
        public bool CheckVerticalAccess(Square target)
        {
            if (target == null)
            {
                return false;
            }

            int row = target.row;
            Square nb = target;
            while (nb != null)
            {
                if (nb.HaveFixedItem() || !nb.CanBeCross(Direction.DOWN) || !nb.CanBeCross(Direction.UP))
                {
                    return false;
                }

                // Empty squares that are not generators are passed through on the way up.
                if (nb.MiddleItem == null && !IsGenSquare(nb))
                {
                    RelationData d = doorEndMap[nb.row, nb.col];
                    if (d == null)
                    {
                        nb = GetUpNeighbor(nb);
                    }
                    else
                    {
                        nb = GetSquare(d.beginRow, d.beginCol);
                    }
                }
                else
                {
                    if (IsGenSquare(nb) || nb.HaveFallableItem())
                    {
                        return true;
                    }

                    RelationData d = doorEndMap[nb.row, nb.col];
                    if (d == null)
                    {
                        nb = GetUpNeighbor(nb);
                    }
                    else
                    {
                        nb = GetSquare(d.beginRow, d.beginCol);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Linear search of data.genSquareList.
        /// </summary>
        public bool IsGenSquare(Square target)
        {
            if (target == null)
            {
                return false;
            }

            for (int i = 0; i < data.genSquareList.Count; i++)
            {
                GenSquareData genData = data.genSquareList[i];
                Square square = GetSquare(genData.row, genData.col);
                if (square == target)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Index of the target matching data's id and colour, or -1. A target of id 0 also counts
        /// items with ids 0, 15, 16, 17, 7, 1 or 2 of its colour. Example: a target of id 0 and
        /// colour 2 matches an id 7 item of colour 2.
        /// </summary>
        public int CheckTarget(BaseItemData data)
        {
            for (int i = 0; i < this.data.targetList.Count; i++)
            {
                BaseItemData targetData = this.data.targetList[i].itemData;
                if (targetData.id == data.id && targetData.color == data.color)
                {
                    return i;
                }

                if (targetData.id == 0)
                {
                    if (data.id == 0 || data.id == 15 || data.id == 16 || data.id == 17 || data.id == 7 || data.id == 1 || data.id == 2)
                    {
                        if (data.color == targetData.color)
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Starts each planned fall, bottom-up within each column, starting from the last column.
        /// </summary>
        public void StartItemFallAnim()
        {
            for (int j = data.maxCols - 1; j >= 0; j--)
            {
                for (int i = data.maxRows - 1; i >= 0; i--)
                {
                    Square square = GetSquare(i, j);
                    if (square != null && square.MiddleItem != null && square.MiddleItem.canFall)
                    {
                        square.MiddleItem.FallAtPath();
                    }
                }
            }
        }

        private IEnumerator StartCheckAllItemsFallFinish(UnityAction action = null)
        {
            while (!IsAllItemsFallFinish())
            {
                yield return new WaitForEndOfFrame();
            }
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// True when no middle item is falling.
        /// </summary>
        private bool IsAllItemsFallFinish()
        {
            lock (this)
            {
                List<MiddleItem> itemlist = GetAllMiddleItems();
                for (int i = 0; i < itemlist.Count; i++)
                {
                    if (itemlist[i].isFalling)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Matching removal of the OnEnable subscriptions.
        /// </summary>
        protected void OnDisable()
        {
            Square.OnSquareInterCrash.RemoveListener(OnSquareInterCruash);
            Square.OnSquareExterCrash.RemoveListener(OnSquareExterCruash);
        }
        
        /// <summary>
        /// Clears the singleton only when it points at this component.
        /// </summary>
        protected void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
        
        /// <summary>
        /// Returns the cached list if present; otherwise builds it row by row from the existing
        /// squares. When built before data exists, it is an empty list that stays cached until
        /// StartGameCor clears it.
        /// </summary>
        public List<Square> GetAllSquares()
        {
            if (allSquares != null)
            {
                return allSquares;
            }

            allSquares = new List<Square>();
            if (data == null)
            {
                return allSquares;
            }

            for (int i = 0; i < data.maxRows; i++)
            {
                for (int j = 0; j < data.maxCols; j++)
                {
                    Square square = GetSquare(i, j);
                    if (square == null)
                    {
                        continue;
                    }

                    allSquares.Add(square);
                }
            }

            return allSquares;
        }

        /// <summary>
        /// Diagonal lines through (row, col). Type 1 gives the down-right and up-left arms, type 2
        /// the down-left and up-right arms, and 0 gives both. Each arm stops after including the
        /// first square whose middle id is 4. The start square comes first in the list.
        /// </summary>
        public List<Square> GetCrossSquares(int row, int col, int type = 0)
        {
            List<Square> result = new List<Square>();
            if (GetSquare(row, col) != null)
            {
                result.Add(GetSquare(row, col));
            }

            if (type == 0 || type == 1)
            {
                int r = row + 1;
                int c = col + 1;
                while (r < data.maxRows && c < data.maxCols)
                {
                    if (GetSquare(r, c) != null)
                    {
                        if (GetSquare(r, c).MiddleItem != null && GetSquare(r, c).MiddleItem.baseData.id == 4)
                        {
                            result.Add(GetSquare(r, c));
                            break;
                        }
                        result.Add(GetSquare(r, c));
                    }
                    
                    r++;
                    c++;
                }

                r = row - 1;
                c = col - 1;
                while (r >= 0 && c >= 0)
                {
                    if (GetSquare(r, c) != null)
                    {
                        if (GetSquare(r, c).MiddleItem != null && GetSquare(r, c).MiddleItem.baseData.id == 4)
                        {
                            result.Add(GetSquare(r, c));
                            break;
                        }
                        result.Add(GetSquare(r, c));
                    }
                    r--;
                    c--;
                }
            }

            if (type == 0 || type == 2)
            {
                int r = row + 1;
                int c = col - 1;
                while (r < data.maxRows && c < data.maxCols)
                {
                    if (GetSquare(r, c) != null)
                    {
                        if (GetSquare(r, c).MiddleItem != null && GetSquare(r, c).MiddleItem.baseData.id == 4)
                        {
                            result.Add(GetSquare(r, c));
                            break;
                        }
                        result.Add(GetSquare(r, c));
                    }
                    r++;
                    c--;
                }

                r = row - 1;
                c = col + 1;
                while (r >= 0 && c >= 0)
                {
                    if (GetSquare(r, c) != null)
                    {
                        if (GetSquare(r, c).MiddleItem != null && GetSquare(r, c).MiddleItem.baseData.id == 4)
                        {
                            result.Add(GetSquare(r, c));
                            break;
                        }
                        result.Add(GetSquare(r, c));
                    }
                    r--;
                    c++;
                }
            }

            return result;
        }

        /// <summary>
        /// Start square, then its row and its column without it, each cut at the first id 4 as in
        /// GetRowSquares.
        /// </summary>
        public List<Square> GetHorizontalAndVerticalSquares(int row, int col)
        {
            List<Square> result = new List<Square>();
            if (GetSquare(row, col) != null)
            {
                result.Add(GetSquare(row, col));
            }

            result.AddRange(GetRowSquares(row, col, false));
            result.AddRange(GetColSquares(row, col, false));
            return result;
        }
         
        /// <summary>
        /// Each frame handles the keyboard shortcuts, then polls the state.
        /// </summary>
        void Update()
        {
            // Space plans and starts falls; Q runs global matching and enters PLAYING.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                CalculateItemFall();
                StartItemFallAnim();
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                DoGlobalMatch(true);
                GameState = FruitGarden.GameState.PLAYING;
            }
            
            HandleGameState();
            
            if (m_NeedUpdateSpriteMask)
            {
                m_NeedUpdateSpriteMask = false;
            }
        }

        /// <summary>
        /// Mouse input, only while PLAYING, unpaused and with no effect holding m_TweenFlag.
        /// Without a prop it selects and swaps. With a hammer, cross or colourful prop active, a
        /// click spends the prop and applies it.
        /// </summary>
        private void HandleInput()
        {
            if (m_GameState != GameState.PLAYING || m_IsPause || m_TweenFlag)
                return;

            if (PropManager.Instance.Type == PropType.NONE)
            {
                // GetMouseButton is also true in the frame the button goes down, so the hold block
                // below runs right after this one.
                if (Input.GetMouseButtonDown(0))
                {
                    currentSelect = GetRaycastSquare(Input.mousePosition);
                    
                    if(currentSelect == null)
                        return;

                    if(!currentSelect.Interactable)
                        return;
                    
                    // The first click selects. Clicking a neighbour swaps. Clicking a distant
                    // square moves the selection there.
                    if (_selectSquare == null)
                    {
                        _selectSquare = currentSelect;
                        if (!OnSquareSelect(_selectSquare))
                        {
                            ResetSelect();
                        }
                    }
                    else if (_selectSquare != currentSelect)
                    {
                        if (IsNeighbor(_selectSquare, currentSelect))
                        {
                            HandleItemSwitch(_selectSquare,currentSelect);
                            ResetSelect();
                        }
                        else
                        {
                            OnSquareDeSelect(_selectSquare);
                            _selectSquare = currentSelect;
                            OnSquareSelect(currentSelect);
                        }
                    }                    
                }

                // While the button is held, the selected item shakes as long as the pointer stays
                // over it and stops when the pointer leaves. Dragging onto a neighbour swaps.
                if (Input.GetMouseButton(0))
                {
                    currentSelect = GetRaycastSquare(Input.mousePosition);
                    
                    if(currentSelect == null)
                        return;
                    
                    if(!currentSelect.Interactable)
                        return;
                    
                    if (_selectSquare != null)
                    {                        
                        if (currentSelect != _selectSquare && _selectSquare.CanSelected() && _selectSquare.MiddleItem != null )
                        {
                            _selectSquare.MiddleItem.SetShake(false);
                        }
                        else
                        {
                            _selectSquare.MiddleItem.SetShake(true);
                        }
                    }
                        
                        
                    if (IsNeighbor(_selectSquare, currentSelect))
                    {
                        HandleItemSwitch(_selectSquare, currentSelect);
                    }
                }
                else
                {
                    // Releasing the button stops the shake.
                    if(_selectSquare != null && _selectSquare.CanSelected() && _selectSquare.MiddleItem != null)
                    {
                        _selectSquare.MiddleItem.SetShake(false);
                    }
                }
            }
            else
            {
                // With a prop active, any selection shake stops before the click is handled.
                if (_selectSquare != null && _selectSquare.CanSelected() && _selectSquare.MiddleItem != null)
                {
                    _selectSquare.MiddleItem.SetShake(false);
                }
                
                if (Input.GetMouseButtonDown(0))
                {
                    currentSelect = GetRaycastSquare(Input.mousePosition);
                    if (currentSelect != null)
                    {
                        if (PropManager.Instance.Type == PropType.HAMMER)
                        {
                            // The hammer is refused on squares holding undestroyable items. The
                            // prop is spent first; the crash, sound, push and camera shake happen
                            // at the animation event registered at 0.6.
                            if (!currentSelect.HasUnDestoryItem() && PropManager.Instance.SpendProp(PropManager.Instance.Type))
                            {
                                ResetSelect();
                                PropManager.Instance.SetUsingProp(PropType.NONE);
                                SetTweenFlag(true);
                                GameObject hammer = Instantiate(hammerAnimObj);
                                hammer.transform.localPosition = currentSelect.transform.position + new Vector3(0.45f, 0.25f);
                                AnimEventListener animEventListener = AnimEventListener.Get(hammer);
                                animEventListener.SetAnimType(AnimEventListener.AnimComponentType.ANIMATION);
                                animEventListener.AddEvent("Hammer", 0.6f, () =>
                                {
                                    currentSelect.OnInternalCrash(CrashType.HAMMER);
                                    SoundMgr.Play("Sounds/sound_clear_stone", Vector3.zero, 1, true);
                                    Explode(currentSelect.transform.position,1.8f,10);
                                    Destroy(hammer);
                                    SetTweenFlag(false);
                                    AppFacade.Instance.SendMessageCommand("CAMERA_SHAKE", null);
                                });
                            }
                        }
                        else if (PropManager.Instance.Type == PropType.CROSS)
                        {
                            // The cross prop clears the row and column through the clicked square
                            // when its animation event fires.
                            if (PropManager.Instance.SpendProp(PropManager.Instance.Type))
                            {
                                ResetSelect();
                                PropManager.Instance.SetUsingProp(PropType.NONE);
                                SetTweenFlag(true);
                                GameObject cross = Instantiate(crossAnimObj);
                                cross.transform.localPosition = currentSelect.transform.position;
                                AnimEventListener animEventListener = AnimEventListener.Get(cross);
                                animEventListener.SetAnimType(AnimEventListener.AnimComponentType.ANIMATION);
                                animEventListener.AddEvent("Cross", -1f, () =>
                                {
                                    SpecialEliminate(currentSelect, EliminateType.HORIZONTAL_VERTICAL);
                                    Destroy(cross);
                                    SetTweenFlag(false);
                                });
                            }
                        }
                        else if (PropManager.Instance.Type == PropType.COLORFUL)
                        {
                            // The colourful prop needs a middle item whose IsSpecial() returns
                            // true, and clears every square of that item's colour.
                            if (currentSelect.MiddleItem != null && currentSelect.MiddleItem.IsSpecial())
                            {
                                if (PropManager.Instance.SpendProp(PropManager.Instance.Type))
                                {
                                    ResetSelect();
                                    SoundMgr.Play("Sounds/sound_tool_same", Vector3.zero, 1, true);
                                    EffectManager.Instance.PlayParticle(new BaseItemData(8, -1), currentSelect.transform.position);
                                    SpecialEliminate(currentSelect, EliminateType.SAME_COLOR, currentSelect);
                                    PropManager.Instance.SetUsingProp(PropType.NONE);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Polls the current state for its exit condition every frame. Entry actions live in the
        /// GameState setter.
        /// </summary>
        private void HandleGameState()
        {
            switch (GameState)
            {
                case GameState.PLAYING:
                    {
                        HandleInput();
                    }
                    break;
                case GameState.DESTROYING:
                    // Resolves one queued solution per frame. matchCombo selects the combo sound,
                    // capped at sound 5.
                    if(currentSolutions != null && currentSolutions.Count > 0)
                    {
                        gameData.matchCombo ++;
                        int index = gameData.matchCombo;
                        if (index > 5)
                        {
                            index = 5;
                        }

                        SoundMgr.Play("Sounds/sound_combo" + index, Vector3.zero, 1, true);
                        Solution solution = currentSolutions[0];
                        // A solution above three makes a special at its target: colourful gives id
                        // 8, crossing gives id 7, horizontal gives id 1 and vertical gives id 2.
                        // The other items slide to the target and are destroyed with delays 0.08 s
                        // apart in landing order.
                        if (solution.count > 3)
                        {
                            solution.target.OnInternalCrash();
                            BaseItemData data = null;
                            if (solution.colorful)
                            {
                                data = new BaseItemData(8);
                            }
                            else if (solution.vertical && solution.horizontal)
                            {
                                data = new BaseItemData(7, solution.color);
                            }
                            else if (solution.horizontal)
                            {
                                data = new BaseItemData(1, solution.color);
                            }
                            else if (solution.vertical)
                            {
                                data = new BaseItemData(2, solution.color);
                            }

                            Item item = ItemFactory.Instance.CreateItem(data);
                            solution.target.AddItem(item);
                            item.PlayAnimation("ChangeToStripe");

                            int delayCount = 0;
                            for (int j = 0; j < solution.squares.Count; j++)
                            {
                                Square sq = solution.squares[j];
                                if (sq == null || sq == solution.target)
                                {
                                    continue;
                                }
                                sq.DoLighting();
                                MatchItem mitem = sq.MiddleItem as MatchItem;
                                if (mitem == null)
                                    continue;
                                    
                                if (sq.CoverItem == null && !mitem.IsSpecialEliminate())
                                {
                                    mitem.transform
                                        .DOMove(solution.target.transform.position, 0.2f)
                                        .SetEase(Ease.InQuad)
                                        .OnComplete(()=>
                                        {
                                            if(mitem.square != null && mitem.square != solution.target)
                                                DestroyByMatchItems(mitem.square, solution.squares, (delayCount++) * 0.08f);
                                        });
                                }
                                else
                                {
                                    DestroyByMatchItems(mitem.square, solution.squares, (delayCount++) * 0.08f);
                                }
                            }
                        }
                        else
                        {
                            // Solutions of three are destroyed directly.
                            DestroyByMatchItems(solution.squares);
                        }
                        
                        currentSolutions.RemoveAt(0);
                        break;
                    }

                    // With the queue empty, moves on once no item is destroying.
                    if (IsDestroyingDone())
                    {
                        GameState = FruitGarden.GameState.TWEENING;
                    }
                    break;
                case GameState.FALLING:
                    if (IsAllItemsFallFinish())
                    {
                        // Stable board. Matches go to DESTROYING. Otherwise one UPDATE pass runs
                        // if a swap made one due. Otherwise a won game fires its specials.
                        // Otherwise play returns to PLAYING.
                        currentSolutions = DoGlobalMatch(true);
                        if (currentSolutions.Count > 0)
                        {
                            GameState = GameState.DESTROYING;
                        }
                        else if (!m_IsUpdate)
                        {
                            m_IsUpdate = true;
                            GameState = FruitGarden.GameState.UPDATE;
                        }
                        else if(m_IsWin)
                        {
                            // NONE stops polling while the specials fire.
                            GameState = FruitGarden.GameState.NONE;
                            
                            List<Item> colorfulItems = new List<Item>();
                            List<Item> stripesAndBombs = new List<Item>();
                            colorfulItems.AddRange(GetAllItemByID(8));
                            stripesAndBombs.AddRange(GetAllItemByID(1000));
                            
                            List<Square> specialSquares = new List<Square>();
                            for (int i = 0; i < stripesAndBombs.Count; ++i)
                            {
                                if(stripesAndBombs[i] != null && 
                                   stripesAndBombs[i].square!=null && 
                                   stripesAndBombs[i].square.CoverItem == null)
                                {
                                    specialSquares.Add(stripesAndBombs[i].square);
                                }
                            }

                            for (int i = 0; i < colorfulItems.Count;i++)
                            {
                                Item item = colorfulItems[i];
                                if(item == null || 
                                    item.destroying ||
                                    item.square == null ||
                                    item.square.CoverItem != null )
                                {
                                    continue;
                                }
                                
                                // Id 8 items are inserted at the front, so they fire before the id
                                // 1000 group.
                                specialSquares.Insert(0, item.square);

                            }
                            
                            if (specialSquares.Count > 0)
                            {
                                // Only the first still-valid special fires here. An id 8 item uses
                                // a random match item as its source.
                                for (int i = 0; i < specialSquares.Count; i++)
                                {
                                    Square sq = specialSquares[i];
                                    if (sq != null && sq.MiddleItem != null && !sq.MiddleItem.destroying)
                                    {
                                        if (sq.MiddleItem.baseData.id == 8)
                                        {
                                            List<Item> randomitemlist = GetAllMatchItem();
                                            int rand = UnityEngine.Random.Range(0, randomitemlist.Count);
                                            sq.OnInternalCrash(CrashType.NONE, randomitemlist[rand], false);
                                        }
                                        else
                                        {
                                            sq.OnInternalCrash(CrashType.NONE, null, true);
                                        }

                                        break;
                                    }
                                }
                            }
                            else if (gameData.remainStep > 0)
                            {
                                HandleBonusTime();
                            }
                            else
                            {
                                StartCoroutine(OnFinallyWord());
                            }
                        }
                        else
                        {
                            this.GameState = FruitGarden.GameState.PLAYING;
                        }
                    }

                    break;
                case GameState.SWITCHING:
                    if (IsSwitchingDone())
                    {
                    }
                    break;
                // The reversed swap has finished, so input resumes.
                case GameState.RESWITCHING:
                    if (IsSwitchingDone())
                    {
                        GameState = FruitGarden.GameState.PLAYING;
                    }

                    break;
                // Falls start only after all tweens, effect flags and destroys have settled.
                case GameState.TWEENING:
                    if (IsTweeningDone() && IsDestroyingDone())
                    {
                        GameState = FruitGarden.GameState.FALLING;
                    }

                    break;
                // UPDATE's work ran on entry, so the poll only moves on.
                case GameState.UPDATE:
                    GameState = FruitGarden.GameState.TWEENING;
                    break;
            }
        }

        /// <summary>
        /// Final praise, then the win is recorded one second later.
        /// </summary>
        private IEnumerator OnFinallyWord()
        {
            SoundMgr.Play("Sounds/word/word_good5", Vector3.zero, 1, true);
            yield return new WaitForSeconds(1.0f);
            OnGameWin();
        }
        
        /// <summary>
        /// Converts the screen point to world space with the main camera and returns the Square on
        /// the 2D collider there, or null.
        /// </summary>
        private Square GetRaycastSquare( Vector2 position )
        {
            Collider2D c2d = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(position));
            if (c2d == null)
            {
                return null;
            }

            return c2d.gameObject.GetComponent<Square>();
        }

        /// <summary>
        /// Selects target only when CanSelected allows it, with a sound and the frame. Returns
        /// whether it did.
        /// </summary>
        public bool OnSquareSelect(Square target)
        {
            if (target == null)
            {
                return false;
            }

            if (target.CanSelected())
            {
                SoundMgr.Play("Sounds/sound_switch", Vector3.zero, 1, true);
                target.OnSelected();
                selectFrame.gameObject.SetActive(true);
                selectFrame.position = target.transform.position;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts one destroyed item of this type for the level statistics.
        /// </summary>
        public void AddItemDestroyData(BaseItemData itemData)
        {
            itemDestroyData.AddItemCount(itemData,1);
        }
        
        /// <summary>
        /// Deselects without moving the frame; HandleInput selects the new square right after.
        /// </summary>
        public void OnSquareDeSelect(Square target)
        {
            if (target == null)
            {
                return;
            }

            target.OnDeSelected();
        }

        private void OnItemInterCrush(Item item, CrashType type)
        {
            ItemInfo info = Data.ItemInfos[item.baseData.id];
            gameData.totalScore += info.score;
            EffectManager.Instance.PopText(info.score.ToString(), item.transform.position);
        }

        private void OnItemExterCrush(Item item, CrashType type)
        {
            ItemInfo info = Data.ItemInfos[item.baseData.id];
            gameData.totalScore += info.score;
            EffectManager.Instance.PopText(info.score.ToString(), item.transform.position);
        }
        
        /// <summary>
        /// Adds crash score from Square events to the total, pops it up at the square and updates
        /// the score display.
        /// </summary>
        private void OnSquareInterCruash(Square square, int score, CrashType type)
        {
            gameData.totalScore += score;
            EffectManager.Instance.PopText(score.ToString(), square.transform.position);
            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", null);
        }

        /// <summary>
        /// Same handling for outer crashes.
        /// </summary>
        private void OnSquareExterCruash(Square square, int score, CrashType type)
        {
            gameData.totalScore += score;
            EffectManager.Instance.PopText(score.ToString(), square.transform.position);
            AppFacade.Instance.SendMessageCommand("UPDATE_SCORE", null);
        }

        public struct PairSquare
        {
            public Square square1;
            public Square square2;
        }
    }
}
