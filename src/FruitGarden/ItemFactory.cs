/*
 * Builds and recycles the board's pieces. Awake loads the fixed prefabs, then for every entry in
 * Data.ItemDatas loads a prefab by that entry's name and registers a pool under that same name
 * with the ObjectPoolManager. CreateItem takes pooled objects by id and name, and Release hands
 * them back by name, so an id must map to the same ItemDatas name on both sides. Assigning
 * levelData rebuilds the per-square random creators that GenRandomItem consults before it falls
 * back to the level-wide default creator. Obstacles, overlays and items from CreateMatchItem are
 * instantiated directly rather than drawn from a pool.
 */
using System;
using System.Collections.Generic;
using LuaFramework;
using UnityEngine;

namespace FruitGarden
{
    public class ItemFactory : MonoBehaviour
    {
        /// <summary>
        /// Shared instance, set either by the first factory to run Awake or by the Instance getter,
        /// and cleared in OnDestroy only when this object holds it.
        /// </summary>
        private static ItemFactory _instance;
        private LevelData m_levelData;
        private GameObject matchItemPrefab;
        private GameObject obstaclePrefab1;   //果冻
        private GameObject oilPrefab;   // 油漆
        private GameObject lockPrefab;   // 冰块


        ObjectPoolManager objPoolManager;

        /// <summary>
        /// Holds the scale of the last prefab loaded in Awake's loop; CreateItem resets every
        /// pooled item to this scale whatever its own prefab's scale is.
        /// </summary>
        Vector3 originalScale;


