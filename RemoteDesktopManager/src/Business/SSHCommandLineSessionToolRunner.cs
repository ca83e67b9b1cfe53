/*
 * Runs an SSH command session tool against a target connection. A shell or terminal target itself
 * receives the tool's command; it is then either opened or sent the command as typed keys in its
 * view. Any other target gets a new dynamic SSH connection, built from the target's host and
 * credentials and connected in SSH command mode. PrepareCustomParameters fills numbered
 * placeholders in the command line with resolved values for Execute to use.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SSHCommandLineSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection terminalConnection, Managers.ConnectionEngine engine = null)
        {
            base.Execute(sessionToolConnection, terminalConnection, engine);

            if (terminalConnection == null || sessionToolConnection == null)
                return null;

            Connection newConnection;
            if (terminalConnection.ConnectionType == ConnectionType.SSHShell || terminalConnection.ConnectionType == ConnectionType.Terminal)
            {
                // The target connection object itself is changed, so its silent mode, command line
                // and Cmd now come from the tool.
                newConnection = terminalConnection;
                newConnection.Terminal.SilentMode = sessionToolConnection.Terminal.SilentMode;
                newConnection.CommandLine = sessionToolConnection.CommandLine;
                newConnection.Cmd = sessionToolConnection.Cmd;

                // DisableAutomaticallyOpenTargetConnection overrides the tool's setting and forces
                // the typed-command path.
                if (sessionToolConnection.Tools.AutomaticallyOpenTargetConnection && !DisableAutomaticallyOpenTargetConnection)
                {
                    ConnectionManager.OpenConnection(newConnection);
                }
                else
                {
                    // The trimmed command becomes one macro with {ENTER} for each CRLF plus a
                    // final {ENTER}, so "ls\r\npwd" becomes "ls{ENTER}pwd{ENTER}". An empty
                    // command sends an empty macro list.
                    var commands = new List<TerminalMacro>();
                    string cmd = newConnection.CommandLine;
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        cmd = cmd.Trim();
                        commands.Add(new TerminalMacro(cmd.Replace("\r\n", "{ENTER}") + "{ENTER}", string.Empty, 0));
                    }

                    var view = Kernel.EmbeddedViewService.GetEmbeddedView(newConnection);
                    Kernel.SendKeyService.SendToTerminal(commands.ToArray(), 0, newConnection, newConnection.AllowPasswordVariable, view);
                }
            }
            else
            {
                // Any other target type gets a fresh SSH connection named "<tool> - <target>". Its
                // host and credentials come from the target through the connection type service.
                newConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.Ssh, false);
                newConnection.Tools.ConnectionType = SessionToolConnectionType.SSHCommand;
                newConnection.Name = sessionToolConnection.Name + " - " + terminalConnection.Name;
                newConnection.Image = sessionToolConnection.Image;
                newConnection.ImageName = sessionToolConnection.ImageName;
                newConnection.Terminal.Host = Kernel.ConnectionTypeService.GetHost(terminalConnection);

                // Only tunnel and SFTP targets copy their port and the tool's private key
                // settings. Other targets keep the new connection's defaults for these.
                if (terminalConnection.ConnectionType == ConnectionType.SSHTunnel || terminalConnection.ConnectionType == ConnectionType.SFTP)
                {
                    newConnection.Terminal.HostPort = Kernel.ConnectionTypeService.GetHostPort(terminalConnection);
                    newConnection.PrivateKeyConnectionID = sessionToolConnection.PrivateKeyConnectionID;
                    newConnection.Terminal.PrivateKeyData = sessionToolConnection.Terminal.PrivateKeyData;
                    newConnection.Terminal.PrivateKeyFileName = sessionToolConnection.Terminal.PrivateKeyFileName;
                    newConnection.Terminal.PrivateKeyType = sessionToolConnection.Terminal.PrivateKeyType;
                    newConnection.Terminal.PrivateKeyPassPhrase = sessionToolConnection.Terminal.PrivateKeyPassPhrase;
                    // The passphrase prompt is kept only when no passphrase is stored.
                    newConnection.Terminal.PrivateKeyPromptForPassPhrase = sessionToolConnection.Terminal.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(sessionToolConnection.Terminal.PrivateKeyPassPhrase);
                }


                newConnection.Terminal.Username = Kernel.ConnectionTypeService.GetHostUserName(terminalConnection);
                newConnection.Terminal.Password = Kernel.ConnectionTypeService.GetHostPassword(terminalConnection);
                newConnection.Terminal.SilentMode = sessionToolConnection.Terminal.SilentMode;
                newConnection.CommandLine = sessionToolConnection.CommandLine;


                Kernel.ConnectorFactory.ConnectorForConnectionTypeDescriptor(new NativeSshShellConnectionTypeDescriptor(), true).Connect(newConnection, OpenConnectionMode.SSHCommand);
            }

            return null;
        }

        /// <summary>
        /// Fills the command line with the custom parameter values. Returns false when the prompt
        /// is cancelled or the built command is empty, which also happens after a formatting error
        /// is shown.
        /// </summary>
        public override bool PrepareCustomParameters(Connection connection, Managers.ConnectionEngine engine = null)
        {
            string commandLine = connection.CommandLine;

            CustomParameters customParameters = connection?.Cmd.CustomParameters;
            if (customParameters == null || !customParameters.Any())
                return true;

            string[] valuesToResolve = customParameters.ParametersValues;
            if (connection.Cmd.PromptForParametersOnOpen)
            {
                var (result, values) = Kernel.UIService.ShowPromptCmdParameter(customParameters);
                if (result == System.Windows.Forms.DialogResult.Cancel)
                    { return false; }

                valuesToResolve = values;
            }

            for (int i = 0; i < valuesToResolve.Length; i++)
                valuesToResolve[i] = ActionManager.ResolveSensitive(valuesToResolve[i]);

            try
            {
                // Slot 0 is an empty string matched by the prefixed {0}, so the values land at
                // {1}, {2} and so on. For example, "ping {1}" with ["host"] formats "{0}ping {1}"
                // with ["", "host"] into "ping host". A placeholder beyond the value count, or a
                // stray brace, throws FormatException.
                object[] formatArguments = new object[valuesToResolve.Length + 1];
                formatArguments[0] = string.Empty;
                Array.Copy(valuesToResolve, 0, formatArguments, 1, valuesToResolve.Length);
                commandLine = String.Format("{0}" + commandLine, formatArguments);
            }
            catch (Exception e)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToCreateCommandLine + Environment.NewLine + e.Message, false);
                commandLine = String.Empty;
            }

            connection.CommandLine = commandLine;

            return !string.IsNullOrEmpty(commandLine);
        }
    }
}
