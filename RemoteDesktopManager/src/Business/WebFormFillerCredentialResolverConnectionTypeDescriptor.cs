/*
 * Abstract base for credential resolver types that fill web forms. Subclasses pass name, type and
 * icon straight to the base, and CreateResolver builds a CredentialWebFormFillerResolver from this
 * descriptor, the optional WebApplication value and the credentials connection.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class WebFormFillerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        protected WebFormFillerCredentialResolverConnectionTypeDescriptor(string name, CredentialResolverConnectionType connectionType, string svgName) : base(name, connectionType, svgName) { }

        public WebBrowserApplication? WebApplication { get; set; }
        
        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialWebFormFillerResolver(this, WebApplication, credentialsConnection);
        }
    }
}
