/*
 * Opens RDP connections by launching an external client process. Connect asks CreateProcess for a
 * configured but unstarted Process; CreateProcess picks the client (asking the user when no
 * default is set), resolves or generates an .rdp file, and builds either xfreerdp arguments or the
 * user's custom command line. Connect then starts the process, settles the password, writes it to
 * standard input, deletes any generated temporary .rdp file and returns a ConnectionResult holding
 * the process. Cancelled prompts go through AbortLaunch, and the process's Exited event closes the
 * connection through ActionManager.
 */
namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;

    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

    using Client;
    using Client.Windows;
    using Client.Windows.Select;

    using global::Services.Helpers;

    [ConnectorForConnectionTypeDescriptor(typeof(RDPConnectionTypeDescriptor), false)]
    public class RemoteDesktopConnector : BaseCoreConnector
    {
        public RemoteDesktopConnector(ConnectionEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Applies the base mode handling first, then the RDP-specific settings. Admin
        /// authentication turns Console on, Fullscreen sets full-screen size, and the
        /// no-console-no-admin mode turns Console off; other modes change nothing here. A null
        /// connection is ignored.
        /// </summary>
        public override void ApplyOpenConnectionMode(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null)
            {
                return;
            }

            base.ApplyOpenConnectionMode(connection, openConnectionMode);

            switch (openConnectionMode)
            {
                case OpenConnectionMode.AuthenticationAdmin: connection.Console = true; break;
                case OpenConnectionMode.Fullscreen: connection.ScreenSize = ScreenSize.FullScreen; break;
                case OpenConnectionMode.ConnectNoConsoleNoAdmin: connection.Console = false; break;
            }
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var appName = ""; var rdpFileName = "";

            // CreateProcess returns null when the user cancels client selection, and the connect
            // then ends with null.
            var rdpProcess = this.CreateProcess(connection, out appName, out rdpFileName, openConnectionMode);

            if (rdpProcess == null)
            {
                return null;
            }
            // The executable's file name must resolve as a command on this system; otherwise no
            // process is started.
            if (!this.CheckForApp(rdpProcess.StartInfo.FileName))
            {
                return null;
            }

            try
            {
                rdpProcess.Start();
                // Starts asynchronous reading of the redirected standard output so that output
                // pipe is consumed while the client runs.
                rdpProcess.BeginOutputReadLine();

                Thread.Sleep(60);

                // Defaults to the stored password, which the branches below may replace with a
                // prompted one.
                var password = connection.RDP.Password;

                // With auto-fill disabled, the user always types the password in a dialog. Cancel
                // kills the process and removes a generated temporary file.
                if (Managers.OptionManager.Options.RDPDisableExternalSessionPasswordAutoFill)
                {
                    using (var pwdDlg = new ExternalCredentialsPomptWindow(connection.RDP.UserName))
                    {
                        if (pwdDlg.Run() == (int)Gtk.ResponseType.Cancel)
                        {
                            this.AbortLaunch(rdpProcess, rdpFileName, connection);
                            return null;
                        }

                        password = pwdDlg.Password;
                    }
                }
                else
                {
                    // When the entry uses an external .rdp file or embedded data, the password is
                    // asked for instead. An empty answer aborts the same way as a cancel.
                    if (!string.IsNullOrEmpty(connection.RDPFileName) || !string.IsNullOrEmpty(connection.Data))
                    {
                        password = Kernel.UIService.ShowLoginPassword(StaticResources.RemoteDesktop,
                            ImageResources.GetSvgLargeImage(SvgNames.RDP));

                        if (string.IsNullOrEmpty(password))
                        {
                            this.AbortLaunch(rdpProcess, rdpFileName, connection);
                            return null;
                        }
                    }
                }

                // Sent as one line on standard input, where xfreerdp reads it because of the
                // /from-stdin argument. Custom clients receive the same line.
                rdpProcess.StandardInput.WriteLine(password);

                Thread.Sleep(60);

                // Only a file generated here is deleted, and a user-supplied RDPFileName is left
                // in place. Deletion happens after the process has started and the pause has
                // elapsed.
                if (string.IsNullOrEmpty(connection.RDPFileName) && !string.IsNullOrEmpty(rdpFileName))
                {
                    File.Delete(rdpFileName);
                }

                return new ConnectionResult(ConnectionType.RDPConfigured, connection, openConnectionMode, rdpProcess, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception ex)
            {
                // Any failure while starting the process or handling the password is logged and
                // shown to the user, and the connect returns null.
                LogManager.LogError(ex);
                UIManager.ShowErrorMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds the .rdp text and writes it through the base helper to a temporary file encoded
        /// with UnicodeEncoding (UTF-16). With no Data, the text is generated from the connection's
        /// settings for the given mode. Otherwise the embedded bytes are decoded as UTF-8 and used
        /// unchanged. Returns the file path.
        /// </summary>
        private string CreateTempConnection(Connection connection, string name, OpenConnectionMode openConnectionMode)
        {
            var rdpOpenOptions = string.IsNullOrEmpty(connection.Data) ? ImportExportService.WriteToRDP(connection, openConnectionMode) : Encoding.UTF8.GetString(connection.EmbeddedData);

            return CreateTempConnectionConfigurationFile(rdpOpenOptions, name, ".rdp", new UnicodeEncoding());
        }

        /// <summary>
        /// Returns an unstarted Process with standard input and output redirected, and with shell
        /// execution off as redirection requires. When the user cancels the selection window, both
        /// out values are null and the method returns null.
        /// </summary>
        private Process CreateProcess(Connection connection, out string appName, out string rdpFileName, OpenConnectionMode openConnectionMode)
        {
            rdpFileName = string.Empty;
            var client = OptionManager.Options.DefaultRDPClientOptions;
            var sb = new StringBuilder();

            // No default client, or a default set to always ask, opens a selection window offering
            // FreeRDP and FreeRDPXDisp. The window is disposed on both the cancel and the accept
            // path.
            if (client == null || client.AlwaysAsk)
            {
                var selectAppWindow = new SelectExternalClientWindow<RDPType>(RDPType.None, ImageResources.GetSvgLargeImage(SvgNames.RDP), new[] { RDPType.FreeRDP, RDPType.FreeRDPXDisp }, true);
                if (selectAppWindow.Run() == (int)Gtk.ResponseType.Cancel)
                {
                    selectAppWindow.Dispose();
                    appName = null;
                    rdpFileName = null;
                    return null;
                }
                client = selectAppWindow.RDPClientOptions;
                selectAppWindow.Dispose();
            }

            var process = new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            if (!client.IsCustom)
            {
                appName = "xfreerdp";
                // An entry's own .rdp path is made absolute. Otherwise a temporary file is
                // generated, named after the entry with spaces removed; for example, "Office PC"
                // becomes OfficePC.
                rdpFileName = string.IsNullOrEmpty(connection.RDPFileName) ? CreateTempConnection(connection, connection.Name.Replace(" ", string.Empty), openConnectionMode) : FileUtils.GetFullPath(connection.RDPFileName);

                // For more info on freerdp parameters: http://wiki.freerdp.com/wiki/Cli#Use_.2Ffrom-stdin_to_get_the_password
                if (client.RDPType == RDPType.None)
                {
                    // Only RDPType None fills in the xfreerdp executable and the argument list
                    // built below.
                    process.FileName = appName;

                    // The file path is quoted so a path with spaces stays one argument.
                    // /tls-seclevel:0 is added only when TLS security is off for the entry.
                    sb.Append($" \"{rdpFileName}\"");
                    sb.Append(" /from-stdin");
                    sb.Append(" /relax-order-checks");
                    sb.Append(" +glyph-cache");
                    sb.Append(!connection.RDP.TlsSecurity ? " /tls-seclevel:0" : string.Empty);
                    // An entry timeout of 0 means the global option is used; for example, entry 0
                    // with option 5000 gives /timeout:5000.
                    sb.Append(" /timeout:" + (connection.RDP.TcpAcknowledgementTimeout == 0 ? OptionManager.Options.RDPTcpAcknowledgementTimeout : connection.RDP.TcpAcknowledgementTimeout));

                    // Full screen targets the chosen monitor with /monitors and /multimon. Those
                    // arguments are left out when the screen number lookup returns -1.
                    if (connection.ScreenSize == ScreenSize.FullScreen)
                    {
                        var destinationScreenNumber = Kernel.ScreenHelperService.GetDestinationScreenNumber(connection.DisplayMonitor);

                        if (destinationScreenNumber != -1)
                        {
                            sb.Append($" /monitors:{destinationScreenNumber} /multimon");
                        }
                    }
                    else if (connection.DisplayMonitor != DisplayMonitor.All)
                    {
                        // For a windowed session on a specific monitor, the window is placed at
                        // that screen's top-left corner. It is centered instead when Centered is
                        // set and a width or height is given.
                        var screen = Kernel.ScreenHelperService.GetDestinationScreen(connection.DisplayMonitor);

                        double screenLeft = screen.Bounds.Left;
                        double screenTop = screen.Bounds.Top;

                        double screenRight = screen.Bounds.Right;
                        double screenBottom = screen.Bounds.Bottom;

                        if (connection.RDP.Centered)
                        {
                            if (connection.RdpScreenWidth > 0)
                            {
                                // Example: bounds 0 to 1920 with width 1280 give left = 0 + (1920
                                // - 0 - 1280) / 2 = 320. A session wider than the screen gives a
                                // negative offset.
                                screenLeft += (screenRight - screenLeft - connection.RdpScreenWidth) / 2;
                            }
                            if (connection.RdpScreenHeight > 0)
                            {
                                screenTop += (screenBottom - screenTop - connection.RdpScreenHeight) / 2;
                            }
                        }

                        // Coordinates are rounded; a 1280x720 session centered on a 1920x1080
                        // screen at the origin gives /window-position:320x180.
                        sb.Append($" /window-position:{Math.Round(screenLeft)}x{Math.Round(screenTop)}");
                    }

                    process.Arguments = sb.ToString();
                }
            }
            else
            {
                // A custom client uses the user's argument template. The .rdp file is resolved or
                // generated only when the template contains $RDP_FILE$, and rdpFileName stays
                // empty otherwise.
                sb.Append(client.CustomArguments);
                if (sb.ToString().Contains("$RDP_FILE$")) // Check if the RDP file name is required in the command argument
                {
                    rdpFileName = string.IsNullOrEmpty(connection.RDPFileName) ? CreateTempConnection(connection, connection.Name.Replace(" ", string.Empty), openConnectionMode) : FileUtils.GetFullPath(connection.RDPFileName);
                    sb = sb.Replace("$RDP_FILE$", rdpFileName);
                }

                appName = process.FileName = client.CustomClient;
                // After $RDP_FILE$ has been substituted, VariableManager expands the remaining
                // variables in the template against the connection.
                process.Arguments = VariableManager.ReplaceVariables(this.Engine, sb.ToString(), connection, 0, true);
            }

            var rdpProcess = new Process
            {
                StartInfo = process,
                EnableRaisingEvents = true
            };

            // EnableRaisingEvents makes Exited fire when the client quits, and the handler closes
            // the connection through ThreadManager.Invoke.
            rdpProcess.Exited += new EventHandler((sender, e) =>
            {
                ThreadManager.Invoke(() =>
                {
                    ActionManager.CloseConnection(connection);
                });
            });

            return rdpProcess;
        }

        /// <summary>
        /// Stops a started client and removes a generated temporary file.
        /// </summary>
        private void AbortLaunch(Process rdpProcess, string rdpFileName, Connection connection)
        {
            // Event raising is switched off before the kill, so Exited is not raised and the
            // connection is not closed for a launch that never opened.
            rdpProcess.EnableRaisingEvents = false;
            if (!rdpProcess.HasExited)
            {
                rdpProcess.Kill();
            }

            // Same rule as in Connect: only a generated temporary file is removed.
            if (string.IsNullOrEmpty(connection.RDPFileName) && !string.IsNullOrEmpty(rdpFileName))
            {
                File.Delete(rdpFileName);
            }
        }

        /// <summary>
        /// Only the file name part is checked, so a full path to a custom client is looked up by
        /// its bare name.
        /// </summary>
        private bool CheckForApp(string clientName)
        {
            if (!TerminalHelper.CommandExist(Path.GetFileName(clientName)))
            {
                return false;
            }

            return true;
        }
    }
}
