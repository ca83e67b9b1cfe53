using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The UI service's call forms as other versions' front-end files write them; each hands on to
    /// the service member of this version that does the work.
    /// </summary>
    internal static class UIServiceCallForms
    {
        extension(IUIService uiService)
        {
            /// <summary>
            /// The KeePass page of My Account settings, in the current window's engine. OK when the
            /// page was saved, Cancel otherwise.
            /// </summary>
            internal DialogResult ShowKeePassMyAccountSettings()
            {
                return uiService.ShowMyAccountSettings(MyAccountSettingsType.Keepass, EngineCurrencyManager.CurrentUIEngine) ? DialogResult.OK : DialogResult.Cancel;
            }
        }
    }
}
