/*
 * Starts a Telnet session by running expect with a generated script, then brings the system
 * Terminal forward. PrepareProcessStartInfo builds the script: spawn telnet, optional prompt
 * answering, then interact. Each user value goes through EscapeTcl, and the finished script is
 * placed in an environment variable that expect evaluates. Connect starts that process, activates
 * a running Terminal if one exists, and returns a Telnet result. It returns null when the
 * connection is null or expect cannot be started.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Managers;
    using System.Text;
    using Daldevel.Utils;
    using AppKit;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using Daldevel.RemoteDesktopManager.Properties;

    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), (int)PuttyConnectionType.Telnet, false)]
    public class TelnetConnector : BaseConnector
    {
        public static ProcessStartInfo PrepareProcessStartInfo(Connection connection)
        {
            if (connection == null) return null;

            StringBuilder script = new StringBuilder();
            script.Append("#\n");
            script.Append("# Expect script to connect to telnet host.\n");
            script.Append("#\n");
            // Example: login "bob", host "srv" and port 23 give spawn telnet  -l bob srv 23 (two
            // spaces after telnet). Port 0 leaves the port out, so telnet uses its default.
            script.AppendFormat("spawn telnet {0}{1} {2}\n",
                !string.IsNullOrWhiteSpace(connection.Putty.LoginName) ? " -l " + EscapeTcl(connection.Putty.LoginName) + " " : string.Empty,
                EscapeTcl(connection.Putty.Host),
                connection.Putty.Port == 0 ? string.Empty : connection.Putty.Port.ToString());

            // With no login name and no password, the script only spawns telnet and then hands it
            // over to interact, with no expect step.
            if (!string.IsNullOrWhiteSpace(connection.Putty.LoginName) || !string.IsNullOrWhiteSpace(connection.Putty.Password))
            {
                script.Append("set timeout 5\n");
                script.Append("expect {\n");
                // If no further expected prompt appears within 5 seconds, the script stops waiting
                // and goes on to interact.
                script.Append("timeout { }\n");
                if (!string.IsNullOrWhiteSpace(connection.Putty.Password))
                {
                    // Matches a prompt made of PasswordIdString followed by ": " and sends the
                    // password with a newline. The doubled braces in the format yield one literal
                    // brace. exp_continue keeps the same expect block waiting, so both prompts can
                    // be answered before the timeout ends it.
                    script.AppendFormat("\"{0}: \"\n", EscapeTcl(connection.Putty.PasswordIdString));
                    script.AppendFormat("{{ send \"{0}\\n\"\n", EscapeTcl(connection.Putty.Password));
                    script.Append("exp_continue }\n");
                }
                if (!string.IsNullOrWhiteSpace(connection.Putty.LoginName))
                {
                    // Each pattern is its own branch; expect needs no separator between them.
                    script.AppendFormat("\"{0}: \"\n",
                        EscapeTcl(connection.Putty.LoginIdString));
                    // The login prompt is matched the same way, from LoginIdString, and answered
                    // with the login name.
                    script.AppendFormat("{{ send \"{0}\\n\"\n", EscapeTcl(connection.Putty.LoginName));
                    script.Append("exp_continue }\n");
                }
                script.Append("}\n");
            }

            script.Append("interact\n");
            script.Append("exit");

            // The whole script is handed to expect through the environment and run with -c.
            ProcessStartInfo startInfo = new ProcessStartInfo("expect", "-c \"eval $env(TELNET_EXPECT_SCRIPT)\"");
            // EnvironmentVariables only take effect on the started process when UseShellExecute is
            // false.
            startInfo.UseShellExecute = false;
            startInfo.EnvironmentVariables["TELNET_EXPECT_SCRIPT"] = script.ToString();
            return startInfo;
        }

        /// <summary>
        /// Escapes a value for a Tcl double-quoted string. Newline, carriage return and tab become
        /// \n, \r and \t, and each Tcl special character and space gets a backslash, so a b$c
        /// becomes a\ b\$c. Null becomes the empty string.
        /// </summary>
        private static string EscapeTcl(string value)
        {
            if (string.IsNullOrEmpty(value)) return value ?? string.Empty;

            StringBuilder escaped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\n': escaped.Append("\\n"); break;
                    case '\r': escaped.Append("\\r"); break;
                    case '\t': escaped.Append("\\t"); break;
                    case '\\':
                    case '"':
                    case '[':
                    case ']':
                    case '$':
                    case '{':
                    case '}':
                    case ';':
                    case ' ':
                        escaped.Append('\\').Append(c);
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }

            return escaped.ToString();
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            ProcessStartInfo processStartInfo = PrepareProcessStartInfo(connection);
            if (processStartInfo == null) return null;

            try
            {
                Process process = Process.Start(processStartInfo);

                // Looks up running Terminal instances by bundle id and activates the first one
                // with all its windows. If Terminal is not running, nothing is activated and a
                // result is still returned.
                NSRunningApplication[] apps = NSRunningApplication.GetRunningApplications("com.apple.Terminal");

                if (!apps.IsNullOrEmpty())
                {
                    bool result = apps[0].Activate(NSApplicationActivationOptions.ActivateAllWindows);
                }

                // The session runs outside the app, in the system's Terminal; the result carries the Telnet type.
                return new ConnectionResult(ConnectionType.Telnet, connection, openConnectionMode, null);
            }

            catch (Win32Exception ex)
            {
                // A Win32Exception here means Process.Start could not run the command. The
                // message, built from the connection's command line and the exception text, is
                // logged and shown, and null is returned.
                string message = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, connection.CommandLine, ex.Message);
                LogManager.LogInfo(message);
                Kernel.UIService.ShowErrorMessage(message);

                return null;
            }
        }
    }
}
