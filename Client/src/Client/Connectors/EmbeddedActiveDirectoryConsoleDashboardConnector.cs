/*
 * Supplies the embedded front end for Active Directory console connections: the two attributes
 * register this connector for that connection type under both values of the descriptor flag.
 * CreateFrame turns an embedded connection result into a view controller built from the engine and
 * that result.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Client.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor), false)]
[ConnectorForConnectionTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor), true)]
public class EmbeddedActiveDirectoryConsoleDashboardConnector : EmbeddedConnector
{
    public EmbeddedActiveDirectoryConsoleDashboardConnector(ConnectionEngine engine) : base(engine)
    {
    }

    protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
    {
        try
        {
            if (connectionResult?.Connection == null)
            {
                return null;
            }
            return new EmbeddedActiveDirectoryConsoleViewController(this.Engine, connectionResult);
        }
        catch (Exception ex)
        {
            // Errors from building the controller are logged and swallowed, so the caller gets
            // null, just as when there is no connection.
            LogManager.LogError(ex);
            return null;
        }
    }
}
