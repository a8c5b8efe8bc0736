/*
 * Loads the item configuration JSON from Resources on Awake, deserializes it into a dictionary
 * keyed by the JSON object's property names, and hands that dictionary to Data.Init.
 */
using System.Collections.Generic;
using FruitGarden;
using Newtonsoft.Json;
using UnityEngine;

public class DataManager : Manager
{

    public Dictionary<string, ItemConfig> ItemConfigs;

    // Use this for initialization
    void Awake()
    {
        Initialize();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Initialize()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Config/ItemConfig");
        // Data.Init receives the same dictionary instance that stays in ItemConfigs.
        ItemConfigs = JsonConvert.DeserializeObject<Dictionary<string, ItemConfig>>(textAsset.text);
        Data.Init(ItemConfigs);
    }
}
