/*
 * Describes the One Identity Safeguard credential type: an enterprise-category type with search
 * keywords, a My Account save location taken from the current user settings, and its own in-memory
 * credentials object.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;



namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public OneIdentitySafeguardCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_OneIdentitySafeguard,
            CredentialResolverConnectionType.OneIdentitySafeguard, SvgNames.OneIdentitySafeguard)
        {

        }

        public override CredentialCategory Category => CredentialCategory.Enterprise;

        public override string[] Keywords => new[] { "ONE IDENTITY", "SAFEGUARD", "PRIVILEGED PASSWORDS" };

        public override MyAccountSettingsSaveLocation SaveLocation
        {
            get { return Engine.Context.UserSettings.OneIdentitySafeguardSaveLocation; }
        }

        /// <summary>
        /// Each call creates a new in-memory credentials object; the resolver and the connection
        /// are not read.
        /// </summary>
        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new OneIdentitySafeguardInMemoryCredentials();
        }

        /// <summary>
        /// A list-based dynamic value is offered only for Safeguard entries whose
        /// always-prompt-with-list option is set, and any other credential type returns false.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.OneIdentitySafeguard && connection.Credentials.OneIdentitySafeguardAlwaysPromptWithList;
        }
    }
}
