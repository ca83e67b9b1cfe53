/*
 * Builds the embedded Hyper-V virtual machine view for Hyper-V console entries, registered under
 * the same descriptor with both flag values. No view is returned when the result has no
 * connection. No view is returned either when the entry's source cannot run remote commands, and
 * the user is then shown a message. Otherwise credentials are prepared first, and then a view
 * controller is created with the result attached.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using System;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor), true)]
    public class EmbeddedHyperVDashboardConnector : EmbeddedConnector
    {
        public EmbeddedHyperVDashboardConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            if (result.Connection == null)
            {
                return null;
            }

            // This check runs before any credential work, so an unsupported source never reaches
            // PrepareCredentials.
            if (!RemoteCommandManager.SupportsRemoteCommands(result.Connection))
            {
                MessageHelper.ShowMessage(Properties.MsgResources.HyperVEntryOnlySupportedInBRAROVANDataSource);
                return null;
            }

            if (result.Connection != null)
            {
                // Only a Hyper-V entry with a non-empty Hyper-V user name uses the host connection
                // as its credential source. Other types, and an empty or null user name, pass a
                // null source.
                if (result.ConnectionType == ConnectionType.HyperV)
                {
                    if (!String.IsNullOrEmpty(result.Connection.HyperV.UserName))
                    {
                        SessionToolManager.PrepareCredentials(result.Connection, ToolCredentialSource.HostConnection, ConnectionUserNameFormat.Default);
                    }
                    else
                    {
                        SessionToolManager.PrepareCredentials(result.Connection, null, ConnectionUserNameFormat.Default);
                    }
                }
                else
                {
                    SessionToolManager.PrepareCredentials(result.Connection, null, ConnectionUserNameFormat.Default);
                }
            }

            // Reached only after credentials are prepared. The controller gets both the connection
            // and the full result.
            return new EmbeddedHyperVVirtualMachinesViewController(result.Connection)
            {
                ConnectionResult = result,
            };
        }
    }
}
