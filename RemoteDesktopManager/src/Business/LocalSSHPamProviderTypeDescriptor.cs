using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for a host reached over SSH with a local user name and password, stored under the Ssh type value (its settings editor names it).
    /// </summary>
    public class LocalSSHPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public LocalSSHPamProviderTypeDescriptor() : base("Local SSH PAM Provider", PamConnectionType.Ssh, SvgNames.Ssh)
        {
        }
    }
}
