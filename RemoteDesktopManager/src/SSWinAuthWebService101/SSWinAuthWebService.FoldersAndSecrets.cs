namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderCreate", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public CreateFolderResult FolderCreate(string folderName, int parentFolderId, int folderTypeId) {
            object[] results = this.Invoke("FolderCreate", new object[] {
                        folderName,
                        parentFolderId,
                        folderTypeId});
            return ((CreateFolderResult)(results[0]));
        }

        /// <remarks/>
        public void FolderCreateAsync(string folderName, int parentFolderId, int folderTypeId) {
            this.FolderCreateAsync(folderName, parentFolderId, folderTypeId, null);
        }

        /// <remarks/>
        public void FolderCreateAsync(string folderName, int parentFolderId, int folderTypeId, object userState) {
            if ((this.FolderCreateOperationCompleted == null)) {
                this.FolderCreateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderCreateOperationCompleted);
            }
            this.InvokeAsync("FolderCreate", new object[] {
                        folderName,
                        parentFolderId,
                        folderTypeId}, this.FolderCreateOperationCompleted, userState);
        }
        
        private void OnFolderCreateOperationCompleted(object arg) {
            if ((this.FolderCreateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FolderCreateCompleted(this, new FolderCreateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderExtendedCreate", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public FolderExtendedCreateResult FolderExtendedCreate(FolderExtended folder) {
            object[] results = this.Invoke("FolderExtendedCreate", new object[] {
                        folder});
            return ((FolderExtendedCreateResult)(results[0]));
        }

        /// <remarks/>
        public void FolderExtendedCreateAsync(FolderExtended folder) {
            this.FolderExtendedCreateAsync(folder, null);
        }

        /// <remarks/>
        public void FolderExtendedCreateAsync(FolderExtended folder, object userState) {
            if ((this.FolderExtendedCreateOperationCompleted == null)) {
                this.FolderExtendedCreateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderExtendedCreateOperationCompleted);
            }
            this.InvokeAsync("FolderExtendedCreate", new object[] {
                        folder}, this.FolderExtendedCreateOperationCompleted, userState);
        }
        
        private void OnFolderExtendedCreateOperationCompleted(object arg) {
            if ((this.FolderExtendedCreateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FolderExtendedCreateCompleted(this, new FolderExtendedCreateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderExtendedGet", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public FolderExtendedGetResult FolderExtendedGet(int folderId) {
            object[] results = this.Invoke("FolderExtendedGet", new object[] {
                        folderId});
            return ((FolderExtendedGetResult)(results[0]));
        }

        /// <remarks/>
        public void FolderExtendedGetAsync(int folderId) {
            this.FolderExtendedGetAsync(folderId, null);
        }

        /// <remarks/>
        public void FolderExtendedGetAsync(int folderId, object userState) {
            if ((this.FolderExtendedGetOperationCompleted == null)) {
                this.FolderExtendedGetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderExtendedGetOperationCompleted);
            }
            this.InvokeAsync("FolderExtendedGet", new object[] {
                        folderId}, this.FolderExtendedGetOperationCompleted, userState);
        }
        
        private void OnFolderExtendedGetOperationCompleted(object arg) {
            if ((this.FolderExtendedGetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FolderExtendedGetCompleted(this, new FolderExtendedGetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderExtendedUpdate", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public FolderExtendedUpdateResult FolderExtendedUpdate(FolderExtended folder) {
            object[] results = this.Invoke("FolderExtendedUpdate", new object[] {
                        folder});
            return ((FolderExtendedUpdateResult)(results[0]));
        }

        /// <remarks/>
        public void FolderExtendedUpdateAsync(FolderExtended folder) {
            this.FolderExtendedUpdateAsync(folder, null);
        }

        /// <remarks/>
        public void FolderExtendedUpdateAsync(FolderExtended folder, object userState) {
            if ((this.FolderExtendedUpdateOperationCompleted == null)) {
                this.FolderExtendedUpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderExtendedUpdateOperationCompleted);
            }
            this.InvokeAsync("FolderExtendedUpdate", new object[] {
                        folder}, this.FolderExtendedUpdateOperationCompleted, userState);
        }
        
        private void OnFolderExtendedUpdateOperationCompleted(object arg) {
            if ((this.FolderExtendedUpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FolderExtendedUpdateCompleted(this, new FolderExtendedUpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderExtendedGetNew", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public FolderExtendedGetNewResult FolderExtendedGetNew(FolderExtendedGetNewRequest folderExtendedGetNewRequest) {
            object[] results = this.Invoke("FolderExtendedGetNew", new object[] {
                        folderExtendedGetNewRequest});
            return ((FolderExtendedGetNewResult)(results[0]));
        }

        /// <remarks/>
        public void FolderExtendedGetNewAsync(FolderExtendedGetNewRequest folderExtendedGetNewRequest) {
            this.FolderExtendedGetNewAsync(folderExtendedGetNewRequest, null);
        }

        /// <remarks/>
        public void FolderExtendedGetNewAsync(FolderExtendedGetNewRequest folderExtendedGetNewRequest, object userState) {
            if ((this.FolderExtendedGetNewOperationCompleted == null)) {
                this.FolderExtendedGetNewOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderExtendedGetNewOperationCompleted);
            }
            this.InvokeAsync("FolderExtendedGetNew", new object[] {
                        folderExtendedGetNewRequest}, this.FolderExtendedGetNewOperationCompleted, userState);
        }
        
        private void OnFolderExtendedGetNewOperationCompleted(object arg) {
            if ((this.FolderExtendedGetNewCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.FolderExtendedGetNewCompleted(this, new FolderExtendedGetNewCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public GetSecretResult GetSecretLegacy(int secretId) {
            object[] results = this.Invoke("GetSecretLegacy", new object[] {
                        secretId});
            return ((GetSecretResult)(results[0]));
        }

        /// <remarks/>
        public void GetSecretLegacyAsync(int secretId) {
            this.GetSecretLegacyAsync(secretId, null);
        }

        /// <remarks/>
        public void GetSecretLegacyAsync(int secretId, object userState) {
            if ((this.GetSecretLegacyOperationCompleted == null)) {
                this.GetSecretLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretLegacyOperationCompleted);
            }
            this.InvokeAsync("GetSecretLegacy", new object[] {
                        secretId}, this.GetSecretLegacyOperationCompleted, userState);
        }
        
        private void OnGetSecretLegacyOperationCompleted(object arg) {
            if ((this.GetSecretLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretLegacyCompleted(this, new GetSecretLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecret", ResponseNamespace = "urn:thesecretserver.com", ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare, Use = System.Web.Services.Description.SoapBindingUse.Literal, RequestNamespace = "urn:thesecretserver.com")]
        public GetSecretResult GetSecret(int secretId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses) {
            object[] results = this.Invoke("GetSecret", new object[] {
                        secretId,
                        loadSettingsAndPermissions,
                        codeResponses});
            return ((GetSecretResult)(results[0]));
        }

        /// <remarks/>
        public void GetSecretAsync(int secretId, System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses) {
            this.GetSecretAsync(secretId, loadSettingsAndPermissions, codeResponses, null);
        }

        /// <remarks/>
        public void GetSecretAsync(int secretId, System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses, object userState) {
            if ((this.GetSecretOperationCompleted == null)) {
                this.GetSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretOperationCompleted);
            }
            this.InvokeAsync("GetSecret", new object[] {
                        secretId,
                        loadSettingsAndPermissions,
                        codeResponses}, this.GetSecretOperationCompleted, userState);
        }
        
        private void OnGetSecretOperationCompleted(object arg) {
            if ((this.GetSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretCompleted(this, new GetSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretsByFieldValue", ResponseNamespace = "urn:thesecretserver.com", ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare, Use = System.Web.Services.Description.SoapBindingUse.Literal, RequestNamespace = "urn:thesecretserver.com")]
        public GetSecretsByFieldValueResult GetSecretsByFieldValue(string fieldName, string searchTerm, bool showDeleted) {
            object[] results = this.Invoke("GetSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted});
            return ((GetSecretsByFieldValueResult)(results[0]));
        }

        /// <remarks/>
        public void GetSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted) {
            this.GetSecretsByFieldValueAsync(fieldName, searchTerm, showDeleted, null);
        }

        /// <remarks/>
        public void GetSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, object userState) {
            if ((this.GetSecretsByFieldValueOperationCompleted == null)) {
                this.GetSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretsByFieldValueOperationCompleted);
            }
            this.InvokeAsync("GetSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted}, this.GetSecretsByFieldValueOperationCompleted, userState);
        }
        
        private void OnGetSecretsByFieldValueOperationCompleted(object arg) {
            if ((this.GetSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretsByFieldValueCompleted(this, new GetSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public SearchSecretsResult SearchSecretsByFieldValue(string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            object[] results = this.Invoke("SearchSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted});
            return ((SearchSecretsResult)(results[0]));
        }

        /// <remarks/>
        public void SearchSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            this.SearchSecretsByFieldValueAsync(fieldName, searchTerm, showDeleted, showRestricted, null);
        }

        /// <remarks/>
        public void SearchSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showRestricted, object userState) {
            if ((this.SearchSecretsByFieldValueOperationCompleted == null)) {
                this.SearchSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFieldValueOperationCompleted);
            }
            this.InvokeAsync("SearchSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted}, this.SearchSecretsByFieldValueOperationCompleted, userState);
        }
        
        private void OnSearchSecretsByFieldValueOperationCompleted(object arg) {
            if ((this.SearchSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFieldValueCompleted(this, new SearchSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretsByExposedFieldValue", ResponseNamespace = "urn:thesecretserver.com", ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare, Use = System.Web.Services.Description.SoapBindingUse.Literal, RequestNamespace = "urn:thesecretserver.com")]
        public GetSecretsByFieldValueResult GetSecretsByExposedFieldValue(string fieldName, string searchTerm, bool showDeleted, bool showPartialMatches) {
            object[] results = this.Invoke("GetSecretsByExposedFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showPartialMatches});
            return ((GetSecretsByFieldValueResult)(results[0]));
        }

        /// <remarks/>
        public void GetSecretsByExposedFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showPartialMatches) {
            this.GetSecretsByExposedFieldValueAsync(fieldName, searchTerm, showDeleted, showPartialMatches, null);
        }

        /// <remarks/>
        public void GetSecretsByExposedFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showPartialMatches, object userState) {
            if ((this.GetSecretsByExposedFieldValueOperationCompleted == null)) {
                this.GetSecretsByExposedFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretsByExposedFieldValueOperationCompleted);
            }
            this.InvokeAsync("GetSecretsByExposedFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showPartialMatches}, this.GetSecretsByExposedFieldValueOperationCompleted, userState);
        }
        
        private void OnGetSecretsByExposedFieldValueOperationCompleted(object arg) {
            if ((this.GetSecretsByExposedFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretsByExposedFieldValueCompleted(this, new GetSecretsByExposedFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByExposedFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public SearchSecretsResult SearchSecretsByExposedFieldValue(string fieldName, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            object[] results = this.Invoke("SearchSecretsByExposedFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches});
            return ((SearchSecretsResult)(results[0]));
        }

        /// <remarks/>
        public void SearchSecretsByExposedFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            this.SearchSecretsByExposedFieldValueAsync(fieldName, searchTerm, showDeleted, showRestricted, showPartialMatches, null);
        }

        /// <remarks/>
        public void SearchSecretsByExposedFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches, object userState) {
            if ((this.SearchSecretsByExposedFieldValueOperationCompleted == null)) {
                this.SearchSecretsByExposedFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByExposedFieldValueOperationCompleted);
            }
            this.InvokeAsync("SearchSecretsByExposedFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches}, this.SearchSecretsByExposedFieldValueOperationCompleted, userState);
        }
        
        private void OnSearchSecretsByExposedFieldValueOperationCompleted(object arg) {
            if ((this.SearchSecretsByExposedFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByExposedFieldValueCompleted(this, new SearchSecretsByExposedFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByExposedValues", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public SearchSecretsResult SearchSecretsByExposedValues(string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            object[] results = this.Invoke("SearchSecretsByExposedValues", new object[] {
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches});
            return ((SearchSecretsResult)(results[0]));
        }

        /// <remarks/>
        public void SearchSecretsByExposedValuesAsync(string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            this.SearchSecretsByExposedValuesAsync(searchTerm, showDeleted, showRestricted, showPartialMatches, null);
        }

        /// <remarks/>
        public void SearchSecretsByExposedValuesAsync(string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches, object userState) {
            if ((this.SearchSecretsByExposedValuesOperationCompleted == null)) {
                this.SearchSecretsByExposedValuesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByExposedValuesOperationCompleted);
            }
            this.InvokeAsync("SearchSecretsByExposedValues", new object[] {
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches}, this.SearchSecretsByExposedValuesOperationCompleted, userState);
        }
        
        private void OnSearchSecretsByExposedValuesOperationCompleted(object arg) {
            if ((this.SearchSecretsByExposedValuesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByExposedValuesCompleted(this, new SearchSecretsByExposedValuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecrets", ResponseNamespace = "urn:thesecretserver.com", ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare, Use = System.Web.Services.Description.SoapBindingUse.Literal, RequestNamespace = "urn:thesecretserver.com")]
        public SearchSecretsResult SearchSecrets(string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            object[] results = this.Invoke("SearchSecrets", new object[] {
                        searchTerm,
                        includeDeleted,
                        includeRestricted});
            return ((SearchSecretsResult)(results[0]));
        }

        /// <remarks/>
        public void SearchSecretsAsync(string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            this.SearchSecretsAsync(searchTerm, includeDeleted, includeRestricted, null);
        }

        /// <remarks/>
        public void SearchSecretsAsync(string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            if ((this.SearchSecretsOperationCompleted == null)) {
                this.SearchSecretsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsOperationCompleted);
            }
            this.InvokeAsync("SearchSecrets", new object[] {
                        searchTerm,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsOperationCompleted, userState);
        }
    }
}
