namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's profiler service, reached through BusinessManager.ProfilerService.
    /// </summary>
    public class BusinessProfilerService
    {
    }
}
