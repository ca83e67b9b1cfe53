/*
 * Wraps search, favorites, user-creation and secret-creation calls to a SOAP service as client
 * methods, each offered both as a blocking call and as an event-based asynchronous call. Each
 * blocking method packs its arguments into an object array in signature order, hands it to the
 * base class Invoke under the operation name, and casts the first element of the returned array to
 * the result type. Each asynchronous pair forwards its short overload to the long one with a null
 * user state, creates a SendOrPostCallback on first use, and starts the call with InvokeAsync.
 * When that call finishes, a private handler wraps the base class's InvokeCompletedEventArgs in an
 * operation-specific args type and raises the matching Completed event if it has a subscriber.
 */
namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Completion callback for GetSecretsByExposedFieldValue. The base class passes the
        /// InvokeCompletedEventArgs it built for the finished call, so the cast below holds. If no
        /// one has subscribed to the event, the outcome is discarded, including any Error.
        /// </summary>
        private void onGetSecretsByExposedFieldValueOperationCompleted(object arg)
        {
            if ((this.GetSecretsByExposedFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed through unchanged, so a
                // subscriber gets back the same user state object it supplied and can tell a
                // failed or cancelled call from one that finished.
                this.GetSecretsByExposedFieldValueCompleted(this, new GetSecretsByExposedFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// The action URI, request and response namespaces, literal use and wrapped style tell the
        /// base class how to build the envelope. The operation name becomes a wrapper element in
        /// the given namespace, and each parameter becomes a child element named after it, so
        /// renaming a parameter changes the XML that is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByExposedFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult SearchSecretsByExposedFieldValue(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            // Invoke serializes this array against this method's parameters by position, so the
            // elements must keep the signature's order. It blocks until the HTTP reply arrives,
            // and on a SOAP fault or a transport error it throws instead of returning.
            object[] results = this.Invoke("SearchSecretsByExposedFieldValue", new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches});
            // Index 0 of the returned array holds the return value, followed by any out
            // parameters. This operation has none, so only the first element is read and cast.
            return ((Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult)(results[0]));
        }

        /// <summary>
        /// Passes a null user state, so the Completed event reports null in UserState, and
        /// concurrent calls started this way cannot be told apart by it.
        /// </summary>
        public void SearchSecretsByExposedFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            this.SearchSecretsByExposedFieldValueAsync(token, fieldName, searchTerm, showDeleted, showRestricted, showPartialMatches, null);
        }

        public void SearchSecretsByExposedFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches, object userState) {
            // The delegate is created on the first asynchronous call and then kept in the field,
            // so later calls reuse it. It is bound to this instance's completion handler, which
            // raises the event for every call started through this proxy.
            if ((this.SearchSecretsByExposedFieldValueOperationCompleted == null)) {
                this.SearchSecretsByExposedFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.onSearchSecretsByExposedFieldValueOperationCompleted);
            }
            // InvokeAsync returns at once. Serialization is still driven by the attributed
            // SearchSecretsByExposedFieldValue method that the name selects, so this array must
            // follow that method's parameter order, not this overload's. Completion is posted
            // through the synchronization context that was current when the call started.
            this.InvokeAsync("SearchSecretsByExposedFieldValue", new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches}, this.SearchSecretsByExposedFieldValueOperationCompleted, userState);
        }

        /// <summary>
        /// Completion callback for the field-value search. It runs only when an asynchronous call
        /// started above finishes, and it does nothing if SearchSecretsByExposedFieldValueCompleted
        /// has no subscriber.
        /// </summary>
        private void onSearchSecretsByExposedFieldValueOperationCompleted(object arg)
        {
            if ((this.SearchSecretsByExposedFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the untyped results in the search-specific args type, which gives
                // subscribers typed access to the SearchSecretsResult carried in Results.
                this.SearchSecretsByExposedFieldValueCompleted(this, new SearchSecretsByExposedFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Same request shape as the field-value search but without fieldName, so searchTerm is
        /// sent without naming a field. The three flags are plain bools, so they always go over the
        /// wire as true or false and are never left out.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByExposedValues", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult SearchSecretsByExposedValues(string token, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            // Five elements in signature order: token, searchTerm, then showDeleted,
            // showRestricted and showPartialMatches. Swapping two of the bools would compile but
            // would send each value under the wrong element name.
            object[] results = this.Invoke("SearchSecretsByExposedValues", new object[] {
                        token,
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches});
            // Returns the same SearchSecretsResult type as the other search operations, so callers
            // can share one handling path for every search variant.
            return ((Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult)(results[0]));
        }

        public void SearchSecretsByExposedValuesAsync(string token, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches) {
            // Forwards with a null user state. For example, SearchSecretsByExposedValuesAsync(t,
            // "web", false, false, true) behaves like the six-argument form with null as its last
            // argument.
            this.SearchSecretsByExposedValuesAsync(token, searchTerm, showDeleted, showRestricted, showPartialMatches, null);
        }

        public void SearchSecretsByExposedValuesAsync(string token, string searchTerm, bool showDeleted, bool showRestricted, bool showPartialMatches, object userState) {
            // The callback is created only once. Setting this field to null would make the next
            // call create a new delegate bound to the same handler, so no calls are lost.
            if ((this.SearchSecretsByExposedValuesOperationCompleted == null)) {
                this.SearchSecretsByExposedValuesOperationCompleted = new System.Threading.SendOrPostCallback(this.onSearchSecretsByExposedValuesOperationCompleted);
            }
            // The argument order here must match SearchSecretsByExposedValues above, because the
            // operation name selects that method's parameter list for serialization.
            this.InvokeAsync("SearchSecretsByExposedValues", new object[] {
                        token,
                        searchTerm,
                        showDeleted,
                        showRestricted,
                        showPartialMatches}, this.SearchSecretsByExposedValuesOperationCompleted, userState);
        }

        /// <summary>
        /// Raises SearchSecretsByExposedValuesCompleted for each finished asynchronous call. If the
        /// event has no subscriber, the result and any error are discarded.
        /// </summary>
        private void onSearchSecretsByExposedValuesOperationCompleted(object arg)
        {
            if ((this.SearchSecretsByExposedValuesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByExposedValuesCompleted(this, new SearchSecretsByExposedValuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends a User object, which the serializer turns into a nested element under the wrapper.
        /// The reply is cast to WebServiceResult rather than to a search result.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddUser", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.WebServiceResult AddUser(string token, Daldevel.RemoteDesktopManager.SSWebService101.User newUser) {
            // Two elements in order: token, then newUser. The object's public serializable members
            // become the child elements of the newUser element.
            object[] results = this.Invoke("AddUser", new object[] {
                        token,
                        newUser});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.WebServiceResult)(results[0]));
        }

        public void AddUserAsync(string token, Daldevel.RemoteDesktopManager.SSWebService101.User newUser) {
            this.AddUserAsync(token, newUser, null);
        }

        /// <summary>
        /// Full asynchronous form. The userState given here comes back unchanged in
        /// AddUserCompletedEventArgs, which lets a caller match a completion to the user it
        /// submitted.
        /// </summary>
        public void AddUserAsync(string token, Daldevel.RemoteDesktopManager.SSWebService101.User newUser, object userState) {
            if ((this.AddUserOperationCompleted == null)) {
                this.AddUserOperationCompleted = new System.Threading.SendOrPostCallback(this.onAddUserOperationCompleted);
            }
            // Starts the call without blocking. Errors are not thrown here but reported through
            // the Error property of the event args when the call completes.
            this.InvokeAsync("AddUser", new object[] {
                        token,
                        newUser}, this.AddUserOperationCompleted, userState);
        }

        private void onAddUserOperationCompleted(object arg)
        {
            // Only subscribers to AddUserCompleted learn the outcome. Without one, a failed
            // asynchronous AddUser leaves no trace.
            if ((this.AddUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddUserCompleted(this, new AddUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// includeDeleted and includeRestricted are nullable and marked IsNullable, so a null value
        /// is sent as an element with xsi:nil="true" rather than being left out or turned into
        /// false. For example, SearchSecrets(t, "db", null, true) sends includeDeleted as nil and
        /// includeRestricted as true.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecrets", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult SearchSecrets(string token, string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            // Four elements in signature order. The nullable values are boxed as they are, so a
            // null stays null in the array and reaches the serializer as nil.
            object[] results = this.Invoke("SearchSecrets", new object[] {
                        token,
                        searchTerm,
                        includeDeleted,
                        includeRestricted});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult)(results[0]));
        }

        /// <summary>
        /// The asynchronous overloads carry no XmlElement attributes because the attributes on
        /// SearchSecrets above control how the nullable values are written.
        /// </summary>
        public void SearchSecretsAsync(string token, string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            this.SearchSecretsAsync(token, searchTerm, includeDeleted, includeRestricted, null);
        }

        public void SearchSecretsAsync(string token, string searchTerm, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            if ((this.SearchSecretsOperationCompleted == null)) {
                this.SearchSecretsOperationCompleted = new System.Threading.SendOrPostCallback(this.onSearchSecretsOperationCompleted);
            }
            // Nullable flags travel through InvokeAsync the same way as through Invoke, so a null
            // still becomes a nil element.
            this.InvokeAsync("SearchSecrets", new object[] {
                        token,
                        searchTerm,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsOperationCompleted, userState);
        }

        /// <summary>
        /// Raises SearchSecretsCompleted with the typed args, or does nothing if it has no
        /// subscriber.
        /// </summary>
        private void onSearchSecretsOperationCompleted(object arg)
        {
            if ((this.SearchSecretsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsCompleted(this, new SearchSecretsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes only a token and a search term, with no flags. It returns the same
        /// SearchSecretsResult type, so code handling that type works for this operation unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult SearchSecretsLegacy(string token, string searchTerm) {
            // Two elements, token then searchTerm. Nothing is added for the flags the other search
            // operations send.
            object[] results = this.Invoke("SearchSecretsLegacy", new object[] {
                        token,
                        searchTerm});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult)(results[0]));
        }

        public void SearchSecretsLegacyAsync(string token, string searchTerm) {
            this.SearchSecretsLegacyAsync(token, searchTerm, null);
        }

        /// <summary>
        /// Same lazy callback pattern as the other operations, with its own field and handler, so
        /// completions of this operation raise only SearchSecretsLegacyCompleted.
        /// </summary>
        public void SearchSecretsLegacyAsync(string token, string searchTerm, object userState) {
            if ((this.SearchSecretsLegacyOperationCompleted == null)) {
                this.SearchSecretsLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.onSearchSecretsLegacyOperationCompleted);
            }
            this.InvokeAsync("SearchSecretsLegacy", new object[] {
                        token,
                        searchTerm}, this.SearchSecretsLegacyOperationCompleted, userState);
        }

        /// <summary>
        /// Completion callback for the legacy search. It relays the base class's results and status
        /// unchanged to SearchSecretsLegacyCompleted subscribers.
        /// </summary>
        private void onSearchSecretsLegacyOperationCompleted(object arg)
        {
            if ((this.SearchSecretsLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsLegacyCompleted(this, new SearchSecretsLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// folderId is a nullable int marked IsNullable, so null is sent as a nil element, while
        /// includeSubFolders is a plain bool and always has a value. For example, (t, "srv", 12,
        /// true, null, false) sends folderId 12, includeSubFolders true, includeDeleted nil and
        /// includeRestricted false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFolder", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult SearchSecretsByFolder(string token, string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> folderId, bool includeSubFolders, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeDeleted, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> includeRestricted) {
            // Six elements whose order must match the signature: the mix of nullable and plain
            // types means a reordering might still compile but would send values under the wrong
            // element names.
            object[] results = this.Invoke("SearchSecretsByFolder", new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders,
                        includeDeleted,
                        includeRestricted});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult)(results[0]));
        }

        public void SearchSecretsByFolderAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted) {
            this.SearchSecretsByFolderAsync(token, searchTerm, folderId, includeSubFolders, includeDeleted, includeRestricted, null);
        }

        /// <summary>
        /// The userState is stored with the pending call and returned in
        /// SearchSecretsByFolderCompletedEventArgs, so a caller can route each folder search's
        /// result back to its origin.
        /// </summary>
        public void SearchSecretsByFolderAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, System.Nullable<bool> includeDeleted, System.Nullable<bool> includeRestricted, object userState) {
            if ((this.SearchSecretsByFolderOperationCompleted == null)) {
                this.SearchSecretsByFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.onSearchSecretsByFolderOperationCompleted);
            }
            // Same six values in the same order as the blocking call, followed by the cached
            // callback and the user state.
            this.InvokeAsync("SearchSecretsByFolder", new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders,
                        includeDeleted,
                        includeRestricted}, this.SearchSecretsByFolderOperationCompleted, userState);
        }

        /// <summary>
        /// Raises SearchSecretsByFolderCompleted once per finished asynchronous folder search, if
        /// the event has a subscriber.
        /// </summary>
        private void onSearchSecretsByFolderOperationCompleted(object arg)
        {
            if ((this.SearchSecretsByFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFolderCompleted(this, new SearchSecretsByFolderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Folder search with only folderId and includeSubFolders as filters. folderId keeps the
        /// same IsNullable behaviour, so null is sent as nil.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFolderLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult SearchSecretsByFolderLegacy(string token, string searchTerm, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> folderId, bool includeSubFolders) {
            // Four elements: token, searchTerm, folderId, includeSubFolders, in that order.
            object[] results = this.Invoke("SearchSecretsByFolderLegacy", new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.SearchSecretsResult)(results[0]));
        }

        public void SearchSecretsByFolderLegacyAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders) {
            this.SearchSecretsByFolderLegacyAsync(token, searchTerm, folderId, includeSubFolders, null);
        }

        /// <summary>
        /// Starts the legacy folder search without blocking. Its callback field and handler are
        /// separate from the newer folder search, so each operation raises only its own event.
        /// </summary>
        public void SearchSecretsByFolderLegacyAsync(string token, string searchTerm, System.Nullable<int> folderId, bool includeSubFolders, object userState) {
            if ((this.SearchSecretsByFolderLegacyOperationCompleted == null)) {
                this.SearchSecretsByFolderLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.onSearchSecretsByFolderLegacyOperationCompleted);
            }
            this.InvokeAsync("SearchSecretsByFolderLegacy", new object[] {
                        token,
                        searchTerm,
                        folderId,
                        includeSubFolders}, this.SearchSecretsByFolderLegacyOperationCompleted, userState);
        }

        /// <summary>
        /// Completion callback that wraps the results in
        /// SearchSecretsByFolderLegacyCompletedEventArgs, or drops them if there is no subscriber.
        /// </summary>
        private void onSearchSecretsByFolderLegacyOperationCompleted(object arg)
        {
            if ((this.SearchSecretsByFolderLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFolderLegacyCompleted(this, new SearchSecretsByFolderLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes a token and a plain bool and returns GetFavoritesResult, a result type distinct
        /// from the search results, so its handling cannot be shared with the search paths.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetFavorites", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.GetFavoritesResult GetFavorites(string token, bool includeRestricted) {
            // Two elements; includeRestricted is always sent as true or false.
            object[] results = this.Invoke("GetFavorites", new object[] {
                        token,
                        includeRestricted});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.GetFavoritesResult)(results[0]));
        }

        public void GetFavoritesAsync(string token, bool includeRestricted) {
            this.GetFavoritesAsync(token, includeRestricted, null);
        }

        /// <summary>
        /// Lazily creates the callback for this operation and then starts it. The userState comes
        /// back in GetFavoritesCompletedEventArgs.
        /// </summary>
        public void GetFavoritesAsync(string token, bool includeRestricted, object userState) {
            if ((this.GetFavoritesOperationCompleted == null)) {
                this.GetFavoritesOperationCompleted = new System.Threading.SendOrPostCallback(this.onGetFavoritesOperationCompleted);
            }
            this.InvokeAsync("GetFavorites", new object[] {
                        token,
                        includeRestricted}, this.GetFavoritesOperationCompleted, userState);
        }

        /// <summary>
        /// Relays completion of GetFavorites to its event. Error and Cancelled are forwarded so
        /// subscribers can check them before using the result.
        /// </summary>
        private void onGetFavoritesOperationCompleted(object arg)
        {
            if ((this.GetFavoritesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFavoritesCompleted(this, new GetFavoritesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends the secret's integer id and the desired flag and gets back a WebServiceResult.
        /// Calling it twice with the same values sends two identical requests; nothing here
        /// deduplicates them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UpdateIsFavorite", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.WebServiceResult UpdateIsFavorite(string token, int secretId, bool isFavorite) {
            // Three elements in order: token, secretId, isFavorite.
            object[] results = this.Invoke("UpdateIsFavorite", new object[] {
                        token,
                        secretId,
                        isFavorite});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.WebServiceResult)(results[0]));
        }

        public void UpdateIsFavoriteAsync(string token, int secretId, bool isFavorite) {
            this.UpdateIsFavoriteAsync(token, secretId, isFavorite, null);
        }

        /// <summary>
        /// Full asynchronous form. A caller marking several secrets can pass a distinct userState
        /// for each call to match completions to ids.
        /// </summary>
        public void UpdateIsFavoriteAsync(string token, int secretId, bool isFavorite, object userState) {
            if ((this.UpdateIsFavoriteOperationCompleted == null)) {
                this.UpdateIsFavoriteOperationCompleted = new System.Threading.SendOrPostCallback(this.onUpdateIsFavoriteOperationCompleted);
            }
            this.InvokeAsync("UpdateIsFavorite", new object[] {
                        token,
                        secretId,
                        isFavorite}, this.UpdateIsFavoriteOperationCompleted, userState);
        }

        /// <summary>
        /// Raises UpdateIsFavoriteCompleted with the wrapped results once the call finishes, if the
        /// event has a subscriber.
        /// </summary>
        private void onUpdateIsFavoriteOperationCompleted(object arg)
        {
            if ((this.UpdateIsFavoriteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateIsFavoriteCompleted(this, new UpdateIsFavoriteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Creates a secret from a type id, a name, two arrays and a folder id. The arrays are
        /// serialized as separate element lists in their own order, and nothing here checks their
        /// lengths, so any pairing between field ids and values depends on how the caller orders
        /// them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.AddSecretResult AddSecret(string token, int secretTypeId, string secretName, int[] secretFieldIds, string[] secretItemValues, int folderId) {
            // Six elements; both arrays are sent exactly as the caller passes them.
            object[] results = this.Invoke("AddSecret", new object[] {
                        token,
                        secretTypeId,
                        secretName,
                        secretFieldIds,
                        secretItemValues,
                        folderId});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.AddSecretResult)(results[0]));
        }

        public void AddSecretAsync(string token, int secretTypeId, string secretName, int[] secretFieldIds, string[] secretItemValues, int folderId) {
            this.AddSecretAsync(token, secretTypeId, secretName, secretFieldIds, secretItemValues, folderId, null);
        }

        /// <summary>
        /// Same lazy callback pattern; the arrays are passed through to InvokeAsync unchanged.
        /// </summary>
        public void AddSecretAsync(string token, int secretTypeId, string secretName, int[] secretFieldIds, string[] secretItemValues, int folderId, object userState) {
            if ((this.AddSecretOperationCompleted == null)) {
                this.AddSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.onAddSecretOperationCompleted);
            }
            this.InvokeAsync("AddSecret", new object[] {
                        token,
                        secretTypeId,
                        secretName,
                        secretFieldIds,
                        secretItemValues,
                        folderId}, this.AddSecretOperationCompleted, userState);
        }

        /// <summary>
        /// Completion callback for AddSecret. It wraps results in AddSecretCompletedEventArgs and
        /// raises the event if there is a subscriber.
        /// </summary>
        private void onAddSecretOperationCompleted(object arg)
        {
            if ((this.AddSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSecretCompleted(this, new AddSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends a whole Secret object instead of parallel arrays, and its reply is cast to the
        /// same AddSecretResult type that AddSecret returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddNewSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.AddSecretResult AddNewSecret(string token, Daldevel.RemoteDesktopManager.SSWebService101.Secret secret) {
            object[] results = this.Invoke("AddNewSecret", new object[] {
                        token,
                        secret});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.AddSecretResult)(results[0]));
        }

        public void AddNewSecretAsync(string token, Daldevel.RemoteDesktopManager.SSWebService101.Secret secret) {
            this.AddNewSecretAsync(token, secret, null);
        }

        /// <summary>
        /// The user state supplied here is returned in AddNewSecretCompletedEventArgs when the call
        /// finishes.
        /// </summary>
        public void AddNewSecretAsync(string token, Daldevel.RemoteDesktopManager.SSWebService101.Secret secret, object userState) {
            if ((this.AddNewSecretOperationCompleted == null)) {
                this.AddNewSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.onAddNewSecretOperationCompleted);
            }
            this.InvokeAsync("AddNewSecret", new object[] {
                        token,
                        secret}, this.AddNewSecretOperationCompleted, userState);
        }

        /// <summary>
        /// Relays the outcome of AddNewSecret to its Completed event, passing through Results,
        /// Error, Cancelled and UserState.
        /// </summary>
        private void onAddNewSecretOperationCompleted(object arg)
        {
            if ((this.AddNewSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddNewSecretCompleted(this, new AddNewSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends a secret type id and a folder id and returns a GetSecretResult. Unlike the Add
        /// calls, it takes no secret data.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetNewSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.GetSecretResult GetNewSecret(string token, int secretTypeId, int folderId) {
            // Three elements: token, secretTypeId, folderId, in signature order.
            object[] results = this.Invoke("GetNewSecret", new object[] {
                        token,
                        secretTypeId,
                        folderId});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.GetSecretResult)(results[0]));
        }

        public void GetNewSecretAsync(string token, int secretTypeId, int folderId) {
            this.GetNewSecretAsync(token, secretTypeId, folderId, null);
        }

        /// <summary>
        /// Creates this operation's callback on first use and starts the call. Its completion
        /// raises GetNewSecretCompleted.
        /// </summary>
        public void GetNewSecretAsync(string token, int secretTypeId, int folderId, object userState) {
            if ((this.GetNewSecretOperationCompleted == null)) {
                this.GetNewSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.onGetNewSecretOperationCompleted);
            }
            this.InvokeAsync("GetNewSecret", new object[] {
                        token,
                        secretTypeId,
                        folderId}, this.GetNewSecretOperationCompleted, userState);
        }

        /// <summary>
        /// Wraps the finished call's results in GetNewSecretCompletedEventArgs for subscribers, or
        /// discards them if there are none.
        /// </summary>
        private void onGetNewSecretOperationCompleted(object arg)
        {
            if ((this.GetNewSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNewSecretCompleted(this, new GetNewSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends a secret type id and returns GetSecretTemplateFieldsResult, following the same
        /// blocking pattern: the array is built in signature order and index 0 of the reply is
        /// cast.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretTemplateFields", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.SSWebService101.GetSecretTemplateFieldsResult GetSecretTemplateFields(string token, int secretTypeId) {
            object[] results = this.Invoke("GetSecretTemplateFields", new object[] {
                        token,
                        secretTypeId});
            return ((Daldevel.RemoteDesktopManager.SSWebService101.GetSecretTemplateFieldsResult)(results[0]));
        }

        /// <summary>
        /// Forwards to the three-argument overload with a null user state, so
        /// GetSecretTemplateFieldsCompleted will report null in UserState for calls started this
        /// way.
        /// </summary>
        public void GetSecretTemplateFieldsAsync(string token, int secretTypeId) {
            this.GetSecretTemplateFieldsAsync(token, secretTypeId, null);
        }
    }
}
