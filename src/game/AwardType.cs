namespace game
{
    /// <summary>
    /// Every award of the game, in the order of AwardInfo.AwardTypeToStringDict; AwardsConfig holds
    /// one entry for each.
    /// </summary>
    public enum AwardType
    {
        BOOST,
        BOOST_BIG,
        FOOD,
        FOOD_BIG,
        WOOD,
        WOOD_BIG,
        STONE,
        STONE_BIG,
        GOLD,
        GOLD_BIG,
        MANA,
        MANA_BIG,
        STARS_1,
        STARS_10,
        STARS_30,
        MAJONG_1,
        MAJONG_5,
        NO_BOOST,
        WREATH,
        CANCEL_1,
        CANCEL_30,
        GHOST_1,
        GHOST_30,
        TRADE,
        GROOVE_1,
        GROOVE_5,
        IGLOO,
        NART,
        TREE,
        STAR,
        VELUND,
        WINGS,
        EAGLE,
        HORN,
        SOURCE_1,
        SOURCE_2,
        SOURCE_3,
        GULVEID,
        POTION,
        TREE_SAVE,
        RATATOSK,
        SAVE_DWELLERS,
        AVALANCHE,
        NANUK
    }
}
