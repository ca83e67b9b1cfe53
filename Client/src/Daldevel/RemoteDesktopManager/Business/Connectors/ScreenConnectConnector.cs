/*
 * Starts a remote-support client session for an entry, optionally asking for credentials and a
 * session first. Connect runs three steps in order: the login sheet, session selection through
 * ScreenConnectHelper, then StartClient. If the user cancels or a step returns nothing, Connect
 * ends with a ConnectionResult that carries no process. After a successful start,
 * WaitForLaunchWindow decides which process the result reports, and exceptions are logged at info
 * level and return null.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(ScreenConnectConnectionTypeDescriptor), false)]
    public class ScreenConnectConnector : BaseConnector
    {
        public ScreenConnectConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            try
            {
                if (connection.ScreenConnect.AlwaysAskForPassword)
                {
                    var loginController = new ScreenConnectLoginViewController(false)
                    {
                        LoginName = connection.ScreenConnect.UserName
                    };

                    // A sheet closed with anything other than OK still returns a result rather
                    // than null, just without a process.
                    if (DialogResult.OK != DialogHelper.RunSheetForController(loginController))
                    {
                        return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, null);
                    }

                    // The entered credentials overwrite UserName and Password on the connection
                    // object itself, so the later steps and any later reader of this connection
                    // see them.
                    connection.ScreenConnect.UserName = loginController.LoginName;
                    connection.ScreenConnect.Password = loginController.Password;
                }

                if (connection.ScreenConnect.AlwaysAskForSession || connection.ScreenConnect.SessionNameAsFilter)
                {
                    var screenConnectConnection = ScreenConnectHelper.SelectExistingSession(connection.ScreenConnect, connection.ScreenConnect.Version, null);

                    if (null == screenConnectConnection)
                    {
                        return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, null);
                    }

                    // The chosen session replaces connection.ScreenConnect entirely, so
                    // StartClient below uses its settings, including its Version.
                    connection.ScreenConnect = screenConnectConnection;
                }

                Process process = ScreenConnectHelper.StartClient(connection.ScreenConnect, connection.ScreenConnect.Version, null);
                if (null == process)
                {
                    return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, null);
                }

                // The process returned by StartClient is discarded here. For the Browser
                // connection type the result holds the matching setup process, or null if none
                // appeared, and every other type reports null.
                process = WaitForLaunchWindow(connection.ScreenConnect.ConnectionType, connection.ScreenConnect.SessionMachineName);
                return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, process);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                return null;
            }
        }

        Process WaitForLaunchWindow(ScreenConnectConnectionType connectionType, string SessionMachineName)
        {
            if (connectionType == ScreenConnectConnectionType.Browser)
            {
                Process ret = null;
                // Polls up to 301 times at 100 ms intervals, about 30 seconds, for a process whose
                // name contains ScreenConnect.ClientSetup and whose main window title contains the
                // session machine name. The calling thread is blocked meanwhile and also sleeps
                // once more after a match.
                for (int i = 0; null == ret && i <= 300; i++)
                {

                    ret = Process.GetProcesses().Where(c => c.ProcessName.Contains("ScreenConnect.ClientSetup") && c.MainWindowTitle.Contains(SessionMachineName)).FirstOrDefault();
                    Thread.Sleep(100);
                }
                return ret;
            }

            return null;
        }


    }
}
