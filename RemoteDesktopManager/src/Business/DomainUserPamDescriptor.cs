/*
 * Describes the domain user PAM entry type: a localized name, the DomainUser type value and the
 * user icon, with all behavior inherited.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region DomainUserPamDescriptor

    public class DomainUserPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public DomainUserPamDescriptor() : base(BusinessResources.PamCredentialType_DomainUser, PamConnectionType.DomainUser, SvgNames.User)
        {
        }

        #endregion
    }

    #endregion
}
