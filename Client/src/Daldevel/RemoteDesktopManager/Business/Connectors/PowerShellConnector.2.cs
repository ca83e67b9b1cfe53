/*
 * Launches pwsh in an external terminal emulator for PowerShell connections. It can run a local
 * command or script, run a command in a remote session, or open an interactive remote console
 * session. DoRun checks the prerequisites and gets the pwsh switches from BuildArguments.
 * BuildCommand then builds the script text, and PrepareExecutionMode adds to those same switches
 * either the whole script (as -EncodedCommand or -Command) or a small bootstrap that reads the
 * script line by line from a named pipe. SetupPipes opens the server side of that pipe, and of a
 * second pipe carrying the SSH password, before the process starts, and writes once pwsh connects.
 * The pipe names and password that BuildCommand returns through out parameters must reach
 * SetupPipes unchanged, because both ends match only through those strings.
 */
using RemoteDesktopManager.BusinessLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Text;
using System.IO;
using System.IO.Pipes;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;
using Client.Windows;
using Client.Views.Preferences.SessionTypePreferences;
using RemoteDesktopManager.AddOn;
using Services.Helpers;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Registers this connector for two connection type descriptors: the plain PowerShell one and
    /// the PowerShell remote console one.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(PowerShellConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(PowerShellRemoteConsoleConnectionTypeDescriptor), false)]
    public class PowerShellConnector : BaseConnector
    {
        /// <summary>
        /// Every connect request goes through DoRun. It returns null when a prerequisite is missing
        /// or launching fails, and otherwise returns a result that wraps the started process.
        /// </summary>
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return DoRun(connection, openConnectionMode);
        }

        /// <summary>
        /// Creates command-line arguments for the PowerShell command (local script file or command)
        /// and appends them at the end of the StringBuilder
        /// </summary>
        /// <param name="commandBuilder"></param>
        /// <param name="connection"></param>
        private static void AppendCommandLineArguments(StringBuilder commandBuilder, Connection connection)
        {
            // Empty or null Arguments add nothing, so the line becomes just the command followed
            // by ';'.
            if (!String.IsNullOrEmpty(connection.PowerShell.Arguments))
            {
                commandBuilder.Append(' ');
                commandBuilder.Append(connection.PowerShell.Arguments);
            }

            // The ';' terminator matters: LegacyScriptedMode joins every line with spaces into a
            // single -Command value, so each statement must end itself. Without it, "& 'a.ps1'"
            // and the next line would merge into one statement.
            commandBuilder.AppendLine(";");
        }

        /// <summary>
        /// Appends a local PowerShell command (either a FileName or embedded script) to commandBuilder.
        /// </summary>
        private static void AppendLocalCommand(StringBuilder commandBuilder, Connection connection)
        {
            // Do not handle PSSessionsFile as a local command.
            // https://docs.microsoft.com/en-us/powershell/module/microsoft.powershell.core/invoke-command#parameters
            // ScriptBlock parameter:
            // You can use the PSSessions parameter to run the command in the sessions that were used to create the PSSession objects.
            // When you use this parameter, the value of the ComputerName parameter and other parameters that determine the endpoint, such as ConnectionUri and ConfigurationName, are ignored,
            // because the PSSession object already includes endpoint information.

            if (GetScriptFilePath(connection, out string scriptFilePath))
            {
                // The call operator & is needed because the path is quoted by EnsureQuote, and
                // PowerShell would otherwise treat a quoted path as a string literal rather than
                // run it. GetScriptFilePath prefers FileName over an embedded script, which it
                // writes to a temp file.
                commandBuilder.Append("& ");
                commandBuilder.Append(scriptFilePath.EnsureQuote());
                AppendCommandLineArguments(commandBuilder, connection);
            }
            else if (!string.IsNullOrEmpty(connection.PowerShell.Command))
            {
                // The split honours quotes, so a ';' inside a quoted string does not start a new
                // segment. Empty segments are dropped, so ";;" gives zero segments and appends
                // nothing.
                if (connection.PowerShell.Command.Contains(";"))
                {
                    string[] splitColumnCommand = StringUtils.SplitWithQuotedSupport(connection.PowerShell.Command,';', StringSplitOptions.RemoveEmptyEntries);

                    if (splitColumnCommand.Length == 0)
                    {
                        return;
                    }

                    // With a single segment, such as "Get-Date;", the trailing ';' is removed by
                    // the split, and the command is written once with the configured Arguments and
                    // a fresh terminator.
                    if (splitColumnCommand.Length == 1)
                    {
                        commandBuilder.Append(splitColumnCommand[0]);
                        AppendCommandLineArguments(commandBuilder, connection);
                        return;
                    }
                    
                    // With two or more segments, such as "Get-Date; Get-Process", each segment
                    // goes on its own line ending in ';'. The configured Arguments are not
                    // appended in this branch.
                    foreach (string s in splitColumnCommand)
                    {
                        commandBuilder.Append(s);
                        commandBuilder.AppendLine(";");
                    }

                    return;
                }

                // A command without ';' is taken whole, followed by the Arguments and a
                // terminator.
                commandBuilder.Append(connection.PowerShell.Command);
                AppendCommandLineArguments(commandBuilder, connection);
            }
        }

        /// <summary>
        /// Appends a remote PowerShell command (either a FileName or embedded script) to commandBuilder.
        /// </summary>
        private static void AppendRemoteCommand(StringBuilder commandBuilder, Connection connection)
        {
            // https://docs.microsoft.com/en-us/powershell/module/microsoft.powershell.core/about/about_sessions
            bool useCredentials = !String.IsNullOrEmpty(DomainManager.GetUserFullName(connection.PowerShell.Domain, connection.PowerShell.UserName)) && connection.PowerShell.UseSessionCredentials;
            // Credentials are built only when UseSessionCredentials is set and the combined
            // domain/user name is non-empty. The password may still be empty, in which case the
            // SecureString stays empty.
            if (useCredentials)
            {
                // Single quotes are doubled because the value sits inside a PowerShell
                // single-quoted literal; for example, O'Brien becomes 'O''Brien'.
                commandBuilder.AppendLine($"$username = '{DomainManager.GetUserFullName(connection.PowerShell.Domain, connection.PowerShell.UserName)?.Replace("'", "''")}'");
                commandBuilder.AppendLine($"$password = '{connection.PowerShell.Password?.Replace("'", "''")}'");
                commandBuilder.AppendLine("$secstr = New-Object -TypeName System.Security.SecureString");
                // The SecureString is filled one character at a time from the plain password, and
                // the PSCredential built on the next line wraps it together with $username.
                commandBuilder.AppendLine(@"$password.ToCharArray() | ForEach-Object {$secstr.AppendChar($_)}");
                commandBuilder.AppendLine(@"$cred = new-object -typename System.Management.Automation.PSCredential -argumentlist $username, $secstr");
            }

            // For a script file, the file is read locally with ReadAllText and turned into a
            // scriptblock, so the path refers to the local machine while the code runs in the
            // remote session.
            if (GetScriptFilePath(connection, out string scriptFilePath))
            {
                commandBuilder.Append("$rdm_script = [scriptblock]::Create([IO.File]::ReadAllText(");
                commandBuilder.Append(scriptFilePath.EnsureQuote());
                commandBuilder.AppendLine("));");
            }
            else if (!String.IsNullOrEmpty(connection.PowerShell.Command))
            {
                // Embed the command in a ScriptBlock to evaluate in a separate session
                commandBuilder.Append("$rdm_script = ");

                commandBuilder.Append("[scriptblock]::Create('");
                // Single quotes are doubled so the whole command stays inside the '...' literal
                // given to [scriptblock]::Create.
                commandBuilder.Append(connection.PowerShell.Command.Replace("'", "''"));
                commandBuilder.AppendLine("');");
            }
            else
            {
                // With neither a script nor a command, no session is created or entered, although
                // credential lines may already have been appended.
                return;
            }

            // The remote host is wrapped in double quotes as given, with no escaping.
            commandBuilder.Append("$rdm_pssession = New-PSSession -ComputerName \"");
            commandBuilder.Append(connection.PowerShell.RemoteHost);
            commandBuilder.Append("\"");

            if (connection.PowerShell.UseSSL)
            {
                // Windows only
                // https://docs.microsoft.com/en-us/powershell/scripting/learn/remoting/ssh-remoting-in-powershell-core?view=powershell-7.1
                commandBuilder.Append(" -UseSSL");
            }

            if (useCredentials)
            {
                commandBuilder.Append(" -Credential $cred");
            }

            commandBuilder.AppendLine(";");

            // Create variables containing the arguments ($rdm_arg1, $rdm_arg2, etc.) and the formatted argument list 
            string argumentListText = AppendVariablesAndCreateArgumentList(commandBuilder, connection);

            // Invoke the command in the session
            commandBuilder.Append("Invoke-Command -Session $rdm_pssession -ScriptBlock $rdm_script");

            // The -ArgumentList part is added only when the helper returns a non-empty list of
            // $rdm_argN variable names.
            if (!string.IsNullOrEmpty(argumentListText))
            {
                commandBuilder.Append(" -ArgumentList ");
                commandBuilder.Append(argumentListText);
            }

            commandBuilder.AppendLine(";");

            // Enter the session
            commandBuilder.AppendLine("Enter-PSSession -Session $rdm_pssession;");
        }
        
        /// <summary>
        /// Builds a New-PSSession parameter string from the connection mode, host, port, SSL,
        /// configuration and credentials. It optionally runs an embedded script in the session and
        /// always finishes by entering it. For example, a PSSession mode with Host " srv01 ", Port
        /// 5986 and UseSSL gives "-ComputerName srv01  -Port 5986  -UseSSL "; the doubled spaces
        /// are harmless to PowerShell.
        /// </summary>
        private static bool AppendRemoteConsoleCommand(StringBuilder commandBuilder, Connection connection)
        {
            var argumentList = string.Empty;
            var userFullName = string.Empty;
            var useCredentials = false;
            var isSecureShell = connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.SecureShell;
            
            
            // userFullName stays empty when no UserName is set, even if a Domain is configured.
            if (!String.IsNullOrEmpty(connection.PowerShell.UserName))
            {
                userFullName = DomainManager.GetUserFullName(connection.PowerShell.Domain, connection.PowerShell.UserName);
            }

            // A stored credential object is built only when both a user name and a password exist.
            // Otherwise the user-only branch further down applies.
            if (!String.IsNullOrEmpty(userFullName) && !String.IsNullOrEmpty(connection.PowerShell.Password))
            {
                useCredentials = true;
                commandBuilder.AppendLine($"$Username = '{userFullName.Replace("'", "''")}'");
                commandBuilder.AppendLine($"$Password = '{connection.PowerShell.Password.Replace("'", "''")}'");
                // ConvertTo-SecureString with -AsPlainText -Force turns the literal into a
                // SecureString in one step, unlike the character loop in AppendRemoteCommand.
                commandBuilder.AppendLine(@"$SecurePassword = ConvertTo-SecureString $Password -AsPlainText -Force");
                commandBuilder.AppendLine(@"$Credential = New-Object System.Management.Automation.PSCredential @($Username, $SecurePassword)");
            }

            if (!String.IsNullOrEmpty(connection.PowerShell.Host))
            {
                // The host is trimmed but not quoted, so its value is inserted into the parameter
                // string as it stands.
                string host = connection.PowerShell.Host.Trim();
                switch (connection.PowerShell.RemoteConsoleConnectionMode)
                {
                    // Each mode maps to the New-PSSession parameter naming its target. A mode
                    // without a case adds no target parameter.
                    case PowerShellRemoteConsoleConnectionMode.PSSession: argumentList += "-ComputerName " + host + " "; break;
                    case PowerShellRemoteConsoleConnectionMode.IpEndpoint: argumentList += "-ConnectionUri " + host + " "; break;
                    case PowerShellRemoteConsoleConnectionMode.VirtualMachineName: argumentList += "-VMName " + host + " "; break;
                    case PowerShellRemoteConsoleConnectionMode.VirtualMachineGuid: argumentList += $"-VMId " + host + " "; break;
                    case PowerShellRemoteConsoleConnectionMode.SecureShell: argumentList += "-HostName " + host + " "; break;
                }
            }

            if (isSecureShell)
            {
                // This parameter is optional, because SSH Remoting endpoints are registered by default
                argumentList += "-SSHTransport ";
            }

            // A port of zero or less is left out, so New-PSSession uses its own default port for
            // the transport.
            if (connection.PowerShell.Port > 0)
            {
                argumentList += $" -Port {connection.PowerShell.Port} ";
            }

            //Building the Powershell New-PSSession command
            if (isSecureShell)
            {
                // In SSH mode, only -UserName is passed. The password is not put on the command
                // line but is supplied through the askpass pipe that BuildCommand and SetupPipes
                // set up.
                if (!String.IsNullOrEmpty(userFullName))
                {   
                    // Default value: Current logged on user
                    argumentList += "-UserName " + userFullName + " ";
                }
            }
            else
            {
                if (connection.PowerShell.UseSSL)
                {
                    argumentList += " -UseSSL ";
                }

                if (!String.IsNullOrEmpty(connection.PowerShell.ConfigurationName))
                {
                    argumentList += " -ConfigurationName " + connection.PowerShell.ConfigurationName + " ";
                }

                // With a password, the $Credential variable built above is passed. With only a
                // user name, passing the name to -Credential makes PowerShell prompt for the
                // password when the session is created.
                if (useCredentials)
                {
                    argumentList += "-Credential $Credential ";
                }
                else if (!String.IsNullOrEmpty(connection.PowerShell.UserName))
                {
                    argumentList += "-Credential " + userFullName + " ";
                }
            }

            // Other is appended trimmed and unchanged, which lets extra New-PSSession parameters
            // be added as raw text.
            if (!String.IsNullOrEmpty(connection.PowerShell.Other))
            {
                argumentList += " " + connection.PowerShell.Other.Trim() + " ";
            }

            // The script runs only when EmbeddedScript is set and GetEmbeddedScript accepts it,
            // which also requires IsEmbeddedScript and an empty Command. Every other case creates
            // a plain session.
            if (!string.IsNullOrEmpty(connection.PowerShell.EmbeddedScript))
            {
                if (GetEmbeddedScript(connection, out string embeddedScript) && !string.IsNullOrEmpty(embeddedScript))
                {
                    commandBuilder.Append("$rdm_script = [scriptblock]::Create('");
                    // Replacing "\n" with "\r" leaves no "\n" in the literal, so the scriptblock
                    // stays on one line when SetupPipes splits the command on Environment.NewLine
                    // and each line runs by itself.
                    commandBuilder.Append(embeddedScript.Replace("'", "''").Replace("\n", "\r"));
                    commandBuilder.AppendLine("');");
                    commandBuilder.AppendLine($"$rdm_pssession = New-PSSession {argumentList};");

                    //Create variables containing the arguments ($rdm_arg1, $rdm_arg2, etc.) and the formatted argument list 
                    string argumentListText = AppendVariablesAndCreateArgumentList(commandBuilder, connection);

                    //Invoke the command in the session
                    commandBuilder.Append("Invoke-Command -Session $rdm_pssession -ScriptBlock $rdm_script");

                    if (!string.IsNullOrEmpty(argumentListText))
                    {
                        commandBuilder.Append(" -ArgumentList ");
                        commandBuilder.Append(argumentListText);
                    }

                    commandBuilder.AppendLine(";");
                }
                else
                {
                    commandBuilder.AppendLine($"$rdm_pssession = New-PSSession {argumentList};");
                }
            }
            else
            {
                commandBuilder.AppendLine($"$rdm_pssession = New-PSSession {argumentList};");
            }

            // Every path ends by entering $rdm_pssession, so the terminal becomes an interactive
            // console on the remote endpoint.
            commandBuilder.AppendLine("Enter-PSSession -Session $rdm_pssession;");

            return true;
        }

        /// <summary>
        /// Creates variables containing the arguments ($rdm_arg1, $rdm_arg2, etc.) and the formatted argument list 
        /// </summary>
        /// <param name="commandBuilder"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private static string AppendVariablesAndCreateArgumentList(StringBuilder commandBuilder, Connection connection)
        {
            string[] arguments = new string[] {};

            if (arguments.Length == 0)
            {
                return string.Empty;
            }

            StringBuilder argumentList = new StringBuilder();
            int index = 1;

            foreach (string argument in arguments)
            {
                string variableName = "$rdm_arg" + index.ToString(CultureInfo.InvariantCulture);

                commandBuilder.Append(variableName);
                commandBuilder.Append(" = '");
                commandBuilder.Append(argument.Replace("'", "''"));
                commandBuilder.AppendLine("';");

                if (argumentList.Length > 0)
                {
                    argumentList.Append(", ");
                }

                argumentList.Append(variableName);
                index++;
            }

            return argumentList.ToString();
        }

        /// <summary>
        /// Build command line arguments
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static ProcessArgumentBuilder BuildArguments(Connection connection)
        {
            // Builds only the pwsh startup switches. PrepareExecutionMode later adds the
            // -EncodedCommand or -Command value to this same builder, so it must be converted to a
            // string only after BuildCommand has run.
            ProcessArgumentBuilder arguments = new ProcessArgumentBuilder();

            // Execution Policy
            // https://msdn.microsoft.com/en-us/PowerShell/Reference/5.1/Microsoft.PowerShell.Core/About/about_PowerShell.exe#execution-policy
            if (connection.PowerShell.ExecutionPolicyValue != PowerShellExecutionPolicy.Undefined)
            {
                // The enum name is passed as the policy value, so the enum member names must match
                // the PowerShell policy names.
                arguments.AddSwitch("-ExecutionPolicy", connection.PowerShell.ExecutionPolicyValue.ToString());
            }

            // Input Format
            // https://docs.microsoft.com/en-us/powershell/module/microsoft.powershell.core/about/about_pwsh#inputformat
            if (connection.PowerShell.InputFormat != PowerShellInputFormat.Undefined)
            {
                arguments.AddSwitch("-InputFormat", connection.PowerShell.InputFormat.ToString());
            }

            // No Exit
            if (connection.PowerShell.NoExit)
            {
                arguments.AddSwitch("-NoExit");
            }

            // No Logo
            if (connection.PowerShell.NoLogo)
            {
                arguments.AddSwitch("-NoLogo");
            }

            // Non Interactive
            if (connection.PowerShell.NonInteractive)
            {
                arguments.AddSwitch("-NonInteractive");
            }

            // Interactive
            if (connection.PowerShell.Interactive)
            {
                arguments.AddSwitch("-Interactive");
            }

            // Hide Window
            if (connection.PowerShell.HideWindow)
            {
                // "-WindowStyle Hidden" is added as one switch string that holds both the switch
                // and its value.
                arguments.AddSwitch("-WindowStyle Hidden");
            }

            // No Profile
            if (connection.PowerShell.NoProfile)
            {
                arguments.AddSwitch("-NoProfile");
            }
            
            // Output Format
            // https://docs.microsoft.com/en-us/powershell/module/microsoft.powershell.core/about/about_pwsh#inputformat
            if (connection.PowerShell.OutputFormat != PowerShellInputFormat.Undefined)
            {
                arguments.AddSwitch("-OutputFormat", connection.PowerShell.OutputFormat.ToString());
            }            

            return arguments;
        }

        /// <summary>
        /// Generate command to execute
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="powerShellArguments"></param>
        /// <param name="pipeName"></param>
        /// <param name="sshAskpassNamedPipe"></param>
        /// <param name="sshAskpassPassword"></param>
        /// <returns></returns>
        public static StringBuilder BuildCommand(Connection connection, ProcessArgumentBuilder powerShellArguments, out string pipeName, out string sshAskpassNamedPipe, out string sshAskpassPassword)
        {
            // SSH handling applies only to PowerShell connection types whose remote console mode
            // is SecureShell. Other types never get the askpass pipe or the SSH environment lines.
            bool isPSSecureShellConnection = connection.ConnectionType == ConnectionType.PowerShell && connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.SecureShell;
            StringBuilder command = new StringBuilder();

            if (connection.PowerShell.LoadRDMCmdLet)
            {
                if (connection.PowerShell.Debug)
                {
                    if (connection.PowerShell.PowerShellMode == PowerShellMode.PowerShell6Classic)
                    {
                        command.AppendLine("write-host \"Loading RDM CmdLet (Snap-in)\";");
                    }
                    else
                    {
                        command.AppendLine("write-host \"Loading RDM CmdLet (Module)\";");
                    }                    
                }

                // The load command is split on ';' while honouring quotes, and each piece goes on
                // its own terminated line, which keeps it compatible with both line-by-line pipe
                // streaming and the space-joined -Command form.
                StringUtils.SplitWithQuotedSupport(PowerShellManager.GetLoadCommand(out bool isAdminRequired, connection.PowerShell.PowerShellMode, connection.PowerShell.ExecutionMode), ';', StringSplitOptions.RemoveEmptyEntries).ForEach(s =>
                {
                    command.AppendLine(s + ";");
                });

                if (isAdminRequired)
                {
                    // This changes the connection itself, so any later use of the same connection
                    // also sees RunAsAdministrator set.
                    connection.PowerShell.RunAsAdministrator = true;
                }
            }

            if (!connection.PowerShell.Debug)
            {
                // "cls" is added only when something, such as the cmdlet loading, came before it,
                // so that output is cleared before the real command runs. In Debug mode it is left
                // visible.
                if (command.Length > 0)
                {
                    command.AppendLine("cls;");
                }
            }

            pipeName = null;
            sshAskpassNamedPipe = null;
            sshAskpassPassword = null;

            string preConnectionBlob = null;
            if (!String.IsNullOrEmpty(connection.PowerShell.PreConnectionBlob))
            {
                preConnectionBlob = connection.PowerShell.PreConnectionBlob;
            }

            if (connection.ConnectionType == ConnectionType.PowerShell)
            {
                if (isPSSecureShellConnection)
                {
                    if (!string.IsNullOrEmpty(connection.PowerShell.Password))
                    {
                        // Each launch gets a unique askpass pipe name from a new GUID. It stays
                        // null without a password, and then no askpass pipe or environment
                        // variable is created.
                        sshAskpassNamedPipe = $"ssh-askpass-{Guid.NewGuid()}";
                        sshAskpassPassword = connection.PowerShell.Password;
                    }

                    // The SSH environment lines must come before the session-creating lines added
                    // next, so the ssh process started by New-PSSession inherits them.
                    InjectSshCommand(command, sshAskpassNamedPipe, preConnectionBlob);
                }

                if (!AppendRemoteConsoleCommand(command, connection))
                {
                    return null;
                }
            }
            else
            {
                // Non-PowerShell types choose the local or remote form by RemoteHost alone; an
                // empty RemoteHost means the command runs locally.
                if (String.IsNullOrEmpty(connection.PowerShell.RemoteHost))
                {
                    AppendLocalCommand(command, connection);
                }
                else // Remote Command
                {
                    AppendRemoteCommand(command, connection);
                }
            }

            // The command pipe name is created for every launch, even when the execution mode ends
            // up not using a pipe. SetupPipes opens it only for BetterScriptedMode or PowerShell
            // connections.
            pipeName = $"/tmp/pscmd-{Guid.NewGuid()}";
            PrepareExecutionMode(connection, command, powerShellArguments, pipeName, sshAskpassNamedPipe);
            return command;
        }

        /// <summary>
        /// Check if everything you need is installed in your computer in order to run :
        /// - PowerShell
        /// - Terminal Emulator depending of the script mode
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="powershellExecutable"></param>
        /// <param name="embedded"></param>
        /// <returns></returns>
        public static bool CanRun(Connection connection, string powershellExecutable, bool embedded = false)
        {
            // Only the PowerShell and PowerShell6 versions fall through to the checks. Any other
            // version shows a not-supported error and returns false.
            switch (connection.PowerShell.Version)
            {
                case PowerShellVersion.PowerShell:                
                case PowerShellVersion.PowerShell6:
                    
                    if (String.IsNullOrEmpty(powershellExecutable))
                    {
                        Kernel.UIService.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "PowerShell"));
                        return false;
                    }

                    if (!embedded)
                    {
                        // This checks only that a terminal emulator is configured. Whether it
                        // resolves to a real executable is checked separately by CanRunExternal.
                        if (String.IsNullOrEmpty(OptionManager.Options.DefaultTerminalEmulator))
                        {
                            Kernel.UIService.ShowErrorMessage(String.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, UIResources.lblTerminalEmulator));
                            // The preferences window is opened on the session type page so the
                            // user can pick a terminal emulator before retrying.
                            PreferencesWindow preferencesWindow = new PreferencesWindow();
                            preferencesWindow.OpenPage(typeof(OthersSessionTypePreferencesView));
                            return false;
                        }
                    }

                    return true;
            }

            Kernel.UIService.ShowErrorMessage(String.Format(MsgResources.XIsNotSupportedOnTheXPlatform, LocalizationManager.GetEnumText(connection.PowerShell.Version), ApplicationPlatform.CrossPlatform));
            return false;
        }

        /// <summary>
        /// Check if everything you need is installed in your computer in order to run :
        /// - Terminal Emulator
        /// </summary>
        /// <param name="terminalEmulatorPath"></param>
        /// <returns></returns>
        private static bool CanRunExternal(string terminalEmulatorPath)
        {
            // The argument is the path resolved from the configured emulator. For example, a
            // configured name that cannot be found on the system passes CanRun but fails here.
            if (string.IsNullOrEmpty(terminalEmulatorPath))
            {
                Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, OptionManager.Options.DefaultTerminalEmulator));
                return false;
            }

            return true;
        }

        private static ConnectionResult DoRun(Connection connection, OpenConnectionMode openConnectionMode)
        {
            string terminalEmulatorPath = TerminalHelper.GetCommandPath(OptionManager.Options.DefaultTerminalEmulator);
            // The executable is always looked up as "pwsh". The Version checked in CanRun only
            // decides whether launching is allowed.
            string powershellPath = TerminalHelper.GetCommandPath("pwsh"); // Only use PowerShell6 because of compatibility

            // Terminal emulator is mandatory with all except Embedded Scripts (because we use a shell)
            if (!CanRun(connection, powershellPath, false) || !CanRunExternal(terminalEmulatorPath))
            {
                return null;
            }

            ProcessArgumentBuilder powerShellArguments = BuildArguments(connection);

            try
            {
                // BuildCommand must run before powerShellArguments is converted to a string on the
                // next line, because it adds the encoded script or bootstrap to those arguments.
                var command = BuildCommand(connection, powerShellArguments, out string pipeName, out string sshAskpassNamedPipe, out string sshAskpassPassword);

                // Create Process Info
                ProcessStartInfo processStartInfo = TerminalHelper.CreateExternalStartInfo(powershellPath, powerShellArguments.ToString(), terminalEmulatorPath);
                
                // The working directory is chosen in this order: the PowerShell-specific
                // directory, then the connection's command-line directory, then the directory of
                // the executing assembly.
                if (String.IsNullOrEmpty(connection.PowerShell.WorkingDirectory))
                {
                    if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory))
                    {
                        processStartInfo.WorkingDirectory = connection.CommandLineWorkingDirectory;
                    }
                }
                else
                {
                    processStartInfo.WorkingDirectory = connection.PowerShell.WorkingDirectory;
                }

                if (string.IsNullOrEmpty(processStartInfo.WorkingDirectory))
                {
                    processStartInfo.WorkingDirectory = SystemService.AssemblyExecutingDirectory;
                }

                // The pipe servers are opened before the process starts, because the bootstrap
                // inside pwsh waits only three seconds for the command pipe before its Connect
                // call fails.
                SetupPipes(connection, pipeName, sshAskpassNamedPipe, sshAskpassPassword, command.ToString());

                var process = new Process { StartInfo = processStartInfo };
                process.Start();

                // The result is tagged PowerShell only for PowerShell connection types; all other
                // types are reported as Credential.
                var connectionType = ConnectionType.Credential;
                
                if (connection.ConnectionType == ConnectionType.PowerShell)
                {
                    connectionType = ConnectionType.PowerShell;                
                }

                return new ConnectionResult(connectionType, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception e)
            {
                // Any failure while building or launching is logged and turned into a null result,
                // the same return value as a failed prerequisite check.
                LogManager.LogInfo(e.ToString());
                return null;
            }
        }

        private static Process StartPowerShellProcess(ProcessStartInfo processStartInfo)
        {
            // This works by difference: it snapshots the running pwsh processes, starts the new
            // process, waits up to one second, then picks a pwsh process that was not in the
            // snapshot. If none appears, it falls back to the process that was started directly.
            var beforeProcesses = Process.GetProcessesByName("pwsh");
            var process = Process.Start(processStartInfo);
            process?.WaitForExit(1000);
            return Process.GetProcessesByName("pwsh").FirstOrDefault(p => !beforeProcesses.Contains(p)) ?? process;
        }


        /// <summary>
        /// Returns at once without waiting for any client. Each pipe allows one instance, and its
        /// writing happens in a continuation that runs once the launched pwsh connects.
        /// </summary>
        public static void SetupPipes(Connection connection, string pipeName, string sshAskpassNamedPipe, string sshPassword, string command)
        {
            bool isSecureShell = connection.PowerShell.RemoteConsoleConnectionMode ==
                                 PowerShellRemoteConsoleConnectionMode.SecureShell;
            // Send script to PowerShell
            if (connection.PowerShell.ExecutionMode == PowerShellExecutionMode.BetterScriptedMode ||
                connection.ConnectionType == ConnectionType.PowerShell)
            {
                //Open Pipe
                var pipe = new NamedPipeServerStream(pipeName, PipeDirection.Out, 1, PipeTransmissionMode.Byte);
                // The whole command is sent once over the pipe, after which the pipe is drained,
                // disconnected and disposed, so it serves only one connection.
                pipe.WaitForConnectionAsync()
                    .ContinueWith(_ =>
                    {
                        // The writer is created with leaveOpen set to true, so closing it flushes
                        // the data without closing the pipe; the pipe then stays open for
                        // WaitForPipeDrain.
                        var sw = new StreamWriter(pipe, new UTF8Encoding(false), 1024, true) { AutoFlush = true };
                        // Empty lines are removed because the reader in Invoke-PSCmdClient stops
                        // at the first empty line; keeping one would cut off the rest of the
                        // script.
                        var lines = command.ToString().Split(
                                new[] { Environment.NewLine },
                                StringSplitOptions.RemoveEmptyEntries)
                            .ToList();
                        // Each line is Base64-encoded, so the reader receives one self-contained
                        // token per line and decodes it as UTF-8. On .NET Core, Encoding.Default
                        // is UTF-8, which matches that decoding.
                        lines.ForEach(c => sw.WriteLine(Convert.ToBase64String(Encoding.Default.GetBytes(c))));
                        sw.Close();
                        try
                        {
                            // WaitForPipeDrain blocks until the client has read everything
                            // written. Disconnecting before that could drop lines the client has
                            // not read yet.
                            pipe.WaitForPipeDrain();
                        }
                        finally
                        {
                            sw.Dispose();
                            pipe.Disconnect();
                            pipe.Dispose();
                        }
                    });
            }

            // The password pipe needs SecureShell mode plus a pipe name and a password, and
            // BuildCommand creates the name only when a password exists.
            if (isSecureShell && !string.IsNullOrEmpty(sshAskpassNamedPipe) && !string.IsNullOrEmpty(sshPassword))
            {
                var pipe = new NamedPipeServerStream(sshAskpassNamedPipe, PipeDirection.Out, 1, PipeTransmissionMode.Byte);
                pipe.WaitForConnectionAsync()
                    .ContinueWith(_ =>
                    {
                        StreamWriter sw = new StreamWriter(pipe, new UTF8Encoding(false), 1024, true);
                        sw.AutoFlush = true;
                        sw.NewLine = "\n";
                        // The password is written with Write rather than WriteLine, so no newline
                        // is added after it.
                        sw.Write(sshPassword);
                        sw.Close();
                        try
                        {
                            pipe.WaitForPipeDrain();
                        }
                        finally
                        {
                            sw.Dispose();
                            pipe.Disconnect();
                            pipe.Dispose();
                        }
                    });
            }
        }

        /// <summary>
        /// Gets the embedded script if the connection contains one.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="embeddedScript"></param>
        /// <returns></returns>
        private static bool GetEmbeddedScript(Connection connection, out string embeddedScript)
        {
            // An embedded script is used only when IsEmbeddedScript is set and Command is empty; a
            // non-empty Command always takes precedence.
            if (connection.PowerShell.IsEmbeddedScript && string.IsNullOrEmpty(connection.PowerShell.Command))
            {
                // The character U+0096 is replaced with a plain hyphen before the script is used.
                embeddedScript = connection.PowerShell.EmbeddedScript.Replace("\u0096", "-");

                // Only replace variables if not already done on server side
                if (!ConnectionDefinitionManager.IsSessionScriptToolType(connection))
                {
                    embeddedScript = VariableManager.ReplaceVariables(embeddedScript, connection);
                }

                return true;
            }

            embeddedScript = null;
            return false;
        }

        /// <summary>
        /// Gets the script file path. Either directly from the FileName property, or by writing the embedded script to a file.
        /// </summary>
        private static bool GetScriptFilePath(Connection connection, out string scriptFilePath)
        {
            // FileName takes precedence over an embedded script, and that path is returned as
            // given, without checking that the file exists.
            if (!string.IsNullOrEmpty(connection.PowerShell.FileName))
            {
                scriptFilePath = connection.PowerShell.FileName;
                return true;
            }

            if (GetEmbeddedScript(connection, out string embeddedScript))
            {
                // Each call writes the embedded script to a new .ps1 file named with a fresh GUID
                // in the application's temp directory, and returns that file's full path.
                var tempFile = $"{Guid.NewGuid()}.ps1";
                scriptFilePath = FileManager.GetFullPath(FileUtils.Combine(FileManager.TempDirectory, tempFile));
                File.WriteAllText(scriptFilePath, embeddedScript);
                return true;
            }

            scriptFilePath = null;
            return false;
        }

        /// <summary>
        /// Setup SSH-Remoting automatic connection on PowerShell startup
        /// </summary>
        /// <param name="commandBuilder"></param>
        /// <param name="askpassNamedPipe"></param>
        /// <param name="preconnectionBlob"></param>
        private static void InjectSshCommand(StringBuilder commandBuilder, string askpassNamedPipe, string preconnectionBlob)
        {
            string runtimesDirectory = NativeHelper.GetRuntimesDirectory();
            // The runtimes directory is put in front of PATH using ':' as the separator, so
            // executables there are found before the system ones.
            commandBuilder.AppendLine($"$Env:PATH=\"{runtimesDirectory}:${{Env:PATH}}\"");

            if (!string.IsNullOrEmpty(askpassNamedPipe))
            {
                // On Unix, .NET backs a named pipe with a socket at CoreFxPipe_<name> in the temp
                // directory. This path must match the name given to the NamedPipeServerStream that
                // SetupPipes creates for the SSH password.
                string path = Path.Combine(Path.GetTempPath(), $"CoreFxPipe_{askpassNamedPipe}");
                commandBuilder.AppendLine($"$Env:SSH_ASKPASS_NAMED_PIPE=\"{path}\"");
            }

            if (!string.IsNullOrEmpty(preconnectionBlob))
            {
                // The blob is exported into the pwsh session's environment, so child processes
                // such as ssh inherit SSH_PCB. It is placed inside double quotes without escaping.
                commandBuilder.AppendLine($"$Env:SSH_PCB=\"{preconnectionBlob}\"");
            }
        }

        /// <summary>
        /// Add to command line differed content depending of the type of execution selected
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="command"></param>
        /// <param name="argumentBuilder"></param>
        /// <param name="pipeName"></param>
        /// <param name="sshPipeName"></param>
        private static void PrepareExecutionMode(Connection connection, StringBuilder command, ProcessArgumentBuilder argumentBuilder, string pipeName, string sshPipeName = null)
        {
            // The mode is resolved in order. PowerShell connection types always get
            // BetterScriptedMode. Undefined then falls back to the global option, and
            // EncodedCommand is treated as Command. For example, Undefined with a global
            // EncodedCommand default ends up as Command.
            PowerShellExecutionMode executionMode = connection.PowerShell.ExecutionMode;

            if (connection.ConnectionType == ConnectionType.PowerShell)
            {
                executionMode = PowerShellExecutionMode.BetterScriptedMode;
            }

            if (executionMode == PowerShellExecutionMode.Undefined)
            {
                executionMode = OptionManager.Options.PowerShellExecutionMode;
            }

            if (executionMode == PowerShellExecutionMode.EncodedCommand)
            {
                executionMode = PowerShellExecutionMode.Command;
            }

            string encodedCommand;
            string encodedCommandpipeNameCommand;
            switch (executionMode)
            {
                case PowerShellExecutionMode.Command:
                {
                    // -EncodedCommand expects Base64 of UTF-16LE text, which is why
                    // Encoding.Unicode is used here rather than UTF-8.
                    byte[] array = Encoding.Unicode.GetBytes(command.ToString());
                    encodedCommand = StringUtils.EncodeBase64(array);

                    if (SystemService.IsDevelopmentComputer && connection.PowerShell.Debug)
                    {
                        UIManager.ShowMessage(command.ToString());
                    }

                    // An empty script adds no -EncodedCommand, so pwsh starts with only its
                    // switches.
                    if (array.Length == 0)
                    {
                        break;
                    }

                    argumentBuilder.AddValue("-EncodedCommand " + encodedCommand);
                    break;
                }

                case PowerShellExecutionMode.LegacyScriptedMode:
                {
                    // Lines are joined with spaces into one -Command value, which only works
                    // because every appended line ends with ';'. An empty script adds no -Command.
                    encodedCommandpipeNameCommand = string.Join(" ", command.ToString().Split(
                                new[] { Environment.NewLine },
                                StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => s.Trim()));
                    if (string.IsNullOrWhiteSpace(encodedCommandpipeNameCommand))
                    {
                        break;
                    }

                    argumentBuilder.AddValue("-Command " + encodedCommandpipeNameCommand);
                    break;
                }

                case PowerShellExecutionMode.BetterScriptedMode:
                {
                    // The bootstrap defines Unprotect-SecureString and Invoke-PSCmdClient, then
                    // calls the latter with the pipe name. The real script is never on the command
                    // line; it arrives through the pipe that SetupPipes serves under the same
                    // name.
                    var scriptLines = new List<string> { UnprotectSecureString, InvokePSCmdClient, "Invoke-PSCmdClient " + pipeName };
                    var script = string.Join(Environment.NewLine, scriptLines);
                    var array = StringUtils.EncodeBase64(Encoding.Unicode.GetBytes(script));
                    if (SystemService.IsDevelopmentComputer && connection.PowerShell.Debug)
                    {
                        UIManager.ShowMessage(pipeName);
                    }

                    // Unlike Command mode, this value is added even for an empty script, because
                    // the bootstrap itself is never empty.
                    argumentBuilder.AddValue("-EncodedCommand " + array);
                    break;
                }
            }
        }

        /// <summary>
        /// This PowerShell function is defined in the session before any streamed line runs, so
        /// those lines can call it. It turns a SecureString back into plain text: it uses BSTR
        /// marshalling on the Desktop edition and ConvertFrom-SecureString -AsPlainText on other
        /// editions.
        /// </summary>
        private const string UnprotectSecureString = @"function Unprotect-SecureString
{
    param(
        [Parameter(Position=0)]
        [SecureString] $SecureString
    )

    if ($PSEdition -eq 'Desktop') {
        $bstr = [System.Runtime.InteropServices.Marshal]::SecureStringToBSTR($SecureString)
        [System.Runtime.InteropServices.Marshal]::PtrToStringAuto($bstr)
    } else {
        ConvertFrom-SecureString -SecureString $SecureString -AsPlainText
    }
}";
        /// <summary>
        /// This PowerShell client connects to the local named pipe, waiting up to 3000 ms. It reads
        /// Base64 lines until the stream ends or an empty line arrives, decodes each as UTF-8 and
        /// runs it with Invoke-Expression. Each line runs on its own, in the function's scope, so
        /// variables such as $rdm_pssession set by one line are visible to later lines, but a
        /// statement split across lines fails.
        /// </summary>
        private const string InvokePSCmdClient = @"function Invoke-PSCmdClient
{
    param(
        [Parameter(Position=0)]
        [string] $PipeName
    )
    $Pipe = $Reader = $null
    try {
        $Pipe = [System.IO.Pipes.NamedPipeClientStream]::new('.', $PipeName,
        [System.IO.Pipes.PipeDirection]::In)
        $Pipe.Connect(3000)
        $Reader = [System.IO.StreamReader]::new($Pipe)
        while ($null -ne ($EncodedCommand = $Reader.ReadLine())) {
            if ([string]::IsNullOrEmpty($EncodedCommand)) {
                break
            }
            $SecureCommand = [System.Text.Encoding]::UTF8.GetString([Convert]::FromBase64String($EncodedCommand))
            Invoke-Expression $SecureCommand
        }
        $Reader.Close()
    } finally {
        if ($null -ne $Reader) {
            $Reader.Dispose()
        }
        if ($null -ne $Pipe) {
            $Pipe.Dispose()
        }
    }
}";
    }
}
