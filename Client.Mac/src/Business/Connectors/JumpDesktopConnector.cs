using System;
using System.Diagnostics;
using System.Web;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(JumpDesktopConnectionTypeDescriptor))]
    public class JumpDesktopConnector : BaseConnector
    {
        public JumpDesktopConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            string uri = "jump://";

            // The host is always written, even when empty.
            uri += "host=" + HttpUtility.UrlEncode(connection.JumpDesktop.Host) + "&";
            // Port 0 means no port parameter, leaving the client's default.
            if (connection.JumpDesktop.Port != 0)
            {
                uri += "port=" + connection.JumpDesktop.Port.ToString() + "&";
            }
            if (!string.IsNullOrEmpty(connection.JumpDesktop.Password))
            {
                uri += "password=" + HttpUtility.UrlEncode(connection.JumpDesktop.Password) + "&";
            }
            // Depth is sent as the enum's numeric value.
            uri += "depth=" + ((int)connection.JumpDesktop.Depth).ToString() + "&";

            if (connection.JumpDesktop.Protocol == JumpDesktopProtocol.RemoteDesktop)
            {
                uri += "protocol=" + JumpDesktopProtocol.RemoteDesktop.ToString() + "&";
                if (!string.IsNullOrEmpty(connection.JumpDesktop.Username))
                {
                    uri += "username=" + HttpUtility.UrlEncode(connection.JumpDesktop.Username) + "&";
                }
                if (!string.IsNullOrEmpty(connection.JumpDesktop.Domain))
                {
                    uri += "domain=" + HttpUtility.UrlEncode(connection.JumpDesktop.Domain) + "&";
                }
                // Width and height are always sent for RemoteDesktop, even when zero.
                uri += "width=" + connection.JumpDesktop.Width.ToString() + "&";
                uri += "height=" + connection.JumpDesktop.Height.ToString() + "&";

                // Console sessions add strict=1.
                if (connection.JumpDesktop.Console)
                {
                    uri += "strict=1&";
                }
            }
            else
            {
                uri += "protocol=" + JumpDesktopProtocol.VNC.ToString() + "&";
            }
            // Each parameter is appended with a trailing '&', so the last one is trimmed here.
            uri = uri.TrimEnd('&');

        

            try {
            // Launch failures are logged and shown to the user rather than thrown.
            Process.Start(uri);} catch(Exception ex) { LogManager.LogInfo(ex.ToString()); MessageBox.ShowInfo(MsgResources.UnableToLaunchJumpDesktop);
                // Null tells the caller no connection was opened.
                return null;
            }
            // The result carries no view, because the session runs in the external application.
            return new ConnectionResult(ConnectionType.JumpDesktop, connection, openConnectionMode, null);
        }
    }
}
