/*
 * Registers the Sticky Password credential resolver type with its label, enum value and icon. It
 * reports the type as a password credential and allows dynamic values only for Sticky Password
 * connections whose always-prompt-with-list setting is on.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business;

public class StickyPasswordCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
{

    /// <summary>
    /// Unlike the Hudu descriptor, this constructor does not set IsExcludedFromFree.
    /// </summary>
    public StickyPasswordCredentialResolverConnectionTypeDescriptor()
        : base(
            BusinessResources.CredentialResolverConnectionType_StickyPassword,
            CredentialResolverConnectionType.StickyPassword,
            SvgNames.StickyPassword)
    {

    }


    public override CredentialCategory Category => CredentialCategory.Password;

    public override bool SupportCredentialDynamicValue(Connection connection)
    {
        // A set prompt flag alone returns false unless the credential type is also StickyPassword.
        return connection.Credentials.CredentialType == CredentialResolverConnectionType.StickyPassword &&
               connection.Credentials.StickyPasswordAlwaysPromptWithList;
    }
}
