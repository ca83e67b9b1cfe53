using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// What a session tool's run left: a process it started is watched, and when it ends with an error (a non-zero
        /// exit code) the user is told. A tool that started no process (a typing macro, a template) leaves nothing to do.
        /// </summary>
        private static void ProcessToolExecuteResult(Connection connection, string name, Daldevel.Drawing.Image image, ToolExecuteResult result)
        {
            var process = result?.Process;
            if (process == null)
                return;

            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) =>
            {
                if (process.ExitCode != 0)
                    AppKit.NSApplication.SharedApplication.InvokeOnMainThread(() => Kernel.UIService.ShowWarningMessage(MsgResources.ScriptExecutionResultedInErrors));
            };
        }
    }
}
