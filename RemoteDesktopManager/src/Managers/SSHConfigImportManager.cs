/*
 * Builds SSH shell connections from the .ssh/config file in the user's profile folder.
 * ImportFromSSHConfig parses the file, skips Host entries that are patterns, resolves each
 * remaining host's settings through the parser and hands them to AddSettingsToConnection, which
 * copies the recognized keys onto the connection's terminal settings. A parse failure is reported
 * to the user and yields an empty array, so callers never receive null.
 */
using SshConfigParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SSHConfigImportManager
    {
        /// <summary>
        /// Resolved once per process from the user profile folder, but the file itself is parsed
        /// again on every import.
        /// </summary>
        private static readonly string FILE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ssh/config");

        private const string NO = "no";
        private const string YES = "yes";

        public static Business.Connection[] ImportFromSSHConfig()
        {
            SshConfig config;
            try
            {
                config = SshConfig.ParseFile(FILE_PATH);
            }
            catch (Exception ex)
            {
                // Any exception from parsing, such as a missing or malformed file, is reported
                // through UIManager and ends the import with no connections.
                UIManager.ShowErrorMessage(ex.Message);
                return Array.Empty<Business.Connection>();
            }

            List<Business.Connection> connections = new List<Business.Connection>();
            // Host values containing *, ! or ? are wildcard or negation patterns rather than
            // concrete hosts, so they are collected here and the loop below creates no connection
            // for them.
            List<ConfigNode> globalList = new List<ConfigNode>(config.AsEnumerable().Where(node => node.Value.Contains('*') || node.Value.Contains('!') || node.Value.Contains('?')));
            foreach (ConfigNode node in config.AsEnumerable())
            {
                if (!globalList.Contains(node))
                {
                    // New connections go into the group currently selected in the main form, or
                    // into no group when the root or no group is selected, and they open embedded
                    // with the embedded mode pinned.
                    Business.Connection connection = new Business.Connection
                    {
                        ConnectionType = ConnectionType.SSHShell,
                        Name = node.Value,
                        Group = ((IConnectionSource)UIManager.FrmMain).IsGroupSelected && !((IConnectionSource)UIManager.FrmMain).IsConnectionRootSelected ? ((IConnectionSource)UIManager.FrmMain).CurrentGroup : null,
                        OpenEmbedded = true,
                        PinEmbeddedMode = DefaultBoolean.True
                    };

                    string? hostRenamed = null;
                    // A Host value with spaces, such as "my server", is looked up as "my_server"
                    // and the original text is put back on the resolved entry's Host. The rename
                    // is written into the parsed node itself, while Name was already set from the
                    // text with spaces.
                    if (node.Value.Contains(' '))
                    {
                        hostRenamed = node.Value;
                        node.Value = node.Value.Replace(' ', '_');
                    }

                    // Compute returns the settings that apply to this host name, and these are
                    // then mapped onto the connection.
                    SshHost entry = config.Compute(node.Value);
                    if (hostRenamed != null)
                        entry.Host = hostRenamed;
                    AddSettingsToConnection(entry, connection);

                    connections.Add(connection);
                }

            }
            return connections.ToArray();
        }

        /// <summary>
        /// Copies each recognized key of the resolved host onto connection.Terminal, casting every
        /// value to string and ignoring unknown keys. Keys are handled in the order host.Keys
        /// yields them, which matters where two keys write the same setting or one reads another.
        /// </summary>
        private static void AddSettingsToConnection(SshHost host, Business.Connection connection)
        {
            foreach (var key in host.Keys)
            {
                switch (key)
                {
                    case "ForwardX11":
                        connection.Terminal.UseX11Forwarding = ((string)host[key]).Equals(YES, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "ForwardAgent":
                        connection.Terminal.AllowAgentForwarding = ((string)host[key]).Equals(YES, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "HostName":
                        connection.Terminal.Host = (string)host[key];
                        break;
                    // quiet gives 0, info gives 1 and verbose gives 2; any other level, such as
                    // DEBUG2 or ERROR, gives 3.
                    case "LogLevel":
                        if (((string)host[key]).Equals("quiet", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connection.Terminal.VerboseLevel = 0;
                        }
                        else if (((string)host[key]).Equals("info", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connection.Terminal.VerboseLevel = 1;
                        }
                        else if (((string)host[key]).Equals("verbose", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connection.Terminal.VerboseLevel = 2;
                        }
                        //there is a warn, but for now = debug
                        else
                            connection.Terminal.VerboseLevel = 3;
                        break;
                    case "NoHostAuthenticationForLocalhost":
                        //set to not ask when no password (request from user)
                        connection.Terminal.AlwaysAskForPassword = (!connection.Terminal.Host.Equals("localhost", StringComparison.InvariantCultureIgnoreCase) && !connection.Terminal.Host.Equals("127.0.0.1", StringComparison.InvariantCultureIgnoreCase)) || !((string)host[key]).Equals(YES, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "PasswordAuthentication":
                        connection.Terminal.AlwaysAskForPassword = string.Equals((string)host[key], YES, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "Port":
                        // Port 2222 gives 2222, while 0 or a non-number such as abc falls back to
                        // 22.
                        connection.Terminal.HostPort = int.TryParse((string)host[key], out int port) && port != 0 ? port : 22;
                        break;
                    case "ServerAliveInterval":
                        // A non-numeric interval leaves the existing keepalive interval untouched.
                        if (!int.TryParse((string)host[key], out int tcpKeepalive))
                            break;
                        connection.Terminal.TCPKeepaliveInterval = tcpKeepalive;
                        break;
                    case "StrictHostKeyChecking":
                        // Only no or off accept fingerprints automatically; yes, ask or any other
                        // value leaves this false.
                        connection.Terminal.AlwaysAcceptFingerprint = ((string)host[key]).Equals(NO, StringComparison.InvariantCultureIgnoreCase) || ((string)host[key]).Equals("off", StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "TCPKeepAlive":
                        connection.Terminal.EnableTCPKeepalives = string.Equals((string)host[key], YES, StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "User":
                        connection.Terminal.Username = (string)host[key];
                        break;
                }
            }
        }
    }
}
