/*
 * Turns a command-line connection into a macOS bash invocation and starts it.
 * PrepareProcessStartInfo may first prompt for up to five custom parameters and substitute them
 * into the command line. It then splits the line into an executable and its arguments and expands
 * variables in both. It rewrites them into single-quoted shell text and appends steps that pause
 * briefly and ask System Events to bring the parent process to the front. Connect starts the
 * prepared process, activates Terminal, and optionally waits for the process to exit.
 */
using System;
using System.ComponentModel;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using System.Diagnostics;
using Core.Components;
using AppKit;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor), false)]
    public class CommandLineConnector : BaseConnector
    {
        public CommandLineConnector()
            : base()
        {
        }

        /// <summary>
        /// Substitutes prompted values into {1}..{5} placeholders of the command line. Prepending
        /// "{0}" and passing an empty string at index 0 makes the parameter numbers match their
        /// positions. For example, "ssh {1}@{2}" with "user" and "host" becomes "{0}ssh {1}@{2}"
        /// and then "ssh user@host".
        /// </summary>
        public static string GetNewCommandLineWithCustomParameters(string commandLine, string parameter1Value, string parameter2Value, string parameter3Value, string parameter4Value, string parameter5Value)
        {
            try
            {
                string newCommandLine = "{0}" + commandLine;
                object[] propertyValues = new object[] { string.Empty, parameter1Value, parameter2Value, parameter3Value, parameter4Value, parameter5Value };
                return string.Format(newCommandLine, propertyValues);
            }
            catch (Exception ex)
            {
                // A malformed format string, such as a stray brace or an index above {5}, lands
                // here; the empty return makes PrepareProcessStartInfo give up.
                UIService.ShowErrorMessage(MsgResources.UnableToCreateCommandLine + Environment.NewLine + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null when there is no connection, when the parameter prompt is cancelled, or
        /// when substitution fails. Otherwise it returns a ProcessStartInfo that runs /bin/bash
        /// with the assembled command text.
        /// </summary>
        public static ProcessStartInfo PrepareProcessStartInfo(Connection connection)
        {
            if (connection == null)
                return null;

            string commandLine = connection.CommandLine;

            // The prompt is shown only when at least one parameter has a data type; otherwise the
            // stored command line is used as is.
            if (connection.Cmd.Parameter1DataType != CmdParamDataType.NotSet
                || connection.Cmd.Parameter2DataType != CmdParamDataType.NotSet
                || connection.Cmd.Parameter3DataType != CmdParamDataType.NotSet
                || connection.Cmd.Parameter4DataType != CmdParamDataType.NotSet
                || connection.Cmd.Parameter5DataType != CmdParamDataType.NotSet)
            {
                var form = new PromptCmdParametersViewController(connection.Cmd, true);
                if (DialogHelper.RunSheetForController(form) == System.Windows.Forms.DialogResult.OK)
                {
                    commandLine = GetNewCommandLineWithCustomParameters(connection.CommandLine, form.Parameter1Value, form.Parameter2Value, form.Parameter3Value, form.Parameter4Value, form.Parameter5Value);
                    if (String.IsNullOrWhiteSpace(commandLine))
                        return null;
                }
                else
                    return null;
            }

            commandLine = commandLine.Trim();
            var executable = commandLine;
            string args = null;

            // With no separate arguments, args stays null and the whole trimmed line is the
            // executable.
            var values = Daldevel.Hub.Interoperability.Common.FileUtils.SplitExecutableAndParams(commandLine);
            if (values.Length >= 1)
                executable = values[0];
            if (values.Length >= 2)
                args = values[1];

            if (args != null)
                args = VariableManager.ExpandVariables(args);

            // Quotes are removed after variable expansion so the executable can be requoted
            // uniformly below; a "./" path is resolved against the current process directory.
            executable = StringUtils.RemoveQuotes(VariableManager.ExpandVariables(executable));
            if (executable.StartsWith(@"./"))
            {
                executable = System.IO.Path.GetFullPath(executable);
            }
            executable = ConvertQuotedStringAndCleanIt(executable);
            // Returns null or whitespace unchanged; otherwise every converted piece ends with ';'.
            args = ConvertStringQuotedSemiColonCharToSingleQuote(args);

            var psStartInfo = new StringBuilder();

            psStartInfo.Append("-l");
            psStartInfo.Append(" sh");

            // The cd prefix is added only when a custom directory is chosen and non-empty; the
            // directory is single-quoted the same way as the executable.
            if (!connection.Cmd.UseDefaultWorkingDirectory)
            {
                if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory))
                {
                    psStartInfo.AppendFormat(" cd {0}; ", ConvertQuotedStringAndCleanIt(connection.CommandLineWorkingDirectory));
                }
            }

            // With args "-p 22", this produces " '/usr/bin/ssh' -p 22;". With null args, it
            // produces " '/usr/bin/ssh' " and the ';' below closes it.
            psStartInfo.AppendFormat(" {0} {1}", executable, args);
            // Converted arguments already end with ';'; a second one would be a shell syntax error.
            if (string.IsNullOrWhiteSpace(args))
                psStartInfo.Append(";");
            // After a short pause, osascript asks System Events to make the process whose unix id
            // is the shell's $PPID frontmost; its output and errors are discarded.
            psStartInfo.Append(" sleep 0.2;");

            psStartInfo.Append(" osascript -e \'");
            psStartInfo.Append("tell application \"System Events\"");
            psStartInfo.Append(" to set the frontmost of the first process whose unix id is $PPID to true\'");
            psStartInfo.Append(" >/dev/null 2>&1");

            var process = new ProcessStartInfo("/bin/bash", psStartInfo.ToString())
            {
                UseShellExecute = connection.Cmd.UseShellExecute,
            };

            return process;
        }

        /// <summary>
        /// Returns null when preparation yields nothing or when starting fails with a
        /// Win32Exception; other exceptions propagate.
        /// </summary>
        public override Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var process = PrepareProcessStartInfo(connection);
            if (process == null)
                return null;

            try
            {
                var p = Process.Start(process);

                // Only the first running Terminal instance is activated, with all its windows; no
                // activation happens if none is running.
                var selectedApps = NSRunningApplication.GetRunningApplications("com.apple.Terminal");
                if (!ArrayUtils.IsNullOrEmpty(selectedApps))
                {
                    var result = selectedApps[0].Activate(NSApplicationActivationOptions.ActivateAllWindows);
                }

                // Waiting blocks the calling thread until the started process exits.
                if (connection.CommandLineWaitForApplicationToExit)
                {
                    p.WaitForExit();
                }

                return new Business.Connectors.Results.ConnectionResult(ConnectionType.CommandLine, connection, openConnectionMode, p);
            }
            catch (Win32Exception exception)
            {
                // The failure is both logged and shown to the user, and then the method falls
                // through to return null.
                string message = string.Format(MsgResources.UnableToExecuteTheCommandLineXCrLfCrLfY, connection.CommandLine, exception.Message);
                LogManager.LogInfo(message);
                bool ignore = UIService.ShowErrorMessage(message, false);
            }

            return null;
        }

        /// <summary>
        /// Wraps a value in single quotes for the shell. One leading and one trailing double quote
        /// are stripped, single quotes are added at either end if missing, and inner single quotes
        /// become '\''. For example, "it's" in double quotes becomes 'it'\''s'. Null or whitespace
        /// is returned unchanged.
        /// </summary>
        private static string ConvertQuotedStringAndCleanIt(string value)
        {
            if (String.IsNullOrWhiteSpace(value))
                return value;

            if (value.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(1);
            }

            if (value.EndsWith("\"", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(0, value.Length - 1);
            }

            if (value.StartsWith("'", StringComparison.OrdinalIgnoreCase) == false)
            {
                value = "'" + value;
            }

            if (value.EndsWith("'", StringComparison.OrdinalIgnoreCase) == false)
            {
                value = value + "'";
            }

            // A lone double quote reduces to a single "'" of length 1, which yields the empty
            // quoted string ''.
            return value.Length > 1 ? "'" + value.Substring(1, value.Length - 2).Replace("'", "'\\''") + "'" : "''";
        }

        /// <summary>
        /// Splits on ';' and rejoins pieces between one that starts with a double quote and one
        /// that ends with one, so quoted semicolons survive. Each group is single-quoted, and every
        /// piece is emitted with a trailing ';'. For example, "x;y" in double quotes followed by
        /// ";-b" gives ['x;y', '-b'] joined as 'x;y';-b;.
        /// </summary>
        private static string ConvertStringQuotedSemiColonCharToSingleQuote(string arguments)
        {
            if (String.IsNullOrWhiteSpace(arguments))
                return arguments;

            var argumentsList = arguments.Split(";".ToCharArray());
            arguments = string.Empty;

            var currentArg = string.Empty;

            foreach (var argument in argumentsList)
            {
                // A quote is recognised only at the start or end of a ';'-delimited piece, not in
                // its middle.
                if (argument.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
                {
                    currentArg = argument;
                }
                else if (currentArg.Length > 0)
                {
                    currentArg = currentArg + ";" + argument;
                }

                if (argument.EndsWith("\"", StringComparison.OrdinalIgnoreCase))
                {
                    arguments = arguments + ConvertQuotedStringAndCleanIt(currentArg) + ";";
                    currentArg = string.Empty;
                }
                else if (currentArg.Length == 0)
                    arguments = arguments + argument + ";";
            }

            return arguments;
        }
    }
}
