/*
 * Gives the tap-achievement id a shorter constant name.
 */
namespace IdleDefense
{
    public class ObjectiveStaticData
    {
        public const int ACHIEVEMENT_TAP = ID.ID_ACHI_TAP_CHICKEN_TIMES;
    }
}
