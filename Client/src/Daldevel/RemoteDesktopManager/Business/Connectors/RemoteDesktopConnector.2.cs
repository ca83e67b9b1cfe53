/*
 * Launches an external RDP client process for a connection. CreateProcess picks the client, asking
 * the user when options say so, then builds the .rdp file and the argument list. Connect checks
 * that the executable exists, starts it, sends a password as a line on standard input, and wraps
 * the process in a ConnectionResult. A temporary .rdp file is created only when the connection has
 * no RDPFileName of its own. Both the success path and AbortStartedProcess delete that file under
 * the same condition. When the process exits, its Exited handler closes the connection through
 * ThreadManager.Invoke and ActionManager.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Client;
using Client.Console;
using Core;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using Services.Helpers;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Remote Desktop connector. (Type: RemoteDesktop)
    /// </summary>
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(RDPConnectionTypeDescriptor))]
    public class RemoteDesktopConnector : BaseConnector
    {
        #region Methods

        /// <summary>
        /// A null connection returns at once, without calling the base method.
        /// </summary>
        public override void ApplyOpenConnectionMode(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection is null)
            {
                return;
            }

            // Call the base method first
            base.ApplyOpenConnectionMode(connection, openConnectionMode);

            // This runs after the base call, so these RDP values override whatever the base set.
            // Any mode not listed keeps what the base left.
            switch (openConnectionMode)
            {
                case OpenConnectionMode.Console:
                    connection.Console = true;
                    break;
                case OpenConnectionMode.FullScreen:
                    connection.ScreenSize = ScreenSize.FullScreen;
                    break;
                case OpenConnectionMode.NoConsole:
                    connection.Console = false;
                    break;
            }
        }

        /// <summary>
        /// Returns null when the client prompt is cancelled, the executable is not found, a
        /// credential prompt is cancelled or left empty, or an exception is thrown.
        /// </summary>
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            String appName;
            String rdpFileName;
            Process process = CreateProcess(connection, out appName, out rdpFileName, openConnectionMode);

            if (process is null)
            {
                return null;
            }

            // Only the file-name part of the path is checked, so a custom client given as
            // /usr/bin/xfreerdp is looked up as xfreerdp.
            if (!this.CheckForApp(process.StartInfo.FileName))
            {
                return null;
            }

            try
            {
                process.Start();
                Thread.Sleep(60);

                // For the moment, the password field is only present in xfreerdp.
                String password = connection.RDP.Password;
                // In this branch the user types the password in a dialog that already holds the
                // username. Cancelling kills the process that was just started.
                if (OptionManager.Options.RDPDisableExternalSessionPasswordAutoFill)
                {
                    using (var externalCredentialsPomptWindow = new Client.Windows.ExternalCredentialsPomptWindow(connection.RDP.UserName))
                    {
                        var responseType = externalCredentialsPomptWindow.Run();

                        if (responseType == (int)Gtk.ResponseType.Cancel)
                        {
                            AbortStartedProcess(process, connection, rdpFileName);
                            return null;
                        }
                        else
                        {
                            password = externalCredentialsPomptWindow.Password;
                        }
                    }
                }
                else if (!String.IsNullOrEmpty(connection.RDPFileName) || !String.IsNullOrEmpty(connection.Data))
                {
                    // A connection backed by its own .rdp file or by embedded data does not use
                    // the stored password. The user is asked instead, and an empty answer aborts
                    // the launch.
                    password = UIService.ShowLoginPassword(StaticResources.RemoteDesktop, ImageResources.RibbonRDPLarge);
                    if (String.IsNullOrEmpty(password))
                    {
                        AbortStartedProcess(process, connection, rdpFileName);
                        return null;
                    }
                }

                // This line needs RedirectStandardInput, which CreateProcess sets. When neither
                // branch above ran, the stored RDP password is sent.
                process.StandardInput.WriteLine(password);
                Thread.Sleep(60);

                // The temporary file is removed only when it was generated here. A user-supplied
                // RDPFileName is never deleted.
                if (String.IsNullOrEmpty(connection.RDPFileName) && !String.IsNullOrEmpty(rdpFileName))
                {
                    File.Delete(rdpFileName);
                }

                return new ConnectionResult(ConnectionType.RemoteDesktop, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowErrorMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// When connection.Data is non-empty, the embedded bytes are decoded as UTF-8. Otherwise
        /// the .rdp text is generated from the connection settings and the open mode. Either way
        /// the file is written as UTF-16 (Encoding.Unicode).
        /// </summary>
        private static String CreateTempConnection(Connection connection, String name, OpenConnectionMode openConnectionMode)
        {
            var value = !String.IsNullOrEmpty(connection.Data)
                ? Encoding.UTF8.GetString(connection.EmbeddedData)
                : ImportExportService.WriteToRDP(connection, openConnectionMode);

            return CreateTempConnectionConfigurationFile(value, name, ".rdp", Encoding.Unicode);
        }

        /// <summary>
        /// If the client prompt is cancelled, appName and rdpFileName come back null and the method
        /// returns null. Otherwise rdpFileName is empty unless a file was resolved or created.
        /// </summary>
        private static Process CreateProcess(Connection connection, out String appName, out String rdpFileName, OpenConnectionMode openConnectionMode)
        {
            rdpFileName = String.Empty;
            RDPClientOptions rdpClientOptions = OptionManager.Options.DefaultRDPClientOptions;

            var arguments = new StringBuilder();

            // A missing default or AlwaysAsk shows a chooser with FreeRDP preselected. The user's
            // choice replaces rdpClientOptions for this launch only.
            if (rdpClientOptions == null || rdpClientOptions.AlwaysAsk)
            {

                var prompt = new Client.Windows.Select.SelectExternalClientWindow<RDPType>(RDPType.FreeRDP, ImageResources.RibbonRDPLarge,
                    new[] { RDPType.WComWinFormsActiveX, RDPType.MSTSCActiveX });

                if (prompt.Run() == (int)Gtk.ResponseType.Cancel)
                {
                    prompt.Dispose();
                    appName = null;
                    rdpFileName = null;
                    return null;
                }

                rdpClientOptions = prompt.RDPClientOptions;
                prompt.Dispose();
            }

            // UseShellExecute must be false for the standard streams to be redirected. Connect
            // writes the password to the redirected input.
            var info = new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };

            if (!rdpClientOptions.IsCustom)
            {
                // FreeRDP
                appName = "xfreerdp";
                // Spaces are removed from the name used for the temporary file, so "My Server"
                // becomes MyServer.
                rdpFileName = String.IsNullOrEmpty(connection.RDPFileName) ? CreateTempConnection(connection, connection.Name.Replace(" ", String.Empty), openConnectionMode) : FileUtils.GetFullPath(connection.RDPFileName);

                if (rdpClientOptions.RDPType == RDPType.FreeRDP)
                {
                    info.FileName = appName;

                    arguments.Append($" \"{rdpFileName}\"");
                    arguments.Append(" /from-stdin");
                    arguments.Append(" /relax-order-checks");
                    arguments.Append(" +glyph-cache");
                    // Disable TLS security check only if necessary 
                    // (/tls-secLevel:0 will prevent the connection if the TS requires NLA or enhanced RDP security
                    arguments.Append(!connection.RDP.TlsSecurity ? " /tls-seclevel:0" : string.Empty);
                    // A per-connection timeout of 0 means use the global
                    // RDPTcpAcknowledgementTimeout option. Any other value is passed as is.
                    arguments.Append(" /timeout:" + (connection.RDP.TcpAcknowledgementTimeout == 0 ? OptionManager.Options.RDPTcpAcknowledgementTimeout.ToString() : connection.RDP.TcpAcknowledgementTimeout.ToString()));

                    if (connection.ScreenSize == ScreenSize.FullScreen)
                    {
                        // A result of -1 adds no monitor arguments, which leaves the choice of
                        // screen to the client.
                        var screenNum = ScreenHelperService.GetDestinationScreenNumber(connection.DisplayMonitor);

                        if (screenNum != -1)
                        {
                            arguments.Append($" /monitors:{screenNum} /multimon");
                        }
                    }
                    else if (connection.DisplayMonitor != DisplayMonitor.Automatic)
                    {
                        // Window position is set only when the session is not full screen and a
                        // specific monitor was chosen.
                        IScreen screen = ScreenHelperService.GetDestinationScreen(connection.DisplayMonitor);

                        double x = screen.Bounds.Left;
                        double y = screen.Bounds.Top;

                        double maxRight = screen.Bounds.Right;
                        double maxBottom = screen.Bounds.Bottom;

                        // Centering offsets by half the spare space. On a screen with Left 0 and
                        // Right 1920, a width of 1280 gives x = 0 + (1920 - 0 - 1280) / 2 = 320.
                        // If the width exceeds the screen, the offset is negative.
                        if (connection.RDP.Centered)
                        {
                            if (connection.RdpScreenWidth > 0)
                            {
                                var width = maxRight - x - connection.RdpScreenWidth;
                                x += width / 2;
                            }

                            if (connection.RdpScreenHeight > 0)
                            {
                                var height = maxBottom - y - connection.RdpScreenHeight;
                                y += height / 2;
                            }
                        }

                        // Like vnc, this param doesn't guarantee a specific position,
                        // it doesn't include window manager locations
                        arguments.Append($" /window-position:{Math.Round(x)}x{Math.Round(y)}");
                    }

                    info.Arguments = arguments.ToString();
                }
            }
            else
            {
                // Custom arguments are used verbatim. The .rdp file is resolved or created only if
                // the $RDP_FILE$ placeholder appears, and then connection variables are
                // substituted.
                arguments.Append(rdpClientOptions.CustomArguments);
                if (arguments.ToString().Contains("$RDP_FILE$"))
                {
                    rdpFileName = String.IsNullOrEmpty(connection.RDPFileName) ? CreateTempConnection(connection, connection.Name.Replace(" ", String.Empty), openConnectionMode) : FileUtils.GetFullPath(connection.RDPFileName);
                    arguments = arguments.Replace("$RDP_FILE$", rdpFileName);
                }

                appName = info.FileName = rdpClientOptions.CustomClient;
                info.Arguments = VariableManager.ReplaceVariables(arguments.ToString(), connection);
            }

            var process = new Process { StartInfo = info, EnableRaisingEvents = true };

            // Raising events is on, so any exit of the client, including the user closing it,
            // closes the connection in the application.
            process.Exited += (sender, e) =>
            {
                ThreadManager.Invoke(() =>
                {
                    ActionManager.CloseConnection(connection);
                }, false);
            };

            return process;
        }

        /// <summary>
        /// Events are turned off before the kill so that the Exited handler does not also close the
        /// connection. A file is deleted only if it was generated here.
        /// </summary>
        private static void AbortStartedProcess(Process process, Connection connection, String rdpFileName)
        {
            process.EnableRaisingEvents = false;
            if (!process.HasExited)
            {
                process.Kill();
            }

            process.Dispose();

            if (String.IsNullOrEmpty(connection.RDPFileName) && !String.IsNullOrEmpty(rdpFileName))
            {
                File.Delete(rdpFileName);
            }
        }

        /// <summary>
        /// The check uses TerminalHelper.CommandExist on the bare executable name.
        /// </summary>
        private Boolean CheckForApp(String clientName)
        {
            var executableName = Path.GetFileName(clientName);

            if (TerminalHelper.CommandExist(executableName))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
