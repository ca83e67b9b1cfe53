/*
 * Launches a PowerShell 7 session in an external terminal emulator for a connection entry, either
 * running a local command or script, or opening a remote session by computer name, URI, VM name or
 * id, or SSH. DoRun checks that pwsh and the terminal emulator resolve and builds the pwsh
 * switches with BuildArguments. BuildCommand then assembles a multi-line PowerShell script from
 * the connection settings, and PrepareExecutionMode decides how that script reaches pwsh: as an
 * -EncodedCommand, as a -Command string, or through a named pipe read by a small bootstrap client.
 * SetupPipes runs before the process starts so the pipe servers are already listening, including
 * an optional second pipe that hands the SSH password to the askpass helper.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Daldevel.Utils;
using Client;
using Client.Windows;
using Client.Views.Preferences.SessionTypePreferences;
using Daldevel.RemoteDesktopManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

#pragma warning disable CS0618 // Type or member is obsolete

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(PowerShellConnectionTypeDescriptor), false)]
[ConnectorForConnectionTypeDescriptor(typeof(PowerShellRemoteConsoleConnectionTypeDescriptor), false)]
public class PowerShellConnector : BaseCoreConnector
{
    /// <summary>
    /// Bootstrap client run inside pwsh. It connects to the pipe named by its argument, waiting up
    /// to 3000 ms, then reads one line at a time, base64-decodes it as UTF-8 and runs it with
    /// Invoke-Expression. It stops at end of stream or at an empty line. Because each line is run
    /// on its own, every line SetupPipes sends must be a complete statement.
    /// </summary>
    private const string InvokePSCmdClient =
@"function Invoke-PSCmdClient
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

    /// <summary>
    /// Defined in the bootstrap so commands sent over the pipe can turn a SecureString back into
    /// plain text. Windows PowerShell ($PSEdition 'Desktop') goes through a BSTR; newer editions
    /// use ConvertFrom-SecureString -AsPlainText.
    /// </summary>
    private const string UnprotectSecureString =
@"function Unprotect-SecureString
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

    public PowerShellConnector(ConnectionEngine engine) : base(engine)
    {
    }

    /// <summary>
    /// Returns null when prerequisites are missing or launching throws; see DoRun.
    /// </summary>
    public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
    {
        return DoRun(connection, openConnectionMode);
    }

    /// <summary>
    /// Appends the connection's extra arguments after a space and always ends the statement with
    /// ";" and a line break, even with no arguments, so the next statement starts on its own line.
    /// </summary>
    private static void AppendCommandLineArguments(StringBuilder commandBuilder, Connection connection)
    {
        if (!string.IsNullOrEmpty(connection.PowerShell.Arguments))
        {
            commandBuilder.Append(' ');
            commandBuilder.Append(connection.PowerShell.Arguments);
        }

        commandBuilder.AppendLine(";");
    }

    /// <summary>
    /// A script file path, explicit or an embedded script saved to a temp file, wins over the
    /// inline Command. With neither, nothing is appended.
    /// </summary>
    private void AppendLocalCommand(StringBuilder commandBuilder, Connection connection)
    {
        if (GetScriptFilePath(connection, out string scriptFilePath))
        {
            // The call operator is needed because a quoted path on its own is only a string
            // expression and would not be executed.
            commandBuilder.Append("& ");
            commandBuilder.Append(StringUtils.EnsureQuote(scriptFilePath));
            AppendCommandLineArguments(commandBuilder, connection);
        }
        else if (!string.IsNullOrEmpty(connection.PowerShell.Command))
        {
            // Example: "Get-Date; Get-Process" splits into two pieces, each written on its own
            // line ending in ";", and the connection arguments are dropped. "Get-Date;" splits
            // into one piece, which does get the arguments.
            if (connection.PowerShell.Command.Contains(";"))
            {
                string[] values = StringUtils.SplitWithQuotedSupport(connection.PowerShell.Command, ';', StringSplitOptions.RemoveEmptyEntries);

                // Input made only of separators, such as ";;", leaves no pieces, so nothing is
                // appended, not even a terminator.
                if (values.Length == 0)
                {
                    return;
                }

                if (values.Length == 1)
                {
                    commandBuilder.Append(values[0]);
                    AppendCommandLineArguments(commandBuilder, connection);
                }
                else
                {
                    foreach (string value in values)
                    {
                        commandBuilder.Append(value);
                        commandBuilder.AppendLine(";");
                    }
                }
            }
            else
            {
                commandBuilder.Append(connection.PowerShell.Command);
                AppendCommandLineArguments(commandBuilder, connection);
            }
        }
    }

    /// <summary>
    /// Remote mode script: create a session to RemoteHost, run the script block there with
    /// Invoke-Command, then enter the same session interactively.
    /// </summary>
    private void AppendRemoteCommand(StringBuilder commandBuilder, Connection connection)
    {
        // Explicit credentials need both a non-empty resolved user name and the
        // UseSessionCredentials flag; otherwise New-PSSession runs without -Credential.
        bool useSessionCredentials = !string.IsNullOrEmpty(DomainManager.GetUserFullName(connection.PowerShell.Domain, connection.PowerShell.UserName))
                                     && connection.PowerShell.UseSessionCredentials;

        if (useSessionCredentials)
        {
            // Values go inside single-quoted PowerShell literals, where a quote is escaped by
            // doubling it: O'Brien becomes 'O''Brien'. A null password yields an empty literal.
            commandBuilder.AppendLine($"$username = '{DomainManager.GetUserFullName(connection.PowerShell.Domain, connection.PowerShell.UserName).Replace("'", "''")}'");
            commandBuilder.AppendLine($"$password = '{connection.PowerShell.Password?.Replace("'", "''")}'");
            // Builds the SecureString one character at a time from the plain password, then wraps
            // it with the user name in a PSCredential.
            commandBuilder.AppendLine("$secstr = New-Object -TypeName System.Security.SecureString");
            commandBuilder.AppendLine("$password.ToCharArray() | ForEach-Object {$secstr.AppendChar($_)}");
            commandBuilder.AppendLine("$cred = new-object -typename System.Management.Automation.PSCredential -argumentlist $username, $secstr");
        }

        if (GetScriptFilePath(connection, out string scriptFilePath))
        {
            // The file is read by the local pwsh process and turned into a script block, so the
            // path only has to exist on this machine, not on RemoteHost.
            commandBuilder.Append("$rdm_script = [scriptblock]::Create([IO.File]::ReadAllText(");
            commandBuilder.Append(StringUtils.EnsureQuote(scriptFilePath));
            commandBuilder.AppendLine("));");
        }
        else if (!string.IsNullOrEmpty(connection.PowerShell.Command))
        {
            commandBuilder.Append("$rdm_script = [scriptblock]::Create('");
            commandBuilder.Append(connection.PowerShell.Command.Replace("'", "''"));
            commandBuilder.AppendLine("');");
        }
        else
        {
            // Without a script or a command, no session is opened, but any credential lines
            // written above stay in the builder.
            return;
        }

        commandBuilder.Append("$rdm_pssession = New-PSSession -ComputerName \"");
        commandBuilder.Append(connection.PowerShell.RemoteHost);
        commandBuilder.Append("\"");

        if (connection.PowerShell.UseSSL)
        {
            commandBuilder.Append(" -UseSSL");
        }

        if (useSessionCredentials)
        {
            commandBuilder.Append(" -Credential $cred");
        }

        commandBuilder.AppendLine(";");
        // Argument variables are emitted after New-PSSession and before Invoke-Command, so they
        // exist when -ArgumentList refers to them.
        string argumentString = AppendVariablesAndCreateArgumentList(commandBuilder, connection);

        commandBuilder.Append("Invoke-Command -Session $rdm_pssession -ScriptBlock $rdm_script");

        if (!string.IsNullOrEmpty(argumentString))
        {
            commandBuilder.Append(" -ArgumentList ");
            commandBuilder.Append(argumentString);
        }

        commandBuilder.AppendLine(";");
        // Reusing $rdm_pssession puts the interactive prompt in the same session where the script
        // just ran.
        commandBuilder.AppendLine("Enter-PSSession -Session $rdm_pssession;");
    }

    /// <summary>
    /// Builds the New-PSSession parameter string by RemoteConsoleConnectionMode, optional
    /// credentials and an optional embedded script, and ends with Enter-PSSession. Every path
    /// returns true.
    /// </summary>
    private bool AppendRemoteConsoleCommand(StringBuilder commandBuilder, Connection connection)
    {
        var commandParameters = string.Empty;
        var userNameWithDomain = string.Empty;

        var useCustomCredentialVar = false;
        var isSSHTransport = connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.SSH;

        if (!string.IsNullOrEmpty(connection.PowerShell.UserName))
        {
            userNameWithDomain = DomainManager.GetUserFullName(connection.PowerShell.Domain, connection.PowerShell.UserName);
        }

        // A $Credential object is built only when both a resolved user name and a password exist.
        // With a user name but no password, -Credential later receives the bare name instead.
        if (!string.IsNullOrEmpty(userNameWithDomain) && !string.IsNullOrEmpty(connection.PowerShell.Password))
        {
            useCustomCredentialVar = true;
            commandBuilder.AppendLine($"$Username = '{userNameWithDomain.Replace("'", "''")}'");
            commandBuilder.AppendLine($"$Password = '{connection.PowerShell.Password.Replace("'", "''")}'");
            commandBuilder.AppendLine("$SecurePassword = ConvertTo-SecureString $Password -AsPlainText -Force");
            commandBuilder.AppendLine("$Credential = New-Object System.Management.Automation.PSCredential @($Username, $SecurePassword)");
        }


        if (!string.IsNullOrEmpty(connection.PowerShell.Host))
        {
            var hostName = connection.PowerShell.Host.Trim();
            // One host parameter per mode: Remote gives -ComputerName, Uri gives -ConnectionUri,
            // VM gives -VMName, VMGUID gives -VMId, and SSH gives -HostName. Any other mode value
            // adds no host parameter.
            switch (connection.PowerShell.RemoteConsoleConnectionMode)
            {
                case PowerShellRemoteConsoleConnectionMode.Remote:
                    commandParameters += "-ComputerName " + hostName + " ";
                    break;
                case PowerShellRemoteConsoleConnectionMode.Uri:
                    commandParameters += "-ConnectionUri " + hostName + " ";
                    break;
                case PowerShellRemoteConsoleConnectionMode.VM:
                    commandParameters += "-VMName " + hostName + " ";
                    break;
                case PowerShellRemoteConsoleConnectionMode.VMGUID:
                    commandParameters += "-VMId " + hostName + " ";
                    break;
                case PowerShellRemoteConsoleConnectionMode.SSH:
                    commandParameters += "-HostName " + hostName + " ";
                    break;
            }
        }

        if (isSSHTransport)
        {
            commandParameters += "-SSHTransport ";
        }

        // Example: mode Remote, host "srv01", port 5986, UseSSL, and a user name without a
        // password build "-ComputerName srv01  -Port 5986  -UseSSL -Credential <full name> ". The
        // doubled spaces do no harm on the PowerShell command line.
        if (connection.PowerShell.Port > 0)
        {
            commandParameters += $" -Port {connection.PowerShell.Port} ";
        }

        // In the SSH branch the user goes into -UserName, and SSL, configuration name and
        // credential parameters are not added. The password reaches ssh through the askpass pipe
        // prepared in BuildCommand and SetupPipes.
        if (isSSHTransport)
        {
            if (!string.IsNullOrEmpty(userNameWithDomain))
            {
                commandParameters += "-UserName " + userNameWithDomain + " ";
            }
        }
        else
        {
            if (connection.PowerShell.UseSSL)
            {
                commandParameters += " -UseSSL ";
            }

            if (!string.IsNullOrEmpty(connection.PowerShell.ConfigurationName))
            {
                commandParameters += " -ConfigurationName " + connection.PowerShell.ConfigurationName + " ";
            }

            if (useCustomCredentialVar)
            {
                commandParameters += "-Credential $Credential ";
            }
            else if (!string.IsNullOrEmpty(connection.PowerShell.UserName))
            {
                commandParameters += "-Credential " + userNameWithDomain + " ";
            }
        }
        // Other is trimmed and appended last, unmodified, so it can carry any additional
        // New-PSSession parameters.
        if (!string.IsNullOrEmpty(connection.PowerShell.Other))
        {
            commandParameters += " " + connection.PowerShell.Other.Trim() + " ";
        }

        if (!string.IsNullOrEmpty(connection.PowerShell.EmbeddedScript))
        {
            // GetEmbeddedScript also requires IsEmbeddedScript and an empty Command. When it
            // declines or yields empty text, only the session is created.
            if (GetEmbeddedScript(connection, out string embeddedScript) && !string.IsNullOrEmpty(embeddedScript))
            {
                commandBuilder.Append("$rdm_script = [scriptblock]::Create('");
                // Line feeds become carriage returns so the quoted script stays on one line.
                // SetupPipes splits the command on Environment.NewLine, a line feed on Linux, and
                // runs each line separately, so a split would break the string literal.
                commandBuilder.Append(embeddedScript.Replace("'", "''").Replace("\n", "\r"));
                commandBuilder.AppendLine("');");
                // The embedded-script branch creates the session inline, so argument variables can
                // be emitted just before Invoke-Command.
                commandBuilder.AppendLine($"$rdm_pssession = New-PSSession {commandParameters};");

                var argumentString = AppendVariablesAndCreateArgumentList(commandBuilder, connection);

                commandBuilder.Append("Invoke-Command -Session $rdm_pssession -ScriptBlock $rdm_script");

                if (!string.IsNullOrEmpty(argumentString))
                {
                    commandBuilder.Append(" -ArgumentList ");
                    commandBuilder.Append(argumentString);
                }

                commandBuilder.AppendLine(";");
            }
            else
            {
                commandBuilder.AppendLine($"$rdm_pssession = New-PSSession {commandParameters};");
            }
        }
        else
        {
            commandBuilder.AppendLine($"$rdm_pssession = New-PSSession {commandParameters};");
        }

        commandBuilder.AppendLine("Enter-PSSession -Session $rdm_pssession;");

        return true;
    }

    /// <summary>
    /// For each value it writes "$rdm_argN = '&lt;value&gt;';", with N starting at 1 and quotes
    /// doubled, and returns the names joined by ", " for -ArgumentList. For example, two values
    /// give "$rdm_arg1, $rdm_arg2". With no values it writes nothing and returns an empty string.
    /// </summary>
    private static string AppendVariablesAndCreateArgumentList(StringBuilder commandBuilder, Connection connection)
    {
        var argumentValues = new string[0];


        if (argumentValues.Length == 0)
        {
            return string.Empty;
        }

        var argumentStringBuilder = new StringBuilder();
        var index = 1;

        foreach (string argumentValue in argumentValues)
        {
            // InvariantCulture keeps the index formatted as plain digits whatever the current
            // culture.
            string variableName = "$rdm_arg" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
            
            commandBuilder.Append(variableName);
            commandBuilder.Append(" = '");
            commandBuilder.Append(argumentValue.Replace("'", "''"));
            commandBuilder.AppendLine("';");
            
            if (argumentStringBuilder.Length > 0)
            {
                argumentStringBuilder.Append(", ");
            }
            
            argumentStringBuilder.Append(variableName);
            
            index++;
        }

        return argumentStringBuilder.ToString();
    }

    /// <summary>
    /// Maps connection settings to pwsh switches. Unspecified or Undefined enum values are omitted,
    /// and other enum values are passed by member name as the switch value. This runs before
    /// BuildCommand, which later adds the execution switch to the same builder.
    /// </summary>
    public static ProcessArgumentBuilder BuildArguments(Connection connection)
    {
        var powerShellArguments = new ProcessArgumentBuilder();

        if (connection.PowerShell.ExecutionPolicyValue != PowerShellExecutionPolicy.Unspecified)
        {
            powerShellArguments.AddSwitch("-ExecutionPolicy ", connection.PowerShell.ExecutionPolicyValue.ToString());
        }

        if (connection.PowerShell.InputFormat != PowerShellInputFormat.Undefined)
        {
            powerShellArguments.AddSwitch("-InputFormat ", connection.PowerShell.InputFormat.ToString());
        }

        if (connection.PowerShell.NoExit)
        {
            powerShellArguments.AddSwitch("-NoExit");
        }

        if (connection.PowerShell.NoLogo)
        {
            powerShellArguments.AddSwitch("-NoLogo");
        }

        if (connection.PowerShell.NonInteractive)
        {
            powerShellArguments.AddSwitch("-NonInteractive");
        }

        if (connection.PowerShell.Interactive)
        {
            powerShellArguments.AddSwitch("-Interactive");
        }

        if (connection.PowerShell.HideWindow)
        {
            powerShellArguments.AddSwitch("-WindowStyle Hidden");
        }

        if (connection.PowerShell.NoProfile)
        {
            powerShellArguments.AddSwitch("-NoProfile");
        }

        if (connection.PowerShell.OutputFormat != PowerShellInputFormat.Undefined)
        {
            powerShellArguments.AddSwitch("-OutputFormat ", connection.PowerShell.OutputFormat.ToString());
        }

        return powerShellArguments;
    }


    /// <summary>
    /// Builds the full script text. pipeName is always set to a new /tmp path; sshAskpassNamedPipe
    /// and sshAskpassPassword are set only for an SSH remote console that has a password. As a side
    /// effect, PrepareExecutionMode adds the execution switch to powerShellArguments, so those
    /// arguments must be rendered after this call.
    /// </summary>
    public StringBuilder BuildCommand(Connection connection, ProcessArgumentBuilder powerShellArguments, out string pipeName, out string sshAskpassNamedPipe, out string sshAskpassPassword)
    {
        bool isSSHRemoteConsole = connection.ConnectionType == ConnectionType.PowerShellRemoteConsole
                                 && connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.SSH;

        var command = new StringBuilder();

        if (connection.PowerShell.LoadRDMCmdLet)
        {
            if (connection.PowerShell.Debug)
            {
                command.AppendLine("write-host \"Loading RDM CmdLet (Module)\";");
            }

            // The module load command is split on ';' and each statement goes on its own line,
            // keeping the one-statement-per-line shape the pipe client relies on.
            PowerShellManager.GetLoadCommand(out bool newAdmin, connection.PowerShell.PowerShellMode, connection.PowerShell.ExecutionMode, null).SplitWithQuotedSupport(';', StringSplitOptions.RemoveEmptyEntries).
                ForEach(s =>
                {
                    command.AppendLine(s + ";");
                });

            // Writes back to the connection, so later steps see that the module load required
            // administrator rights.
            if (newAdmin)
            {
                connection.PowerShell.RunAsAdministrator = true;
            }
        }


        // Clears the module-loading output from the console, but only when something was written
        // and debug output is not wanted.
        if (!connection.PowerShell.Debug && command.Length > 0)
        {
            command.AppendLine("cls;");
        }

        pipeName = null;
        sshAskpassNamedPipe = null;
        sshAskpassPassword = null;

        string preconnectionBlob = null;

        if (!string.IsNullOrEmpty(connection.PowerShell.PreConnectionBlob))
        {
            preconnectionBlob = connection.PowerShell.PreConnectionBlob;
        }

        if (connection.ConnectionType == ConnectionType.PowerShellRemoteConsole)
        {
            // The SSH environment lines come before the session script, so PATH and the askpass
            // variables are in effect when New-PSSession starts ssh.
            if (isSSHRemoteConsole)
            {
                if (!string.IsNullOrEmpty(connection.PowerShell.Password))
                {
                    // A GUID-based name keeps sessions opened at the same time from sharing a
                    // pipe.
                    sshAskpassNamedPipe = $"ssh-askpass-{Guid.NewGuid()}";
                    sshAskpassPassword = connection.PowerShell.Password;
                }

                InjectSshCommand(command, sshAskpassNamedPipe, preconnectionBlob);
            }

            if (!AppendRemoteConsoleCommand(command, connection))
            {
                return null;
            }
        }
        else
        {
            // An empty RemoteHost means the command runs in the local pwsh process.
            if (string.IsNullOrEmpty(connection.PowerShell.RemoteHost))
            {
                AppendLocalCommand(command, connection);
            }
            else
            {
                AppendRemoteCommand(command, connection);
            }
        }

        // A rooted path is used for the command pipe. The same string goes to the .NET pipe server
        // in SetupPipes and to the NamedPipeClientStream in the bootstrap, so both sides meet at
        // one path.
        pipeName = $"/tmp/pscmd-{Guid.NewGuid()}";
        PrepareExecutionMode(connection, command, powerShellArguments, pipeName, sshAskpassNamedPipe);

        return command;
    }

    /// <summary>
    /// Only PowerShell7 and PowerShell7x pass; any other version shows a not-supported-on-Linux
    /// message. The pwsh path must resolve, and unless embedded, a default terminal emulator must
    /// be configured. If none is configured, the Preferences window opens on the page where one can
    /// be chosen.
    /// </summary>
    public static bool CanRun(ConnectionEngine engine, Connection connection, string powershellExecutable, bool embedded = false)
    {
        switch (connection.PowerShell.Version)
        {
            case PowerShellVersion.PowerShell7: //fallthrough
            case PowerShellVersion.PowerShell7x:
                if (string.IsNullOrEmpty(powershellExecutable))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "PowerShell"));
                    return false;
                }
                if (!embedded && string.IsNullOrEmpty(OptionManager.Options.DefaultTerminalEmulator))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, UIResources.lblTerminalEmulator));
                    {
                        var preferencesWindow = new PreferencesWindow();
                        preferencesWindow.OpenPage(typeof(OthersSessionTypePreferencesView));
                        preferencesWindow.Show();
                        return false;
                    }
                }
                return true;
        }

        Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.XIsNotSupportedOnTheXPlatform, LocalizationManager.GetEnumText(connection.PowerShell.Version), ApplicationPlatform.Linux));
        return false;
    }

    /// <summary>
    /// DoRun's second check: the configured emulator must resolve to a path; the error message
    /// names the configured value.
    /// </summary>
    private static bool CanRunExternal(string terminalEmulatorPath)
    {
        if (string.IsNullOrEmpty(terminalEmulatorPath))
        {
            Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, OptionManager.Options.DefaultTerminalEmulator));
            return false;
        }
        return true;
    }

    private ConnectionResult DoRun(Connection connection, OpenConnectionMode openConnectionMode)
    {
        // Both executables are resolved by name through TerminalHelper; an empty result fails the
        // checks below and DoRun returns null.
        var terminalEmulatorPath = global::Services.Helpers.TerminalHelper.GetCommandPath(OptionManager.Options.DefaultTerminalEmulator);
        var powershellPath = global::Services.Helpers.TerminalHelper.GetCommandPath("pwsh");
        if (!CanRun(Engine, connection, powershellPath) || !CanRunExternal(terminalEmulatorPath))
        {
            return null;
        }

        var powerShellArguments = BuildArguments(connection);

        try
        {
            var command = BuildCommand(connection, powerShellArguments, out string pipeName, out string sshAskpassNamedPipe, out string sshAskpassPassword);

            // powerShellArguments is rendered only after BuildCommand, because BuildCommand
            // appends the -EncodedCommand or -Command switch to it.
            var startInfo = global::Services.Helpers.TerminalHelper.CreateExternalStartInfo(powershellPath, powerShellArguments.ToString(), terminalEmulatorPath);
            // Working directory precedence: PowerShell.WorkingDirectory, then
            // CommandLineWorkingDirectory, then the application's executing directory.
            if (string.IsNullOrEmpty(connection.PowerShell.WorkingDirectory))
            {
                if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory))
                {
                    startInfo.WorkingDirectory = connection.CommandLineWorkingDirectory;
                }
            }
            else
            {
                startInfo.WorkingDirectory = connection.PowerShell.WorkingDirectory;
            }

            if (string.IsNullOrEmpty(startInfo.WorkingDirectory))
            {
                startInfo.WorkingDirectory = SystemService.AssemblyExecutingDirectory;
            }

            // The pipe servers are created before Process.Start, so they are already waiting when
            // the bootstrap client connects within its 3000 ms timeout.
            SetupPipes(connection, pipeName, sshAskpassNamedPipe, sshAskpassPassword, command.ToString());

            var process = new Process { StartInfo = startInfo };
            process.Start();

            // A remote console keeps its own type in the result; every other connection is
            // reported as PowerShell.
            var finalConnectionType = ConnectionType.PowerShell;

            if (connection.ConnectionType == ConnectionType.PowerShellRemoteConsole)
            {
                finalConnectionType = ConnectionType.PowerShellRemoteConsole;
            }
            
            return new ConnectionResult(finalConnectionType, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
        }
        catch (Exception ex)
        {
            // Any exception while building the command or starting the process is logged at info
            // level and reported as null, the same as a failed check.
            LogManager.LogInfo(ex.ToString());
            return null;
        }
    }

    private static Process StartPowerShellProcess(ProcessStartInfo processStartInfo)
    {
        Process[] beforeProcesses = Process.GetProcessesByName("pwsh");
        var startedProcess = Process.Start(processStartInfo);
        startedProcess?.WaitForExit(1000);

        var afterProcesses = Process.GetProcessesByName("pwsh");
        return afterProcesses.FirstOrDefault(p => !beforeProcesses.Contains(p)) ?? startedProcess;
    }

    /// <summary>
    /// Starts one-shot pipe servers. The command pipe is created when the connection's own
    /// ExecutionMode is NamedPipe or it is a remote console; PrepareExecutionMode also forces
    /// NamedPipe for remote consoles. Each server allows a single instance, writes its payload once
    /// a client connects, and then disposes.
    /// </summary>
    public static void SetupPipes(Connection connection, string pipeName, string sshAskpassNamedPipe, string sshPassword, string command)
    {
        bool isSSHRemoteConsole = connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.SSH;

        if (connection.PowerShell.ExecutionMode == PowerShellExecutionMode.NamedPipe
            || connection.ConnectionType == ConnectionType.PowerShellRemoteConsole)
        {
            var pipe = new System.IO.Pipes.NamedPipeServerStream(pipeName, PipeDirection.Out, 1, System.IO.Pipes.PipeTransmissionMode.Byte);

            pipe.WaitForConnectionAsync().ContinueWith(_ =>
            {
                var sw = new StreamWriter(pipe)
                {
                    AutoFlush = true,
                };

                // Each non-empty line is sent base64-encoded on its own pipe line, so no content
                // can add extra line breaks. Encoding.Default is UTF-8 on .NET Core, which matches
                // the client's UTF8 decoding. Empty lines are dropped, so the client ends its loop
                // when the pipe closes.
                command.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                    .ToList().ForEach(c =>
                    {
                        sw.WriteLine(Convert.ToBase64String(Encoding.Default.GetBytes(c)));
                    });

                sw.Flush();
                // The finally block disconnects and disposes even if waiting for the drain throws.
                // Closing the stream is what ends the client's ReadLine loop.
                try
                {
                    pipe.WaitForPipeDrain();
                }
                finally
                {
                    pipe.Disconnect();
                    sw.Dispose();
                    pipe.Dispose();
                }
            });
        }

        // The askpass pipe is created only for an SSH remote console when both the pipe name and
        // the password are present.
        if (isSSHRemoteConsole && !string.IsNullOrEmpty(sshAskpassNamedPipe) && !string.IsNullOrEmpty(sshPassword))
        {
            var askpassPipe = new System.IO.Pipes.NamedPipeServerStream(sshAskpassNamedPipe, PipeDirection.Out, 1,
                System.IO.Pipes.PipeTransmissionMode.Byte);

            askpassPipe.WaitForConnectionAsync().ContinueWith(_ =>
            {
                var sw = new StreamWriter(askpassPipe)
                {
                    AutoFlush = true,
                    NewLine = "\n",
                };

                // The password is written without a trailing newline; the "\n" NewLine setting
                // affects only WriteLine, which is not used here.
                sw.Write(sshPassword);
                sw.Flush();
                try
                {
                    askpassPipe.WaitForPipeDrain();
                }
                finally
                {
                    askpassPipe.Disconnect();
                    sw.Dispose();
                    askpassPipe.Dispose();
                }
            });
        }
    }

    /// <summary>
    /// Returns the embedded script only when IsEmbeddedScript is set and Command is empty, so a
    /// non-empty Command takes precedence. Variables are substituted unless the connection is a
    /// session script tool type.
    /// </summary>
    private bool GetEmbeddedScript(Connection connection, out string embeddedScript)
    {
        if (connection.PowerShell.IsEmbeddedScript && string.IsNullOrEmpty(connection.PowerShell.Command))
        {
            embeddedScript = connection.PowerShell.EmbeddedScript.Replace("\u0096", "-"); // Parameters with dashes crap

            if (!ConnectionDefinitionManager.IsSessionScriptToolType(connection))
            {
                embeddedScript = VariableManager.ReplaceVariables(Engine, embeddedScript, connection);
            }

            return true;
        }

        embeddedScript = null;
        return false;
    }

    /// <summary>
    /// Precedence: FileName first, then the embedded script saved to a temp file, otherwise false.
    /// Each call that takes the embedded path writes a new GUID-named .ps1 file to the temp
    /// directory.
    /// </summary>
    private bool GetScriptFilePath(Connection connection, out string scriptFilePath)
    {
        if (!string.IsNullOrEmpty(connection.PowerShell.FileName))
        {
            scriptFilePath = connection.PowerShell.FileName;
            return true;
        }

        if (GetEmbeddedScript(connection, out string embeddedScript))
        {
            string scriptFileName = $"{Guid.NewGuid()}.ps1";
            scriptFilePath = FileManager.GetFullPath(FileUtils.Combine(FileManager.TempDirectory, scriptFileName));

            File.WriteAllText(scriptFilePath, embeddedScript);
            return true;
        }

        scriptFilePath = null;
        return false;
    }

    /// <summary>
    /// Prepends the runtimes directory to PATH using ':' as the separator, so executables there are
    /// found before others with the same name. The askpass variable holds temp path + "CoreFxPipe_"
    /// + name, the socket location .NET on Unix uses for a non-rooted pipe name such as the one
    /// SetupPipes receives.
    /// </summary>
    private static void InjectSshCommand(StringBuilder commandBuilder, string askpassNamedPipe, string preconnectionBlob)
    {
        string runtimesDirectory = NativeHelper.GetRuntimesDirectory();

        commandBuilder.AppendLine($"$Env:PATH=\"{runtimesDirectory}:${{Env:PATH}}\"");

        if (!string.IsNullOrEmpty(askpassNamedPipe))
        {
            string pipeFileName = Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + askpassNamedPipe);
            commandBuilder.AppendLine($"$Env:SSH_ASKPASS_NAMED_PIPE=\"{pipeFileName}\"");
        }

        if (!string.IsNullOrEmpty(preconnectionBlob))
        {
            // The pre-connection blob is placed inside a double-quoted PowerShell string and
            // exported as an environment variable for processes started from the session.
            commandBuilder.AppendLine($"$Env:SSH_PCB=\"{preconnectionBlob}\"");
        }
    }

    /// <summary>
    /// Resolves the effective mode: a remote console always uses NamedPipe, Default takes the
    /// global option, and EncodedScript is treated as Encoded. It then adds one execution switch,
    /// or none when Encoded or Runspace has an empty script or the mode matches no case.
    /// </summary>
    private static void PrepareExecutionMode(Connection connection, StringBuilder command, ProcessArgumentBuilder argumentBuilder, string pipeName, string sshPipeName = null)
    {
        PowerShellExecutionMode executionMode = connection.PowerShell.ExecutionMode;

        if (connection.ConnectionType == ConnectionType.PowerShellRemoteConsole)
        {
            executionMode = PowerShellExecutionMode.NamedPipe;
        }

        if (executionMode == PowerShellExecutionMode.Default)
        {
            executionMode = OptionManager.Options.PowerShellExecutionMode;
        }

        if (executionMode == PowerShellExecutionMode.EncodedScript)
        {
            executionMode = PowerShellExecutionMode.Encoded;
        }

        switch (executionMode)
        {
            case PowerShellExecutionMode.Encoded:
                // -EncodedCommand expects base64 of UTF-16LE text, which is what Encoding.Unicode
                // produces.
                var arguments = Encoding.Unicode.GetBytes(command.ToString());
                string encodedArgumentValue = arguments.EncodeBase64();

                if (SystemService.IsDevelopmentComputer && connection.PowerShell.Debug)
                {
                    UIManager.ShowMessage(command.ToString());
                }

                if (arguments.Length == 0) { return;}

                argumentBuilder.AddValue("-EncodedCommand " + encodedArgumentValue);
                break;
            case PowerShellExecutionMode.Runspace:
                // Lines are trimmed and joined with spaces into a single -Command value, so
                // statement boundaries depend on the semicolons the builders append.
                var argumentValue = string.Join(" ", command.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));

                if (string.IsNullOrWhiteSpace(argumentValue)) { return; }

                argumentBuilder.AddValue("-Command " + argumentValue);
                break;
            // Only the bootstrap goes on the command line: both function definitions, then a call
            // to Invoke-PSCmdClient with pipeName. The built script, including any credential
            // lines, travels over the pipe that SetupPipes serves.
            case PowerShellExecutionMode.NamedPipe:

                var bootstrapScripts = new List<string>();
                bootstrapScripts.AddRange(new[] { 
                    UnprotectSecureString,
                    InvokePSCmdClient,
                    "Invoke-PSCmdClient " + pipeName
                });

                var bootstrapScript = string.Join(Environment.NewLine, bootstrapScripts);
                string encodedArgumentValue2 = Encoding.Unicode.GetBytes(bootstrapScript).EncodeBase64();

                if (SystemService.IsDevelopmentComputer && connection.PowerShell.Debug)
                {
                    UIManager.ShowMessage(pipeName);
                }

                argumentBuilder.AddValue("-EncodedCommand " + encodedArgumentValue2);
                break;
        }
    }
}
