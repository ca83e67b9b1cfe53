using Daldevel.RemoteDesktopManager.Business.PowerShellRun;
using System;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    public class TicketingSystemInvocationInfo : PowerShellScriptExecutionInfo
    {
        /// <summary>
        /// Gets or sets the scripting APIs base URI, used to generate directional URLs such as results nextPageUri.
        /// </summary>
        public Uri BaseUri { get; set; }

        /// <summary>
        /// When set, it replaces the query BuildQuery would make.
        /// </summary>
        public string CustomQuery { get; set; }
    }
}
