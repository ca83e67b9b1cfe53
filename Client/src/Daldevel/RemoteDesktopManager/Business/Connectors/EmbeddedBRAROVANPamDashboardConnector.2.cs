/*
 * Opens the PAM dashboard of a BRAROVAN server as an embedded view for both embedded and
 * non-embedded requests. CreateFrame logs in to the server named in the entry and checks the PAM
 * license on that data source. Only then does it build a dashboard manager from the logged-in data
 * source's Pam and hand it to the view. Every failure returns null and cancels the connection,
 * except a refused license, which ends in a UserCancelConnectionException thrown to the caller.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Reflection;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(BRAROVANPamDashboardConnectionTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(BRAROVANPamDashboardConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedBRAROVANPamDashboardConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            
            if (result.Connection == null)
            {
                return null;
            }

            // The data source is built from the entry's host and username; an empty username makes
            // it ask for one at login.
            RDMSConnectionDataSource ds = new RDMSConnectionDataSource {
                Server = result.Connection.BrarovanPamDashboard.Host,
                UserName = result.Connection.BrarovanPamDashboard.Username,
                AlwaysAskUsername = string.IsNullOrEmpty(result.Connection.BrarovanPamDashboard.Username),
            };
     
            IPamDashboardManager dashboardManager;

            try
            {
                // Any login result other than Success cancels without a message from this method.
                if (ds.Login(true) != ServerLoginResult.Success)
                {
                    return null;
                }

                string licenseMessage;
                if (!LicenseManager.HasValidPAMLicense(ds, out licenseMessage, null))
                {
                    UIManager.ShowErrorMessage(licenseMessage);
                    throw new UserCancelConnectionException();
                }
            }
            catch (Exception ex)
            {
                // The cancel exception thrown above is rethrown unchanged, so it is not reported
                // as a server connection error.
                if(ErrorManager.IsException<UserCancelConnectionException>(ex))
                    throw;

                // Other failures are logged at debug level and shown with the exception text
                // appended after a blank line.
                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex.Message);
                return null;
            }

            // This line is reached only after a successful login and license check, so ds.Pam
            // comes from the logged-in data source.
            dashboardManager = new PamDashboardManager(ds.Pam);

           return NewFrame(result, dashboardManager);
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult,
            IPamDashboardManager dashboardManager)
        {
            return new EmbeddedBRAROVANPamDashboardView(connectionResult, dashboardManager, false);
        }

    }
}
