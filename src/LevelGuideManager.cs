/*
 * Runs a level's step-by-step guide. Init loads the steps and rewinds the index. CheckDoGuide
 * shows the step at the current index, and ResetGuide ends that step and advances. While a step is
 * showing, guideing is true and CheckDoGuide refuses to start another, so each shown step must be
 * ended by ResetGuide before the next can appear. Showing a step opens GuidePage under
 * guideCanvas, turns on the guide camera, limits input to the step's input squares and highlights
 * its view squares; ending it undoes all of this for every square.
 */
using FruitGarden;
using System;
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;

public class LevelGuideManager : MonoBehaviour {
    public static LevelGuideManager Instance { get; private set; }

    private List<LevelGuideData> guideDataList;
    public bool guideing
    {
        get; private set;
    }
    private int current = 0;
    [SerializeField]
    private GameObject guideMask;
    [SerializeField]
    private GameObject guideCameraObj;
    private Camera guideCamera;
    [SerializeField]
    private Transform guideCanvas;

    private void Awake()
    {
        // Only the first instance registers itself; a later one still runs the rest of Awake but
        // is not reachable through Instance.
        if(Instance == null)
        {
            Instance = this;
        }
        // The mask is found by name at runtime, replacing the serialized reference; if no object
        // named GuideMask exists, the next line throws.
        guideMask = GameObject.Find("GuideMask");
        guideMask.SetActive(false);
        guideCamera = guideCameraObj.GetComponent<Camera>();
    }

    /// <summary>
    /// 初始化引导管理 
    /// </summary>
    /// <param name="guiDataList"></param>
    public void Init(List<LevelGuideData> guiDataList)
    {
        // Rewinding to step 0 and clearing guideing lets a new list start fresh even if a step
        // from the previous list was left open.
        this.current = 0;
        guideing = false;
        this.guideDataList = guiDataList;
    }

    /// <summary>
    /// 检测行为执行引导
    /// </summary>
    /// <returns></returns>
    public bool CheckDoGuide()
    {
        if(guideDataList == null)
        {
            return false;
        }
        if (guideing)
        {
            return false;
        }
        // Once current reaches Count, every step has been shown and this returns false from then
        // on.
        if(current < guideDataList.Count)
        {
            guideing = true;
            LevelGuideData data = guideDataList[current];
            TTUIPage.ShowPage<GuidePage>();
            TTUIPage page = TTUIPage.GetPage<GuidePage>();
            page.transform.SetParent(guideCanvas);
            page.transform.localScale = Vector3.one;
            page.transform.localPosition = Vector3.zero;
            
            AppFacade.Instance.SendMessageCommand("DO_GUIDE", data);
            List<Square> allSquares = LevelManager.Instance.GetAllSquares();
            List<Square> inputSquares = GetSquares(data.inputPoints);
            List<Square> viewSquares = GetSquares(data.ViewPoints);
            guideCameraObj.SetActive(true);
            // Copying the main camera's orthographic size keeps the guide camera's view at the
            // same scale as the main view.
            guideCamera.orthographicSize = Camera.main.orthographicSize;
            for (int i = 0; i < allSquares.Count; i++)
            {
                Square item = allSquares[i];
                // Squares not in the input list are locked. For example, a step with two input
                // points leaves only those two squares interactable, and their middle items show
                // tips.
                if (!inputSquares.Contains(item))
                {
                    item.Interactable = false;
                }
                else
                {
                    item.Interactable = true;
                    if (item.MiddleItem != null)
                    {
                        item.MiddleItem.ShowTips();
                    }
                }
                if (viewSquares.Contains(item))
                {
                    item.DoGuide();
                }
                else
                {
                    item.ResetGuide();
                }
            }
            return true;
        }
        return false;
    }

    public void ResetGuide()
    {
        if (guideDataList == null)
        {
            return;
        }
        if (!guideing)
        {
            return;
        }
        if (current < guideDataList.Count)
        {
            LevelGuideData data = guideDataList[current];
            // The index advances here, so the next CheckDoGuide shows the following step.
            current++;
            TTUIPage.ClosePage<GuidePage>();
            List<Square> allSquares = LevelManager.Instance.GetAllSquares();
            List<Square> inputSquares = GetSquares(data.inputPoints);
            List<Square> viewSquares = GetSquares(data.ViewPoints);
        
            guideCameraObj.SetActive(false);
            for (int i = 0; i < inputSquares.Count; i++)
            {
                Square item = inputSquares[i];
                if(item.MiddleItem != null)
                {
                    item.MiddleItem.StopTips();
                }
            }
            for (int i = 0; i < allSquares.Count; i++)
            {
                Square item = allSquares[i];
                item.Interactable = true;
                item.ResetGuide();
                // This runs once per square, so the sprite mask is refreshed Count times.
                LevelManager.Instance.UpdateSpriteMask();
            }
            guideing = false;
        }
    }

    /// <summary>
    /// 获取点对应的格子
    /// </summary>
    /// <param name="points"></param>
    /// <returns></returns>
    private List<Square> GetSquares(List<Point> points)
    {
        List<Square> squares = new List<Square>();
        // A null point list gives an empty list, so a step without input points locks every square
        // in CheckDoGuide.
        if(points == null)
        {
            return squares;
        }
        for (int i = 0; i < points.Count; i++)
        {
            // Points map in order through LevelManager.GetSquare, and whatever it returns is
            // added, duplicates included.
            squares.Add(LevelManager.Instance.GetSquare(points[i].x, points[i].y));
        }
        return squares;
    }

    private void OnDestroy()
    {
        // Instance is cleared only when this object owns it, so destroying a duplicate leaves the
        // registered one in place.
        if(Instance == this)
        {
            Instance = null;
        }
    }
}
