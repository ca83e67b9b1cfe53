/*
 * Launches an external program from a command-line connection. PrepareProcessStartInfo merges the
 * command line with its extra arguments, can ask the user for up to five custom parameters, splits
 * the text into executable and arguments, expands variables and picks a working directory. Connect
 * starts a process from that info, can block until it exits, and wraps the process in a
 * ConnectionResult. A null return from either method means the launch was abandoned.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Client;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Interfaces;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor), false)]
    public class CommandLineConnector : BaseCoreConnector
    {
        public CommandLineConnector(ConnectionEngine engine) : base(engine)
        {
        }

        public ProcessStartInfo PrepareProcessStartInfo(Connection connection)
        {
            if (connection == null)

                return null;

            // Extra arguments are appended with one space only when they contain non-whitespace;
            // for example, command line "ping" with arguments "-t host" gives "ping -t host".
            var commandLine = string.IsNullOrWhiteSpace(connection.Cmd.Arguments) ? connection.CommandLine : connection.CommandLine + " " + connection.Cmd.Arguments;

            if (connection.Cmd.Parameter1DataType != CmdParamDataType.None
                || connection.Cmd.Parameter2DataType != CmdParamDataType.None
                || connection.Cmd.Parameter3DataType != CmdParamDataType.None
                || connection.Cmd.Parameter4DataType != CmdParamDataType.None
                || connection.Cmd.Parameter5DataType != CmdParamDataType.None)
            {

                // The dialog appears only when at least one of the five parameter types is set and
                // prompting on open is enabled; otherwise the command line is used as it is.
                if (connection.Cmd.PromptForParametersOnOpen)
                {
                    using (var window = new PromptCmdParametersWindow(this.Engine, connection))
                    {
                        // Any response other than Ok, such as closing the dialog, cancels the
                        // launch.
                        if (window.Run() != (int)Gtk.ResponseType.Ok)
                            return null;
                        commandLine = GetNewCommandLineWithCustomParameters(commandLine, window.Parameter1Value, window.Parameter2Value, window.Parameter3Value, window.Parameter4Value, window.Parameter5Value);
                        if (string.IsNullOrWhiteSpace(commandLine))
                            return null;
                    }
                }
            }

            commandLine = commandLine.Trim();

            //split arguments
            var fileName = commandLine;
            string arguments = null;
            // Element 0 is the executable and element 1 the rest; when the split yields nothing,
            // the whole trimmed line stays the file name and arguments remain null.
            string[] splitted = FileUtils.SplitExecutableAndParams(commandLine);

            if (splitted.Length != 0)
            {
                fileName = splitted[0];
            }

            if (splitted.Length > 1)
            {
                arguments = splitted[1];
            }

            if (arguments != null)
            {
                arguments = VariableManager.ExpandVariables(base.Engine, arguments);
            }

            // Variables are expanded before quotes are stripped, so quotes that wrapped a variable
            // are also removed from the expanded path.
            fileName = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(base.Engine, fileName));

            //variable, pathname, executable or protocol
            if (fileName.StartsWith("."))
            {
                //file name is relative to the RDM executable path
                fileName = FileUtils.GetFullPath(fileName);
            }

            var startInfo = new ProcessStartInfo(fileName, arguments);

            //Set the working directory to application default
            if (connection.Cmd.UseDefaultWorkingDirectory)
            {
                // The working directory becomes the folder of the resolved executable; when
                // GetFullPath returns nothing, it is left unset.
                var fullpath = FileUtils.GetFullPath(fileName);

                if (!string.IsNullOrEmpty(fullpath))
                {
                    startInfo.WorkingDirectory = StringUtils.NullToEmpty(Path.GetDirectoryName(fullpath));
                }
            }
            else if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory))
            {
                startInfo.WorkingDirectory = StringUtils.RemoveQuotes(connection.CommandLineWorkingDirectory);
            }

            return startInfo;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var startInfo = PrepareProcessStartInfo(connection);

            if (startInfo == null)
                return null;

            try
            {
                var proc = Process.Start(startInfo);

                // Waiting blocks the calling thread until the program exits. proc can be null when
                // Process.Start starts no new process, and then the wait is skipped.
                if (connection.CommandLineWaitForApplicationToExit)
                    proc?.WaitForExit();

                return new ConnectionResult(ConnectionType.OpenIn, 
                                            connection, 
                                            openConnectionMode,
                                            proc,
                                            BusinessSessionRecordingParameters.Get());
            }
            catch (Win32Exception ex)
            {
                // Only a Win32Exception, such as one raised when the file cannot be found, is
                // logged and shown to the user; other exceptions propagate to the caller.
                string errMsg = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, connection.CommandLine, ex.Message);
                LogManager.LogInfo(errMsg);
                UIService.ShowErrorMessage(errMsg);
                return null;
            }
        }
    }
}
