/*
 * Exposes operations of a remote SOAP web service to the rest of the program, each in a blocking
 * form and an event-based asynchronous form. A blocking method hands its arguments to the
 * inherited Invoke, which serializes them into a wrapped, literal SOAP request in the
 * urn:thesecretserver.com namespace, waits for the reply and returns an object array whose first
 * element is the typed result. An Async method lazily creates a cached SendOrPostCallback for its
 * operation and passes it to InvokeAsync. When that call finishes, the matching
 * On...OperationCompleted handler repackages the outcome into operation-specific event args and
 * raises the operation's Completed event, if anyone has subscribed.
 */
using System;
using System.Web.Services;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService {
    /// <remarks/>
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public event SearchUsersCompletedEventHandler SearchUsersCompleted;
        
        /// <remarks/>
        public event GetUserCompletedEventHandler GetUserCompleted;
        
        /// <remarks/>
        public event UpdateUserCompletedEventHandler UpdateUserCompleted;
        
        /// <remarks/>
        public event GetSecretItemHistoryByFieldNameCompletedEventHandler GetSecretItemHistoryByFieldNameCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ApproveSecretAccessRequest", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestApprovalResult ApproveSecretAccessRequest(string approvalId, string hours, bool userOverride) {
            // Invoke looks up this method's SOAP metadata by the name string, so the string must
            // match the method name exactly. The array is serialized positionally, so its order
            // must follow the parameter list. A SOAP fault or transport failure surfaces here as
            // an exception, not through the return value.
            object[] results = this.Invoke("ApproveSecretAccessRequest", new object[] {
                        approvalId,
                        hours,
                        userOverride});
            // Element 0 of the results is the operation's return value; this operation has no out
            // parameters, so nothing else is read.
            return ((RequestApprovalResult)(results[0]));
        }
        
        /// <remarks/>
        public void ApproveSecretAccessRequestAsync(string approvalId, string hours, bool userOverride) {
            // Passes null as userState, so completion events from several concurrent calls cannot
            // be told apart by UserState; use the next overload when more than one request may be
            // in flight.
            this.ApproveSecretAccessRequestAsync(approvalId, hours, userOverride, null);
        }
        
        /// <remarks/>
        public void ApproveSecretAccessRequestAsync(string approvalId, string hours, bool userOverride, object userState) {
            // The callback delegate is created only on the first asynchronous call and then kept
            // in a field, so later calls of this operation reuse the same instance.
            if ((this.ApproveSecretAccessRequestOperationCompleted == null)) {
                this.ApproveSecretAccessRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnApproveSecretAccessRequestOperationCompleted);
            }
            // Returns at once. The outcome arrives only through the completion callback, and
            // userState is carried through so the handler can match the reply to this call.
            this.InvokeAsync("ApproveSecretAccessRequest", new object[] {
                        approvalId,
                        hours,
                        userOverride}, this.ApproveSecretAccessRequestOperationCompleted, userState);
        }
        
        /// <summary>
        /// Reached through the callback when the asynchronous call ends, whether it succeeded,
        /// failed or was cancelled.
        /// </summary>
        private void OnApproveSecretAccessRequestOperationCompleted(object arg) {
            // With no subscriber, the outcome is dropped silently, including any error.
            if ((this.ApproveSecretAccessRequestCompleted != null)) {
                // The argument is the InvokeCompletedEventArgs that InvokeAsync built for this
                // call, holding the raw results array and status.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are forwarded unchanged. On failure
                // Error is set, so subscribers should check it before using the result.
                this.ApproveSecretAccessRequestCompleted(this, new ApproveSecretAccessRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DenySecretAccessRequest", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestApprovalResult DenySecretAccessRequest(string approvalId, bool userOverride) {
            // Sends only the approval id and the override flag. Unlike approval, denial takes no
            // duration, so the array has two elements in this order.
            object[] results = this.Invoke("DenySecretAccessRequest", new object[] {
                        approvalId,
                        userOverride});
            // The reply has the same result type as approval, so callers can handle both outcomes
            // with one code path.
            return ((RequestApprovalResult)(results[0]));
        }
        
        /// <remarks/>
        public void DenySecretAccessRequestAsync(string approvalId, bool userOverride) {
            // Delegates with a null userState, just as the approval overload does.
            this.DenySecretAccessRequestAsync(approvalId, userOverride, null);
        }
        
        /// <remarks/>
        public void DenySecretAccessRequestAsync(string approvalId, bool userOverride, object userState) {
            // The delegate is cached separately from the approval one, so each operation raises
            // only its own Completed event.
            if ((this.DenySecretAccessRequestOperationCompleted == null)) {
                this.DenySecretAccessRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDenySecretAccessRequestOperationCompleted);
            }
            // The argument array here must stay identical in content and order to the one in the
            // blocking DenySecretAccessRequest.
            this.InvokeAsync("DenySecretAccessRequest", new object[] {
                        approvalId,
                        userOverride}, this.DenySecretAccessRequestOperationCompleted, userState);
        }
        
        /// <summary>
        /// Routes a finished deny call to DenySecretAccessRequestCompleted; a finished approve call
        /// never reaches this handler.
        /// </summary>
        private void OnDenySecretAccessRequestOperationCompleted(object arg) {
            // Nothing is raised without a subscriber.
            if ((this.DenySecretAccessRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The event args type is specific to this operation, which lets a subscriber read
                // the result in its typed form.
                this.DenySecretAccessRequestCompleted(this, new DenySecretAccessRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddUser", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AddUser(User newUser) {
            // XmlSerializer writes the User object into the request body from its public fields
            // and properties, so only what those expose reaches the server.
            object[] results = this.Invoke("AddUser", new object[] {
                        newUser});
            // The reply is read into WebServiceResult, the plain result type. It carries no
            // created object back, unlike the folder operation below.
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddUserAsync(User newUser) {
            // Convenience overload with no user state.
            this.AddUserAsync(newUser, null);
        }
        
        /// <remarks/>
        public void AddUserAsync(User newUser, object userState) {
            // Lazily creates the cached callback for AddUser.
            if ((this.AddUserOperationCompleted == null)) {
                this.AddUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddUserOperationCompleted);
            }
            // Only the single User argument is sent.
            this.InvokeAsync("AddUser", new object[] {
                        newUser}, this.AddUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddUserCompleted with the reply once the background call ends.
        /// </summary>
        private void OnAddUserOperationCompleted(object arg) {
            // Without a handler the reply is discarded.
            if ((this.AddUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers get Error set instead of a usable result when the call failed.
                this.AddUserCompleted(this, new AddUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/FolderCreate", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreateFolderResult FolderCreate(string folderName, int parentFolderId, int folderTypeId) {
            // The two ids are non-nullable ints, so a value is always sent for each; this method
            // cannot send an absent parent id. The order is name, parent, type.
            object[] results = this.Invoke("FolderCreate", new object[] {
                        folderName,
                        parentFolderId,
                        folderTypeId});
            // The reply is read as a CreateFolderResult, a type distinct from the generic result
            // used by AddUser.
            return ((CreateFolderResult)(results[0]));
        }
        
        /// <remarks/>
        public void FolderCreateAsync(string folderName, int parentFolderId, int folderTypeId) {
            // Delegates with a null user state.
            this.FolderCreateAsync(folderName, parentFolderId, folderTypeId, null);
        }
        
        /// <remarks/>
        public void FolderCreateAsync(string folderName, int parentFolderId, int folderTypeId, object userState) {
            // The callback is created on the first asynchronous folder creation and reused
            // afterwards.
            if ((this.FolderCreateOperationCompleted == null)) {
                this.FolderCreateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnFolderCreateOperationCompleted);
            }
            // Must mirror the blocking call's argument order exactly.
            this.InvokeAsync("FolderCreate", new object[] {
                        folderName,
                        parentFolderId,
                        folderTypeId}, this.FolderCreateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the finished call into FolderCreateCompleted.
        /// </summary>
        private void OnFolderCreateOperationCompleted(object arg) {
            // Skipped when nobody listens.
            if ((this.FolderCreateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Carries the caller's userState back unchanged.
                this.FolderCreateCompleted(this, new FolderCreateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretResult GetSecretLegacy(int secretId) {
            // Sends only the id. Unlike GetSecret below, it passes no settings flag and no code
            // responses.
            object[] results = this.Invoke("GetSecretLegacy", new object[] {
                        secretId});
            // Shares the GetSecretResult type with GetSecret, so both replies can be processed by
            // the same code.
            return ((GetSecretResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSecretLegacyAsync(int secretId) {
            // No user state is attached.
            this.GetSecretLegacyAsync(secretId, null);
        }
        
        /// <remarks/>
        public void GetSecretLegacyAsync(int secretId, object userState) {
            // This cached callback belongs to the legacy operation alone.
            if ((this.GetSecretLegacyOperationCompleted == null)) {
                this.GetSecretLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretLegacyOperationCompleted);
            }
            // A single integer argument.
            this.InvokeAsync("GetSecretLegacy", new object[] {
                        secretId}, this.GetSecretLegacyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises GetSecretLegacyCompleted when the call ends.
        /// </summary>
        private void OnGetSecretLegacyOperationCompleted(object arg) {
            // No subscriber means no notification.
            if ((this.GetSecretLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the status fields unchanged into operation-specific args.
                this.GetSecretLegacyCompleted(this, new GetSecretLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretResult GetSecret(int secretId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses) {
            // loadSettingsAndPermissions is marked IsNullable, so a null value is written as an
            // element with xsi:nil="true" rather than being left out. codeResponses is written as
            // a sequence of child elements, one per array entry in array order.
            object[] results = this.Invoke("GetSecret", new object[] {
                        secretId,
                        loadSettingsAndPermissions,
                        codeResponses});
            // The first result is the GetSecretResult built from the reply.
            return ((GetSecretResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSecretAsync(int secretId, System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses) {
            // Forwards the three arguments with a null user state.
            this.GetSecretAsync(secretId, loadSettingsAndPermissions, codeResponses, null);
        }
        
        /// <remarks/>
        public void GetSecretAsync(int secretId, System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses, object userState) {
            // The callback is created once and reused for every asynchronous GetSecret call on
            // this instance.
            if ((this.GetSecretOperationCompleted == null)) {
                this.GetSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretOperationCompleted);
            }
            // The nullable flag keeps its null here too, so asynchronous and blocking calls send
            // the same request.
            this.InvokeAsync("GetSecret", new object[] {
                        secretId,
                        loadSettingsAndPermissions,
                        codeResponses}, this.GetSecretOperationCompleted, userState);
        }
        
        /// <summary>
        /// Reached after an asynchronous GetSecret finishes in any way.
        /// </summary>
        private void OnGetSecretOperationCompleted(object arg) {
            // Does nothing without a subscriber.
            if ((this.GetSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed event args wrap the raw results array.
                this.GetSecretCompleted(this, new GetSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretsByFieldValueResult GetSecretsByFieldValue(string fieldName, string searchTerm, bool showDeleted) {
            // Here showDeleted is a plain bool, unlike the nullable flags of SearchSecrets, so the
            // caller must always choose a value and it is always sent.
            object[] results = this.Invoke("GetSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted});
            // The reply type is specific to this lookup and differs from the SearchSecretsResult
            // returned by the search operations.
            return ((GetSecretsByFieldValueResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted) {
            // Delegates with a null user state.
            this.GetSecretsByFieldValueAsync(fieldName, searchTerm, showDeleted, null);
        }
        
        /// <remarks/>
        public void GetSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, object userState) {
            // Lazily creates the callback for this lookup.
            if ((this.GetSecretsByFieldValueOperationCompleted == null)) {
                this.GetSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretsByFieldValueOperationCompleted);
            }
            // Keeps field name, search term and flag in the same order as the blocking call.
            this.InvokeAsync("GetSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted}, this.GetSecretsByFieldValueOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises GetSecretsByFieldValueCompleted with the outcome.
        /// </summary>
        private void OnGetSecretsByFieldValueOperationCompleted(object arg) {
            // Skipped without a handler.
            if ((this.GetSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are passed on for the subscriber to inspect.
                this.GetSecretsByFieldValueCompleted(this, new GetSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsByFieldValue(string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            // Takes the same inputs as GetSecretsByFieldValue plus showRestricted, in this order.
            // It returns the SearchSecretsResult shared with the other search operations.
            object[] results = this.Invoke("SearchSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted});
            // Read as SearchSecretsResult.
            return ((SearchSecretsResult)(results[0]));
        }

        /// <remarks/>
        public void SearchSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            // No user state is attached.
            this.SearchSecretsByFieldValueAsync(fieldName, searchTerm, showDeleted, showRestricted, null);
        }
        
        /// <remarks/>
        public void SearchSecretsByFieldValueAsync(string fieldName, string searchTerm, bool showDeleted, bool showRestricted, object userState) {
            // The cached callback for this operation is built on first use.
            if ((this.SearchSecretsByFieldValueOperationCompleted == null)) {
                this.SearchSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFieldValueOperationCompleted);
            }
            // Four values in the same positional order as the blocking call.
            this.InvokeAsync("SearchSecretsByFieldValue", new object[] {
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted}, this.SearchSecretsByFieldValueOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the outcome through SearchSecretsByFieldValueCompleted.
        /// </summary>
        private void OnSearchSecretsByFieldValueOperationCompleted(object arg) {
            // No subscriber, no event.
            if ((this.SearchSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // UserState comes back as the caller passed it.
                this.SearchSecretsByFieldValueCompleted(this, new SearchSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecrets", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecrets(string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            // Both include flags are nullable and marked IsNullable, so a null is sent as an
            // explicit nil element. A caller can thus leave the choice unspecified rather than
            // forcing true or false.
            object[] results = this.Invoke("SearchSecrets", new object[] {
                        searchTerm,
                        includeDeleted,
                        includeRestricted});
            // Uses the same result type as the other searches.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsAsync(string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            // Delegates with a null user state.
            this.SearchSecretsAsync(searchTerm, includeDeleted, includeRestricted, null);
        }
        
        /// <remarks/>
        public void SearchSecretsAsync(string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            // Creates this operation's callback the first time it is needed.
            if ((this.SearchSecretsOperationCompleted == null)) {
                this.SearchSecretsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsOperationCompleted);
            }
            // The null flags travel exactly as in the blocking call.
            this.InvokeAsync("SearchSecrets", new object[] {
                        searchTerm,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises SearchSecretsCompleted when the request finishes.
        /// </summary>
        private void OnSearchSecretsOperationCompleted(object arg) {
            // Dropped when nothing is subscribed.
            if ((this.SearchSecretsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw outcome in the operation's own event args.
                this.SearchSecretsCompleted(this, new SearchSecretsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsLegacy(string searchTerm) {
            // Sends only the search term; there are no include flags in this variant.
            object[] results = this.Invoke("SearchSecretsLegacy", new object[] {
                        searchTerm});
            // The reply is read into the same SearchSecretsResult as the other searches.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsLegacyAsync(string searchTerm) {
            // Uses a null user state.
            this.SearchSecretsLegacyAsync(searchTerm, null);
        }
        
        /// <remarks/>
        public void SearchSecretsLegacyAsync(string searchTerm, object userState) {
            // Lazily creates the callback for the legacy search.
            if ((this.SearchSecretsLegacyOperationCompleted == null)) {
                this.SearchSecretsLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsLegacyOperationCompleted);
            }
            // A single string argument.
            this.InvokeAsync("SearchSecretsLegacy", new object[] {
                        searchTerm}, this.SearchSecretsLegacyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises SearchSecretsLegacyCompleted with the outcome.
        /// </summary>
        private void OnSearchSecretsLegacyOperationCompleted(object arg) {
            // No handler means the result is discarded.
            if ((this.SearchSecretsLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The status fields are forwarded unchanged.
                this.SearchSecretsLegacyCompleted(this, new SearchSecretsLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFolder", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsByFolder(string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> folderId, bool includeSubFolders, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            // folderId and the two include flags may be null and are then sent as nil elements,
            // while includeSubFolders is a plain bool and is always sent. The five values map
            // positionally, so their order must stay as declared.
            object[] results = this.Invoke("SearchSecretsByFolder", new object[] {
                        searchTerm,
                        folderId,
                        includeSubFolders,
                        includeDeleted,
                        includeRestricted});
            // Returns the shared search result type.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsByFolderAsync(string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            // Forwards all five arguments with a null user state.
            this.SearchSecretsByFolderAsync(searchTerm, folderId, includeSubFolders, includeDeleted, includeRestricted, null);
        }
        
        /// <remarks/>
        public void SearchSecretsByFolderAsync(string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            // The callback is created once per instance for folder searches.
            if ((this.SearchSecretsByFolderOperationCompleted == null)) {
                this.SearchSecretsByFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFolderOperationCompleted);
            }
            // The argument order must match the blocking SearchSecretsByFolder exactly, or values
            // would be serialized under the wrong element names.
            this.InvokeAsync("SearchSecretsByFolder", new object[] {
                        searchTerm,
                        folderId,
                        includeSubFolders,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsByFolderOperationCompleted, userState);
        }
        
        /// <summary>
        /// Final handler: reached when an asynchronous folder search ends.
        /// </summary>
        private void OnSearchSecretsByFolderOperationCompleted(object arg) {
            // Without a subscriber the outcome is lost.
            if ((this.SearchSecretsByFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers should check Error and Cancelled before reading the search result.
                this.SearchSecretsByFolderCompleted(this, new SearchSecretsByFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
