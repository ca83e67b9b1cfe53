using System;
using System.Linq;
using System.Text;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
#if XAMMAC
using AppKit;
#endif
namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(VNCConnectionTypeDescriptor))]
    [ConnectorForConnectionTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor))]
    public class VNCConnector : Business.Connectors.BaseConnector
    {
        public VNCConnector() : base()
        {

        }

        public override Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            try
            {
                #region Username & Password
                string username = string.Empty;
                string password = string.Empty;

                if (!string.IsNullOrWhiteSpace(connection.VNC.MsPassword))
                {
                    username = connection.VNC.MsUser;
                    password = connection.VNC.MsPassword;
                }
                else
                {
                    password = connection.VNC.Password;
                }
                #endregion

                StringBuilder parameters = new StringBuilder("/Applications/Microsoft_Remote_Desktop.app/Contents/MacOS/Microsoft_Remote_Desktop " + StringUtils.Escape("rdp://"));
                parameters.Append(string.Format("{0}:{1}@{2}", StringUtils.Escape(System.Web.HttpUtility.UrlEncode(username)),
                                                               StringUtils.Escape(System.Web.HttpUtility.UrlEncode(password)),
                                                               StringUtils.Escape(System.Web.HttpUtility.UrlEncode((connection.VNC.Host)))));

                parameters.Append(" -z");
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = "-c \"" + StringUtils.Escape(parameters.ToString()) + "\"",
                    UseShellExecute = true
                });
                return new Business.Connectors.Results.ConnectionResult(connection.ConnectionType, connection, openConnectionMode, null);
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogInfo(ex.ToString());
                bool result = Kernel.UIService.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToExecuteTheVNCApplicationX, string.Empty), false);
            }

            return null;
        }
    }
}
