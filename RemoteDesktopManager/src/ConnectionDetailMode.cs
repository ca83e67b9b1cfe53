using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration that contains the various connection detail mode that can be selected
    /// </summary>
    public enum ConnectionDetailMode
    {
        Description,
        Details,
        Information,
        Logs,
        Attachments,
        Terminals,
        HyperV,
        SubConnections,
        VMware,
        XenServer,
        [TypeConverter(typeof(Utils.ExtendedProperty.EnumExtendedPropertyWithDescription))]
        Todos,
    }
}
