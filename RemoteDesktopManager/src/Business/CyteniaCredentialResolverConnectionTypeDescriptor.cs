using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyteniaCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public static readonly string ApplicationName = "Cytenia";

        public CyteniaCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_Cytenia, CredentialResolverConnectionType.Cytenia, SvgNames.Cytenia)
        {
            this.IsExcludedFromFree = true;
        }

        public override CredentialCategory Category => CredentialCategory.Vault;

        /// <summary>
        /// True only when the entry's own credential type is Cytenia and it is set to always prompt
        /// with a list.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.Cytenia && connection.Credentials.CyteniaAlwaysPromptWithList;
        }
    }
}
