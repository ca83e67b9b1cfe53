/*
 * Contract for a session that lists its monitors, lets callers set the current one, and raises an
 * event when they change.
 */
using System.Collections.Generic;
using Daldevel.Sessions.Input;

namespace RemoteDesktopManager.Interfaces
{
    public interface IMonitorSession
    {
        public delegate void MonitorsChangeEventHandler(IMonitorSession session);
        event MonitorsChangeEventHandler OnMonitorsChange;
        IEnumerable<SessionMonitor> Monitors { get; }
        bool SetCurrentMonitor(SessionMonitor monitor);
    }
}
