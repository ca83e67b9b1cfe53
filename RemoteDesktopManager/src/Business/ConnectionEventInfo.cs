/*
 * Holds the settings of one connection event as plain settable properties with no behavior of its
 * own; EventType gives the kind of event, and the remaining properties cover command lines,
 * PowerShell and script options, prompts and timing.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionEventInfo
    {
        /// <summary>
        /// Strings assigned here start empty rather than null, UseDefaultWorkingDirectory starts
        /// true and Timeout starts at 60.
        /// </summary>
        public ConnectionEventInfo()
        {
            this.CommandLine = string.Empty;
            this.PromptMessage = string.Empty;
            this.ScriptFileName = string.Empty;
            this.PassCode = string.Empty;
            this.UseDefaultWorkingDirectory = true;
            this.Timeout = 60;
            this.MacroScriptConnectionID = string.Empty;
            this.EmbeddedPowerShellScript = string.Empty;
        }

        public string CommandLine { get; set; }

        public string CopyToClipboard { get; set; }

        public string EmbeddedPowerShellScript { get; set; }

        public ConnectionEventType EventType { get; set; }

        public string MacroScriptConnectionID { get; set; }

        public string PassCode { get; set; }

        public int Pause { get; set; }

        public bool PowerShellNoExit { get; set; }

        public bool PowerShellResizeWindow { get; set; }

        public bool PowerShellRunIn64Bits { get; set; }

        public string PromptMessage { get; set; }

        public bool RunAsAdmin { get; set; }

        public bool RunIn64Bits { get; set; }

        public string ScriptFileName { get; set; }

        public int Timeout { get; set; }

        public bool UseDefaultWorkingDirectory { get; set; }

        public int WaitBeforeStart { get; set; }

        public bool WaitForExit { get; set; }
    }
}
