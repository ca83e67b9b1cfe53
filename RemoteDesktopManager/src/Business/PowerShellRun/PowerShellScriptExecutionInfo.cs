/*
 * Inputs for a PowerShell script run: the script text, the named parameters passed to it, and
 * separate credentials for the runspace, the script and an API.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldevel.RemoteDesktopManager.Business.PowerShellRun
{
    public class PowerShellScriptExecutionInfo
    {
        public PSCredential ApiCreds { get; set; }
        public IDictionary<string, object> ParameterPairs { get; set; }
        public PSCredential RunspaceCreds { get; set; }
        public string Script { get; set; }
        public PSCredential ScriptCreds { get; set; }
    }
}
