/*
 * Declares the profiling service: it reports whether profiling and remote profiling are enabled,
 * tests a ProfilerLevel, writes leveled debug text, starts and stops named profiles and profile
 * lines, and shows their times or a viewer that callers can replace through Viewer.
 */
using Core;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IProfileService : IService
    {
        string CLEAR { get; }
        bool IsEnabled { get; }
        bool IsRemoteEnabled { get; }
        IProfilingViewer Viewer { get; set; }

        bool IsProfilerLevel(ProfilerLevel level);

        void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Debug);

        /// <summary>
        /// The longer overload has no default level, so callers must pass one; force defaults to
        /// false.
        /// </summary>
        void LogDebug(string text, ProfilerLevel level, bool indentMessage, bool force = false);

        void ShowProfileTime(string name);

        void ShowProfiles();

        void ShowViewer();

        void StartProfile(string name);

        void StartProfileLine(string name);

        void StopProfile(string name, bool debugOnly);

        void StopProfileLine(string name);
    }
}
