/*
 * Plays an entrance effect over every Level among this object's children: all are made
 * transparent, then after a short pause each is faded in and refreshed in turn.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FruitCrushSaga;
using UnityEngine;
using UnityEngine.UI;
public class LevelAnimation : MonoBehaviour
{
    private Level[] levels;
    private bool tweening;
    void Awake()
    {
        this.levels = base.GetComponentsInChildren<Level>();
    }
    void OnEnable()
    {
        tweening = false;
        // Stopping first keeps two runs from overlapping; on the first activation OnEnable runs
        // before Start, so the sequence is started and then restarted.
        base.StopAllCoroutines();
        base.StartCoroutine(this.ShowGameLevel());
    }
    void OnDisable()
    {
        tweening = false;
    }
    void Start()
    {
        tweening = false;
        base.StopAllCoroutines();
        base.StartCoroutine(this.ShowGameLevel());
    }

    void Update()
    {
 
    }

   
    private IEnumerator ShowGameLevel()
    {
      

        this.tweening = true;
        Level[] array = this.levels;
        for (int i = 0; i < array.Length; i++)
        {
            Level level = array[i];
            level.SetAlpha(0f);
        }
        yield return new WaitForSeconds(0.1f);
        int num = 0;
        while (num < array.Length)
        {
            Level level2 = array[num];
            level2.DoFade021();
            level2.Refresh();
            // Each wait lasts at least one frame, so with 10 levels the tenth starts no sooner
            // than 0.09 s after the first.
            yield return new WaitForSeconds(0.01f);
            num++;
        }
        this.tweening = false;
        yield return 0;
    }

}
