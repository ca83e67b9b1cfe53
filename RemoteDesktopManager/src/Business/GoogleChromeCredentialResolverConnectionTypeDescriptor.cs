using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Web browser saved-login source; the base class does all the work, and this type only selects
    /// Google Chrome as the browser.
    /// </summary>
    public class GoogleChromeCredentialResolverConnectionTypeDescriptor : WebFormFillerCredentialResolverConnectionTypeDescriptor
    {
        public GoogleChromeCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_GoogleChrome, CredentialResolverConnectionType.ChromePasswordManager, SvgNames.GoogleChrome)
        {
            WebApplication = WebBrowserApplication.GoogleChrome;
        }
    }
}
