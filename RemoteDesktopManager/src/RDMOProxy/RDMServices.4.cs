/*
 * Declares the public completion events of the SOAP web service client proxy, one for each service
 * operation and named after it with a Completed suffix, in the .NET event-based asynchronous style
 * of SoapHttpClientProtocol proxies. The transport, URL and credential handling come from that
 * base class, and these events add no state beyond their own handler lists.
 */
namespace Daldevel.RemoteDesktopManager.RDMOProxy {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    
    
    public partial class RDMServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// A field-like event is null until a handler is added, so code that raises it must check
        /// for subscribers first. The default add and remove accessors are thread-safe.
        /// </summary>
        public event Login2CompletedEventHandler Login2Completed;
        
        public event LogOutCompletedEventHandler LogOutCompleted;
        
        /// <summary>
        /// NoSessionNoAuthCompleted and NoSessionWithAuthCompleted are separate events, so a
        /// handler on one is never called through the other.
        /// </summary>
        public event NoSessionNoAuthCompletedEventHandler NoSessionNoAuthCompleted;
        
        public event NoSessionWithAuthCompletedEventHandler NoSessionWithAuthCompleted;
        
        public event RestoreBackupHistoryCompletedEventHandler RestoreBackupHistoryCompleted;
        
        public event SaveAccountCompletedEventHandler SaveAccountCompleted;
        
        public event SaveAttachmentCompletedEventHandler SaveAttachmentCompleted;
        
        public event SaveAttachmentDocumentCompletedEventHandler SaveAttachmentDocumentCompleted;
        
        public event SaveBackupHistoryCompletedEventHandler SaveBackupHistoryCompleted;
        
        public event SaveBackupHistoryNoteCompletedEventHandler SaveBackupHistoryNoteCompleted;
        
        public event SaveConnectionCompletedEventHandler SaveConnectionCompleted;
        
        public event SaveConnectionOverrideCompletedEventHandler SaveConnectionOverrideCompleted;
        
        /// <summary>
        /// SaveConnectionsCompleted keeps its own handler list apart from SaveConnectionCompleted.
        /// </summary>
        public event SaveConnectionsCompletedEventHandler SaveConnectionsCompleted;
        
        public event SaveCustomInstallerCompletedEventHandler SaveCustomInstallerCompleted;
        
        public event SaveCustomInstallerLicenseCompletedEventHandler SaveCustomInstallerLicenseCompleted;
        
        public event SaveDataSourceCompletedEventHandler SaveDataSourceCompleted;
        
        public event SaveDataSourceSettingsCompletedEventHandler SaveDataSourceSettingsCompleted;
        
        public event SaveGroupInfoCompletedEventHandler SaveGroupInfoCompleted;
        
        public event SaveOnlineBackupLicenseCompletedEventHandler SaveOnlineBackupLicenseCompleted;
        
        public event SaveUserCompletedEventHandler SaveUserCompleted;
        
        public event SaveUserInfoCompletedEventHandler SaveUserInfoCompleted;
        
        public event SaveUserLicenseCompletedEventHandler SaveUserLicenseCompleted;
        
        public event SaveUserSettingsCompletedEventHandler SaveUserSettingsCompleted;
        
        public event SendErrorMessageCompletedEventHandler SendErrorMessageCompleted;
        
        public event SendFriendInvitationCompletedEventHandler SendFriendInvitationCompleted;
        
        public event SendRegistrationStandardMessageCompletedEventHandler SendRegistrationStandardMessageCompleted;
        
        public event SendSupportMessageCompletedEventHandler SendSupportMessageCompleted;
        
        /// <summary>
        /// Each event keeps its own handlers, so adding one to SendSupportMessageCompleted does not
        /// add it here despite the shared name prefix.
        /// </summary>
        public event SendSupportMessageWithAttachementCompletedEventHandler SendSupportMessageWithAttachementCompleted;
    }
}
