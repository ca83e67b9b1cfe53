using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net.Security;
using System.ServiceModel.Description;
using System.Xml.Xsl;

namespace Daldevel.RemoteDesktopManager.SSWebService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.79.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SqlScriptArgument[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericResult))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "SSWebServiceSoap", Namespace = "urn:thesecretserver.com")]
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback ApproveSecretAccessRequestOperationCompleted;

        private System.Threading.SendOrPostCallback DenySecretAccessRequestOperationCompleted;

        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;

        private System.Threading.SendOrPostCallback AuthenticateRADIUSOperationCompleted;

        private System.Threading.SendOrPostCallback GetTokenIsValidOperationCompleted;

        private System.Threading.SendOrPostCallback ImpersonateOperationCompleted;

        private System.Threading.SendOrPostCallback InitializeEsbConnectionOperationCompleted;

        private System.Threading.SendOrPostCallback PublishReplicationEventOperationCompleted;

        private System.Threading.SendOrPostCallback PublishEventOperationCompleted;

        private System.Threading.SendOrPostCallback RaiseEventOperationCompleted;

        private System.Threading.SendOrPostCallback SendGenericMessageOperationCompleted;

        private System.Threading.SendOrPostCallback TerminateEsbConnectionOperationCompleted;

        private System.Threading.SendOrPostCallback AddFolderOperationCompleted;

        private System.Threading.SendOrPostCallback AddSecretOperationCompleted;

        private System.Threading.SendOrPostCallback AddSecretAttachmentWithCommentsOperationCompleted;

        private System.Threading.SendOrPostCallback CheckinSecretOperationCompleted;

        private System.Threading.SendOrPostCallback CheckoutSecretOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteFolderOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteSecretOperationCompleted;

        private System.Threading.SendOrPostCallback DirectoryFindSecretsByNameOperationCompleted;

        private System.Threading.SendOrPostCallback DirectoryFindUsersGroupsOperationCompleted;

        private System.Threading.SendOrPostCallback EditFolderOperationCompleted;

        private System.Threading.SendOrPostCallback CheckScimPermissionOperationCompleted;

        private System.Threading.SendOrPostCallback EditSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretsByUserAccountNameOperationCompleted;

        private System.Threading.SendOrPostCallback GetSingleFolderPathOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretComputerNameFieldValueOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretFileAttachmentOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretComputeFieldValueByAliasOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretFieldValueOperationCompleted;

        private System.Threading.SendOrPostCallback RegisterNewEncryptedPasswordOperationCompleted;

        private System.Threading.SendOrPostCallback RegisterNewEncryptedPasswordBase64OperationCompleted;

        private System.Threading.SendOrPostCallback RegisterNewEncryptedPasswordBase64TransportKeyOperationCompleted;

        private System.Threading.SendOrPostCallback RegisterNewPasswordOperationCompleted;

        private System.Threading.SendOrPostCallback RegisterNewEncryptedPasswordTransportKeyOperationCompleted;

        private System.Threading.SendOrPostCallback FindAdminUrlDbByProductIdVersionOperationCompleted;

        private System.Threading.SendOrPostCallback GetProductUpdateOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByFieldOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByNameAndSiteNameOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByNameFolderIdKeywordOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByNameFolderIdOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByNameFolderOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByNameOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByNameSiteNameOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretFieldAndFolderOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretFieldOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretByTokenTextOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSecretsByTextOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllFoldersOperationCompleted;

        private System.Threading.SendOrPostCallback GetFolderListOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllFoldersOrderedOperationCompleted;

        private System.Threading.SendOrPostCallback GetFolderFromFolderIdOperationCompleted;

        private System.Threading.SendOrPostCallback GetFolderFromPathOperationCompleted;

        private System.Threading.SendOrPostCallback GetSecretAccessRequestsOperationCompleted;

        private System.Threading.SendOrPostCallback ApproveAccessRequestOperationCompleted;

        private System.Threading.SendOrPostCallback DenyAccessRequestSimpleOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public SSWebService() {
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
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
                            && (this.IsLocalFileSystemWebService(value) == false)))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        public event AuthenticateRADIUSCompletedEventHandler AuthenticateRADIUSCompleted;

        /// <remarks/>
        public event GetTokenIsValidCompletedEventHandler GetTokenIsValidCompleted;
    }
}
