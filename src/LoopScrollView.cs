/*
 * Fills a ScrollRect's content with one row per data item, reusing earlier rows and creating more
 * from the prefab only when the list grows. Each row's UILoopItem component receives its index and
 * datum. Rows beyond the data are hidden, and the content height is set to count times itemHeight
 * so scrolling covers exactly the rows in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A vertical list on a ScrollRect: one copy of the item template per datum, laid out top down in the content
public class LoopScrollView : MonoBehaviour
{
    public interface UILoopItem
    {
        int index { get; }
        void OnUpdate(int index, GameObject item, object userdata);
        void OnIndex();
    }

    public GameObject itemPrefab;
    public float itemHeight = 100f;

    private List<RectTransform> m_Items = new List<RectTransform>();
    private int m_Count = 0;

    public List<RectTransform> InstantiateItems
    {
        get
        {
            // Returns only the rows used by the last Data call, not the hidden spares.
            return m_Items.GetRange(0, m_Count);
        }
    }

    private RectTransform Content
    {
        get
        {
            return GetComponent<ScrollRect>().content;
        }
    }

    public void Data(IList datas)
    {
        RectTransform content = Content;
        m_Count = datas.Count;
        for (int i = 0; i < m_Count; i++)
        {
            if (i >= m_Items.Count)
            {
                GameObject go = Instantiate<GameObject>(itemPrefab, content);
                go.name = itemPrefab.name + i;
                m_Items.Add(go.transform as RectTransform);
            }
            RectTransform item = m_Items[i];
            item.gameObject.SetActive(true);
            item.anchoredPosition = getPosByIndex(i);
            // The prefab must carry a component implementing UILoopItem, since each row's
            // component is called here.
            item.GetComponent<UILoopItem>().OnUpdate(i, item.gameObject, datas[i]);
        }
        for (int i = m_Count; i < m_Items.Count; i++)
        {
            m_Items[i].gameObject.SetActive(false);
        }
        content.sizeDelta = new Vector2(content.sizeDelta.x, m_Count * itemHeight);
    }

    public Vector2 getPosByIndex(int index)
    {
        return new Vector2(0, -index * itemHeight);
    }

    public void CenterOnItem(int index)
    {
        RectTransform content = Content;
        // Moves the content by the row's offset; e.g. row 3 with a height of 100 sits at y -300,
        // so the content's y becomes 300.
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -getPosByIndex(index).y);
    }
}
