namespace IdleDefense
{
    // Item and artifact bonus ids (ID.BUFF_*); the last four have no bonus row in the data.
    public enum BuffAttributes
    {
        DAMAGE = ID.BUFF_UNIT_DMG,
        CRIT_DAMAGE = ID.BUFF_CRIT_DMG,
        ATTACK_SPEED = ID.BUFF_ATTACK_SPEED,
        REVIVE_TIME = ID.BUFF_REVIVAL_TIME,
        MELEE_DAMAGE = ID.BUFF_MELEE_DMG,
        MELEE_ATTACK_SPEED = ID.BUFF_MELEE_ATK_SPEED,
        RANGED_DAMAGE = ID.BUFF_RANGED_DMG,
        RANGED_ATTACK_SPEED = ID.BUFF_RANGED_ATK_SPEED,
        DOWNGRADE_COST = ID.BUFF_LEVEL_UP_COST,
        ARMOR_DEFENSE = 24,
        RESURRECT_BONUS = 25,
        ENEMY_MOVE_SPEED = 26,
        ANOTHER_DIE = 27
    }
}
