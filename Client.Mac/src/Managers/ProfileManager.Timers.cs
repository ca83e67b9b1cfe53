using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The named profiling timers: a start keeps a running stopwatch under its name and counts the name for
    /// ShowProfiles; a stop or ShowProfileTime writes the elapsed time to the profiler viewer.
    /// </summary>
    public static partial class ProfileManager
    {
        public static void StartProfile(string name)
        {
            if (!IsEnabled) return;

            _uniqueProfiles[name] = Stopwatch.StartNew();
            _customProfiles[name] = (_customProfiles[name] as int? ?? 0) + 1;
        }

        /// <summary>
        /// debugOnly writes the time at the Debug level only; otherwise at the Normal profiling level.
        /// </summary>
        public static void StopProfile(string name, bool debugOnly)
        {
            if (!(_uniqueProfiles[name] is Stopwatch stopwatch)) return;

            stopwatch.Stop();
            _uniqueProfiles.Remove(name);
            LogDebug(name + ": " + stopwatch.ElapsedMilliseconds + " ms", debugOnly ? ProfilerLevel.Debug : ProfilerLevel.Normal);
        }

        public static void ShowProfileTime(string name)
        {
            if (_uniqueProfiles[name] is Stopwatch stopwatch)
            {
                LogDebug(name + ": " + stopwatch.ElapsedMilliseconds + " ms", ProfilerLevel.Normal);
            }
        }

        /// <summary>
        /// A line timer: the same timer as StartProfile, stopped by StopProfileLine under the same name.
        /// </summary>
        public static void StartProfileLine(string name) => StartProfile(name);

        public static void StopProfileLine(string name) => StopProfile(name, false);
    }
}
