/*
 * Details of one runspace script run: success flag, messages, HTTP status and stack trace.
 * PowerShellErrorMessages starts as an empty list, so entries can be added without a null check.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.PowerShellRun
{
    public class RunspaceExecutionResult
    {
        public string ExceptionMessage { get; set; }
        public string ExecutionMessage { get; set; }
        public int HttpStatusCode { get; set; }
        public string HttpStatusMessage { get; set; }
        public List<string> PowerShellErrorMessages { get; set; } = new List<string>();
        public string StackTrace { get; set; }
        public bool Success { get; set; }
    }
}
