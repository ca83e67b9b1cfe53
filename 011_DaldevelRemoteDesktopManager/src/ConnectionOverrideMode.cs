using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define which override to use for a setting
    /// </summary>
    public enum ConnectionOverrideMode
    {
        None,
        UserSpecific,
        LocalMachineSpecific,
        Embedded
    }
}
