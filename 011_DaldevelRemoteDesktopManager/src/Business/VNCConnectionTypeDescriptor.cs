using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes VNC entries. The front end registers both an embedded and an external connector and a settings
    /// editor for it.
    /// </summary>
    public class VNCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public VNCConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_VNC, ConnectionType.VNC, SvgNames.VNC)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
