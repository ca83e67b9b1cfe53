namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SSWinAuthWebServiceSoap", Namespace="urn:thesecretserver.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SqlScriptArgument[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Dependency[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericResult))]
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ApproveSecretAccessRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback DenySecretAccessRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback FolderCreateOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSecretLegacyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSecretOperationCompleted;
        
        private System.Threading.SendOrPostCallback MatchAccountNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback RequestSecretAccessOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetActiveDirectorySettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback DiscoverComputersOperationCompleted;
        
        private System.Threading.SendOrPostCallback ExtendedDiscoverOperationCompleted;
        
        private System.Threading.SendOrPostCallback RequireDefacToolRunOperationCompleted;
        
        private System.Threading.SendOrPostCallback FetchSecretByIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetComputersByCidrOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllFoldersOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDomainsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSecretPasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchSecretsLegacyOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchSecretsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CanRunOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScriptProxyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSecretRdpFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback HeartbeatOperationCompleted;
        
        private System.Threading.SendOrPostCallback HealthcheckOperationCompleted;
        
        private System.Threading.SendOrPostCallback RunApprovedScriptOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOblSecretRdpFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddFileAttachmentToSecretOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddRemoteAttachmentToSecretOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveRemoteAttachmentFromSecretOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileAttachmentByFileNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchSecretByIdCompleted;
        
        private System.Threading.SendOrPostCallback Operation33Completed;
        
        private System.Threading.SendOrPostCallback Operation34Completed;
        
        private System.Threading.SendOrPostCallback Operation35Completed;
        
        private System.Threading.SendOrPostCallback Operation36Completed;
        
        private System.Threading.SendOrPostCallback Operation37Completed;
        
        private System.Threading.SendOrPostCallback Operation38Completed;
        
        private System.Threading.SendOrPostCallback Operation39Completed;
        
        private System.Threading.SendOrPostCallback Operation40Completed;
        
        private System.Threading.SendOrPostCallback Operation41Completed;
        
        private System.Threading.SendOrPostCallback Operation42Completed;
        
        private System.Threading.SendOrPostCallback Operation43Completed;
        
        private System.Threading.SendOrPostCallback Operation44Completed;
        
        private System.Threading.SendOrPostCallback Operation45Completed;
        
        private System.Threading.SendOrPostCallback Operation46Completed;
        
        private System.Threading.SendOrPostCallback Operation47Completed;
        
        private System.Threading.SendOrPostCallback Operation48Completed;
        
        private System.Threading.SendOrPostCallback Operation49Completed;
        
        private System.Threading.SendOrPostCallback Operation50Completed;
        
        private System.Threading.SendOrPostCallback Operation51Completed;
        
        private System.Threading.SendOrPostCallback Operation52Completed;
        
        private System.Threading.SendOrPostCallback Operation53Completed;
        
        private System.Threading.SendOrPostCallback Operation54Completed;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public SSWinAuthWebService() {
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

        public event ApproveSecretAccessRequestCompletedEventHandler ApproveSecretAccessRequestCompleted;
        
        public event DenySecretAccessRequestCompletedEventHandler DenySecretAccessRequestCompleted;
        
        public event AddUserCompletedEventHandler AddUserCompleted;
        
        public event FolderCreateCompletedEventHandler FolderCreateCompleted;
        
        public event GetSecretLegacyCompletedEventHandler GetSecretLegacyCompleted;
        
        public event GetSecretCompletedEventHandler GetSecretCompleted;
    }
}
