/*
 * Loads effect prefabs from Resources in Awake, registers a pool for each in Start, and plays them
 * from those pools at world positions. Each particle or animation played becomes an EffectInfo in
 * m_Releaselist. Update checks that list every frame, runs an entry's callback once its effect has
 * stopped, and returns the object to its pool. Word pop-ups are instead instantiated under
 * TTUIRoot's wordRoot and destroyed on an animation event. The colorful effect chains pooled
 * objects with a DOTween sequence and sets LevelManager's game state and tween flag. Awake must
 * run before Start and before any play call, since it fills the prefab fields and creates both
 * lists.
 */
using DG.Tweening;
using FruitGarden;
using LuaFramework;
using System;
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;

public class EffectManager : Manager
{
    /// <summary>
    /// Tracks one playing effect until Update releases it. poolName is the key the object goes back
    /// under. The methods here set only one of particle or animation, and Update polls that one to
    /// see whether the effect is still playing.
    /// </summary>
    public class EffectInfo
    {
        public string poolName;
        public GameObject go;
        public ParticleSystem particle;
        public Animation animation;
        /// <summary>
        /// Runs once, just before the object is released, when Update finds the effect stopped;
        /// entries with neither particle nor animation are dropped without calling it.
        /// </summary>
        public System.Action callback;
    }
    /// <summary>
    /// Returns the first EffectManager whose Awake ran; it stays null before that and again after
    /// that instance is destroyed.
    /// </summary>
    public static EffectManager Instance { get{ return m_Instance;} }

    private static EffectManager m_Instance;

    GameObject NoMatchPrefab;

    GameObject SynthetisePrefab;

    GameObject bombPrefab;
    GameObject wrapGatePrefab;

    GameObject lihePrefab;

    GameObject moveBounsPrefab;

    GameObject samefly03Prefab;

    GameObject samefly02Prefab;

    GameObject fireworksPrefab;

    GameObject sameIdlePrefab;
    GameObject bombIdlePrefab;
    /// <summary>
    /// Prefix for most Resources paths here; the combo words, the no-match word, the move-bonus
    /// word and the pop score load from Prefabs/ instead.
    /// </summary>
    string effectPath = "Effects/Common/";

    /// <summary>
    /// Filled in Awake from Prefabs/combo_word1 to Prefabs/combo_word4, so slot i holds word i+1;
    /// PopPraiseWord indexes it with its type argument, so type must be 0 to 3.
    /// </summary>
    GameObject[] ComboWordPrefab = new GameObject[4];
    GameObject[] stonePrefab = new GameObject[5];
    GameObject[] matchPrefab = new GameObject[6];

    GameObject[] floorPrefab = new GameObject[2];
    GameObject[] moveStonePrefab = new GameObject[2];
    GameObject[] twoStonePrefab = new GameObject[2];
    GameObject[] oilPrefab = new GameObject[2];
    GameObject[] lockPrefab = new GameObject[2];
    GameObject[] virusPrefab = new GameObject[2];
    GameObject[] bubblePrefab = new GameObject[6];

    GameObject stripePrefab;
    GameObject popScorePrefab;
    GameObject samePrafab;

    GameObject sameFlyPrefab;

    LuaFramework.SoundManager soundMgr;

    Dictionary<int, GameObjectPool[]> gameObjectPoolMap = new Dictionary<int, LuaFramework.GameObjectPool[]>();
    /// <summary>
    /// Maps an item id to that item's crash-effect prefabs; it is filled in Awake, and Start
    /// creates a pool for each non-null prefab under the prefab's name.
    /// </summary>
    Dictionary<int, GameObject[]> itemEffectMap = new Dictionary<int, GameObject[]>();

