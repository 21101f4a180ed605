// Stand-in for UnityEngine.Time: clocks advanced only by the simulated frames, never by the wall clock; the fixed
// step comes from ProjectSettings/TimeManager.asset.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = ProjectFixedTimestep();

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }

        public static float time { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            fixedDeltaTime = ProjectFixedTimestep();
            timeScale = 1f;
            frameCount = 0;
        }

        /// <summary>
        /// The `Fixed Timestep:` of ProjectSettings/TimeManager.asset, or Unity's default 0.02 without the file.
        /// </summary>
        private static float ProjectFixedTimestep()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TimeManager.asset");
            string line = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Fixed Timestep:")) : null;
            return line == null ? 0.02f : float.Parse(line.Substring("Fixed Timestep:".Length), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
