/*
 * Enum names for the three unit rarity ids in ID.
 */
namespace IdleDefense
{
    public enum UnitRarity
    {
        NORMAL = ID.RARITY_NORMAL,
        RARE = ID.RARITY_RARE,
        EPIC = ID.RARITY_EPIC
    }
}
