namespace IdleDefense
{
    // Power-up types (ID.TYPE_POWER_UP_*): the speed power-up doubles the gold rate, the bonus damage one the hits.
    public class PowerUpStaticData
    {
        public const int TYPE_DOUBLE_GOLD = ID.TYPE_POWER_UP_SPEED;
        public const int TYPE_CRITICAL = ID.TYPE_POWER_UP_BONUS_DMG;
    }
}
