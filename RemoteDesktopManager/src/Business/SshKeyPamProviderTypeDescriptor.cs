using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for a host reached over SSH whose accounts sign in with keys, stored under the SshKey type value (its settings editor names it).
    /// </summary>
    public class SshKeyPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public SshKeyPamProviderTypeDescriptor() : base("SSH Key PAM Provider", PamConnectionType.SshKey, SvgNames.SSHKey)
        {
        }
    }
}
