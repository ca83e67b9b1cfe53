#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.RDMSProxy {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RDMSServicesSoap", Namespace="http://daldevel.net/rdms")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.ConnectionOverrideInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.LogFilterEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.GroupInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.DataSourceInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.AccountInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.AttachmentItemEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Daldevel.RemoteDesktopManager.Business.Entities.DataOptionsEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RoleInfoEntity))]
    public partial class RDMSServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private SessionHeader sessionHeaderValueField;
        private System.Threading.SendOrPostCallback AddLogEntryOperationCompleted;
        private System.Threading.SendOrPostCallback AddUserOperationCompleted;
        private System.Threading.SendOrPostCallback AddUserInfoOperationCompleted;
        private System.Threading.SendOrPostCallback AzureMFAValidateOperationCompleted;
        private System.Threading.SendOrPostCallback ChangePasswordOperationCompleted;
        private System.Threading.SendOrPostCallback ChangeSecurityProviderOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteAttachmentOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteConnectionOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteGroupInfoOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteRepositoryOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteHistoryOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteRoleInfoOperationCompleted;
        private System.Threading.SendOrPostCallback DeleteUserInfoOperationCompleted;
        private System.Threading.SendOrPostCallback ExecuteBatchRemoteCommandsOperationCompleted;
        private System.Threading.SendOrPostCallback ExecuteRemoteCommandOperationCompleted;
        private System.Threading.SendOrPostCallback GetRepositoriesOperationCompleted;
        private System.Threading.SendOrPostCallback GetRepositoryOperationCompleted;
        private System.Threading.SendOrPostCallback GetAccountInfoOperationCompleted;
        private System.Threading.SendOrPostCallback GetAttachmentDocumentOperationCompleted;
        private System.Threading.SendOrPostCallback GetAttachmentsOperationCompleted;
        private System.Threading.SendOrPostCallback GetConnectionCacheIDOperationCompleted;
        private System.Threading.SendOrPostCallback GetConnectionCacheIDAndVersionOperationCompleted;
        private System.Threading.SendOrPostCallback GetConnectionOverridesHashOperationCompleted;
        private System.Threading.SendOrPostCallback GetCurrentUserOperationCompleted;
        private System.Threading.SendOrPostCallback GetDataOperationCompleted;
        private System.Threading.SendOrPostCallback GetDataSourceInfoOperationCompleted;
        private System.Threading.SendOrPostCallback GetDuoDevicesOperationCompleted;
        private System.Threading.SendOrPostCallback GetDuoSettingsOperationCompleted;
        private System.Threading.SendOrPostCallback GetEmbeddedAttachmentOperationCompleted;
        private System.Threading.SendOrPostCallback GetForcePublicIPValidationOperationCompleted;
        private System.Threading.SendOrPostCallback GetGroupInfosOperationCompleted;
        private System.Threading.SendOrPostCallback GetGroupInfosByUserInfoIdOperationCompleted;
        private System.Threading.SendOrPostCallback GetGroupNamesOperationCompleted;
        private System.Threading.SendOrPostCallback GetHistoryOperationCompleted;
        private System.Threading.SendOrPostCallback GetHistoryDataOperationCompleted;
        private System.Threading.SendOrPostCallback GetHistoryDeletedOperationCompleted;
        private System.Threading.SendOrPostCallback GetLogEntriesOperationCompleted;
        private System.Threading.SendOrPostCallback GetLogMessagesOperationCompleted;
        private System.Threading.SendOrPostCallback GetMachineNamesOperationCompleted;
        private System.Threading.SendOrPostCallback GetMaxSessionVersionOperationCompleted;
        private System.Threading.SendOrPostCallback GetOpenedConnectionInfoOperationCompleted;
        private System.Threading.SendOrPostCallback GetOpenedConnectionsOperationCompleted;
        private System.Threading.SendOrPostCallback GetPersonalConnectionCacheIDOperationCompleted;
        private System.Threading.SendOrPostCallback GetPersonalConnectionsOperationCompleted;
        private System.Threading.SendOrPostCallback GetRoleInfosOperationCompleted;
        private System.Threading.SendOrPostCallback GetRolesOperationCompleted;
        private System.Threading.SendOrPostCallback GetSubscriptionsOperationCompleted;
        private System.Threading.SendOrPostCallback GetSupportedRemoteCommandsOperationCompleted;
        private System.Threading.SendOrPostCallback GetTodoDataOperationCompleted;
        private System.Threading.SendOrPostCallback GetTwoFactorAvailableOperationCompleted;
        private System.Threading.SendOrPostCallback GetTwoFactorEmailIntervalOperationCompleted;
        private System.Threading.SendOrPostCallback GetTwoFactorInfoOperationCompleted;
        private System.Threading.SendOrPostCallback GetTwoFactorInfoByUserNameOperationCompleted;
        private System.Threading.SendOrPostCallback GetTwoFactorServerTypeOperationCompleted;
        private System.Threading.SendOrPostCallback GetTwoFactorSupportedTypeOperationCompleted;
        private System.Threading.SendOrPostCallback GetUserOperationCompleted;
        private System.Threading.SendOrPostCallback GetUserGroupInfosOperationCompleted;
        private System.Threading.SendOrPostCallback GetUserInfosOperationCompleted;
        private System.Threading.SendOrPostCallback GetUserNamesOperationCompleted;
        private System.Threading.SendOrPostCallback GetUsersOperationCompleted;
        private System.Threading.SendOrPostCallback GetUsersLockedOperationCompleted;
        private System.Threading.SendOrPostCallback IsRemoteCommandSupportedOperationCompleted;
        private System.Threading.SendOrPostCallback IsRepositoryEmptyOperationCompleted;
        private System.Threading.SendOrPostCallback KeepAliveOperationCompleted;
        private System.Threading.SendOrPostCallback LoginOperationCompleted;
        private System.Threading.SendOrPostCallback Login2OperationCompleted;
        private System.Threading.SendOrPostCallback LogOutOperationCompleted;
        private System.Threading.SendOrPostCallback NoSessionNoAuthOperationCompleted;
        private System.Threading.SendOrPostCallback ResetPasswordOperationCompleted;
        private System.Threading.SendOrPostCallback SafeNetValidationOperationCompleted;
        private System.Threading.SendOrPostCallback SaveAccountOperationCompleted;
        private System.Threading.SendOrPostCallback SaveAttachmentOperationCompleted;
        private System.Threading.SendOrPostCallback SaveAttachmentDocumentOperationCompleted;
        private System.Threading.SendOrPostCallback SaveConnectionOperationCompleted;
        private System.Threading.SendOrPostCallback SaveConnectionOverrideOperationCompleted;
        private System.Threading.SendOrPostCallback SaveConnectionsOperationCompleted;
        private System.Threading.SendOrPostCallback SaveDataSourceSettingsOperationCompleted;
        private System.Threading.SendOrPostCallback SaveGroupInfoOperationCompleted;
        private System.Threading.SendOrPostCallback SavePersonalConnectionsOperationCompleted;
        private System.Threading.SendOrPostCallback SaveRoleOperationCompleted;
        private System.Threading.SendOrPostCallback SaveRepositoryOperationCompleted;
        private System.Threading.SendOrPostCallback SaveRoleInfoOperationCompleted;
        private System.Threading.SendOrPostCallback SaveSubscriptionsOperationCompleted;
        private System.Threading.SendOrPostCallback SaveTodoOperationCompleted;
        private System.Threading.SendOrPostCallback SaveTodoUsersOperationCompleted;
        private System.Threading.SendOrPostCallback SaveTwoFactorInfoOperationCompleted;
        private System.Threading.SendOrPostCallback SaveUserOperationCompleted;
        private System.Threading.SendOrPostCallback SaveUserInfoOperationCompleted;
        private System.Threading.SendOrPostCallback SaveUserSettingsOperationCompleted;
        private System.Threading.SendOrPostCallback SendTwoFactorEmailOperationCompleted;
        private System.Threading.SendOrPostCallback SendTwoFactorSMSOperationCompleted;
        private System.Threading.SendOrPostCallback SetResetTwoFactorOperationCompleted;
        private System.Threading.SendOrPostCallback SupportedServerUserTypesOperationCompleted;
        private System.Threading.SendOrPostCallback UnlockUsersOperationCompleted;
        private System.Threading.SendOrPostCallback UpdateLogEntryOperationCompleted;
        private System.Threading.SendOrPostCallback UpdateLogEntryEndOperationCompleted;
        private System.Threading.SendOrPostCallback UpdateUserNameOperationCompleted;
        private bool useDefaultCredentialsSetExplicitly;
        

        public RDMSServices() {
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public SessionHeader SessionHeaderValue {
            get {
                return this.sessionHeaderValueField;
            }
            set {
                this.sessionHeaderValueField = value;
            }
        }
        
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
        
        public event AddLogEntryCompletedEventHandler AddLogEntryCompleted;
        
        public event AddUserCompletedEventHandler AddUserCompleted;
        
        public event AddUserInfoCompletedEventHandler AddUserInfoCompleted;
        
        public event AzureMFAValidateCompletedEventHandler AzureMFAValidateCompleted;
        
        public event ChangePasswordCompletedEventHandler ChangePasswordCompleted;
        
        public event ChangeSecurityProviderCompletedEventHandler ChangeSecurityProviderCompleted;
        
        public event DeleteAttachmentCompletedEventHandler DeleteAttachmentCompleted;
        
        public event DeleteConnectionCompletedEventHandler DeleteConnectionCompleted;
        
        public event DeleteGroupInfoCompletedEventHandler DeleteGroupInfoCompleted;
        
        public event DeleteRepositoryCompletedEventHandler DeleteRepositoryCompleted;
        
        public event DeleteHistoryCompletedEventHandler DeleteHistoryCompleted;
        
        public event DeleteRoleInfoCompletedEventHandler DeleteRoleInfoCompleted;
        
        public event DeleteUserInfoCompletedEventHandler DeleteUserInfoCompleted;
        
        public event ExecuteBatchRemoteCommandsCompletedEventHandler ExecuteBatchRemoteCommandsCompleted;
    }
}

#pragma warning restore 1591
