namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {

    // The completion events of the calls in the generated pieces that no piece declares, the completion
    // of the secret search, and the folder search the reader makes (missing from the generated pieces).
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public event DownloadFileAttachmentCompletedEventHandler DownloadFileAttachmentCompleted;

        public event FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompleted;

        public event FolderExtendedGetCompletedEventHandler FolderExtendedGetCompleted;

        public event FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompleted;

        public event FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompleted;

        public event GetSecretCompletedEventHandler GetSecretCompleted;

        public event GetSecretLegacyCompletedEventHandler GetSecretLegacyCompleted;

        public event GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompleted;

        public event GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompleted;

        public event RemoveDependencyGroupForSecretCompletedEventHandler RemoveDependencyGroupForSecretCompleted;

        public event SearchSecretsCompletedEventHandler SearchSecretsCompleted;

        public event SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompleted;

        public event SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompleted;

        public event SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompleted;

        public event UpdateDependencyGroupForSecretCompletedEventHandler UpdateDependencyGroupForSecretCompleted;

        private void OnSearchSecretsOperationCompleted(object arg) {
            if ((this.SearchSecretsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsCompleted(this, new SearchSecretsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchFolders", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchFolderResult SearchFolders(string folderName) {
            object[] results = this.Invoke("SearchFolders", new object[] {
                        folderName});
            return ((SearchFolderResult)(results[0]));
        }
    }
}
