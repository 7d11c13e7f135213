/*
 * Defines the counters an award can track, the data for one award, and two static tables that turn
 * enum values into string keys. The tables are shared by every AwardInfo. Because AwardInfo is
 * serializable, lists of it, such as the one in AwardsConfig, can be edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Counters an award can be tied to; NONE maps to an empty key in CollectableKeyToStringDict.
    /// </summary>
    public enum AwardCollectableType
    {
        NONE,
        BOOST_USAGE,
        FOOD_COLLECTED,
        WOOD_COLLECTED,
        STONE_COLLECTED,
        GOLD_COLLECTED,
        MANA_COLLECTED,
        THREE_STARS_LVL,
        TASK_CANCELED,
        SCARED_BY_ENEMY,
        MAJONG_UNLOCKED,
        NUTS_GAME_UNLOCKED,
        TRADER_EXCHANGE,
    }
    
    [System.Serializable]    
    public class AwardInfo
    {
        /// <summary>
        /// Has an entry for each of the thirteen AwardCollectableType members, so indexing with any
        /// of them succeeds. Adding an enum member without adding an entry here makes the indexer
        /// throw KeyNotFoundException for that member.
        /// </summary>
        public static readonly Dictionary<AwardCollectableType, string> CollectableKeyToStringDict =
            new Dictionary<AwardCollectableType, string>
            {
                {AwardCollectableType.NONE, string.Empty},
                {AwardCollectableType.BOOST_USAGE, "boost_usage"},
                {AwardCollectableType.FOOD_COLLECTED, "food_collected"},
                {AwardCollectableType.WOOD_COLLECTED, "wood_collected"},
                {AwardCollectableType.STONE_COLLECTED, "stone_collected"},
                {AwardCollectableType.GOLD_COLLECTED, "gold_collected"},
                {AwardCollectableType.MANA_COLLECTED, "mana_collected"},
                {AwardCollectableType.THREE_STARS_LVL, "three_stars_lvls_completed"},
                {AwardCollectableType.TASK_CANCELED, "task_canceled"},
                {AwardCollectableType.SCARED_BY_ENEMY, "scared_by_enemy"},
                {AwardCollectableType.MAJONG_UNLOCKED, "majong_lvls_unlocked"},
                {AwardCollectableType.NUTS_GAME_UNLOCKED, "nuts_game_unlocked"},
                {AwardCollectableType.TRADER_EXCHANGE, "trader_exchanges"},
            };


        /// <summary>
        /// Each AwardType appears at most once, since a duplicate key in a collection initializer
        /// throws on first use of the class. A type with no entry makes the indexer throw
        /// KeyNotFoundException, while TryGetValue returns false for it.
        /// </summary>
        public static readonly Dictionary<AwardType, string> AwardTypeToStringDict = new Dictionary<AwardType, string>
        {
            {AwardType.BOOST, "ach_boost"},
            {AwardType.BOOST_BIG, "ach_boost_big"},
            {AwardType.FOOD, "ach_food"},
            {AwardType.FOOD_BIG, "ach_food_big"},
            {AwardType.WOOD, "ach_wood"},
            {AwardType.WOOD_BIG, "ach_wood_big"},
            {AwardType.STONE, "ach_stone"},
            {AwardType.STONE_BIG, "ach_stone_big"},
            {AwardType.GOLD, "ach_gold"},
            {AwardType.GOLD_BIG, "ach_gold_big"},
            {AwardType.MANA, "ach_mana"},
            {AwardType.MANA_BIG, "ach_mana_big"},
            
            {AwardType.STARS_1, "ach_stars_1"},
            {AwardType.STARS_10, "ach_stars_10"},
            {AwardType.STARS_30, "ach_stars_30"},
            {AwardType.MAJONG_1, "beer"},
            {AwardType.MAJONG_5, "beer_5"},
            
            {AwardType.NO_BOOST, "ach_no_boost"},
            {AwardType.WREATH, "ach_wreath"},
            {AwardType.CANCEL_1, "ach_cancel"},
            {AwardType.CANCEL_30, "ach_cancel_30"},
            
            {AwardType.GHOST_1, "ach_ghost_1"},
            {AwardType.GHOST_30, "ach_ghost_30"},
            {AwardType.TRADE, "ach_tarde"},
            
            {AwardType.GROOVE_1, "ach_groove_1"},
            {AwardType.GROOVE_5, "ach_groove_5"},
            
            {AwardType.IGLOO, "ach_igloo"},
            {AwardType.NART, "ach_nart"},
            {AwardType.TREE, "ach_tree"},
            {AwardType.STAR, "ach_star"},
            {AwardType.VELUND, "ach_velund"},
            {AwardType.WINGS, "ach_wings"},
            {AwardType.EAGLE, "ach_eagle"},
            {AwardType.HORN, "ach_horn"},
            
            {AwardType.SOURCE_1, "ach_source_1"},
            {AwardType.SOURCE_2, "ach_source_2"},
            {AwardType.SOURCE_3, "ach_source_3"},
            {AwardType.GULVEID, "ach_gulveid"},
            {AwardType.POTION, "ach_potion"},
            {AwardType.TREE_SAVE, "ach_tree_save"},
            {AwardType.RATATOSK, "ach_ratatosk"},
            
            {AwardType.SAVE_DWELLERS, "ach_save_dwellers"},
            {AwardType.AVALANCHE, "ach_avalanche"},
            {AwardType.NANUK, "ach_nanuk"},
        };
        
        public AwardType Name;
        public Sprite AwardSprite;
        /// <summary>
        /// Pairs with CollectableAmount; the counter and the amount are set per award in the
        /// inspector.
        /// </summary>
        public AwardCollectableType AwardCollectableType;
        /// <summary>
        /// Defaults to 1 when the inspector leaves it unchanged.
        /// </summary>
        public int CollectableAmount = 1;
        public bool OnlyCE;
        /// <summary>
        /// Header only adds a label above Description in the inspector and has no effect at
        /// runtime.
        /// </summary>
        [Header("Internal Reminder to award")]
        public string Description;
    }
}
