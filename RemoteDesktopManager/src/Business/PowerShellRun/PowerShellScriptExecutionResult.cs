/*
 * Outcome of a PowerShell script run: the objects the script wrote, paging data and run details.
 * Success is false whenever ExecutionInfo is null.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Daldevel.RemoteDesktopManager.Business.PowerShellRun
{
    public class PowerShellScriptExecutionResult
    {
        public RunspaceExecutionResult ExecutionInfo { get; set; }
        public string NextPageUri { get; set; }

        public Collection<PSObject> PSOutput { get; set; }

        public bool Success => ExecutionInfo != null && ExecutionInfo.Success;

        public int TotalResults { get; set; }
    }
}
