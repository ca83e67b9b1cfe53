/*
 * Runs an AppleScript session tool through osascript. An embedded script is first written to a
 * temp file, and that file's path replaces the command line. The command line is then rewritten as
 * an osascript call followed by the script's arguments and handed to the command-line connector.
 * The connector's process becomes the tool result.
 */
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AppleScriptSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session, Managers.ConnectionEngine engine = null)
        {
            base.Execute(sessionToolConnection, session, engine);

            if (sessionToolConnection.Script.IsEmbeddedScript)
            {
                // A fresh GUID name gives each run its own temp script file, so runs do not
                // overwrite each other's scripts.
                string tempFileName = System.Guid.NewGuid().ToString();
                tempFileName = FileUtils.Combine(Kernel.FileService.TempDirectory, tempFileName);

                System.IO.File.WriteAllText(Kernel.FileService.GetFullPath(tempFileName), sessionToolConnection.Script.EmbeddedScript);

                sessionToolConnection.CommandLine = tempFileName;
            }

            sessionToolConnection.CommandLine = $"osascript {StringUtils.EnsureQuote(sessionToolConnection.CommandLine, false)} {sessionToolConnection.Script.Arguments}";

            var result = Kernel.ConnectorFactory.ConnectorForConnectionTypeDescriptor(new CommandLineConnectionTypeDescriptor()).Connect(sessionToolConnection);
            // A null connect result is passed on as null rather than as a tool result.
            if (result == null)
                return null;

            return new ToolExecuteResult(result.Process);
        }
    }
}
