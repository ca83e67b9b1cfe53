/*
 * Part of a SOAP client proxy that calls a remote secret-storage web service. It covers searching
 * secrets by field value, by term or by folder, reading and setting favorites, adding users and
 * secrets, fetching a blank secret and template fields, and updating a secret. Each operation has
 * a blocking method that calls Invoke and casts the first element of the returned array. Two async
 * overloads lazily cache a SendOrPostCallback and call InvokeAsync, after which the base class
 * runs a private On...OperationCompleted handler that raises the matching public Completed event
 * with typed arguments. Wherever both forms of an operation appear here, the blocking and async
 * calls pass the same StringTable.Get key as the method name.
 */
namespace Daldevel.RemoteDesktopManager.SSWebService {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Runs when an async call scheduled with this handler finishes. It converts the untyped
        /// callback argument into PrecedingCompletedEventArgs and raises PrecedingCompleted on this
        /// proxy.
        /// </summary>
        private void OnPrecedingOperationCompleted(object arg) {
            // With no subscriber the finished call is dropped silently, including any exception
            // carried in Error, so a caller that never subscribes never learns that the call
            // failed.
            if ((this.PrecedingCompleted != null)) {
                // InvokeAsync hands its callback an InvokeCompletedEventArgs, so this cast holds
                // for callbacks the base class schedules. Any other object passed in would throw
                // InvalidCastException.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are forwarded unchanged. When Error is
                // set or Cancelled is true, the result array should not be relied on.
                this.PrecedingCompleted(this, new PrecedingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretsByFieldValueResult GetSecretsByFieldValue(string token, string fieldName, string searchTerm, bool showDeleted) {
            // Invoke uses the string from StringTable.Get as the name of the proxy method whose
            // SOAP attributes describe the request. It serializes the object array positionally,
            // sends it and blocks until the response arrives. The array order must match this
            // method's parameter order. A SOAP fault surfaces here as a SoapException rather than
            // as a return value.
            object[] results = this.Invoke(StringTable.Get(811264), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted});
            // For this wrapped document-literal call the return value sits at index 0 of the
            // result array. A nil element yields null, and an element of another type would throw
            // InvalidCastException.
            return ((GetSecretsByFieldValueResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted) {
            // Forwards with a null userState. The completed event then cannot tell concurrent
            // calls apart, so use the userState overload when several calls may be outstanding at
            // once.
            this.GetSecretsByFieldValueAsync(token, fieldName, searchTerm, showDeleted, null);
        }
        
        /// <remarks/>
        public void GetSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, object userState) {
            // The callback delegate is created on the first async call and kept in a field, so
            // later calls reuse it instead of allocating a new delegate each time.
            if ((this.GetSecretsByFieldValueOperationCompleted == null)) {
                this.GetSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretsByFieldValueOperationCompleted);
            }
            // InvokeAsync returns at once. The base class sends the request in the background and
            // later posts the cached callback, with userState, through the synchronization context
            // captured at this call, so in a UI application the completed event fires on the UI
            // thread. The key matches the blocking method's, so both reach the same operation.
            this.InvokeAsync(StringTable.Get(811264), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted}, this.GetSecretsByFieldValueOperationCompleted, userState);
        }
        
        private void OnGetSecretsByFieldValueOperationCompleted(object arg) {
            // Raised only when a handler is attached; otherwise the outcome, including any error,
            // is discarded.
            if ((this.GetSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results with error, cancellation and state so subscribers receive
                // a typed args object rather than the base class's untyped one.
                this.GetSecretsByFieldValueCompleted(this, new GetSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsByFieldValue(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            // Same shape as GetSecretsByFieldValue plus a showRestricted flag, which becomes a
            // fifth element in the same position as the parameter. Both booleans are plain bool,
            // so they are always sent, as false when not set.
            object[] results = this.Invoke(StringTable.Get(811309), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted});
            // Returns SearchSecretsResult rather than the field-value result type used above. The
            // two lookups share inputs but produce different result shapes.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            // Passes null as userState. Overlapping calls started through this overload all report
            // with the same null state.
            this.SearchSecretsByFieldValueAsync(token, fieldName, searchTerm, showDeleted, showRestricted, null);
        }
        
        /// <remarks/>
        public void SearchSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted, object userState) {
            // Lazily creates and caches the completion delegate, following the same pattern as
            // every other operation in the class.
            if ((this.SearchSecretsByFieldValueOperationCompleted == null)) {
                this.SearchSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFieldValueOperationCompleted);
            }
            // Sends the five values in the same order as the blocking call. If an argument is
            // added or reordered in one call but not the other, the two stop agreeing.
            this.InvokeAsync(StringTable.Get(811309), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted}, this.SearchSecretsByFieldValueOperationCompleted, userState);
        }
        
        private void OnSearchSecretsByFieldValueOperationCompleted(object arg) {
            // Skipped entirely when nobody listens, so any error from the search is lost.
            if ((this.SearchSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFieldValueCompleted(this, new SearchSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddUser", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AddUser(string token, User newUser) {
            // The User object is serialized by XmlSerializer into the request element as a whole.
            // Any of its public members the serializer can handle go on the wire, and null sends
            // nothing for it.
            object[] results = this.Invoke(StringTable.Get(811360), new object[] {
                        token,
                        newUser});
            // WebServiceResult is the generic result type also returned by the favorite and update
            // calls below. Success or failure is carried inside it rather than by the return type.
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddUserAsync(string token, User newUser) {
            // Forwards with no userState.
            this.AddUserAsync(token, newUser, null);
        }
        
        /// <remarks/>
        public void AddUserAsync(string token, User newUser, object userState) {
            // The cached delegate means a single handler instance serves every AddUser async call
            // on this proxy.
            if ((this.AddUserOperationCompleted == null)) {
                this.AddUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddUserOperationCompleted);
            }
            // Returns before the server has created the user. The outcome is only available
            // through AddUserCompleted.
            this.InvokeAsync(StringTable.Get(811360), new object[] {
                        token,
                        newUser}, this.AddUserOperationCompleted, userState);
        }
        
        private void OnAddUserOperationCompleted(object arg) {
            // With no subscriber, a failed user creation goes unnoticed by the caller.
            if ((this.AddUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddUserCompleted(this, new AddUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecrets", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecrets(string token, string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            // The two Nullable<bool> arguments carry XmlElement IsNullable=true. A null value is
            // written as an element marked xsi:nil rather than omitted, so three states reach the
            // server: true, false and nil.
            object[] results = this.Invoke(StringTable.Get(811375), new object[] {
                        token,
                        searchTerm,
                        includeDeleted,
                        includeRestricted});
            // Result is cast from index 0 as with the other searches; all the search variants here
            // share SearchSecretsResult.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsAsync(string token, string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            // Forwards with null userState; the nullable flags pass through unchanged, including
            // null.
            this.SearchSecretsAsync(token, searchTerm, includeDeleted, includeRestricted, null);
        }
        
        /// <remarks/>
        public void SearchSecretsAsync(string token, string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            // Lazily caches the completion delegate.
            if ((this.SearchSecretsOperationCompleted == null)) {
                this.SearchSecretsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsOperationCompleted);
            }
            // The async overload's parameters lack the IsNullable attribute, but the request
            // layout is taken from the blocking method that matches the name, so null flags are
            // sent the same way.
            this.InvokeAsync(StringTable.Get(811375), new object[] {
                        token,
                        searchTerm,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsOperationCompleted, userState);
        }
        
        private void OnSearchSecretsOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.SearchSecretsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsCompleted(this, new SearchSecretsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsLegacy(string token, string searchTerm) {
            // Takes only a token and search term, with no deleted or restricted flags. The request
            // therefore has two elements, and the server applies whatever defaults it has for the
            // rest.
            object[] results = this.Invoke(StringTable.Get(811402), new object[] {
                        token,
                        searchTerm});
            // Same SearchSecretsResult as the non-legacy search, so callers can switch between the
            // two without changing how results are read.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsLegacyAsync(string token, string searchTerm) {
            // Forwards with null userState.
            this.SearchSecretsLegacyAsync(token, searchTerm, null);
        }
        
        /// <remarks/>
        public void SearchSecretsLegacyAsync(string token, string searchTerm, object userState) {
            // Lazily caches the completion delegate.
            if ((this.SearchSecretsLegacyOperationCompleted == null)) {
                this.SearchSecretsLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsLegacyOperationCompleted);
            }
            // Uses the same key as SearchSecretsLegacy, separate from the SearchSecrets key.
            this.InvokeAsync(StringTable.Get(811402), new object[] {
                        token,
                        searchTerm}, this.SearchSecretsLegacyOperationCompleted, userState);
        }
        
        private void OnSearchSecretsLegacyOperationCompleted(object arg) {
            // Raised only if subscribed; otherwise the search result is discarded.
            if ((this.SearchSecretsLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsLegacyCompleted(this, new SearchSecretsLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFolder", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsByFolder(string token, string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> folderId, bool includeSubFolders, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            // folderId is Nullable<int> with IsNullable=true, so a null folder is sent as a nil
            // element, while includeSubFolders is a plain bool and is always sent. For example,
            // folderId null, includeSubFolders true and includeDeleted null produce a folder
            // element marked nil, true, and a deleted element marked nil.
            object[] results = this.Invoke(StringTable.Get(811441), new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders,
                        includeDeleted,
                        includeRestricted});
            // Returns the shared SearchSecretsResult.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsByFolderAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            // Forwards all six arguments plus a null userState.
            this.SearchSecretsByFolderAsync(token, searchTerm, folderId, includeSubFolders, includeDeleted, includeRestricted, null);
        }
        
        /// <remarks/>
        public void SearchSecretsByFolderAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            // Lazily caches the completion delegate.
            if ((this.SearchSecretsByFolderOperationCompleted == null)) {
                this.SearchSecretsByFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFolderOperationCompleted);
            }
            // The six values keep the blocking method's order: token, term, folder, subfolder
            // flag, deleted flag, restricted flag.
            this.InvokeAsync(StringTable.Get(811441), new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsByFolderOperationCompleted, userState);
        }
        
        private void OnSearchSecretsByFolderOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.SearchSecretsByFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFolderCompleted(this, new SearchSecretsByFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFolderLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsByFolderLegacy(string token, string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> folderId, bool includeSubFolders) {
            // Like SearchSecretsByFolder without the deleted and restricted flags. folderId is
            // still nullable and still sent as nil when null.
            object[] results = this.Invoke(StringTable.Get(811484), new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders});
            // Returns the shared SearchSecretsResult.
            return ((SearchSecretsResult)(results[0]));
        }
        
        /// <remarks/>
        public void SearchSecretsByFolderLegacyAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders) {
            // Forwards with null userState.
            this.SearchSecretsByFolderLegacyAsync(token, searchTerm, folderId, includeSubFolders, null);
        }
        
        /// <remarks/>
        public void SearchSecretsByFolderLegacyAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, object userState) {
            // Lazily caches the completion delegate.
            if ((this.SearchSecretsByFolderLegacyOperationCompleted == null)) {
                this.SearchSecretsByFolderLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFolderLegacyOperationCompleted);
            }
            // Four values in the blocking method's order; the key differs from the non-legacy
            // folder search.
            this.InvokeAsync(StringTable.Get(811484), new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders}, this.SearchSecretsByFolderLegacyOperationCompleted, userState);
        }
        
        private void OnSearchSecretsByFolderLegacyOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.SearchSecretsByFolderLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFolderLegacyCompleted(this, new SearchSecretsByFolderLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetFavorites", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetFavoritesResult GetFavorites(string token, bool includeRestricted) {
            // includeRestricted is a plain bool, so it is always sent, as false unless set.
            object[] results = this.Invoke(StringTable.Get(811539), new object[] {
                        token,
                        includeRestricted});
            // Returns GetFavoritesResult, a type separate from the search results.
            return ((GetFavoritesResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetFavoritesAsync(string token, bool includeRestricted) {
            // Forwards with null userState.
            this.GetFavoritesAsync(token, includeRestricted, null);
        }
        
        /// <remarks/>
        public void GetFavoritesAsync(string token, bool includeRestricted, object userState) {
            // Lazily caches the completion delegate.
            if ((this.GetFavoritesOperationCompleted == null)) {
                this.GetFavoritesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFavoritesOperationCompleted);
            }
            // Same key as GetFavorites.
            this.InvokeAsync(StringTable.Get(811539), new object[] {
                        token,
                        includeRestricted}, this.GetFavoritesOperationCompleted, userState);
        }
        
        private void OnGetFavoritesOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.GetFavoritesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFavoritesCompleted(this, new GetFavoritesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UpdateIsFavorite", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult UpdateIsFavorite(string token, int secretId, bool isFavorite) {
            // secretId and isFavorite are value types, so both are always present in the request.
            // Passing false sends false explicitly rather than leaving the element out.
            object[] results = this.Invoke(StringTable.Get(811564), new object[] {
                        token,
                        secretId,
                        isFavorite});
            // The outcome comes back inside WebServiceResult; this method does not itself throw
            // when the server reports a failure that way.
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateIsFavoriteAsync(string token, int secretId, bool isFavorite) {
            // Forwards with null userState.
            this.UpdateIsFavoriteAsync(token, secretId, isFavorite, null);
        }
        
        /// <remarks/>
        public void UpdateIsFavoriteAsync(string token, int secretId, bool isFavorite, object userState) {
            // Lazily caches the completion delegate.
            if ((this.UpdateIsFavoriteOperationCompleted == null)) {
                this.UpdateIsFavoriteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateIsFavoriteOperationCompleted);
            }
            // Same key and argument order as UpdateIsFavorite.
            this.InvokeAsync(StringTable.Get(811564), new object[] {
                        token,
                        secretId,
                        isFavorite}, this.UpdateIsFavoriteOperationCompleted, userState);
        }
        
        private void OnUpdateIsFavoriteOperationCompleted(object arg) {
            // Raised only if subscribed; otherwise the update's outcome is not reported.
            if ((this.UpdateIsFavoriteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateIsFavoriteCompleted(this, new UpdateIsFavoriteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AddSecretResult AddSecret(string token, int secretTypeId, string secretName, int[] secretFieldIds, string[] secretItemValues, int folderId) {
            // secretFieldIds and secretItemValues travel as two separate arrays in the given
            // order. This method does not check that their lengths match, and a null array is sent
            // as nothing for that element.
            object[] results = this.Invoke(StringTable.Get(811597), new object[] {
                        token,
                        secretTypeId,
                        secretName,
                        secretFieldIds,
                        secretItemValues,
                        folderId});
            // Returns AddSecretResult, the same type AddNewSecret returns.
            return ((AddSecretResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddSecretAsync(string token, int secretTypeId, string secretName, int[] secretFieldIds, string[] secretItemValues, int folderId) {
            // Forwards with null userState.
            this.AddSecretAsync(token, secretTypeId, secretName, secretFieldIds, secretItemValues, folderId, null);
        }
        
        /// <remarks/>
        public void AddSecretAsync(string token, int secretTypeId, string secretName, int[] secretFieldIds, string[] secretItemValues, int folderId, object userState) {
            // Lazily caches the completion delegate.
            if ((this.AddSecretOperationCompleted == null)) {
                this.AddSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSecretOperationCompleted);
            }
            // Six values in the blocking method's order; the arrays are serialized when the
            // request is sent.
            this.InvokeAsync(StringTable.Get(811597), new object[] {
                        token,
                        secretTypeId,
                        secretName,
                        secretFieldIds,
                        secretItemValues,
                        folderId}, this.AddSecretOperationCompleted, userState);
        }
        
        private void OnAddSecretOperationCompleted(object arg) {
            // Raised only if subscribed; otherwise the created secret's result is discarded.
            if ((this.AddSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSecretCompleted(this, new AddSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddNewSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AddSecretResult AddNewSecret(string token, Secret secret) {
            // Sends a whole Secret object instead of the parallel id and value arrays AddSecret
            // takes, yet yields the same AddSecretResult type.
            object[] results = this.Invoke(StringTable.Get(811616), new object[] {
                        token,
                        secret});
            // Index 0 is cast to AddSecretResult.
            return ((AddSecretResult)(results[0]));
        }
        
        /// <remarks/>
        public void AddNewSecretAsync(string token, Secret secret) {
            // Forwards with null userState.
            this.AddNewSecretAsync(token, secret, null);
        }
        
        /// <remarks/>
        public void AddNewSecretAsync(string token, Secret secret, object userState) {
            // Lazily caches the completion delegate.
            if ((this.AddNewSecretOperationCompleted == null)) {
                this.AddNewSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddNewSecretOperationCompleted);
            }
            // Same key as AddNewSecret.
            this.InvokeAsync(StringTable.Get(811616), new object[] {
                        token,
                        secret}, this.AddNewSecretOperationCompleted, userState);
        }
        
        private void OnAddNewSecretOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.AddNewSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddNewSecretCompleted(this, new AddNewSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetNewSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretResult GetNewSecret(string token, int secretTypeId, int folderId) {
            // Takes a type id and folder id, both plain ints that are always sent, and returns a
            // GetSecretResult, the same type one would read a stored secret into.
            object[] results = this.Invoke(StringTable.Get(811641), new object[] {
                        token,
                        secretTypeId,
                        folderId});
            // Cast from index 0, like every blocking call in this class.
            return ((GetSecretResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetNewSecretAsync(string token, int secretTypeId, int folderId) {
            // Forwards with null userState.
            this.GetNewSecretAsync(token, secretTypeId, folderId, null);
        }
        
        /// <remarks/>
        public void GetNewSecretAsync(string token, int secretTypeId, int folderId, object userState) {
            // Lazily caches the completion delegate.
            if ((this.GetNewSecretOperationCompleted == null)) {
                this.GetNewSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNewSecretOperationCompleted);
            }
            // Same key and argument order as GetNewSecret.
            this.InvokeAsync(StringTable.Get(811641), new object[] {
                        token,
                        secretTypeId,
                        folderId}, this.GetNewSecretOperationCompleted, userState);
        }
        
        private void OnGetNewSecretOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.GetNewSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNewSecretCompleted(this, new GetNewSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretTemplateFields", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretTemplateFieldsResult GetSecretTemplateFields(string token, int secretTypeId) {
            // Sends only the token and type id; the returned GetSecretTemplateFieldsResult comes
            // from the first element.
            object[] results = this.Invoke(StringTable.Get(811666), new object[] {
                        token,
                        secretTypeId});
            // A response of another type throws InvalidCastException here.
            return ((GetSecretTemplateFieldsResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetSecretTemplateFieldsAsync(string token, int secretTypeId) {
            // Forwards with null userState.
            this.GetSecretTemplateFieldsAsync(token, secretTypeId, null);
        }
        
        /// <remarks/>
        public void GetSecretTemplateFieldsAsync(string token, int secretTypeId, object userState) {
            // Lazily caches the completion delegate.
            if ((this.GetSecretTemplateFieldsOperationCompleted == null)) {
                this.GetSecretTemplateFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretTemplateFieldsOperationCompleted);
            }
            // Same key as GetSecretTemplateFields.
            this.InvokeAsync(StringTable.Get(811666), new object[] {
                        token,
                        secretTypeId}, this.GetSecretTemplateFieldsOperationCompleted, userState);
        }
        
        private void OnGetSecretTemplateFieldsOperationCompleted(object arg) {
            // Raised only if subscribed.
            if ((this.GetSecretTemplateFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretTemplateFieldsCompleted(this, new GetSecretTemplateFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UpdateSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult UpdateSecret(string token, Secret secret) {
            // Sends the whole Secret object, as AddNewSecret does, but returns the generic
            // WebServiceResult rather than AddSecretResult.
            object[] results = this.Invoke(StringTable.Get(811713), new object[] {
                        token,
                        secret});
            // Success or failure is read from the WebServiceResult; a SOAP fault instead throws
            // from Invoke above.
            return ((WebServiceResult)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateSecretAsync(string token, Secret secret) {
            // Forwards to the overload that takes a userState, passing null, as the other
            // single-state async overloads do.
            this.UpdateSecretAsync(token, secret, null);
        }
    }
}
