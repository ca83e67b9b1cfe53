/*
 * Holds a web form filler descriptor and an optional browser application for a credentials
 * connection, but its resolve step uses neither and ends by reporting that credential redirection
 * is unsupported on this platform.
 */
using PasswordManagerAccess.ZohoVault;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialWebFormFillerResolver : CredentialResolver
    {
        /// <summary>
        /// May be null. Like Descriptor, it is set only by the constructor because the setter is
        /// private.
        /// </summary>
        public WebBrowserApplication? Application { get; private set; }
        public WebFormFillerCredentialResolverConnectionTypeDescriptor Descriptor { get; private set; }

        /// <summary>
        /// The base resolve mode is fixed at Mandatory, whatever the descriptor or application
        /// holds.
        /// </summary>
        public CredentialWebFormFillerResolver(WebFormFillerCredentialResolverConnectionTypeDescriptor descriptor, WebBrowserApplication? application, CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Mandatory)
        {
            Descriptor = descriptor;
            Application = application;
        }

        /// <summary>
        /// Always shows the not-supported error and returns false, so no user name or password is
        /// ever set. The descriptor and application are not consulted.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            UIService.ShowErrorMessage(MsgResources.CredentialRedirectionNotSupportedOnThisPlatform, MsgResources.CredentialRedirectionNotSupportedOnThisPlatform_detailedInfo, false);
            return false;
        }
    }
}
