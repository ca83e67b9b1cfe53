using Core;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Thin pass-through to Managers.ProfileManager. Every member forwards without checks, so null
    /// names or disabled profiling behave however the manager handles them.
    /// </summary>
    public class ProfileService : IProfileService
    {
        public string CLEAR => "CLEAR";

        public bool IsEnabled => Managers.ProfileManager.IsEnabled;

        public bool IsRemoteEnabled => Managers.ProfileManager.IsRemoteEnabled;

        public string ServiceName => "Profiling";

        /// <summary>The open profiling viewer, held here: ProfileManager reads and sets it through this service.</summary>
        public IProfilingViewer Viewer { get; set; }

        public bool IsProfilerLevel(ProfilerLevel level)
        {
            return Managers.ProfileManager.IsProfilerLevel(level);
        }

        /// <summary>
        /// Level defaults to SIMPLE when callers omit it.
        /// </summary>
        public void LogDebug(string text, ProfilerLevel level = ProfilerLevel.SIMPLE)
        {
            Managers.ProfileManager.LogDebug(text, level);
        }

        public void ShowProfileTime(string name)
        {
            Managers.ProfileManager.ShowProfileTime(name);
        }

        public void ShowProfiles()
        {
            Managers.ProfileManager.ShowProfiles();
        }

        public void ShowViewer()
        {
            Managers.ProfileManager.ShowViewer();
        }

        public void StartProfile(string name)
        {
            Managers.ProfileManager.StartProfile(name);
        }

        public void StartProfileLine(string name)
        {
            Managers.ProfileManager.StartProfileLine(name);
        }

        /// <summary>
        /// debugOnly is handed to the manager unchanged; this class applies no filtering of its
        /// own.
        /// </summary>
        public void StopProfile(string name, bool debugOnly)
        {
            Managers.ProfileManager.StopProfile(name, debugOnly);
        }

        public void StopProfileLine(string name)
        {
            Managers.ProfileManager.StopProfileLine(name);
        }
    }
}
