using System.Security.Permissions;

namespace Core
{
    /// <summary>
    /// Extends both earlier non-scriptable versions, so any implementation must also supply every
    /// member of those interfaces.
    /// </summary>
    public interface IMsRdpClientNonScriptable3 : IMsRdpClientNonScriptable2, IMsRdpClientNonScriptable
    {
        /// <summary>
        /// This property sets the text in the Connection bar thumbnail. Note that this property will not turn ON
        /// the thumbnail. The Client user interface should not display this property's value if IsConnectionBarShown 
        /// is false. If this property is not set, the hostname will be used in the connection bar. A client can use 
        /// this to update the Connection Bar text to a better value after connection has succeeded.
        /// </summary>
        string ConnectionBarText { get; set; }
        /// <summary>
        /// Each of these settings is exposed as a plain get/set pair; the interface itself places
        /// no ordering or validation on them.
        /// </summary>
        bool ShowRedirectionWarningDialog { get; set; }
        bool PromptForCredentials { get; set; }
        bool NegotiateSecurityLayer { get; set; }
        bool EnableCredSspSupport { get; set; }
        bool RedirectDynamicDrives { get; set; }
        bool RedirectDynamicDevices { get; set; }
        /// <summary>
        /// Read-only: callers change redirection through the items in the collection, not by
        /// replacing the collection.
        /// </summary>
        IMsRdpDeviceCollection DeviceCollection { get; }
        IMsRdpDriveCollection DriveCollection { get; }
        bool WarnAboutSendingCredentials { get; set; }
        bool WarnAboutClipboardRedirection { get; set; }
    }
}
