/*
 * Result of choosing a display monitor: the selected monitor and a cancel flag.
 */
using Daldevel.RemoteDesktopManager;

namespace Core
{
    public interface ISelectDisplayMonitorResult
    {
        bool Canceled { get; }
        DisplayMonitor SelectedMonitor { get; }
    }
}
