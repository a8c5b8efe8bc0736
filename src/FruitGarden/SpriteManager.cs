/*
 * Provides one shared SpriteManager component that lives on the scene object named "GameManager"
 * and starts loading sprite prefabs from Resources when it wakes. Instance returns the cached
 * component, or else finds GameManager under a lock, reusing or adding the component there. Awake
 * records the first component as the instance, and OnDestroy clears the record.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;


namespace FruitGarden
{
    public class SpriteManager : MonoBehaviour
    {
        private static SpriteManager _instance = null;
        public static SpriteManager Instance
        {
            //Thread-safe singleton
            get
            {
                // The fast path skips the lock once an instance is cached.
                if (_instance != null) return _instance;
                lock (lockObject)
                {
                    if (_instance == null)
                    {
                        GameObject gameManager = GameObject.Find("GameManager");
                        // Returns null without caching, so a later call looks for GameManager
                        // again.
                        if (gameManager == null) return null;
                        _instance = gameManager.GetComponent<SpriteManager>();
                        if (_instance == null)
                        {
                            _instance = gameManager.AddComponent<SpriteManager>();
                        }
                        
                        return _instance;
                    }
                }
                return _instance;
            }
        }
        

        private static readonly object lockObject = new object();


        Dictionary<string, Sprite> _spriteMap;



        void Awake()
        {
            // A second SpriteManager does not replace the first one, but it still runs
            // Initialized.
            if (_instance == null)
            {
                _instance = this;
            }
            Initialized();
        }
        // Use this for initialization.
        void Initialized()
        {
            
            StartCoroutine(StartLoadSprite());
            GameObject[] spriteObjects = Resources.LoadAll<GameObject>("Sprite");

        }

        IEnumerator StartLoadSprite()
        {
            // The coroutine resumes only after the async load of the "Sprite/f0" prefab completes.
            ResourceRequest request = Resources.LoadAsync<GameObject>("Sprite/f0");
            yield return request;
            if (request.isDone)
            {
              
            }
        }

        void Start()
        {

        }
        void Update()
        {

        }
        void OnDestroy()
        {
            // Destroying a duplicate leaves the registered instance in place.
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
