using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for the local accounts of a Windows computer, stored under the WindowsLocalAccount type value (its settings editor names it).
    /// </summary>
    public class WindowsLocalPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public WindowsLocalPamProviderTypeDescriptor() : base("Windows Local Account PAM Provider", PamConnectionType.WindowsLocalAccount, SvgNames.Windows)
        {
        }
    }
}
