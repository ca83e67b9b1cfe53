/*
 * Runs a PowerShell session tool on macOS. It writes an AppleScript to a temporary file that tells
 * Terminal to run the script through pwsh -c, then launches osascript on that file through the
 * command-line connector. The started process is returned, or null when the connector gives no
 * result.
 */
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.IO;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PowerShellLocalSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session, ConnectionEngine engine)
        {
            base.Execute(sessionToolConnection, session, engine);

            var name = Guid.NewGuid().ToString();

            name = Daldevel.Hub.Interoperability.Common.FileUtils.Combine(FileService.TempDirectory, name);
            
            string innerScript;
            if (sessionToolConnection.PowerShell.IsEmbeddedScript)
            {
                // Double quotes are escaped for the AppleScript string literal, and newlines
                // become semicolons, so a two-line script Get-Date then Get-Host runs as
                // Get-Date;Get-Host on one pwsh line.
                innerScript = sessionToolConnection.PowerShell.EmbeddedScript.Replace("\"", "\\\"").Replace("\n", ";");
            }
            else
            {
                innerScript = sessionToolConnection.PowerShell.Command.Replace("\"", "\\\"");
            }
            
            // Terminal opens a new window when none exist, and otherwise runs the command in
            // window 1.
            var script = $"tell application \"Terminal\"\n" +
                         "\tactivate\n" +
                         $"\tset powershellCommand to \"pwsh -c '{innerScript}'\"\n" +                         "\tif (count of windows) is 0 then\n" +                         "\t\tdo script powershellCommand\n" +                         "\telse\n" +                         "\t\tdo script powershellCommand in window 1\n" +                         "\tend if\n" +                         "end tell";

            File.WriteAllText(FileService.GetFullPath(name), script);

            // The temp file path is then wrapped into the osascript command line, followed by the
            // script arguments.
            sessionToolConnection.CommandLine = name;
            sessionToolConnection.CommandLine = $"osascript {sessionToolConnection.CommandLine} {sessionToolConnection.Script.Arguments}";

            var local = new CommandLineConnectionTypeDescriptor();

            ConnectionResult result = ConnectorFactory.ConnectorForConnectionTypeDescriptor(local).Connect(sessionToolConnection, OpenConnectionMode.Normal);
            
            return result != null ? new ToolExecuteResult(result.Process) : null;
        }
        
       
    }



}
