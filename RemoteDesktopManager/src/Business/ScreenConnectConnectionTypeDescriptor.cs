/*
 * Declares ScreenConnect as a connection type flagged both deprecated and removed. It changes no
 * capability flags and no accessors, so all other behaviour comes from ConnectionTypeDescriptor.
 */
using System.Web;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ScreenConnectConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ScreenConnectConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_ScreenConnect, ConnectionType.ScreenConnect, SvgNames.ScreenConnect)
        {
            IsDeprecated = true;
            IsRemoved = true;
        }
    }
}
