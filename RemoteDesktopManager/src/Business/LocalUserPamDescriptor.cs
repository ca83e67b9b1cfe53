/*
 * Describes the local user PAM entry type with the user icon. It shares that icon with the domain
 * user type and differs only in name and type value.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region LocalUserPamDescriptor

    public class LocalUserPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public LocalUserPamDescriptor() : base(BusinessResources.PamCredentialType_LocalUser, PamConnectionType.LocalUser, SvgNames.User)
        {
        }

        #endregion
    }

    #endregion
}
