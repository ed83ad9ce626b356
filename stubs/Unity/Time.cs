// Stand-in for Unity's UnityEngine.Time: advanced by EngineLoop.RunFrame with the host's step (realtimeSinceStartup too, so runs are repeatable).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            // Unity caps deltaTime at Time.maximumDeltaTime, but here any step passes through
            // uncapped.
            deltaTime = step * timeScale;
            unscaledTimeD += step;
            timeD += deltaTime;
        }
    }
}