    void Awake()
    {
        // Kept for the lightning and create sounds of the colorful effect.
        soundMgr = AppFacade.Instance.GetManager<LuaFramework.SoundManager>("SoundManager");
        // Only the first instance becomes Instance; a later one still loads its prefabs but is not
        // reachable through Instance.
        if (m_Instance == null)
        {
            m_Instance = this;
        }
        for (int i = 0; i < ComboWordPrefab.Length; i++)
        {
            ComboWordPrefab[i] = Resources.Load<GameObject>("Prefabs/"+EffectName.COMBO_WORD+(i+1));
        }
        samefly02Prefab = Resources.Load<GameObject>(effectPath+EffectName.SAME_02);
        samefly03Prefab = Resources.Load<GameObject>(effectPath + EffectName.SAME_03);

        bombIdlePrefab = Resources.Load<GameObject>(effectPath + EffectName.BOMB_IDLE);

        sameIdlePrefab = Resources.Load<GameObject>(effectPath + EffectName.SAME_IDLE);
        // Loads each item's crash-effect variants by appending a number to CrashEffect. MatchItem
        // types get six prefabs with suffixes 0 to 5. Every other type gets maxHP prefabs with
        // suffixes 1 to maxHP, so maxHP 3 loads suffixes 1, 2 and 3, and maxHP 0 gives an empty
        // array. A path with no resource leaves a null slot, which Start skips.
        foreach (ItemInfo info in Data.ItemInfos.Values)
        {
            GameObject[] obj = null;
            // If an id was already seen, its existing array is kept and written back unchanged
            // below.
            if (itemEffectMap.TryGetValue(info.id, out obj) == false)
            {
                if (info.type == "MatchItem")
                {
                    obj = new GameObject[6];
                    for (int j = 0; j < obj.Length; j++)
                    {
                        obj[j] = Resources.Load<GameObject>(effectPath + info.CrashEffect + j);
                    }
                }
                else
                {
                    obj = new GameObject[info.maxHP];
                    for (int j = 0; j < obj.Length; j++)
                    {
                        obj[j] = Resources.Load<GameObject>(effectPath + info.CrashEffect + (j + 1));
                    }
                }

            }
            itemEffectMap[info.id] = obj;
        }
        SynthetisePrefab = Resources.Load<GameObject>(effectPath + EffectName.SYNTHETISE);
        stripePrefab = Resources.Load<GameObject>(effectPath + EffectName.STRIPE);
        popScorePrefab = Resources.Load<GameObject>("Prefabs/PopScore");
        bombPrefab = Resources.Load<GameObject>(effectPath + EffectName.BOMB);
        wrapGatePrefab = Resources.Load<GameObject>(effectPath + EffectName.WARP_GATE);
        samePrafab = Resources.Load<GameObject>(effectPath + EffectName.COLORFUL);
        sameFlyPrefab = Resources.Load<GameObject>(effectPath + EffectName.COLORFUL_FLY);

        lihePrefab = Resources.Load<GameObject>(effectPath + EffectName.GIFT_BOMB);

        NoMatchPrefab = Resources.Load<GameObject>("Prefabs/" + EffectName.NO_MATCHES);
        moveBounsPrefab = Resources.Load<GameObject>("Prefabs/" + EffectName.MOVE_BONUS);
        fireworksPrefab = Resources.Load<GameObject>(effectPath + EffectName.FireWorks);
        // Both lists exist only after Awake; Update and every play method use them.
        m_Releaselist = new List<EffectInfo>();
        m_rmList = new List<EffectInfo>();
    }

