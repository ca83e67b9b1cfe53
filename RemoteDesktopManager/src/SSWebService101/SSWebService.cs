#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SSWebServiceSoap", Namespace="urn:thesecretserver.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SqlScriptArgument2[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserScript[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderExtendedResultBase))]
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ApproveSecretAccessRequestOperationCompleted;

        private System.Threading.SendOrPostCallback DenySecretAccessRequestOperationCompleted;

        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;

        private System.Threading.SendOrPostCallback ImpersonateUserOperationCompleted;

        private System.Threading.SendOrPostCallback AuthenticateRADIUSOperationCompleted;

        private System.Threading.SendOrPostCallback GetTokenIsValidOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretLegacyOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetCheckOutStatusOperationCompleted;

        private System.Threading.SendOrPostCallback ChangePasswordOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretsByFieldValueOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByFieldValueOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretsByExposedFieldValueOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByExposedFieldValueOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByExposedValuesOperationCompleted;

        private System.Threading.SendOrPostCallback AddUserOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsLegacyOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByFolderOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByFolderLegacyOperationCompleted;

        private System.Threading.SendOrPostCallback GetFavoritesOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateIsFavoriteOperationCompleted;

        private System.Threading.SendOrPostCallback AddSecretOperationCompleted;

        private System.Threading.SendOrPostCallback AddNewSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetNewSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretTemplateFieldsOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretTemplatesOperationCompleted;

        private System.Threading.SendOrPostCallback GeneratePasswordOperationCompleted;

        private System.Threading.SendOrPostCallback DeactivateSecretOperationCompleted;

        private System.Threading.SendOrPostCallback VersionGetOperationCompleted;

        private System.Threading.SendOrPostCallback FolderGetOperationCompleted;

        private System.Threading.SendOrPostCallback FolderUpdateOperationCompleted;

        private System.Threading.SendOrPostCallback FolderGetAllChildrenOperationCompleted;

        private System.Threading.SendOrPostCallback FolderCreateOperationCompleted;

        private System.Threading.SendOrPostCallback FolderExtendedCreateOperationCompleted;

        private System.Threading.SendOrPostCallback FolderExtendedGetOperationCompleted;

        private System.Threading.SendOrPostCallback FolderExtendedUpdateOperationCompleted;

        private System.Threading.SendOrPostCallback FolderExtendedGetNewOperationCompleted;

        private System.Threading.SendOrPostCallback SearchFoldersOperationCompleted;

        private System.Threading.SendOrPostCallback DownloadFileAttachmentOperationCompleted;

        private System.Threading.SendOrPostCallback DownloadFileAttachmentByItemIdOperationCompleted;

        private System.Threading.SendOrPostCallback UploadFileAttachmentOperationCompleted;

        private System.Threading.SendOrPostCallback UploadFileAttachmentByItemIdOperationCompleted;

        private System.Threading.SendOrPostCallback ExpireSecretOperationCompleted;

        private System.Threading.SendOrPostCallback SetCheckOutEnabledOperationCompleted;

        private System.Threading.SendOrPostCallback ImportXMLOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretAuditOperationCompleted;

        private System.Threading.SendOrPostCallback AddDependencyOperationCompleted;

        private System.Threading.SendOrPostCallback RemoveDependencyOperationCompleted;

        private System.Threading.SendOrPostCallback GetDependenciesOperationCompleted;

        private System.Threading.SendOrPostCallback CreateDependencyGroupForSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetDependencyGroupsForSecretOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateDependencyGroupForSecretOperationCompleted;

        private System.Threading.SendOrPostCallback RemoveDependencyGroupForSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetDistributedEnginesOperationCompleted;

        private System.Threading.SendOrPostCallback GetTicketSystemsOperationCompleted;

        private System.Threading.SendOrPostCallback AssignSiteOperationCompleted;

        private System.Threading.SendOrPostCallback CheckInOperationCompleted;

        private System.Threading.SendOrPostCallback AddSecretCustomAuditOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateSecretPermissionOperationCompleted;

        private System.Threading.SendOrPostCallback CheckInByKeyOperationCompleted;

        private System.Threading.SendOrPostCallback WhoAmIOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllGroupsOperationCompleted;

        private System.Threading.SendOrPostCallback AssignUserToGroupOperationCompleted;

        private System.Threading.SendOrPostCallback GetSSHLoginCredentialsOperationCompleted;

        private System.Threading.SendOrPostCallback GetSSHLoginCredentialsWithMachineOperationCompleted;

        private System.Threading.SendOrPostCallback SearchUsersOperationCompleted;

        private System.Threading.SendOrPostCallback GetUserOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateUserOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretItemHistoryByFieldNameOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretPolicyForSecretOperationCompleted;

        private System.Threading.SendOrPostCallback AssignSecretPolicyForSecretOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretPoliciesOperationCompleted;

        private System.Threading.SendOrPostCallback RunActiveDirectorySynchronizationOperationCompleted;

        private System.Threading.SendOrPostCallback AddGroupToActiveDirectorySynchronizationOperationCompleted;

        private System.Threading.SendOrPostCallback AddSecretPolicyOperationCompleted;

        private System.Threading.SendOrPostCallback GetNewSecretPolicyOperationCompleted;

        private System.Threading.SendOrPostCallback GetSSHCommandMenuOperationCompleted;

        private System.Threading.SendOrPostCallback SaveSSHCommandMenuOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllSSHCommandMenusOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteSSHCommandMenuOperationCompleted;

        private System.Threading.SendOrPostCallback RestoreSSHCommandMenuOperationCompleted;

        private System.Threading.SendOrPostCallback AddScriptOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllScriptsOperationCompleted;

        private System.Threading.SendOrPostCallback GetScriptOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateScriptOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public SSWebService() {
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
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
        
        /// <remarks/>
        public event ApproveSecretAccessRequestCompletedEventHandler ApproveSecretAccessRequestCompleted;
        
        /// <remarks/>
        public event DenySecretAccessRequestCompletedEventHandler DenySecretAccessRequestCompleted;
        
        /// <remarks/>
        public event AuthenticateCompletedEventHandler AuthenticateCompleted;
    }
}

#pragma warning restore 1591
