/*
 * Builds a 100-slot weighted table of item data and draws items from it. InitGenData gives each
 * configured entry as many slots as its Probability, up to the slots still left, and records which
 * colors below colorLimit were configured. CreateDeafultData then spreads the leftover slots over
 * the unconfigured colors, using one shared default item per color. GetRandomItemData picks a slot
 * at random, so an item's chance is its slot count over the table size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FruitGarden
{
    /// <summary>
    /// 物品随机器
    /// </summary>
    public class ItemRandomCreator
    {
        private List<GenData> genList;
        private int colorLimit;
        private List<int> colorFlag;

        private List<BaseItemData> probabilityMap;

        /// <summary>
        /// Six default color items shared by all instances, index i holding color i with id 0;
        /// colors index straight into this array, so colorLimit must not exceed six.
        /// </summary>
        private static BaseItemData[] itemDatas;

        static ItemRandomCreator()
        {
            itemDatas = new BaseItemData[6];
            for (int i = 0; i < itemDatas.Length; i++)
            {
                itemDatas[i] = new BaseItemData(0, i, 1);//颜色初始化
            }
        }

        public ItemRandomCreator(List<GenData> genList,int colorLimit)
        {
            this.genList = genList;
            this.colorLimit = colorLimit;
            colorFlag = new List<int>();
            probabilityMap = new List<BaseItemData>();
            InitGenData();
        }

        /// <summary>
        /// 初始化生成数据
        /// 假设 2种颜色，有100格可以随机，有三个数据 3 9 10 
        /// 那么会生成一个有100格数组，3个3，9个4，10个10，其其数为2以填充满剩余数据
        /// </summary>
        private void InitGenData()
        {
            int remain = 100;
            colorFlag.Clear();
            probabilityMap.Clear();
            if (genList != null)
            {
                for (int i = 0; i < genList.Count; i++)
                {
                    GenData data = genList[i];
                    BaseItemData itemData = new BaseItemData(data.itemData);
                    // Id 0 marks a color item: its color is flagged even if it then gets no slots
                    // (for example Probability 0), which still keeps that color out of the default
                    // fill.
                    if (data.itemData.id == 0)
                    {
                        if (data.itemData.color >= colorLimit)//大于限制的数据，跳过
                        {
                            continue;
                        }
                        if (!colorFlag.Contains(data.itemData.color))
                        {
                            colorFlag.Add(data.itemData.color);
                        }
                    }
                    // Entries with non-positive Probability add nothing; the entry that overflows
                    // is clipped to the slots left, and every entry after that adds nothing.
                    if(remain >= data.Probability && data.Probability > 0)
                    {
                        remain -= data.Probability;
                        for (int j = 0; j < data.Probability; j++)
                        {
                            probabilityMap.Add(itemData);
                        }
                    }
                    else
                    {
                        if(remain < data.Probability && remain > 0)
                        {
                            for (int j = 0; j < remain; j++)
                            {
                                probabilityMap.Add(itemData);
                            }
                            remain = 0;
                        }
                    }
                }
            }
            CreateDeafultData(remain);
        }

        /// <summary>
        /// 生成默认的数据
        /// </summary>
        /// <param name="remain"></param>
        private void CreateDeafultData(int remain)
        {
            if (genList == null)
            {
                genList = new List<GenData>();
            }
            int average = 0;
            int last = colorLimit - colorFlag.Count;
            if (last > 0)
            {
                average = Mathf.FloorToInt(remain / (float)last);
            }
            else
            {
                average = Mathf.FloorToInt(remain / (float)colorLimit);
            }
            // Example: colorLimit 3, no configured colors, 80 slots left gives average 26 and mod
            // 2, so colors 0 and 1 get 27 slots and color 2 gets 26. If every color is flagged,
            // the loops add nothing and the table stays under 100 slots.
            int mod = remain % (last > 0 ? last : colorLimit);
            for (int i = 0; i < colorLimit; i++)
            {
                if (colorFlag.Contains(i))
                {
                    continue;
                }
                for (int j = 0; j < average; j++)
                {
                    probabilityMap.Add(itemDatas[i]);
                }
            }
            if (mod > 0)
            {
                for (int i = 0; i < colorLimit && mod > 0; i++)
                {
                    if (colorFlag.Contains(i))
                    {
                        continue;
                    }
                    probabilityMap.Add(itemDatas[i]);
                    mod--;
                }
            }
        }
        /// <summary>
        /// 获取现有存储的物品
        /// </summary>
        /// <returns></returns>
        public BaseItemData GetRandomItemData()
        {
            // Integer Random.Range excludes the upper bound, so every slot is equally likely.
            int index = UnityEngine.Random.Range(0, probabilityMap.Count);
            return probabilityMap[index];
        }
    }
}
