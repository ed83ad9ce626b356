/*
 * Build-wide switches read through static methods. Because RELEASE is true, isLogEnable and
 * isCharacterDebugEnable both return false whatever LOG_ENABLE and CHARACTER_DEBUG_ENABLE hold.
 */
namespace IdleDefense
{
    public class GameConfig
    {
        private const bool RELEASE = true;
        private const bool LOG_ENABLE = true;
        private const bool CHARACTER_DEBUG_ENABLE = false;
        public const int CONST_SECOND_IN_MIN = 60;

        public static bool isRelease()
        {
            return RELEASE;
        }

        public static bool isLogEnable()
        {
            return isRelease() ? false : LOG_ENABLE;
        }

        public static bool isCharacterDebugEnable()
        {
            return isRelease() ? false : CHARACTER_DEBUG_ENABLE;
        }
    }
}
