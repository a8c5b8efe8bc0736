/*
 * Reuses objects instead of creating them anew. ObjectPool keeps plain objects on a stack, with
 * hooks run on get and on release. GameObjectPool keeps inactive instances of one prefab under a
 * shared root, up to a size cap. ObjectPoolManager creates named pools once, parents them all to
 * one lazily made root object below itself, and forwards Get and Release by name. Objects taken
 * with Get should go back through Release with the same pool name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    public class ObjectPool<T> where T : new()
    {
        private readonly Stack<T> m_Stack = new Stack<T>();
        private readonly Action<T> m_ActionOnGet;
        private readonly Action<T> m_ActionOnRelease;

        public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease)
        {
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
        }

        public T Get()
        {
            // An empty stack makes a fresh instance; either way the get hook runs before
            // returning, so it must handle both new and reused objects.
            T element = m_Stack.Count == 0 ? new T() : m_Stack.Pop();
            m_ActionOnGet(element);
            return element;
        }

        public void Release(T element)
        {
            // The release hook runs before the push; releasing the same element twice puts it on
            // the stack twice.
            m_ActionOnRelease(element);
            m_Stack.Push(element);
        }
    }

    public class GameObjectPool
    {
        private readonly string poolName;
        private readonly GameObject poolObjectPrefab;
        private readonly int maxSize;
        private readonly Transform poolRoot;
        private readonly Stack<GameObject> available = new Stack<GameObject>();

        public GameObjectPool(string poolName, GameObject poolObjectPrefab, int initCount, int maxSize, Transform poolRoot)
        {
            this.poolName = poolName;
            this.poolObjectPrefab = poolObjectPrefab;
            this.maxSize = maxSize;
            this.poolRoot = poolRoot;
            for (int i = 0; i < initCount; i++)
            {
                // Pre-fills the pool; if initCount exceeds maxSize, the extra instances are
                // destroyed at once.
                ReturnObjectToPool(NewObject());
            }
        }

        private GameObject NewObject()
        {
            GameObject go = UnityEngine.Object.Instantiate(poolObjectPrefab, poolRoot);
            go.name = poolName;
            return go;
        }

        public GameObject NextAvailableObject()
        {
            GameObject go = available.Count > 0 ? available.Pop() : NewObject();
            go.SetActive(true);
            return go;
        }

        public void ReturnObjectToPool(GameObject go)
        {
            // Past the cap, returned objects are destroyed instead of kept; e.g. with maxSize 5
            // and five spares waiting, a sixth return is destroyed.
            if (available.Count >= maxSize)
            {
                UnityEngine.Object.Destroy(go);
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(poolRoot, false);
            available.Push(go);
        }
    }

    public class ObjectPoolManager : Manager
    {
        private Transform m_PoolRoot;
        private readonly Dictionary<string, GameObjectPool> m_GameObjectPools = new Dictionary<string, GameObjectPool>();

        private Transform PoolRoot
        {
            get
            {
                if (m_PoolRoot == null)
                {
                    GameObject root = new GameObject("ObjectPool");
                    root.transform.SetParent(transform, false);
                    m_PoolRoot = root.transform;
                }
                return m_PoolRoot;
            }
        }

        public GameObjectPool CreatePool(string poolName, int initSize, int maxSize, GameObject prefab)
        {
            GameObjectPool pool;
            // A name already in use returns the existing pool and ignores the new sizes and
            // prefab.
            if (!m_GameObjectPools.TryGetValue(poolName, out pool))
            {
                pool = new GameObjectPool(poolName, prefab, initSize, maxSize, PoolRoot);
                m_GameObjectPools.Add(poolName, pool);
            }
            return pool;
        }

        public GameObject Get(string poolName)
        {
            // An unknown pool name throws KeyNotFoundException from the dictionary.
            return m_GameObjectPools[poolName].NextAvailableObject();
        }

        public void Release(string poolName, GameObject go)
        {
            m_GameObjectPools[poolName].ReturnObjectToPool(go);
        }

        public ObjectPool<T> CreatePool<T>(Action<T> actionOnGet, Action<T> actionOnRelease) where T : new()
        {
            return new ObjectPool<T>(actionOnGet, actionOnRelease);
        }
    }
}