    /// <summary>
    /// Creates the pools that the play methods draw from, after Awake has loaded the prefabs. Item
    /// crash effects are pooled under their prefab names, which PlayParticle(BaseItemData) looks up
    /// by CrashEffect plus a suffix. Each single prefab below must have loaded, since its name is
    /// read here.
    /// </summary>
    void Start()
    {

        foreach (ItemInfo info in Data.ItemInfos.Values)
        {
            GameObject[] arr = null;
            if (itemEffectMap.TryGetValue(info.id, out arr))
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i] == null)
                    {
                        continue;
                    }
                    ObjPoolManager.CreatePool(arr[i].name, 0, 100, arr[i]);
                }
            }
        }

        // The STRIPE and PopScore pools are keyed by fixed strings rather than by prefab name;
        // PopText gets from and releases to "PopScore".
        ObjPoolManager.CreatePool(EffectName.STRIPE, 0, 100, stripePrefab);
        ObjPoolManager.CreatePool("PopScore", 0, 81, popScorePrefab);
        ObjPoolManager.CreatePool(SynthetisePrefab.name, 0, 81, SynthetisePrefab);
        ObjPoolManager.CreatePool(bombPrefab.name, 0, 81, bombPrefab);
        ObjPoolManager.CreatePool(wrapGatePrefab.name, 0, 81, wrapGatePrefab);
        ObjPoolManager.CreatePool(samePrafab.name, 0, 81, samePrafab);
        // PlayColorfulEffect and DoBonus get and release these objects under
        // EffectName.COLORFUL_FLY, so this pool's name must equal that string.
        ObjPoolManager.CreatePool(sameFlyPrefab.name, 0, 181, sameFlyPrefab);
        ObjPoolManager.CreatePool(lihePrefab.name, 0, 81, lihePrefab);
        ObjPoolManager.CreatePool(fireworksPrefab.name, 0, 5, fireworksPrefab);

        // PlayColorfulEffect uses SAME_02 and SAME_03 by their EffectName strings, so these pools
        // must carry the same names.
        ObjPoolManager.CreatePool(samefly03Prefab.name, 0, 100, samefly03Prefab);
        ObjPoolManager.CreatePool(samefly02Prefab.name, 0, 100, samefly02Prefab);

        ObjPoolManager.CreatePool(bombIdlePrefab.name, 0, 100, bombIdlePrefab);
        ObjPoolManager.CreatePool(sameIdlePrefab.name, 0, 100, sameIdlePrefab);
    }

    /// <summary>
    /// Effects waiting for release; the play methods add entries and only Update removes them.
    /// </summary>
    List<EffectInfo> m_Releaselist;
    /// <summary>
    /// Scratch list reused each frame so finished entries are removed after the scan rather than
    /// during it.
    /// </summary>
    List<EffectInfo> m_rmList;
    // Update is called once per frame
    void Update()
    {
        // Scans under a lock on m_Releaselist in two passes. The first collects finished entries,
        // and the second releases and removes them, so the list is not changed while it is being
        // indexed. A particle entry is finished once its particle stops playing, an animation
        // entry once its animation stops. The callback runs before the object goes back to the
        // pool.
        lock (m_Releaselist)
        {
            m_rmList.Clear();
            for (int i = 0; i < m_Releaselist.Count; i++)
            {
                EffectInfo info = m_Releaselist[i];
                if (info == null)
                {
                    m_rmList.Add(info);
                }
                if (info.particle != null && !info.particle.isPlaying)
                {
                    if (info.callback != null)
                    {
                        info.callback();
                    }
                    m_rmList.Add(info);
                }
                else if (info.animation != null && !info.animation.isPlaying)
                {
                    if (info.callback != null)
                    {
                        info.callback();
                    }
                    m_rmList.Add(info);
                }
                else if (info.animation == null && info.particle == null)
                {
                    // Entries with neither a particle nor an animation are released right away
                    // without a callback.
                    m_rmList.Add(info);
                }
            }
            for (int i = 0; i < m_rmList.Count; i++)
            {
                // The entry is removed from the release list even when it has no object to hand
                // back.
                if (m_rmList[i] != null && m_rmList[i].go != null)
                {
                    ObjPoolManager.Release(m_rmList[i].poolName, m_rmList[i].go);
                }
                m_Releaselist.Remove(m_rmList[i]);
            }
        }
    }

    void Initialized()
    {

    }

    /// <summary>
    /// 混合碎
    /// </summary>
    public void PlayParticle(BaseItemData data, Vector3 point, System.Action callback = null)
    {
        // Plays the crash effect of an item's data at point. Nothing happens when the id has no
        // ItemInfo, when the info has no CrashEffect, or when the chosen pool returns no object.
        // The pool key is CrashEffect plus a suffix chosen by id, as traced below.
        ItemInfo info = null;
        GameObject go = null;
        if (!Data.ItemInfos.TryGetValue(data.id, out info))
        {
            return;
        }
        if (string.Equals(info.CrashEffect, string.Empty))
        {
            return;
        }
        // Ids 0, 15, 16 and 17 pick the variant by colour; for example, colour 2 uses CrashEffect
        // + "2".
        if (data.id == 0 ||
            data.id == 16 ||
            data.id == 17 ||
            data.id == 15)
        {
            go = ObjPoolManager.Get(info.CrashEffect + data.color);
        }
        else if (data.id == 5 || data.id == 8 ||
            data.id == 6 || data.id == 8)
        {
            if (data.id == 8)
            {
                
            }
            else
            {
                // Ids 5 and 6 always use the variant with suffix 1.
                go = ObjPoolManager.Get(info.CrashEffect + "1");
            }

        }
        else
        {
            // Any other id uses hp + 1, so hp 0 picks suffix 1 and hp 2 picks suffix 3, matching
            // the 1-based suffixes Awake loads for non-MatchItem types.
            go = ObjPoolManager.Get(info.CrashEffect + (data.hp + 1));
        }
        if (go != null)
        {
            // The ParticleSystem is expected on the first child of the effect root; without it
            // nothing is played or tracked.
            ParticleSystem particle = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (particle != null)
            {
                go.transform.position = point;
                particle.Play();
                EffectInfo effectInfo = new EffectInfo();
                effectInfo.callback = callback;
                effectInfo.particle = particle;
                effectInfo.go = go;
                // The release key is the pooled object's own name.
                effectInfo.poolName = go.name;
                m_Releaselist.Add(effectInfo);
                // Rotation is reset after registering, so the effect plays unrotated.
                go.transform.rotation = Quaternion.identity;
            }
        }

    }

    /// <summary>
    /// 播放特效
    /// </summary>
    public void PlayParticle(string effectName, Vector3 point, System.Action callback = null)
    {
        // Follows the item overload's path with the pool key given directly: get the object, place
        // it at point, play the ParticleSystem on child 0 and queue it for release. A missing pool
        // object or child particle means nothing plays.
        GameObject go = ObjPoolManager.Get(effectName);
        if (go != null)
        {
            ParticleSystem particle = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (particle != null)
            {
                go.transform.position = point;
                particle.Play();
                EffectInfo info = new EffectInfo();
                info.callback = callback;
                info.particle = particle;
                info.go = go;
                info.poolName = go.name;
                m_Releaselist.Add(info);
                go.transform.rotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// Attaches a pooled effect to parent at the parent's position with unit local scale. It sets
    /// no callback and does not call Play, so it relies on the particle already playing; Update
    /// releases the object on the first frame it finds the particle stopped.
    /// </summary>
    public void AddParticelAtTrans(string effectname, Transform parent)
    {
        GameObject go = ObjPoolManager.Get(effectname);
        if (go != null && parent != null)
        {
            go.transform.localScale = Vector3.one;
            go.transform.position = parent.position;
            go.transform.SetParent(parent);
            ParticleSystem particle = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (particle != null)
            {
                EffectInfo info = new EffectInfo();
                info.particle = particle;
                info.go = go;
                info.poolName = go.name;
                m_Releaselist.Add(info);
            }
        }
    }

    /// <summary>
    /// Filters squarelist down to squares whose middle item exists and is not destroying, keeping
    /// positions and squares in step by index, then runs the effect from target. A null list runs
    /// callback at once and plays nothing; target must be non-null.
    /// </summary>
    public void PlayColorfulEffect(Square target, List<Square> squarelist, System.Action callback = null)
    {
        if (squarelist == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        List<Vector3> pointlist = new List<Vector3>();
        List<Square> fillterlist = new List<Square>();
        for (int i = 0; i < squarelist.Count; ++i)
        {
            Square square = squarelist[i];
            if (square == null)
            {
                continue;
            }
            if (square.MiddleItem == null || square.MiddleItem.destroying == true)
            {
                continue;
            }
            pointlist.Add(square.transform.position);
            fillterlist.Add(square);
        }
        PlayColorfulEffect(target.transform.position, pointlist, fillterlist, callback);
    }
    /// <summary>
    /// Runs the colorful chain. One fly object per point starts 0.1 s after the previous one, each
    /// carrying a hidden SAME_02 object as its effect, while a pooled object keyed by item 8's
    /// CrashEffect sits at target. One sequence callback at count × 0.1 + 1 seconds releases all of
    /// them, plays SAME_03 at target and clears the tween flag. For 5 points that is 1.5 s; an
    /// empty list still waits 1 s.
    /// </summary>
    private void PlayColorfulEffect(Vector3 target, List<Vector3> pointlist, List<Square> squarelist, System.Action callback = null)
    {
        if (pointlist == null && callback != null)
        {
            callback();
        }
        // Marks the level as tweening while the chain runs.
        LevelManager.Instance.GameState = FruitGarden.GameState.TWEENING;
        LevelManager.Instance.SetTweenFlag(true);
        List<GameObject> flyGolist = new List<GameObject>();
        List<GameObject> same02list = new List<GameObject>();
        Sequence sequence = DOTween.Sequence();
        GameObject same01 = ObjPoolManager.Get(Data.ItemInfos[8].CrashEffect);
        same01.transform.position = target;
        for (int i = 0; i < pointlist.Count; i++)
        {
            GameObject go = ObjPoolManager.Get(EffectName.COLORFUL_FLY);
            flyGolist.Add(go);
            LineFlashMove move = go.GetComponent<LineFlashMove>();
            if (move == null)
            {
                move = go.AddComponent<LineFlashMove>();
            }
            // Each fly gets its own SAME_02 object, kept inactive here and collected in same02list
            // so the sequence callback can release it.
            GameObject same02 = ObjPoolManager.Get(EffectName.SAME_02);
 
            move.effect = same02;
            same02.SetActive(false);
            move.StartPos = target;
            move.EndPos = pointlist[i];
            // A start delay of i × 0.1 s staggers the flies: the first leaves at once, the fifth
            // after 0.4 s.
            move.StartMove(i * 0.1f);
            move.onStart = () =>
            {
                soundMgr.Play("Sounds/sound_lighting", Vector3.one, 1, true);
            };
            same02list.Add(same02);
        }
        sequence.InsertCallback(pointlist.Count * 0.1f + 1f, () =>
        {
            ObjPoolManager.Release(Data.ItemInfos[8].CrashEffect, same01);
            PlayParticle(EffectName.SAME_03, target);
            for (int i = 0; i < flyGolist.Count; i++)
            {
                ObjPoolManager.Release(EffectName.COLORFUL_FLY, flyGolist[i]);
            }
            for (int j = 0; j < same02list.Count; j++)
            {
                ObjPoolManager.Release(EffectName.SAME_02, same02list[j]);
            }
            LevelManager.Instance.SetTweenFlag(false);
            // The sounds and the camera drop play only when a callback was given.
            if (callback != null)
            {
                AppFacade.Instance.GetManager<LuaFramework.SoundManager>("SoundManager").Play("Sounds/sound_clear_egg", Vector3.zero, 1, true);
                callback();
                soundMgr.Play("Sounds/sound_create", Vector3.one, 1, true);
                CameraEffect.main.DropWater(0.5f,0.5f,1f);
            }
        });
        sequence.Play();
    }


    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayAnimation(string name, Vector3 point, System.Action callback = null)
    {
        // Plays an effect from pool name at point, with rotation reset to identity. If the root
        // has an Animation, that clip plays and the entry is released under name. Otherwise it
        // falls back to the ParticleSystem on child 0 and is released under the object's own name.
        GameObject go = ObjPoolManager.Get(name);
        go.transform.rotation = Quaternion.identity;
        go.transform.position = point;
        Animation animation = go.GetComponent<Animation>();
        if (animation != null)
        {
            go.transform.position = point;
            animation.Play();
            EffectInfo info = new EffectInfo();
            info.callback = callback;
            info.animation = animation;
            info.go = go;
            info.poolName = name;
            m_Releaselist.Add(info);
        }
        else
        {
            ParticleSystem particle = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (particle != null)
            {
                go.transform.position = point;
                particle.Play();
                EffectInfo info = new EffectInfo();
                info.callback = callback;
                info.particle = particle;
                info.go = go;
                info.poolName = go.name;
                m_Releaselist.Add(info);
                go.transform.rotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayAnimation(string name, Vector3 point, Quaternion rotate, System.Action callback = null)
    {
        // Works like the other PlayAnimation but keeps the given rotation in both branches instead
        // of resetting it.
        GameObject go = ObjPoolManager.Get(name);
        go.transform.position = point;
        go.transform.rotation = Quaternion.identity;
        go.transform.rotation = rotate;
        Animation animation = go.GetComponent<Animation>();
        if (animation != null)
        {
            go.transform.position = point;
            animation.Play();
            EffectInfo info = new EffectInfo();
            info.callback = callback;
            info.animation = animation;
            info.go = go;
            info.poolName = name;
            m_Releaselist.Add(info);
        }
        else
        {
            ParticleSystem particle = go.transform.GetChild(0).GetComponent<ParticleSystem>();
            if (particle != null)
            {
                go.transform.position = point;
                particle.Play();
                EffectInfo info = new EffectInfo();
                info.callback = callback;
                info.particle = particle;
                info.go = go;
                info.poolName = go.name;
                m_Releaselist.Add(info);
            }
        }
    }

    /// <summary>
    /// 弹出超赞效果
    /// </summary>
    public void PopPraiseWord(string effectName, int type = 0, System.Action callback = null)
    {
        // Shows a word effect by instantiating a fresh copy of its prefab under TTUIRoot's
        // wordRoot at anchored position (0, 100). Each copy is destroyed when its "word" animation
        // event fires, after which callback runs. COMBO_WORD picks ComboWordPrefab[type]; any name
        // not handled below shows nothing and never runs callback.
        if (EffectName.COMBO_WORD == effectName)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(ComboWordPrefab[type], TTUIRoot.Instance.wordRoot);
            (obj.transform as RectTransform).anchoredPosition = new Vector2(0, 100);
            AnimEventListener anim = AnimEventListener.Get(obj);
            anim.SetAnimType(AnimEventListener.AnimComponentType.ANIMATION);
            AnimEventListener.Get(obj).AddEvent("word", -1, () =>
            {
                Destroy(obj);
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else if (effectName == EffectName.NO_MATCHES)
        {
            // The no-match and move-bonus words set the game state to NONE before showing.
            LevelManager.Instance.GameState = GameState.NONE;
            GameObject obj = GameObject.Instantiate<GameObject>(NoMatchPrefab, TTUIRoot.Instance.wordRoot);
            (obj.transform as RectTransform).anchoredPosition = new Vector2(0, 100);
            AnimEventListener anim = AnimEventListener.Get(obj);
            anim.SetAnimType(AnimEventListener.AnimComponentType.ANIMATION);
            AnimEventListener.Get(obj).AddEvent("word", -1, () =>
            {
                Destroy(obj);
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else if (effectName == EffectName.MOVE_BONUS)
        {
            LevelManager.Instance.GameState = GameState.NONE;
            GameObject obj = GameObject.Instantiate<GameObject>(moveBounsPrefab, TTUIRoot.Instance.wordRoot);
            (obj.transform as RectTransform).anchoredPosition = new Vector2(0, 100);
            AnimEventListener anim = AnimEventListener.Get(obj);
            anim.SetAnimType(AnimEventListener.AnimComponentType.ANIMATION);
            AnimEventListener.Get(obj).AddEvent("word", -1, () =>
            {
                Destroy(obj);
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
    
    
    //弹出分数
    public void PopText(string text, Vector3 point)
    {
        // Shows text on a pooled PopScore object, which must carry a UI Text, and tweens it 0.5
        // units upward over 0.6 s before returning it to the pool.
        GameObject go = ObjPoolManager.Get("PopScore");
        go.transform.position = point;
        go.GetComponent<UnityEngine.UI.Text>().text = text;
        go.transform.DOMove(point + Vector3.up * 0.5f, 0.6f).OnComplete(() =>
        {
            ObjPoolManager.Release("PopScore", go);
        });
    }

    /// <summary>
    /// Flies a pooled fly object from startPos to endPos in 0.5 s, then hands item to callback
    /// before returning the object to the pool.
    /// </summary>
    public void DoBonus(Vector3 startPos, Vector3 endPos, Item item, System.Action<Item> callback)
    {
        GameObject fly = ObjPoolManager.Get(EffectName.COLORFUL_FLY);
        fly.transform.position = startPos;
        fly.transform.DOMove(endPos, 0.5f).OnComplete(() => {
            if (callback != null)
            {
                callback(item);
            }
            ObjPoolManager.Release(EffectName.COLORFUL_FLY, fly);
        });
    }

    /// <summary>
    /// Clears Instance only when this object is the one registered, so destroying a second manager
    /// leaves the first in place.
    /// </summary>
    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}
