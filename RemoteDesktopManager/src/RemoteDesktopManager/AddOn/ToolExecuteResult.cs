using System.Diagnostics;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// What running a tool started: its process, if any.
    /// </summary>
    public class ToolExecuteResult
    {
        public ToolExecuteResult(Process process)
        {
            Process = process;
        }

        public Process Process { get; }
    }
}
