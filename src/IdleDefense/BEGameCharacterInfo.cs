/*
 * Gives names to the duration effect ids used for a character's damage block, transform, hp regen,
 * move speed and evasion effects.
 */
namespace IdleDefense
{
    // Duration effect ids of a character (ID.EFFECT_*).
    public class BEGameCharacterInfo
    {
        public const int EFFECT_ID_INCOMING_DAMAGE = ID.EFFECT_BLOCK_DAMAGE;
        public const int EFFECT_ID_TRANSFORM = ID.EFFECT_TRANSFORM;
        public const int EFFECT_ID_REGEN_HP_BONUS_ITEM = ID.EFFECT_HP_REGEN;
        public const int EFFECT_ID_SPEED_PERCENT = ID.EFFECT_MOVE_SPEED;
        public const int EFFECT_ID_MISSCHANCE = ID.EFFECT_EVASION;
    }
}
