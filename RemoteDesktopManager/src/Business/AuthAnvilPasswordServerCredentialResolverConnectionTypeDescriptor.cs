/*
 * Describes the AuthAnvil password server credential resolver type with its resource name, enum
 * value and icon. It sets both IsDeprecated and IsRemoved, and places the type in the Other
 * credential category.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AuthAnvilPasswordServerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public AuthAnvilPasswordServerCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_AuthAnvilPasswordServer, CredentialResolverConnectionType.AuthAnvilPasswordServer, SvgNames.AuthAnvil)
        {
            IsDeprecated = true;
            IsRemoved = true;
        }

        public override CredentialCategory Category
        {
            get
            {
                return CredentialCategory.Other;
            }
        }

        /// <summary>
        /// No resolver is built for this type; callers always receive null.
        /// </summary>
        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return null;
        }
    }
}
