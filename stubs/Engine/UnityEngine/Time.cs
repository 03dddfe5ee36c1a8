// Stands in for UnityEngine.Time: simulated clocks that move only through EngineLoop.Tick.
namespace UnityEngine
{
    /// <summary>
    /// realtimeSinceStartup moves with the simulated steps rather than with wall-clock time as in
    /// Unity.
    /// </summary>
    public static class Time
    {
        static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            scale = 1f;
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }
}
