/*
 * Describes the LAPS credential type by passing its display name, type value and icon to the base
 * descriptor and placing it in the entry category.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Credential entry for LAPS; copying the domain is turned off.
    /// </summary>
    public class LAPSCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public LAPSCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_LAPS, CredentialResolverConnectionType.LAPS,
                   SvgNames.LAPS)
        {
            // This runs after the base constructor, so it overrides any value the base sets for
            // this flag.
            SupportCopyDomain = false;
        }

        public override CredentialCategory Category => CredentialCategory.Entry;
    }
}
