/*
 * Describes the custom credential resolver type by passing its resource name, enum value and
 * custom-credential icon to the base, and sets IsExcludedFromFree to false.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Security;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class CustomCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public CustomCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_Custom, CredentialResolverConnectionType.Custom, SvgNames.CustomCredential)
        {
            IsExcludedFromFree = false;
        }
    }
}
