/*
 * Sets up the Firefox password manager as a credential source that fills web forms, bound to the
 * Firefox browser, with its own display name and icon.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class FirefoxCredentialResolverConnectionTypeDescriptor : WebFormFillerCredentialResolverConnectionTypeDescriptor
    {
        public FirefoxCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_FirefoxPasswordManager, CredentialResolverConnectionType.Firefox, SvgNames.Firefox)
        {
            // Tells the web form filler base class which browser to use.
            WebApplication = WebBrowserApplication.Firefox;
        }
    }
}
