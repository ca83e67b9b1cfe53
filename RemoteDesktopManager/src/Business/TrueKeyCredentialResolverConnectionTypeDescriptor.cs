using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An account of a True Key vault.
    /// </summary>
    public class TrueKeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public TrueKeyCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_TrueKey, CredentialResolverConnectionType.TrueKey, SvgNames.TrueKey)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialTrueKeyResolver(credentialsConnection);
        }
    }
}
