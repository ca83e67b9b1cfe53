/*
 * Passes requests to close a connection's process straight to OpenedConnectionManager and returns
 * its result.
 */
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessOpenedConnectionService : IBusinessOpenedConnectionService
{
    public bool CloseProcess(Process process, Connection connection)
    {
        return OpenedConnectionManager.CloseProcess(process, connection);
    }
}
