namespace IdleDefense
{
    // Duration effect ids (ID.EFFECT_*) the skills put on characters.
    public class EffectLogic
    {
        public const int ATTACK_DEALT_HIT = ID.EFFECT_BLOCK_DAMAGE;
        public const int ATTACK_SPEED = ID.EFFECT_ATTACK_SPEED;
        public const int POISON = ID.EFFECT_HP_REGEN;
        public const int BUFF_DAMAGE = ID.EFFECT_BUFF_DAMAGE;
        public const int NO_ATTACKED = ID.EFFECT_EVASION;
    }
}
