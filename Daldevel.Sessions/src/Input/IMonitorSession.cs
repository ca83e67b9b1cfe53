/*
 * Exposes a session's monitor list, an event raised when that list changes, and a way to choose
 * the current monitor.
 */
using System.Collections.Generic;

namespace Daldevel.Sessions.Input
{
    public delegate void MonitorsChangeEventHandler(IMonitorSession session);

    public interface IMonitorSession
    {
        IEnumerable<SessionMonitor> Monitors { get; }

        event MonitorsChangeEventHandler OnMonitorsChange;

        bool SetCurrentMonitor(SessionMonitor monitor);
    }
}
