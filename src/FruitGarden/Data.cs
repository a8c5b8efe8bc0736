/*
 * Builds two static lookup tables keyed by item id from the loaded config entries. One holds
 * gameplay fields such as type, hit points, score and sound; the other holds the display name.
 * Init clears both first, so calling it again replaces the previous data.
 */
using System.Collections.Generic;

namespace FruitGarden
{
    //物品表，由 DataManager 从 Config/ItemConfig 填充
    public static class Data
    {
        /// <summary>
        /// Stays empty until Init runs.
        /// </summary>
        public static Dictionary<int, ItemInfo> ItemInfos = new Dictionary<int, ItemInfo>();
        public static Dictionary<int, ItemData> ItemDatas = new Dictionary<int, ItemData>();

        public static void Init(Dictionary<string, ItemConfig> configs)
        {
            ItemInfos.Clear();
            ItemDatas.Clear();
            // The dictionary's string keys are ignored and ids come from each entry; two entries
            // with the same id leave only the later one in both tables.
            foreach (ItemConfig config in configs.Values)
            {
                ItemInfo info = new ItemInfo();
                info.id = config.id;
                info.type = config.type;
                info.CrashEffect = config.CrashEffect;
                info.maxHP = config.maxHP;
                info.score = config.score;
                info.kind = config.kind;
                info.soundName = config.soundName;
                ItemInfos[config.id] = info;

                ItemData data = new ItemData();
                data.id = config.id;
                data.name = config.name;
                ItemDatas[config.id] = data;
            }
        }
    }

    public class ItemInfo
    {
        public int id;
        public string type;
        public string CrashEffect;
        public int maxHP;
        public int score;
        public int kind;
        public string soundName;
    }

    public class ItemData
    {
        public int id;
        public string name;
    }

    //Config/ItemConfig.json 中每个物品 id 一条
    public class ItemConfig
    {
        public int id;
        public string name;
        public string type;
        public int kind;
        public int score;
        public int maxHP;
        public string CrashEffect;
        public string soundName;
    }
}
