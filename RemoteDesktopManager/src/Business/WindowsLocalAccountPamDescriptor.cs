/*
 * Describes the Windows local account PAM entry type with the Windows icon, the same icon
 * GetSvgName picks for this sub-type on the provider side.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region WindowsLocalAccountPamDescriptor

    public class WindowsLocalAccountPamDescriptor : PamTypeDescriptor
    {
        #region Constructors

        public WindowsLocalAccountPamDescriptor() : base(BusinessResources.PamCredentialType_WindowsLocalAccount, PamConnectionType.WindowsLocalAccount, SvgNames.Windows)
        {
        }

        #endregion
    }

    #endregion
}
