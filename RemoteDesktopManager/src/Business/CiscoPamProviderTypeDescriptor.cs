using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for Cisco devices, stored under the CiscoPasswordManager type value: a host reached
    /// over SSH with a user name and password (its settings editor names it).
    /// </summary>
    public class CiscoPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public CiscoPamProviderTypeDescriptor() : base("Cisco PAM Provider", PamConnectionType.CiscoPasswordManager, SvgNames.Cisco)
        {
        }
    }
}
