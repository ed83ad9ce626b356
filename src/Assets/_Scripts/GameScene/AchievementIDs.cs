/*
 * Gives the achievement id for total unlocked cards a name.
 */
namespace IdleDefense
{
    public enum AchievementIDs
    {
        Total_Unlock_Hero = ID.ID_ACHI_UNLOCK_TOTAL_CARDS
    }
}
