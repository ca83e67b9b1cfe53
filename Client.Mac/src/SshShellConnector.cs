/*
 * Opens an SSH session by running an AppleScript built from a manifest template together with an
 * iTerm application path. Connect first maps the entry onto its Putty settings and obtains a
 * credential. It then resolves a private key and builds the ssh command line. Finally it fills the
 * template with that command, the password, the expected password prompt and the application path.
 * Any AppleScript error is shown to the user, and every path of Connect returns null.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Daldevel.Cryptography;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.AccountManagement;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Foundation;
    using Rebex.Net;
    using System;
    using System.IO;
    using System.Text;
    using Utils;
    using AppKit;
    using Utils.OSX;

    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), (int)PuttyConnectionType.Ssh, false)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor), false)]
    public class SshShellConnector : BaseConnector
    {
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null) return null;

            // Stays empty unless an SSH shell entry supplies an expected password prompt; it
            // becomes the third format argument of the script.
            string passwordUnlockString = string.Empty;

            // An SSH shell entry (its settings in Terminal) is converted into the Putty settings so
            // the rest of the method reads one shape. Its expected password prompt is passed to the script.
            if (connection.ConnectionType == ConnectionType.SSHShell)
            {
                if(!string.IsNullOrEmpty(connection.Terminal.ExpectedPasswordPrompt))
                {
                    passwordUnlockString = connection.Terminal.ExpectedPasswordPrompt; ;
                }
                // Overwrites connection.Putty with settings converted from connection.Terminal, so
                // the object passed in is changed.
                connection.Putty = DaldevelTerminalManager.ToPuttyConnection(connection.Terminal);
            }

            // A null credential ends the attempt with nothing launched.
            var credential = RebexHelper.GetCredential(connection.Putty.LoginName, connection.Putty.Password, connection.Putty.AlwaysAskForPassword);
            if (credential == null) return null;

            int port = connection.Putty.Port;
            // A port below 1 falls back to the SSH default: a stored 0 or -1 gives 22, while 2222
            // is kept.
            if (port < 1) port = 22;

            // A resolved key sets the key file name and can override the login name. Inline key
            // data then replaces that file name with a temp file.
            DataPrivateKey privateKey = PrivateKeyManager.ResolvePrivateKey(connection);
            if (!(privateKey is null))
            {
                connection.Putty.PrivateKeyFileName = privateKey.PrivateKeyFileName;
                if (!string.IsNullOrEmpty(privateKey.PrivateKeyOverrideUsername))
                {
                    credential.LoginName = privateKey.PrivateKeyOverrideUsername;
                }
                if(privateKey.PrivateKeyType == PrivateKeyType.PrivateKeyData)
                {
                    if (!string.IsNullOrEmpty(privateKey.PrivateKeyData))
                    {
                        // Inline key data is written to a temp file so ssh can read it with -i. The
                        // file GetTempFileName creates is the owner's alone from the start.
                        string tempFile = Path.GetTempFileName();
                        using (StreamWriter writer = new StreamWriter(tempFile))
                        {
                            writer.Write(privateKey.PrivateKeyData);
                            writer.Close();
                        }
                        if (File.Exists(tempFile))
                        {
                            NSFileAttributes attributes = NSFileManager.DefaultManager.GetAttributes(tempFile);
                            // Parses "600" as octal, which is 384, so the key file is readable and
                            // writable only by its owner, as ssh expects for identity files.
                            attributes.PosixPermissions = Convert.ToInt16("600", 8);
                            var result = NSFileManager.DefaultManager.SetAttributes(attributes, tempFile);

                            connection.Putty.PrivateKeyFileName = tempFile;
                        }
                    }
                }
            }

            StringBuilder sshArguments = new StringBuilder();

            // The key path may contain variables, which are expanded before the path is added as
            // the -i option.
            if (!string.IsNullOrWhiteSpace(connection.Putty.PrivateKeyFileName))
            {
                string privateKeyFileName = VariableManager.ExpandVariables(connection.Putty.PrivateKeyFileName);
                sshArguments.Append($" -i {privateKeyFileName.Escape()}");
            }

            if(connection.Putty.SshAgentForwardingMac)
            {
                sshArguments.Append(" -o ForwardAgent=yes");
            }

            if (!string.IsNullOrWhiteSpace(connection.Putty.SshArgumentsMac))
            {
                sshArguments.Append($" {connection.Putty.SshArgumentsMac.Escape()}");
            }

            // Example: login "bob", host "srv" and port 22 give ssh with bob@srv passed through
            // Escape, then -p 22, then the collected options. An empty login name leaves just the
            // host.
            string sshInstruction = $"ssh {((string.IsNullOrWhiteSpace(credential.LoginName) ? "" : credential.LoginName + "@") + connection.Putty.Host).Escape()} -p {port} {sshArguments}";

            string appName;
            string options;

            // Both branches load the same script template; they differ only in the application
            // name they look up and its fallback.
            if (OptionManager.Options.TerminalApplication == TerminalApplication.ITerm)
            {
                appName = NSWorkspace.SharedWorkspace.FullPathForApplication("iTerm");
                if (string.IsNullOrEmpty(appName))
                {
                    appName = "iTerm";
                }

                options = ManifestManager.GetText("RemoteDesktopManager.OSX.Connector.ItermConnect.txt");

            } 
            else
            {
                appName = NSWorkspace.SharedWorkspace.FullPathForApplication("iTerm2");
                if (string.IsNullOrEmpty(appName))
                {
                    // If iTerm2 is not found by name, a fixed path is used, chosen by whether the
                    // system is Catalina or later.
                    appName = Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSCatalina
                        ? "/System/Volumes/Data/Applications/iTerm2.app"
                        : "/Users/Shared/iTerm2.app";
                }

                options = ManifestManager.GetText("RemoteDesktopManager.OSX.Connector.ItermConnect.txt");

            }

            // The template's placeholders take, in order, the ssh command, the escaped password
            // (empty when null), the expected password prompt and the application path.
            NSAppleEventDescriptor scriptResult = new NSAppleScript(string.Format(options, sshInstruction, 
                StringUtils.NullToEmpty(credential.Password).Escape(), passwordUnlockString, appName)).ExecuteAndReturnError(out NSDictionary errorResult);
            // errorResult is set only when the script fails, and its message is then shown under
            // the Failed title.
            if (errorResult != null)
            {
                var err = new AppleScriptError(errorResult);
                Kernel.UIService.ShowErrorMessage(MsgResources.Failed, err.Message);
            }


            return null;
        }
    }
}
