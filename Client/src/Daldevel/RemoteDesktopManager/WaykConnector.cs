/*
 * Starts a Wayk session by locating an installed client application and opening it through
 * /usr/bin/open with a command line built for the connection. It returns a ConnectionResult after
 * launch. It returns null after showing an error message when no client is found, or after logging
 * any exception.
 */
using System;
using System.Diagnostics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(WaykConnectionTypeDescriptor), false)]
    public class WaykConnector : BaseConnector
    {
        const string ApplicationName = "WaykClient";
        const string ClientPlatformExecutable = "WaykNow";

        public WaykConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            try
            {
                string applicationName = WaykConnector.ApplicationName;
                string fullPathForApplication = Kernel.InstallationPathService.GetFullPathForApplication(applicationName);
                // When no path is found for WaykClient, the lookup is retried under WaykNow, and
                // that name is the one passed to GetCommandLine.
                if (string.IsNullOrEmpty(fullPathForApplication))
                {
                    applicationName = WaykConnector.ClientPlatformExecutable;
                    fullPathForApplication = Kernel.InstallationPathService.GetFullPathForApplication(applicationName);
                }
                // The Trim check also rejects a path made only of whitespace.
                if (string.IsNullOrEmpty(fullPathForApplication) || fullPathForApplication.Trim().Length == 0)
                {
					// The message always names WaykClient, even when the WaykNow lookup also
					// failed.
					bool bres = Kernel.UIService.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, WaykConnector.ApplicationName), false);
                    return null;
                }
                string commandLine = string.Empty;
                commandLine = GetCommandLine(connection, applicationName).Trim();

                Process p = Process.Start("/usr/bin/open", commandLine.Trim());

                return new ConnectionResult(ConnectionType.Wayk, connection, openConnectionMode, null);
            }
            catch (Exception e)
            {
				// Exceptions from the lookup, command building or launch are logged, not rethrown,
				// and fall through to the null return.
				bool res = LogManager.LogDebug(e, false, true);
            }
            return null;
        }

    }
}
