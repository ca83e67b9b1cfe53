using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the entry runs and asks around its opening and closing: commands, scripts, macros, prompts, and the
    /// comment, ticket number and log settings of its activity log.
    /// </summary>
    [Serializable]
    public class ConnectionEvents : BaseConnection
    {
        public string AfterConnectionCommandLine { get; set; }
        public string AfterConnectionCopyToClipboard { get; set; }
        public string AfterConnectionEmbeddedPowerShellScript { get; set; }
        public string AfterConnectionMacroScriptID { get; set; }
        public string AfterConnectionPromptMessage { get; set; }
        public string AfterConnectionScriptFileName { get; set; }
        public string AfterConnectionTypingMacro { get; set; }
        public int AfterConnectionTypingMacroCommandDelayValue { get; set; }
        public int AfterConnectionTypingMacroDelayValue { get; set; }
        public string AfterConnectionTypingMacroID { get; set; }
        public int AfterConnectionTypingMacroInitialDelay { get; set; }
        public string AfterConnectionTypingMacroPassword { get; set; }
        public string AfterConnectionTypingMacroSafePassword { get; set; }
        public string AfterDisconnectionCommandLine { get; set; }
        public string AfterDisconnectionCopyToClipboard { get; set; }
        public string AfterDisconnectionEmbeddedPowerShellScript { get; set; }
        public string AfterDisconnectionMacroScriptID { get; set; }
        public string AfterDisconnectionPromptMessage { get; set; }
        public string AfterDisconnectionScriptFileName { get; set; }
        public string BeforeConnectionCommandLine { get; set; }
        public string BeforeConnectionCopyToClipboard { get; set; }
        public string BeforeConnectionEmbeddedPowerShellScript { get; set; }
        public string BeforeConnectionMacroScriptID { get; set; }
        public string BeforeConnectionPromptMessage { get; set; }
        public string BeforeConnectionSafePassCode { get; set; }
        public string BeforeConnectionScriptFileName { get; set; }
        public string BeforeDisconnectionCommandLine { get; set; }
        public string BeforeDisconnectionCopyToClipboard { get; set; }
        public string BeforeDisconnectionEmbeddedPowerShellScript { get; set; }
        public string BeforeDisconnectionMacroScriptID { get; set; }
        public string BeforeDisconnectionPromptMessage { get; set; }
        public string BeforeDisconnectionScriptFileName { get; set; }
        public bool CloseCommentIsRequired { get; set; }
        public bool CloseCommentPrompt { get; set; }
        public LogsMode CloseLogsMode { get; set; }
        public bool CredentialViewedCommentIsRequired { get; set; }
        public bool CredentialViewedPrompt { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public (bool, string TicketNumber) LogTicketNumber { get; set; }
        public bool OpenCommentIsRequired { get; set; }
        public bool OpenCommentPrompt { get; set; }
        public bool OpenCommentPromptOnBrowserExtensionLink { get; set; }
        public LogsMode OpenLogsMode { get; set; }
        public bool TicketNumberIsRequiredOnClose { get; set; }
        public bool TicketNumberIsRequiredOnCredentialViewed { get; set; }
        public bool TicketNumberIsRequiredOnOpen { get; set; }
        public LogsMode ViewLogsMode { get; set; }
        public bool WarnIfAlreadyOpened { get; set; }

        /// <summary>
        /// True while nothing is set: no command, script, macro or prompt, and every log and comment setting at its default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsEmpty => HasOnlyDefaultValues();
    }
}
