/*
 * Launches a connection's command line as a local process. PrepareProcessStartInfo joins the
 * command and its extra arguments, can prompt for up to five parameter values and format them in,
 * then splits the executable from its arguments, expands variables and chooses a working
 * directory. Connect starts a process from that info and can block until it exits. It reports
 * launch failures to the log and the user. A null return at any step means nothing is opened.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using Client;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor), false)]
public class CommandLineConnector : BaseConnector
{
    public static string GetNewCommandLineWithCustomParameters(string commandLine, string parameter1Value, string parameter2Value, string parameter3Value, string parameter4Value, string parameter5Value)
    {
        try
        {
            // Prepending {0} with an empty string moves the user values to indexes 1 to 5.
            // "app.exe /u:{1} /p:{2}" with "bob" and "x" becomes "app.exe /u:bob /p:x". An index
            // above 5 or an unpaired brace throws FormatException, which is caught below.
            return string.Format("{0}" + commandLine, new object[] { string.Empty, parameter1Value, parameter2Value, parameter3Value, parameter4Value, parameter5Value });
        }
        catch (Exception e)
        {
            Kernel.UIService.ShowErrorMessage(MsgResources.UnableToCreateCommandLine + Environment.NewLine + e.Message);
            // An empty result makes PrepareProcessStartInfo abort, the same as a cancelled prompt.
            return string.Empty;
        }
    }

    public static ProcessStartInfo PrepareProcessStartInfo(Connection connection)
    {
        if (connection == null)
            return null;

        var commandLine = string.IsNullOrWhiteSpace(connection.Cmd.Arguments) ? connection.CommandLine : $"{connection.CommandLine} {connection.Cmd.Arguments}";

        // The prompt appears only when at least one parameter has a data type and prompting is
        // enabled. Otherwise any placeholders stay in the command line as typed.
        if (connection.Cmd.Parameter1DataType != CmdParamDataType.None
            || connection.Cmd.Parameter2DataType != CmdParamDataType.None
            || connection.Cmd.Parameter3DataType != CmdParamDataType.None
            || connection.Cmd.Parameter4DataType != CmdParamDataType.None
            || connection.Cmd.Parameter5DataType != CmdParamDataType.None)
        {
            if (connection.Cmd.PromptForParametersOnOpen)
            {
                var window = new PromptCmdParametersWindow(connection);
                try
                {
                    // Any response other than OK cancels the launch.
                    if (window.Run() != (int)Gtk.ResponseType.Ok)
                    {
                        return null;
                    }

                    commandLine = GetNewCommandLineWithCustomParameters(commandLine, window.Parameter1Value, window.Parameter2Value, window.Parameter3Value, window.Parameter4Value, window.Parameter5Value);
                    if (string.IsNullOrWhiteSpace(commandLine))
                    {
                        return null;
                    }
                }
                finally 
                { 
                    // The window is disposed on every path, including the early returns above.
                    window.Dispose(); 
                }
            }
        }

        commandLine = commandLine.Trim();

        var filename = commandLine;
        string arguments = null;

        // Splitting happens before variable expansion, so the boundary between executable and
        // arguments is found in the raw text rather than in expanded values.
        var commandLineParts = FileUtils.SplitExecutableAndParams(commandLine);
        if (commandLineParts.Length > 0) filename = commandLineParts[0]; 
        if (commandLineParts.Length > 1) arguments = commandLineParts[1];

        if (arguments != null) arguments = VariableManager.ExpandVariables(arguments) ;
        filename = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(filename));
        // Names such as ".\tools\app.exe" are made absolute. Other relative names are passed to
        // ProcessStartInfo unchanged.
        if (filename.StartsWith("."))
        {
            filename = FileUtils.GetFullPath(filename);
        }
        
        var processStartInfo = new ProcessStartInfo(filename, arguments);

        // With the default working directory, the process starts in the executable's folder. If
        // that path resolves to empty, no working directory is set and the custom directory is not
        // used either.
        if (connection.Cmd.UseDefaultWorkingDirectory)
        {
            var fullPath = FileUtils.GetFullPath(filename);

            if (!string.IsNullOrEmpty(fullPath)) processStartInfo.WorkingDirectory = StringUtils.NullToEmpty(System.IO.Path.GetDirectoryName(fullPath));
        }
        else if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory))
        {
            processStartInfo.WorkingDirectory = StringUtils.RemoveQuotes(connection.CommandLineWorkingDirectory);
        }

        return processStartInfo;
    }

    public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
    {
        var info = PrepareProcessStartInfo(connection);
        if (info == null) return null;

        try
        {
            var process = Process.Start(info);

            // Waiting blocks the calling thread until the process ends. Process.Start can return
            // null when no new process is started, hence the null-conditional.
            if (connection.CommandLineWaitForApplicationToExit) process?.WaitForExit();

            return new ConnectionResult(ConnectionType.CommandLine, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
        }
        catch (Win32Exception e)
        {
            // Only a Win32Exception is turned into a message. It shows the unexpanded command
            // line, and any other exception passes to the caller.
            var message = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, connection.CommandLine, e.Message);
            LogManager.LogInfo(message);
            Kernel.UIService.ShowErrorMessage(message);
            return null;
        }
    }
}