        /// <summary>
        /// Built in Initialized from the level's default generation list; used for squares that
        /// have no list of their own and as GenRandomItem's fallback.
        /// </summary>
        ItemRandomCreator defaultCreator;
        /// <summary>
        /// Rebuilt on every level change with six equally weighted single colours; see
        /// CreateNativeCreator.
        /// </summary>
        public ItemRandomCreator nativeCreator;
        Dictionary<int, GameObject> prefabMap;
        /// <summary>
        /// Keyed by item id. CreateItem only uses it to test whether an id has a pool, and then
        /// takes the object from objPoolManager by name.
        /// </summary>
        Dictionary<int, GameObjectPool> itemObjPoolMap;
        /// <summary>
        /// One creator for each generation square of the current level, keyed by the GenSquareData
        /// object itself.
        /// </summary>
        private Dictionary<GenSquareData, ItemRandomCreator> creatorMap;
        private static readonly object lockObject = new object();
        /// <summary>
        /// Double-checked lock: the outer null test skips locking once the instance is set, and the
        /// inner test stops two threads from both creating it. If no object named Level exists, the
        /// getter instantiates Resources/Prefabs/Level and then reuses or adds an ItemFactory on
        /// that object.
        /// </summary>
        public static ItemFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockObject)
                    {
                        if (_instance == null)
                        {
                            GameObject levelGo = GameObject.Find("Level");
                            if (levelGo == null)
                            {
                                GameObject temp = Resources.Load<GameObject>("Prefabs/Level");
                                levelGo = Instantiate(temp);
                            }

                            _instance = levelGo.GetComponent<ItemFactory>();
                            if (_instance == null)
                            {
                                _instance = levelGo.AddComponent<ItemFactory>();
                            }

                            return _instance;
                        }
                    }
                }
                return _instance;
            }

        }

        /// <summary>
        /// Setting the level is what runs Initialized, so creators for a new level exist only after
        /// this assignment. Assigning the same data again rebuilds them.
        /// </summary>
        public LevelData levelData
        {
            get
            {
                return m_levelData;
            }
            set
            {
                m_levelData = value;
                Initialized();
            }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            
            // The pool manager must already be registered with AppFacade when this component
            // wakes, because every pool below is created through it.
            objPoolManager = AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager");
            itemObjPoolMap = new Dictionary<int, GameObjectPool>();

            matchItemPrefab = Resources.Load<GameObject>("Prefabs/Items/MatchItem");
            obstaclePrefab1 = Resources.Load<GameObject>("Prefabs/Items/Obstacle_1");
            oilPrefab = Resources.Load<GameObject>("Prefabs/Items/oil");
            lockPrefab = Resources.Load<GameObject>("Prefabs/Items/lock");
            prefabMap = new Dictionary<int, GameObject>();


            creatorMap = new Dictionary<GenSquareData, ItemRandomCreator>();
            // Each item definition gets a prefab entry and a named pool. A duplicate id makes
            // Dictionary.Add throw, and a prefab missing from Resources leaves temp null, so the
            // read of temp.transform fails.
            foreach (ItemData itemData in Data.ItemDatas.Values)
            {
                GameObject temp = Resources.Load<GameObject>("Prefabs/Items/" + itemData.name);
                prefabMap.Add(itemData.id, temp);
                originalScale = temp.transform.localScale;
                itemObjPoolMap.Add(itemData.id, objPoolManager.CreatePool(itemData.name, 0, 100, temp));
            }
        }

        /// <summary>
        /// Builds six entries with id 0, colours 0 to 5, hp 1 and weight 16 each, with a colour
        /// limit of 6, so each colour gets the same weight whatever the level's own limit is.
        /// </summary>
        private void CreateNativeCreator()
        {
            List<GenData> genList = new List<GenData>();
            for (int i = 0; i < 6; i++)
            {
                GenData j = new GenData();
                j.Probability = 16;
                j.itemData = new BaseItemData(0, i, 1);
                genList.Add(j);
            }
            nativeCreator = new ItemRandomCreator(genList, 6);
        }

        //依据关卡数据生成
        private void Initialized()
        {
            // Cleared first because creatorMap.Add throws on a key left over from the previous
            // level.
            creatorMap.Clear();
            defaultCreator = new ItemRandomCreator(levelData.defaultGenList, levelData.colorLimit);
            CreateNativeCreator();
            foreach (GenSquareData genSqData in levelData.genSquareList)
            {
                //没有写使用默认时为null
                if (genSqData == null || genSqData.useDefault || genSqData.genList == null)
                {
                    creatorMap.Add(genSqData, defaultCreator);
               
                }
                else
                {
                    // A square's own list replaces the default list but still uses the level-wide
                    // colour limit.
                    creatorMap.Add(genSqData, new ItemRandomCreator(genSqData.genList, levelData.colorLimit));
                }
            }
        }

        /// <summary>
        /// Exclusive upper bound for random colours in CreateItem and GenRandomMatchItem. It starts
        /// at 6 and changes only when ResetData runs, independent of the creators built in
        /// Initialized.
        /// </summary>
        int colorLimit=6; //随机生成颜色限制 
        public void ResetData()
        {
            colorLimit = LevelManager.Instance.data.colorLimit;
        }
        //根据已有的信息构建道具，并设置相关属性
        public Item CreateItem(BaseItemData data)
        {
            Item m = null;
            // For id 15 a new BaseItemData is built from the given one, and that new object is
            // what the item receives below.
            if (data.id == 15)
            {
                data = new BaseItemData(data);
            }
            // Ids without a registered pool fall through, and the method returns null.
            if (itemObjPoolMap.TryGetValue(data.id, out GameObjectPool objPool))
            {
                string name = Data.ItemDatas[data.id].name;
                GameObject item = objPoolManager.Get(name);
                m = item.GetComponent<Item>();
                // Id 0 with colour -1 asks for a random colour. For example, colorLimit 5 gives 0
                // to 4, because the integer Random.Range excludes its upper bound. The pick is
                // written back into data so the stored data matches the colour shown.
                if (data.id == 0 && data.color == -1)
                {
                    m.color = UnityEngine.Random.Range(0, colorLimit);
                    data.color = m.color;

                }
                else
                {
                    m.color = data.color;
                }
                // Pooled objects carry state from their earlier use, so flags, life, kind, parent
                // and scale are all reset before the data is applied and the visuals refreshed.
                m.ResetItem();
                m.ResetOrder();
                m.tweening = false;
                m.updateFlag = false;
                m.destroying = false;
                m.life = data.hp;
                m.kinds = Data.ItemInfos[data.id].kind;
                m.transform.SetParent(LevelManager.Instance.itemsRoot);
                m.transform.localScale = originalScale;
                m.SetItemData(data);
                m.square = null;
                m.Refresh();
                m.SetItemMask();
                LevelManager.Instance.UpdateSpriteMask();
                // Ids 1, 2, 7 and 8, the ones CreateRandomGift produces, get the same idle
                // particle attached to the item's transform.
                if (data.id == 7 || data.id == 1 || data.id == 2)
                {
                        EffectManager.Instance.AddParticelAtTrans(EffectName.SAME_IDLE, m.transform);
                }
                if (data.id == 8)
                {
                    EffectManager.Instance.AddParticelAtTrans(EffectName.SAME_IDLE, m.transform);
                }
            }
            return m;
        }
        //销毁
        public void Release(int id, GameObject itemObj)
        {
            if (itemObj == null)
            {
                return;
            }
            // The pool is chosen by the id's ItemDatas name, so passing an id other than the one
            // the object was created with returns the object to a different pool.
            string name = Data.ItemDatas[id].name;
            Item m = itemObj.GetComponent<Item>();
            if(m != null && m.square != null && m == m.square.MiddleItem)
            {
                Debug.Log("oh no");
            }
            objPoolManager.Release(name, itemObj);

        }

        //随机生成礼包
        public Item CreateRandomGift()
        {
            int id = 0;
            int color = 0;
            // The roll runs from 0 to 99: below 25 gives id 1, 25 to 49 gives id 2, 50 to 79 gives
            // id 7, and 80 to 99 gives id 8, so the odds are 25/25/30/20 percent. Ids other than 8
            // draw a colour from 0 to 2, while id 8 keeps colour 0.
            int rnd = UnityEngine.Random.Range(0, 100);
            if (rnd < 25)
            {
                id = 1;
            }else if(rnd < 50)
            {
                id = 2;
            }else if (rnd < 80)
            {
                id = 7;
            }
            else
            {
                id = 8;
            }
            if (id != 8)
            {
                color = UnityEngine.Random.Range(0, 3);
            }
            return CreateItem(new BaseItemData(id, color, 1));

        }

        private MatchItem CreateMatchItem(int kind, int color)
        {
            // Maps kind to id: 0 to 0, 1 to 1, 2 to 2, 3 to 6 and 4 to 15, with any other kind
            // giving 0. The prefab is instantiated outside the pools, and the stored item data
            // always has id 0, the given colour and hp 1, whatever the kind.
            int id = 0;
            if (kind == 0)
            {
                id = 0;
            }
            else if (kind == 1)
            {
                id = 1;
            }
            else if (kind == 2)
            {
                id = 2;
            }
            else if (kind == 3)
            {
                id = 6;
            }
            else if (kind == 4)
            {
                id = 15;
            }
            if (prefabMap.TryGetValue(id, out GameObject itemPrefab))
            {
                MatchItem matchItem = GameObject.Instantiate(itemPrefab).GetComponent<MatchItem>();
             
                matchItem.color = color;
                matchItem.kinds = kind;
                matchItem.life = 1;
                matchItem.Refresh();
                matchItem.transform.SetParent(LevelManager.Instance.itemsRoot);

                BaseItemData itemData = new BaseItemData(0, color, 1);
                matchItem.SetItemData(itemData);
                return matchItem;

            }
            return null;

        }

        public Obstacle CreateObstacle(int kind,int life)
        {
            // Kind 1 instantiates obstaclePrefab1. Life is set before Refresh so that the first
            // sprite drawn matches it.
            Obstacle obstacle = null;
            if (kind == 1)
            {
                GameObject obj = GameObject.Instantiate(obstaclePrefab1);
                obstacle = obj.GetComponent<Obstacle>();
                
                
            }
            obstacle.life = life;
            obstacle.Refresh();
            obstacle.transform.SetParent(LevelManager.Instance.itemsRoot);
            return obstacle;
        }
        public Overlay CreateOverlay(int kind, int life)
        {
            Overlay o = null;
            GameObject obj = null;
            // Kind 1 uses oilPrefab and kind 2 uses lockPrefab. As with obstacles, life is set
            // before Refresh and the result is parented under the level's items root.
            switch (kind)
            {
                case 1:
                    obj = GameObject.Instantiate(oilPrefab);
                    o = obj.GetComponent<Overlay>();
                    break;
                case 2:
                    obj = GameObject.Instantiate(lockPrefab);
                    o = obj.GetComponent<Overlay>();
                    break;


            }
            o.life = life;
            o.Refresh();
            o.transform.SetParent(LevelManager.Instance.itemsRoot);
            return o;
        }
        //以随机颜色生成一个匹配物
        public MatchItem GenRandomMatchItem(int kind = 0)
        {
            // The colour comes from this factory's colorLimit, not from the level's creators.
            int color = UnityEngine.Random.Range(0, colorLimit);

            return CreateMatchItem(kind, color);
             
        }


        //生成一个随机中间物
        public Item GenRandomItem(GenSquareData data, ItemRandomCreator creator = null)
        {
            Square sq = LevelManager.Instance.GetSquare(data.row, data.col);
            // An explicitly passed creator wins. Otherwise the square's entry in creatorMap is
            // used, looked up by the GenSquareData key, and failing that defaultCreator.
            if (creator == null && !creatorMap.TryGetValue(data, out creator))
            {
                creator = defaultCreator;
            }

            BaseItemData itemData = creator.GetRandomItemData();
            return CreateItem(itemData);
        }

        public Sprite GetItemSprite(int id, int cnt)
        {
            // cnt indexes the prefab's itemSprites array directly, so it must lie within that
            // array; the sprites come from the registered prefab, not from a live instance.
            Sprite[] sps = GetItemSprites(id);
            return sps[cnt];
        }

        public Sprite[] GetItemSprites(int id)
        {
            // Unknown ids return null instead of throwing.
            if (prefabMap.TryGetValue(id, out GameObject prefab))
            {
                Item item = prefab.GetComponent<Item>();
                return item.itemSprites;
            }
            return null;
        }

        private void OnDestroy()
        {
            // Clears the singleton only when it points here, so destroying a second factory does
            // not drop the live one. The next Instance access then finds or builds a new factory.
            if (_instance == this)
            {
                _instance = null;
            }
        }

    }



}
