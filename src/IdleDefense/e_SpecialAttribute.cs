namespace IdleDefense
{
    // Item and artifact bonus ids read by a character in battle (ID.BUFF_*).
    public class e_SpecialAttribute
    {
        public const int REGEN_HP_PERCENT = ID.BUFF_HP_REGEN;
        public const int GET_HIT_PERCENT = ID.BUFF_BLOCK;
        public const int MISS_CHANCE_PERCENT = ID.BUFF_EVASION;
    }
}
