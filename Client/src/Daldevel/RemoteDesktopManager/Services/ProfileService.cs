using Core;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The profiler (Managers.ProfileManager forwards to it): timings and debug text go to the profiling viewer
    /// while it is shown, at the levels the options enable.
    /// </summary>
    public class ProfileService : IProfileService
    {
        private readonly System.Collections.Generic.Dictionary<string, System.Diagnostics.Stopwatch> running = new();
        private readonly System.Collections.Generic.Dictionary<string, int> counts = new();

        public string CLEAR => "CLEAR";

        public bool IsEnabled => OptionManager.Options.IsDebugLevel(DebugLevel.EnableAll) || Viewer?.Visible == true;

        public bool IsRemoteEnabled => Viewer != null && IsProfilerLevel(ProfilerLevel.RemoteClientProfiler);

        public string ServiceName => "Profiling";

        /// <summary>The open profiling viewer, held here: ProfileManager reads and sets it through this service.</summary>
        public IProfilingViewer Viewer { get; set; }

        public bool IsProfilerLevel(ProfilerLevel level)
        {
            return OptionManager.Options.IsProfilerLevel(level);
        }

        /// <summary>
        /// Level defaults to SIMPLE when callers omit it.
        /// </summary>
        public void LogDebug(string text, ProfilerLevel level = ProfilerLevel.SIMPLE)
        {
            if (Viewer?.Visible != true) return;

            if (IsProfilerLevel(level))
            {
                Viewer.LogProfiler(text);
            }

            if (level == ProfilerLevel.Debug && OptionManager.Options.IsDebugLevel(DebugLevel.EnableAll))
            {
                Viewer.LogDebug(text);
            }
        }

        /// <summary>
        /// indentMessage indents the text by a tab; force writes it to the shown viewer whatever the level.
        /// </summary>
        public void LogDebug(string text, ProfilerLevel level, bool indentMessage, bool force = false)
        {
            text = indentMessage ? "\t" + text : text;
            if (force && Viewer?.Visible == true)
            {
                Viewer.LogProfiler(text);
                return;
            }

            LogDebug(text, level);
        }

        public void ShowProfileTime(string name)
        {
            if (running.TryGetValue(name, out var stopwatch))
            {
                LogDebug(name + ": " + stopwatch.ElapsedMilliseconds + " ms", ProfilerLevel.Normal);
            }
        }

        public void ShowProfiles()
        {
            if (OptionManager.Options.IsDebugLevel(DebugLevel.EnableAll))
            {
                Kernel.UIService.ShowMessage(string.Concat(System.Linq.Enumerable.Select(counts, c => c.Key + "(count: " + c.Value + ") \n")));
            }
        }

        public void ShowViewer()
        {
            var viewer = Viewer as Client.Windows.ProfilingViewerWindow ?? new Client.Windows.ProfilingViewerWindow();
            Viewer = viewer;
            viewer.ShowAll();
            viewer.Present();
        }

        public void StartProfile(string name)
        {
            if (!IsEnabled) return;

            running[name] = System.Diagnostics.Stopwatch.StartNew();
            counts[name] = counts.GetValueOrDefault(name) + 1;
        }

        public void StartProfileLine(string name)
        {
            StartProfile(name);
        }

        /// <summary>
        /// debugOnly logs the time at the debug level only.
        /// </summary>
        public void StopProfile(string name, bool debugOnly)
        {
            if (!running.Remove(name, out var stopwatch)) return;

            LogDebug(name + ": " + stopwatch.ElapsedMilliseconds + " ms", debugOnly ? ProfilerLevel.Debug : ProfilerLevel.Normal);
        }

        public void StopProfileLine(string name)
        {
            StopProfile(name, false);
        }
    }
}
