/*
 * Describes the passkey credential type, whose constructor turns off copying of user name, domain
 * and credentials and sets the removed flag. It supplies search keywords and creates a
 * CredentialPasskeyResolver for each credentials connection it is given.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasskeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PasskeyCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_Passkey, CredentialResolverConnectionType.Passkey, SvgNames.PasskeyFido)
        {
            SupportCopyUsername = false;
            SupportCopyDomain = false;
            SupportCopyCredentials = false;

            IsRemoved = true;
        }

        public override string[] Keywords => new[] { "fido", "passkeyfido" };

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPasskeyResolver(credentialsConnection);
        }
    }
}
