/*
 * Opens CyberArk dashboard entries as an embedded view, for both embedded and non-embedded
 * requests, once a PAM license is confirmed.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System.Reflection;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.ProductLicense;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(CyberArkDashboardConnectionTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(CyberArkDashboardConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedCyberArkDashboardConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            
            // A missing connection cancels before the license check.
            if (result.Connection == null)
            {
                return null;
            }

            // Without a PAM license, the refusal is logged against the entry and the null return
            // cancels the connection; no message box is shown from here.
            if (!RegistrationManager.IsLicensed(ProductTypes.PAM, true))
            {
                LogManager.LogInvalidLicense(result.Connection, ProductTypes.PAM);
                return null;
            }
            
            return NewFrame(result);
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
        {
            return new EmbeddedCyberArkDashboardView(connectionResult);
        }

    }
}
