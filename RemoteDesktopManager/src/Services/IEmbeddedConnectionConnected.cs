/*
 * Read-only view of one embedded connection: its connection, tab page index, connected state, open
 * mode, start time and title.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IEmbeddedConnectionConnected
    {
        Connection Connection { get; }
        bool HasEmbeddedView { get; }
        int TabPageIndex { get; }
        bool IsConnected { get; }
        OpenConnectionMode OpenConnectionMode { get; }
        DateTime StartTime { get; }
        string Title { get; }
    }
}
