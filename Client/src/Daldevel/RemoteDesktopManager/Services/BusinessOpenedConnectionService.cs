/*
 * Lets business code close a connection's process by passing both to OpenedConnectionManager and
 * returning its bool result.
 */
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessOpenedConnectionService : BusinessOpenedConnectionServiceBase
{
    public override bool CloseProcess(Process process, Business.Connection connection)
        => OpenedConnectionManager.CloseProcess(process, connection);
}
