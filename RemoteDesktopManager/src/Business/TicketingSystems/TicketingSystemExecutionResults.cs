/*
 * Script run result that also carries the tickets parsed from the script output. Tickets starts
 * empty. The second constructor keeps the given RunspaceExecutionResult object itself as
 * ExecutionInfo.
 */
using Daldevel.RemoteDesktopManager.Business.PowerShellRun;
using RemoteDesktopManager.Business.Shared.Ticketing;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    public class TicketingSystemExecutionResults : PowerShellScriptExecutionResult
    {
        public List<TicketingServiceTicket> Tickets { get; set; } = new List<TicketingServiceTicket>();
        public TicketingSystemExecutionResults()
        {
        }

        public TicketingSystemExecutionResults(RunspaceExecutionResult executionInfo) : this()
        {
            this.ExecutionInfo = executionInfo;
        }
    }
}
