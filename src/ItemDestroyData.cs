/*
 * Tallies destroyed items per id-and-color pair in memory, then Save forwards each positive tally
 * to InitScript.AddItemDestroyCount under the same string key.
 */
using System.Collections.Generic;
using UnityEngine;
using FruitGarden;
public class ItemDestroyData {

    Dictionary<string, int> itemCount;
    public ItemDestroyData()
    {
        itemCount = new Dictionary<string, int>();
    }

    public void AddItemCount(BaseItemData itemData, int count = 1)
    {
        string key = GetKey(itemData.id, itemData.color);
        if (!itemCount.ContainsKey(key))
        {
            // Seeding zero lets the following add work for a first sighting.
            itemCount.Add(key,0);
        }
        itemCount[key] += count;
    }

    public int GetItemCount(BaseItemData itemData)
    {
        string key = GetKey(itemData.id, itemData.color);
        if (itemCount.ContainsKey(key))
        {

            return itemCount[key];
        }
        return 0;
    }

    public void Save()
    {
        foreach(KeyValuePair<string,int> kv in itemCount)
        {
            // Zero or negative tallies are not saved.
            if(kv.Value > 0)
            {
                InitScript.AddItemDestroyCount(kv.Key, kv.Value);
            }
        }
    }

    public static string GetKey(int itemID, int color)
    {
        // For example, id 3 with color 2 gives "[3,2]".
        return string.Format("[{0},{1}]", itemID, color);
    }

}
