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
        public bool AfterConnectionTypingMacroConsiderLineBreakAsEnter { get; set; }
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

        // Read and written by the macOS editor of the entry's events (ConnectionEventsModel).
        public AfterConnectionMacroMode AfterConnectionMode { get; set; }
        public int AfterConnectionPause { get; set; }
        public bool AfterConnectionPowerShellNoExit { get; set; }
        public bool AfterConnectionPowerShellResizeWindow { get; set; }
        public bool AfterConnectionPowerShellRunIn64Bits { get; set; }
        public bool AfterConnectionRunAsAdmin { get; set; }
        public bool AfterConnectionRunIn64Bits { get; set; }
        public int AfterConnectionTimeout { get; set; }
        public bool AfterConnectionTypingMacroEnabled { get; set; }
        public bool AfterConnectionUseDefaultWorkingDirectory { get; set; }
        public int AfterConnectionWaitBeforeStart { get; set; }
        public bool AfterConnectionWaitForExit { get; set; }
        public PortKnock[] AfterDisconnectionPortKnocks { get; set; } = [];
        public int AfterDisconnectionPortKnockInterval { get; set; }
        public int AfterDisconnectionPortKnockVerboseLevel { get; set; }
        // The IP version the port knocks go out on (the GTK editor's protocol combo).
        public InternetProtocol AfterDisconnectionPortKnockProtocol { get; set; }
        public bool AfterDisconnectionPowerShellNoExit { get; set; }
        public bool AfterDisconnectionPowerShellResizeWindow { get; set; }
        public bool AfterDisconnectionPowerShellRunIn64Bits { get; set; }
        public int AfterDisconnectionWaitBeforeStart { get; set; }
        public bool AfterDisconnectionWaitForExit { get; set; }
        public ConnectionEventType BeforeConnectionEvent { get; set; }
        public ConnectionEventType AfterConnectionEvent { get; set; }
        public ConnectionEventType BeforeDisconnectionEvent { get; set; }
        public ConnectionEventType AfterDisconnectionEvent { get; set; }
        public EventMessagePromptMode BeforeConnectionMessagePromptMode { get; set; }
        public string BeforeConnectionPassCode { get; set; }
        public PortKnock[] BeforeConnectionPortKnocks { get; set; } = [];
        public int BeforeConnectionPortKnockInterval { get; set; }
        public int BeforeConnectionPortKnockVerboseLevel { get; set; }
        public InternetProtocol BeforeConnectionPortKnockProtocol { get; set; }
        public BeforeConnectionPowerOnMode BeforeConnectionPowerOnMode { get; set; }
        public bool BeforeConnectionPowerShellNoExit { get; set; }
        public bool BeforeConnectionPowerShellResizeWindow { get; set; }
        public bool BeforeConnectionPowerShellRunIn64Bits { get; set; }
        public int BeforeConnectionPowerShellTimeout { get; set; }
        public bool BeforeConnectionPromptMessageLate { get; set; }
        public bool BeforeConnectionProtectMessagePromptVariable { get; set; }
        public int BeforeConnectionWOLPortScanTimeout { get; set; }
        public int BeforeConnectionWOLRetryCount { get; set; }
        public int BeforeConnectionWaitBeforeStart { get; set; }
        public bool BeforeConnectionWaitForExit { get; set; }
        public int BeforeDisconnectionPause { get; set; }
        public bool BeforeDisconnectionPowerShellNoExit { get; set; }
        public bool BeforeDisconnectionPowerShellResizeWindow { get; set; }
        public bool BeforeDisconnectionPowerShellRunIn64Bits { get; set; }
        public bool BeforeDisconnectionRunAsAdmin { get; set; }
        public bool BeforeDisconnectionRunIn64Bits { get; set; }
        public int BeforeDisconnectionTimeout { get; set; }
        public bool BeforeDisconnectionUseDefaultWorkingDirectory { get; set; }
        public int BeforeDisconnectionWaitBeforeStart { get; set; }
        public bool BeforeDisconnectionWaitForExit { get; set; }
        public int ConnectionPause { get; set; }
        public bool ConnectionRunAsAdmin { get; set; }
        public bool ConnectionRunIn64Bits { get; set; }
        public int ConnectionTimeout { get; set; }
        public bool ConnectionUseDefaultWorkingDirectory { get; set; }
        public bool DisconnectWarning { get; set; }
        public int DisconnectionPause { get; set; }
        public bool DisconnectionRunAsAdmin { get; set; }
        public bool DisconnectionRunIn64Bits { get; set; }
        public int DisconnectionTimeout { get; set; }
        public bool DisconnectionUseDefaultWorkingDirectory { get; set; }

        /// <summary>
        /// True while nothing is set: no command, script, macro or prompt, and every log and comment setting at its default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsEmpty => HasOnlyDefaultValues();
    }
}
