// Stand-in for UnityEngine's Time: simulated time advanced by Engine.Step.

namespace UnityEngine
{
    public static class Time
    {

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            // Taken as given here, whereas Unity caps deltaTime at Time.maximumDeltaTime.
            deltaTime = seconds;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
        }
    }
}
