/*
 * Registers the Hudu credential resolver type with its label, enum value and icon. It reports the
 * type as a password credential, excludes it from the free edition, and allows dynamic values only
 * when list prompting is enabled.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business;

public class HuduCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
{
    public HuduCredentialResolverConnectionTypeDescriptor()
        : base(
            BusinessResources.CredentialResolverConnectionType_Hudu,
            CredentialResolverConnectionType.Hudu,
            SvgNames.Hudu)
    {
        IsExcludedFromFree = true;
    }


    public override CredentialCategory Category => CredentialCategory.Password;

    public override bool SupportCredentialDynamicValue(Connection connection)
    {
        // A set prompt flag alone returns false unless the credential type is also Hudu.
        return connection.Credentials.CredentialType == CredentialResolverConnectionType.Hudu &&
               connection.Credentials.HuduAlwaysPromptPasswordWithList;
    }
}
