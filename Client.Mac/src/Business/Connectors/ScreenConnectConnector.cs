/*
 * Starts a ScreenConnect client session for an entry. Connect may first ask for a login and then
 * for a session, writing both back into the entry before it starts the client. For machine
 * connections it then polls the process list to find the spawned window. Cancelling a dialog or
 * failing to start returns a result with no process, while an exception returns null.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (ScreenConnectConnectionTypeDescriptor), false)]
    public class ScreenConnectConnector : BaseConnector
    {
        public ScreenConnectConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            try
            {
                // With AlwaysAskForPassword, the login sheet is pre-filled with the stored user
                // name. Its answers overwrite the entry's user name and password.
                if (connection.ScreenConnect.AlwaysAskForPassword)
                {
                    ScreenConnectLoginViewController screenConnectLoginViewController =
                        new ScreenConnectLoginViewController(false);
                    screenConnectLoginViewController.LoginName = connection.ScreenConnect.UserName;
                    // Any dialog result other than OK stops here without starting a client.
                    if (DialogHelper.RunSheetForController(screenConnectLoginViewController) !=
                        System.Windows.Forms.DialogResult.OK)
                    {
                        return new ConnectionResult(ConnectionType.ScreenConnect, connection,
                            openConnectionMode, null);
                    }

                    connection.ScreenConnect.UserName = screenConnectLoginViewController.LoginName;
                    connection.ScreenConnect.Password = screenConnectLoginViewController.Password;
                }

                //If we always ask for session, we simply select one and pass it to the connection. The connection will run normally
                if (connection.ScreenConnect.AlwaysAskForSession || connection.ScreenConnect.SessionNameAsFilter)
                {
                    // Session selection runs after the login step, so it works with the
                    // credentials just entered.
                    ScreenConnectConnection selectedSession =
                        ScreenConnectHelper.SelectExistingSession(connection.ScreenConnect,
                            connection.ScreenConnect.Version, null);

                    if (null == selectedSession)
                    {
                        return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, null);
                    }

                    // The whole ScreenConnect settings object is replaced by the chosen session,
                    // and the client start below uses it.
                    connection.ScreenConnect = selectedSession;
                }

                //Normal run
                Process process = ScreenConnectHelper.StartClient(connection.ScreenConnect,
                    connection.ScreenConnect.Version, null);

                // A null process means the client did not start, and the result carries no
                // process.
                if (process == null)
                {
                    return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, null);
                }

                // StartClient's process only decides success. The returned result carries the
                // process found by the search, which is null for any type other than
                // ConnectToMachine or when no window matches.
                process = StartProcessForSpecificConnectionType(connection.ScreenConnect.ConnectionType,
                    connection.ScreenConnect.SessionMachineName);

                return new ConnectionResult(ConnectionType.ScreenConnect, connection, openConnectionMode, process);
            }
            catch (Exception e)
            {
                // Exceptions are logged at info level and give a null result, unlike the cancel
                // paths.
                LogManager.LogInfo(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the process for machine connections only, found by polling. Every other
        /// connection type returns null at once.
        /// </summary>
        private Process StartProcessForSpecificConnectionType(ScreenConnectConnectionType connectionType,
            string sessionMachineName)
        {
            if (connectionType == ScreenConnectConnectionType.ConnectToMachine)
            {
                //We need to loop to find the spawned process.
                Process foundProcess = null;
                // Up to 301 passes, each ending with a 100 ms sleep, so about 30 seconds at most.
                // The sleep also runs after the pass that finds a match.
                for (int i = 0; foundProcess == null && i <= 300; i++)
                {
                    Process[] processes = Process.GetProcesses();
                    // The first process whose name contains ScreenConnect.ClientSetup and whose
                    // window title contains the machine name is taken. A null machine name makes
                    // Contains throw, and Connect catches it.
                    foundProcess =
                        processes.Where(x => x.ProcessName.Contains("ScreenConnect.ClientSetup") &&
                                             x.MainWindowTitle.Contains(sessionMachineName)).FirstOrDefault();
                    // Each pass disposes every process handle except the match, so only the
                    // returned process stays open.
                    foreach (Process p in processes)
                    {
                        if (p != foundProcess)
                        {
                            p.Dispose();
                        }
                    }
                    Thread.Sleep(100);
                }

                // Null when no match appeared within the polling window.
                return foundProcess;
            }
            else
            {
                return null;
            }
        }
    }
}
