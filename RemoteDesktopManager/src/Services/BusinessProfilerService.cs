using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's profiler service, reached through BusinessManager.ProfilerService.
    /// </summary>
    public class BusinessProfilerService : IBusinessProfilerService
    {
        public void LogDebug(string text, ProfilerLevel level) => ProfileManager.LogDebug(text, level);
    }
}
