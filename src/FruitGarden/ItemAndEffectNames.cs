/*
 * Holds the string names shared by item and effect code: item type names, and the effect names
 * that EffectManager appends to Resources path prefixes and uses as pool keys.
 */
using DG.Tweening;
using UnityEngine;
namespace FruitGarden
{
    public static class NormalItemType
    {
        public static string NORMAL = "NORMAL_ITEM";
        public static string H_STRIPE = "H_STRIPE_ITEM";
        public static string V_STRIPE = "V_STRIPE_ITEM";
        public static string PACKAGE = "PACKAGE_ITEM";
        public static string BOMB = "BOMB_ITEM";
        public static string _5STEP = "5STEP_ITEM";
        public static string RANDOM = "RANDOM_ITEM";
    }

    /// <summary>
    /// Most of these are loaded from Effects/Common/; COMBO_WORD, MOVE_BONUS and NO_MATCHES are
    /// loaded from Prefabs/.
    /// </summary>
    public static class EffectName
    {
        public static string BOMB_IDLE = "effect_bomb_daiji";
        public static string SAME_IDLE = "effect_same_daiji";
        public static string STRIPE = "effect_hengshuxiao_2";

        public static string SYNTHETISE = "effect_synthetise";
        public static string BOMB = "effect_bomb";
        public static string WARP_GATE = "effect_WarpGate";
        public static string COLORFUL = "effect_same_01";
        public static string SAME_02 = "effect_same_02";
        public static string SAME_03 = "effect_same_03";

        public static string COLORFUL_FLY = "effect_lineflash";

        public static string GIFT_BOMB = "effect_lihe";

        /// <summary>
        /// Used as a base name: EffectManager's Awake appends 1 to 4 to it.
        /// </summary>
        public static string COMBO_WORD = "combo_word";
        public static string MOVE_BONUS = "move_bonus";
        public static string NO_MATCHES = "No_more_matching";

        public static string BUBBLE = "effect_paopao_";

        public static string FireWorks = "effect_fireworks_bomb";
    }
}
