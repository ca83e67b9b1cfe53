namespace Daldevel.RemoteDesktopManager.RDMOProxy {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RDMServicesSoap", Namespace="http://daldevel.net/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.GroupInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.ConnectionOverrideInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.LogFilterEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.ConnectionInfosEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.DataSourceInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.AttachmentItemEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.AccountInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(System.MarshalByRefObject))]
    public partial class RDMServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private SessionHeader sessionHeaderValueField;

        private System.Threading.SendOrPostCallback AddCustomInstallerOperationCompleted;

        private System.Threading.SendOrPostCallback AddLogEntryOperationCompleted;

        private System.Threading.SendOrPostCallback ApplyLicenseOperationCompleted;

        private System.Threading.SendOrPostCallback ChangePasswordOperationCompleted;

        private System.Threading.SendOrPostCallback ChangeSecurityProviderOperationCompleted;

        private System.Threading.SendOrPostCallback CreateAccountOperationCompleted;

        private System.Threading.SendOrPostCallback CreateDataSourceOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteAttachmentOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteBackupOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteBackupHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteConnectionOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteCustomInstallerOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteGroupInfoOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteHistory2OperationCompleted;

        private System.Threading.SendOrPostCallback DeleteUserInfoOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteUserLicenseOperationCompleted;

        private System.Threading.SendOrPostCallback ErrorTestOperationCompleted;

        private System.Threading.SendOrPostCallback ErrorTestThrowOperationCompleted;

        private System.Threading.SendOrPostCallback GetAccountInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetAttachmentDocumentOperationCompleted;

        private System.Threading.SendOrPostCallback GetAttachmentsOperationCompleted;

        private System.Threading.SendOrPostCallback GetBackupDataSourcesOperationCompleted;

        private System.Threading.SendOrPostCallback GetBackupHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback GetConnectionCacheIDOperationCompleted;

        private System.Threading.SendOrPostCallback GetConnectionCacheIDAndVersionOperationCompleted;

        private System.Threading.SendOrPostCallback GetConnectionOverridesHashOperationCompleted;

        private System.Threading.SendOrPostCallback GetConnectionsOperationCompleted;

        private System.Threading.SendOrPostCallback GetConnectionsExOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallerExeFileOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallerExeFileUrlOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallerMsiFileOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallerMsiFileUrlOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallersOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallersPvmOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallerTemplatesOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomInstallerTemplatesPvmOperationCompleted;

        private System.Threading.SendOrPostCallback GetDataSourceDetailInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetDataSourceInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetDataSourcesOperationCompleted;

        private System.Threading.SendOrPostCallback GetDataSourceSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback GetDataSourceSettingsAndConnectionsOperationCompleted;

        private System.Threading.SendOrPostCallback GetDataSourceSettingsAndConnectionsExOperationCompleted;

        private System.Threading.SendOrPostCallback GetDriveConnectionsFileUrlOperationCompleted;

        private System.Threading.SendOrPostCallback GetDriveDataSourcesOperationCompleted;

        private System.Threading.SendOrPostCallback GetEmbeddedAttachmentOperationCompleted;

        private System.Threading.SendOrPostCallback GetGroupInfosOperationCompleted;

        private System.Threading.SendOrPostCallback GetGroupInfosByUserInfoIdOperationCompleted;

        private System.Threading.SendOrPostCallback GetGroupNamesOperationCompleted;

        private System.Threading.SendOrPostCallback GetHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback GetHistoryDataOperationCompleted;

        private System.Threading.SendOrPostCallback GetHistoryDeletedOperationCompleted;

        private System.Threading.SendOrPostCallback GetLogEntriesOperationCompleted;

        private System.Threading.SendOrPostCallback GetLoggedUserNamesOperationCompleted;

        private System.Threading.SendOrPostCallback GetMachineNamesOperationCompleted;

        private System.Threading.SendOrPostCallback GetMaxSessionVersionOperationCompleted;

        private System.Threading.SendOrPostCallback GetOpenedConnectionInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetOpenedConnectionsOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserGroupInfosOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserInfosOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserLicensesOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserNamesOperationCompleted;

        private System.Threading.SendOrPostCallback GetUsersOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback IsMaximumUserReachedOperationCompleted;

        private System.Threading.SendOrPostCallback KeepAliveOperationCompleted;

        private System.Threading.SendOrPostCallback LoginOperationCompleted;

        private System.Threading.SendOrPostCallback Login2OperationCompleted;

        private System.Threading.SendOrPostCallback LogOutOperationCompleted;

        private System.Threading.SendOrPostCallback NoSessionNoAuthOperationCompleted;

        private System.Threading.SendOrPostCallback NoSessionWithAuthOperationCompleted;

        private System.Threading.SendOrPostCallback RestoreBackupHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback SaveAccountOperationCompleted;

        private System.Threading.SendOrPostCallback SaveAttachmentOperationCompleted;

        private System.Threading.SendOrPostCallback SaveAttachmentDocumentOperationCompleted;

        private System.Threading.SendOrPostCallback SaveBackupHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback SaveBackupHistoryNoteOperationCompleted;

        private System.Threading.SendOrPostCallback SaveConnectionOperationCompleted;

        private System.Threading.SendOrPostCallback SaveConnectionOverrideOperationCompleted;

        private System.Threading.SendOrPostCallback SaveConnectionsOperationCompleted;

        private System.Threading.SendOrPostCallback SaveCustomInstallerOperationCompleted;

        private System.Threading.SendOrPostCallback SaveCustomInstallerLicenseOperationCompleted;

        private System.Threading.SendOrPostCallback SaveDataSourceOperationCompleted;

        private System.Threading.SendOrPostCallback SaveDataSourceSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback SaveGroupInfoOperationCompleted;

        private System.Threading.SendOrPostCallback SaveOnlineBackupLicenseOperationCompleted;

        private System.Threading.SendOrPostCallback SaveUserOperationCompleted;

        private System.Threading.SendOrPostCallback SaveUserInfoOperationCompleted;

        private System.Threading.SendOrPostCallback SaveUserLicenseOperationCompleted;

        private System.Threading.SendOrPostCallback SaveUserSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback SendErrorMessageOperationCompleted;

        private System.Threading.SendOrPostCallback SendFriendInvitationOperationCompleted;

        private System.Threading.SendOrPostCallback SendRegistrationStandardMessageOperationCompleted;

        private System.Threading.SendOrPostCallback SendSupportMessageOperationCompleted;

        private System.Threading.SendOrPostCallback SendSupportMessageWithAttachementOperationCompleted;

        private System.Threading.SendOrPostCallback SendTrialMessageOperationCompleted;

        private System.Threading.SendOrPostCallback SessionAndAuthOperationCompleted;

        private System.Threading.SendOrPostCallback StarBackupHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback TruncateHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateLogEntryOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateLogEntry2OperationCompleted;

        private System.Threading.SendOrPostCallback UpdateLogEntry3OperationCompleted;

        private System.Threading.SendOrPostCallback UpdateLogEntry4OperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public RDMServices() {
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public SessionHeader SessionHeaderValue {
            get {
                return this.sessionHeaderValueField;
            }
            set {
                this.sessionHeaderValueField = value;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event AddCustomInstallerCompletedEventHandler AddCustomInstallerCompleted;
        
        /// <remarks/>
        public event AddLogEntryCompletedEventHandler AddLogEntryCompleted;
        
        /// <remarks/>
        public event ApplyLicenseCompletedEventHandler ApplyLicenseCompleted;
        
        /// <remarks/>
        public event ChangePasswordCompletedEventHandler ChangePasswordCompleted;
        
        /// <remarks/>
        public event ChangeSecurityProviderCompletedEventHandler ChangeSecurityProviderCompleted;
        
        /// <remarks/>
        public event CreateAccountCompletedEventHandler CreateAccountCompleted;
        
        /// <remarks/>
        public event CreateDataSourceCompletedEventHandler CreateDataSourceCompleted;
        
        /// <remarks/>
        public event DeleteAttachmentCompletedEventHandler DeleteAttachmentCompleted;
        
        /// <remarks/>
        public event DeleteBackupCompletedEventHandler DeleteBackupCompleted;
        
        /// <remarks/>
        public event DeleteBackupHistoryCompletedEventHandler DeleteBackupHistoryCompleted;
        
        /// <remarks/>
        public event DeleteConnectionCompletedEventHandler DeleteConnectionCompleted;
        
        /// <remarks/>
        public event DeleteCustomInstallerCompletedEventHandler DeleteCustomInstallerCompleted;
        
        /// <remarks/>
        public event DeleteGroupInfoCompletedEventHandler DeleteGroupInfoCompleted;
        
        /// <remarks/>
        public event DeleteHistoryCompletedEventHandler DeleteHistoryCompleted;
        
        /// <remarks/>
        public event DeleteHistory2CompletedEventHandler DeleteHistory2Completed;
        
        /// <remarks/>
        public event DeleteUserInfoCompletedEventHandler DeleteUserInfoCompleted;
        
        /// <remarks/>
        public event DeleteUserLicenseCompletedEventHandler DeleteUserLicenseCompleted;
        
        /// <remarks/>
        public event ErrorTestCompletedEventHandler ErrorTestCompleted;
        
        /// <remarks/>
        public event ErrorTestThrowCompletedEventHandler ErrorTestThrowCompleted;
        
        /// <remarks/>
        public event GetAccountInfoCompletedEventHandler GetAccountInfoCompleted;
        
        /// <remarks/>
        public event GetAttachmentDocumentCompletedEventHandler GetAttachmentDocumentCompleted;
        
        /// <remarks/>
        public event GetAttachmentsCompletedEventHandler GetAttachmentsCompleted;
        
        /// <remarks/>
        public event GetBackupDataSourcesCompletedEventHandler GetBackupDataSourcesCompleted;
        
        /// <remarks/>
        public event GetBackupHistoryCompletedEventHandler GetBackupHistoryCompleted;
        
        /// <remarks/>
        public event GetConnectionCacheIDCompletedEventHandler GetConnectionCacheIDCompleted;
        
        /// <remarks/>
        public event GetConnectionCacheIDAndVersionCompletedEventHandler GetConnectionCacheIDAndVersionCompleted;
        
        /// <remarks/>
        public event GetConnectionOverridesHashCompletedEventHandler GetConnectionOverridesHashCompleted;
        
        /// <remarks/>
        public event GetConnectionsCompletedEventHandler GetConnectionsCompleted;
        
        /// <remarks/>
        public event GetConnectionsExCompletedEventHandler GetConnectionsExCompleted;
        
        /// <remarks/>
        public event GetCustomInstallerExeFileCompletedEventHandler GetCustomInstallerExeFileCompleted;
        
        /// <remarks/>
        public event GetCustomInstallerExeFileUrlCompletedEventHandler GetCustomInstallerExeFileUrlCompleted;
        
        /// <remarks/>
        public event GetCustomInstallerMsiFileCompletedEventHandler GetCustomInstallerMsiFileCompleted;
        
        /// <remarks/>
        public event GetCustomInstallerMsiFileUrlCompletedEventHandler GetCustomInstallerMsiFileUrlCompleted;
        
        /// <remarks/>
        public event GetCustomInstallersCompletedEventHandler GetCustomInstallersCompleted;
        
        /// <remarks/>
        public event GetCustomInstallersPvmCompletedEventHandler GetCustomInstallersPvmCompleted;
        
        /// <remarks/>
        public event GetCustomInstallerTemplatesCompletedEventHandler GetCustomInstallerTemplatesCompleted;
        
        /// <remarks/>
        public event GetCustomInstallerTemplatesPvmCompletedEventHandler GetCustomInstallerTemplatesPvmCompleted;
        
        /// <remarks/>
        public event GetDataSourceDetailInfoCompletedEventHandler GetDataSourceDetailInfoCompleted;
        
        /// <remarks/>
        public event GetDataSourceInfoCompletedEventHandler GetDataSourceInfoCompleted;
        
        /// <remarks/>
        public event GetDataSourcesCompletedEventHandler GetDataSourcesCompleted;
        
        /// <remarks/>
        public event GetDataSourceSettingsCompletedEventHandler GetDataSourceSettingsCompleted;
        
        /// <remarks/>
        public event GetDataSourceSettingsAndConnectionsCompletedEventHandler GetDataSourceSettingsAndConnectionsCompleted;
        
        /// <remarks/>
        public event GetDataSourceSettingsAndConnectionsExCompletedEventHandler GetDataSourceSettingsAndConnectionsExCompleted;
        
        /// <remarks/>
        public event GetDriveConnectionsFileUrlCompletedEventHandler GetDriveConnectionsFileUrlCompleted;
        
        /// <remarks/>
        public event GetDriveDataSourcesCompletedEventHandler GetDriveDataSourcesCompleted;
        
        /// <remarks/>
        public event GetEmbeddedAttachmentCompletedEventHandler GetEmbeddedAttachmentCompleted;
        
        /// <remarks/>
        public event GetGroupInfosCompletedEventHandler GetGroupInfosCompleted;
        
        /// <remarks/>
        public event GetGroupInfosByUserInfoIdCompletedEventHandler GetGroupInfosByUserInfoIdCompleted;
        
        /// <remarks/>
        public event GetGroupNamesCompletedEventHandler GetGroupNamesCompleted;
        
        /// <remarks/>
        public event GetHistoryCompletedEventHandler GetHistoryCompleted;
        
        /// <remarks/>
        public event GetHistoryDataCompletedEventHandler GetHistoryDataCompleted;
        
        /// <remarks/>
        public event GetHistoryDeletedCompletedEventHandler GetHistoryDeletedCompleted;
        
        /// <remarks/>
        public event GetLogEntriesCompletedEventHandler GetLogEntriesCompleted;
        
        /// <remarks/>
        public event GetLoggedUserNamesCompletedEventHandler GetLoggedUserNamesCompleted;
        
        /// <remarks/>
        public event GetMachineNamesCompletedEventHandler GetMachineNamesCompleted;
        
        /// <remarks/>
        public event GetMaxSessionVersionCompletedEventHandler GetMaxSessionVersionCompleted;
        
        /// <remarks/>
        public event GetOpenedConnectionInfoCompletedEventHandler GetOpenedConnectionInfoCompleted;
        
        /// <remarks/>
        public event GetOpenedConnectionsCompletedEventHandler GetOpenedConnectionsCompleted;
        
        /// <remarks/>
        public event GetUserCompletedEventHandler GetUserCompleted;
        
        /// <remarks/>
        public event GetUserGroupInfosCompletedEventHandler GetUserGroupInfosCompleted;
        
        /// <remarks/>
        public event GetUserInfosCompletedEventHandler GetUserInfosCompleted;
        
        /// <remarks/>
        public event GetUserLicensesCompletedEventHandler GetUserLicensesCompleted;
        
        /// <remarks/>
        public event GetUserNamesCompletedEventHandler GetUserNamesCompleted;
        
        /// <remarks/>
        public event GetUsersCompletedEventHandler GetUsersCompleted;
        
        /// <remarks/>
        public event GetUserSettingsCompletedEventHandler GetUserSettingsCompleted;
        
        /// <remarks/>
        public event IsMaximumUserReachedCompletedEventHandler IsMaximumUserReachedCompleted;
        
        /// <remarks/>
        public event KeepAliveCompletedEventHandler KeepAliveCompleted;
        
        /// <remarks/>
        public event LoginCompletedEventHandler LoginCompleted;
        
        /// <remarks/>
        public event Login2CompletedEventHandler Login2Completed;
        
        /// <remarks/>
        public event LogOutCompletedEventHandler LogOutCompleted;
        
        /// <remarks/>
        public event NoSessionNoAuthCompletedEventHandler NoSessionNoAuthCompleted;
        
        /// <remarks/>
        public event NoSessionWithAuthCompletedEventHandler NoSessionWithAuthCompleted;
        
        /// <remarks/>
        public event RestoreBackupHistoryCompletedEventHandler RestoreBackupHistoryCompleted;
        
        /// <remarks/>
        public event SaveAccountCompletedEventHandler SaveAccountCompleted;
        
        /// <remarks/>
        public event SaveAttachmentCompletedEventHandler SaveAttachmentCompleted;
        
        /// <remarks/>
        public event SaveAttachmentDocumentCompletedEventHandler SaveAttachmentDocumentCompleted;
        
        /// <remarks/>
        public event SaveBackupHistoryCompletedEventHandler SaveBackupHistoryCompleted;
        
        /// <remarks/>
        public event SaveBackupHistoryNoteCompletedEventHandler SaveBackupHistoryNoteCompleted;
        
        /// <remarks/>
        public event SaveConnectionCompletedEventHandler SaveConnectionCompleted;
        
        /// <remarks/>
        public event SaveConnectionOverrideCompletedEventHandler SaveConnectionOverrideCompleted;
        
        /// <remarks/>
        public event SaveConnectionsCompletedEventHandler SaveConnectionsCompleted;
        
        /// <remarks/>
        public event SaveCustomInstallerCompletedEventHandler SaveCustomInstallerCompleted;
        
        /// <remarks/>
        public event SaveCustomInstallerLicenseCompletedEventHandler SaveCustomInstallerLicenseCompleted;
        
        /// <remarks/>
        public event SaveDataSourceCompletedEventHandler SaveDataSourceCompleted;
        
        /// <remarks/>
        public event SaveDataSourceSettingsCompletedEventHandler SaveDataSourceSettingsCompleted;
        
        /// <remarks/>
        public event SaveGroupInfoCompletedEventHandler SaveGroupInfoCompleted;
        
        /// <remarks/>
        public event SaveOnlineBackupLicenseCompletedEventHandler SaveOnlineBackupLicenseCompleted;
        
        /// <remarks/>
        public event SaveUserCompletedEventHandler SaveUserCompleted;
        
        /// <remarks/>
        public event SaveUserInfoCompletedEventHandler SaveUserInfoCompleted;
        
        /// <remarks/>
        public event SaveUserLicenseCompletedEventHandler SaveUserLicenseCompleted;
        
        /// <remarks/>
        public event SaveUserSettingsCompletedEventHandler SaveUserSettingsCompleted;
        
        /// <remarks/>
        public event SendErrorMessageCompletedEventHandler SendErrorMessageCompleted;
        
        /// <remarks/>
        public event SendFriendInvitationCompletedEventHandler SendFriendInvitationCompleted;
        
        /// <remarks/>
        public event SendRegistrationStandardMessageCompletedEventHandler SendRegistrationStandardMessageCompleted;
        
        /// <remarks/>
        public event SendSupportMessageCompletedEventHandler SendSupportMessageCompleted;
        
        /// <remarks/>
        public event SendSupportMessageWithAttachementCompletedEventHandler SendSupportMessageWithAttachementCompleted;
        
        /// <remarks/>
        public event SendTrialMessageCompletedEventHandler SendTrialMessageCompleted;
        
        /// <remarks/>
        public event SessionAndAuthCompletedEventHandler SessionAndAuthCompleted;
        
        /// <remarks/>
        public event StarBackupHistoryCompletedEventHandler StarBackupHistoryCompleted;
        
        /// <remarks/>
        public event TruncateHistoryCompletedEventHandler TruncateHistoryCompleted;
        
        /// <remarks/>
        public event UpdateLogEntryCompletedEventHandler UpdateLogEntryCompleted;
        
        /// <remarks/>
        public event UpdateLogEntry2CompletedEventHandler UpdateLogEntry2Completed;
        
        /// <remarks/>
        public event UpdateLogEntry3CompletedEventHandler UpdateLogEntry3Completed;
        
        /// <remarks/>
        public event UpdateLogEntry4CompletedEventHandler UpdateLogEntry4Completed;
    }
}
