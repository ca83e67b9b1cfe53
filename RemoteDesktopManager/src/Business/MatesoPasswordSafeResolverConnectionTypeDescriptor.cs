/*
 * Describes the Mateso Password Safe credential type as a password manager found by the keyword
 * MATESO, and decides when its entries offer a dynamic value.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MatesoPasswordSafeResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public MatesoPasswordSafeResolverConnectionTypeDescriptor()
       : base(BusinessResources.CredentialResolverConnectionType_MatesoPasswordSafe, CredentialResolverConnectionType.MatesoPasswordSafe, SvgNames.MatesoPasswordSafe)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override string[] Keywords => new[] {"MATESO"};
        
        /// <summary>
        /// The list is offered when the credential always prompts or when no password ID has been
        /// selected yet, so an entry with nothing chosen still gets a picker.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.MatesoPasswordSafe && (connection.Credentials.MatesoPasswordSafeAlwaysPromptWithList || string.IsNullOrEmpty(connection.Credentials.MatesoPasswordSafeSelectedPasswordID));
        }
    }
}
