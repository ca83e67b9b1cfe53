namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public event DownloadFileAttachmentByItemIdCompletedEventHandler DownloadFileAttachmentByItemIdCompleted;
        /// <remarks/>
        public event UploadFileAttachmentCompletedEventHandler UploadFileAttachmentCompleted;
        /// <remarks/>
        public event UploadFileAttachmentByItemIdCompletedEventHandler UploadFileAttachmentByItemIdCompleted;
        /// <remarks/>
        public event ImportXMLCompletedEventHandler ImportXMLCompleted;
        /// <remarks/>
        public event SetCheckOutEnabledCompletedEventHandler SetCheckOutEnabledCompleted;
        /// <remarks/>
        public event GetDistributedEnginesCompletedEventHandler GetDistributedEnginesCompleted;
        /// <remarks/>
        public event GetTicketSystemsCompletedEventHandler GetTicketSystemsCompleted;
        /// <remarks/>
        public event AssignSiteCompletedEventHandler AssignSiteCompleted;
        /// <remarks/>
        public event AddSecretCustomAuditCompletedEventHandler AddSecretCustomAuditCompleted;
        /// <remarks/>
        public event UpdateSecretPermissionCompletedEventHandler UpdateSecretPermissionCompleted;
        /// <remarks/>
        public event CheckInByKeyCompletedEventHandler CheckInByKeyCompleted;
        /// <remarks/>
        public event WhoAmICompletedEventHandler WhoAmICompleted;
        /// <remarks/>
        public event GetAllGroupsCompletedEventHandler GetAllGroupsCompleted;
        /// <remarks/>
        public event AssignUserToGroupCompletedEventHandler AssignUserToGroupCompleted;
        /// <remarks/>
        public event GetSSHLoginCredentialsCompletedEventHandler GetSSHLoginCredentialsCompleted;
        /// <remarks/>
        public event GetSSHLoginCredentialsWithMachineCompletedEventHandler GetSSHLoginCredentialsWithMachineCompleted;
        /// <remarks/>
        public event SearchUsersCompletedEventHandler SearchUsersCompleted;
        /// <remarks/>
        public event GetUserCompletedEventHandler GetUserCompleted;
        /// <remarks/>
        public event UpdateUserCompletedEventHandler UpdateUserCompleted;
        /// <remarks/>
        public event GetSecretItemHistoryByFieldNameCompletedEventHandler GetSecretItemHistoryByFieldNameCompleted;
        /// <remarks/>
        public event GetSecretPolicyForSecretCompletedEventHandler GetSecretPolicyForSecretCompleted;
    }
}
