namespace Daldevel.RemoteDesktopManager.SSWebService101 {

    // The calls the readers make that the generated pieces lack (check-in, the signed-in user, a file
    // field's download, the folder search), the completion of the exposed-field search and the
    // user-state form of the template fields call.
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/CheckIn", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult CheckIn(string token, int secretId) {
            object[] results = this.Invoke("CheckIn", new object[] {
                        token,
                        secretId});
            return ((WebServiceResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/WhoAmI", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserInfoResult WhoAmI(string token) {
            object[] results = this.Invoke("WhoAmI", new object[] {
                        token});
            return ((UserInfoResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DownloadFileAttachmentByItemId", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FileDownloadResult DownloadFileAttachmentByItemId(string token, int secretId, int secretItemId) {
            object[] results = this.Invoke("DownloadFileAttachmentByItemId", new object[] {
                        token,
                        secretId,
                        secretItemId});
            return ((FileDownloadResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchFolders", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchFolderResult SearchFolders(string token, string folderName) {
            object[] results = this.Invoke("SearchFolders", new object[] {
                        token,
                        folderName});
            return ((SearchFolderResult)(results[0]));
        }

        private void OnGetSecretsByExposedFieldValueOperationCompleted(object arg) {
            if ((this.GetSecretsByExposedFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretsByExposedFieldValueCompleted(this, new GetSecretsByExposedFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public void GetSecretTemplateFieldsAsync(string token, int secretTypeId, object userState) {
            if ((this.GetSecretTemplateFieldsOperationCompleted == null)) {
                this.GetSecretTemplateFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretTemplateFieldsOperationCompleted);
            }
            this.InvokeAsync("GetSecretTemplateFields", new object[] {
                        token,
                        secretTypeId}, this.GetSecretTemplateFieldsOperationCompleted, userState);
        }

        private void OnGetSecretTemplateFieldsOperationCompleted(object arg) {
            if ((this.GetSecretTemplateFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretTemplateFieldsCompleted(this, new GetSecretTemplateFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
