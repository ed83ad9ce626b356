namespace IdleDefense
{
    // AnimCfg indexes of the skill animation and of the event that releases a hit.
    public class AnimEventTag
    {
        public const int CAST = AnimCfg.ANIM_SKILL;
        public const int HURT = AnimCfg.EVENT_ATTACK;
    }
}
