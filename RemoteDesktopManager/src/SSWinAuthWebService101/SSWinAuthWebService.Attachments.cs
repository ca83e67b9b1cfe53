/*
 * Client calls to a SOAP service for file attachments, dependency groups, XML import, check-out
 * settings, sites, ticket systems, custom audits, permissions and check-in, all sent to the
 * urn:thesecretserver.com namespace. Each operation has three parts: a blocking method that calls
 * Invoke and casts the first result, an Async pair that queues the same request through
 * InvokeAsync, and a private completion handler. The handler turns the raw
 * InvokeCompletedEventArgs into a typed event for subscribers. The Async methods share one lazily
 * built SendOrPostCallback field per operation, and that field links InvokeAsync to the handler.
 */
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Runs when an asynchronous UpdateDependencyGroupForSecret request finishes, on the
        /// context InvokeAsync captured when the call started. It copies the results, error, cancel
        /// flag and caller state into the typed event args, so the caller reads the outcome through
        /// that event.
        /// </summary>
        private void OnUpdateDependencyGroupForSecretOperationCompleted(object arg) {
            // If nothing is subscribed, the finished result is dropped with no error. Handlers
            // must be attached before the Async call returns its answer, or that answer is lost.
            if ((this.UpdateDependencyGroupForSecretCompleted != null)) {
                // InvokeAsync always hands the callback an InvokeCompletedEventArgs, so this cast
                // holds as long as the callback is reached only through InvokeAsync.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateDependencyGroupForSecretCompleted(this, new UpdateDependencyGroupForSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Document/literal and wrapped: the arguments travel inside one element named after the
        /// operation, and each child element is named after its parameter. Renaming token or
        /// dependencyGroupId here changes what is sent on the wire, even though the C# callers
        /// would still compile.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/RemoveDependencyGroupForSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult RemoveDependencyGroupForSecret(string token, int dependencyGroupId) {
            // The first argument must match the name of the method that carries the
            // SoapDocumentMethod attribute, because Invoke looks up the message layout by that
            // name. The array must follow the parameter order: token first, then the id.
            object[] results = this.Invoke("RemoveDependencyGroupForSecret", new object[] {
                        token,
                        dependencyGroupId});
            // Invoke returns the return value at index 0, followed by any out values. A SOAP fault
            // is thrown as an exception before this cast, so a failed call never reaches it.
            return ((WebServiceResult)(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState, so the completion event reports null state and the caller
        /// cannot tell overlapping calls apart by state.
        /// </summary>
        public void RemoveDependencyGroupForSecretAsync(string token, int dependencyGroupId) {
            this.RemoveDependencyGroupForSecretAsync(token, dependencyGroupId, null);
        }
        
        /// <summary>
        /// The call returns as soon as the request is queued. Its result arrives only through
        /// RemoveDependencyGroupForSecretCompleted, and userState comes back unchanged in that
        /// event's UserState.
        /// </summary>
        public void RemoveDependencyGroupForSecretAsync(string token, int dependencyGroupId, object userState) {
            // The callback delegate is built on first use and reused for every later call. Each
            // call then reuses the same delegate object instead of allocating a new one.
            if ((this.RemoveDependencyGroupForSecretOperationCompleted == null)) {
                this.RemoveDependencyGroupForSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveDependencyGroupForSecretOperationCompleted);
            }
            // Same operation name and argument order as the blocking version. The callback field
            // carries the result back to OnRemoveDependencyGroupForSecretOperationCompleted.
            this.InvokeAsync("RemoveDependencyGroupForSecret", new object[] {
                        token,
                        dependencyGroupId}, this.RemoveDependencyGroupForSecretOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the raw completion data in RemoveDependencyGroupForSecretCompletedEventArgs and
        /// raises the event. Results, Error and Cancelled are passed through as they are, so a
        /// failed or cancelled call still raises the event, with Error or Cancelled set.
        /// </summary>
        private void OnRemoveDependencyGroupForSecretOperationCompleted(object arg) {
            if ((this.RemoveDependencyGroupForSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveDependencyGroupForSecretCompleted(this, new RemoveDependencyGroupForSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Identifies the attachment only by token and secret id. The by-item-id variant below adds
        /// a secretItemId to pick one item of the secret.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DownloadFileAttachment", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FileDownloadResult DownloadFileAttachment(string token, int secretId) {
            // Two arguments in wire order: token, then secretId.
            object[] results = this.Invoke("DownloadFileAttachment", new object[] {
                        token,
                        secretId});
            // The downloaded content comes back typed as FileDownloadResult rather than
            // WebServiceResult.
            return ((FileDownloadResult)(results[0]));
        }
        
        /// <summary>
        /// Shorthand for the three-argument overload with no caller state.
        /// </summary>
        public void DownloadFileAttachmentAsync(string token, int secretId) {
            this.DownloadFileAttachmentAsync(token, secretId, null);
        }
        
        /// <summary>
        /// Queues the download request. The shared callback field delivers the reply to
        /// OnDownloadFileAttachmentOperationCompleted.
        /// </summary>
        public void DownloadFileAttachmentAsync(string token, int secretId, object userState) {
            if ((this.DownloadFileAttachmentOperationCompleted == null)) {
                this.DownloadFileAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadFileAttachmentOperationCompleted);
            }
            this.InvokeAsync("DownloadFileAttachment", new object[] {
                        token,
                        secretId}, this.DownloadFileAttachmentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises DownloadFileAttachmentCompleted only when a handler is attached. Otherwise the
        /// downloaded result is discarded.
        /// </summary>
        private void OnDownloadFileAttachmentOperationCompleted(object arg) {
            if ((this.DownloadFileAttachmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DownloadFileAttachmentCompleted(this, new DownloadFileAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same reply type as DownloadFileAttachment. The extra secretItemId element makes the
        /// request a separate SOAP action, DownloadFileAttachmentByItemId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DownloadFileAttachmentByItemId", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FileDownloadResult DownloadFileAttachmentByItemId(string token, int secretId, int secretItemId) {
            // Wire order is token, secretId, secretItemId. Swapping the two int ids would still
            // compile and serialize but would send each value under the wrong element.
            object[] results = this.Invoke("DownloadFileAttachmentByItemId", new object[] {
                        token,
                        secretId,
                        secretItemId});
            return ((FileDownloadResult)(results[0]));
        }
        
        public void DownloadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId) {
            this.DownloadFileAttachmentByItemIdAsync(token, secretId, secretItemId, null);
        }
        
        /// <summary>
        /// The lazily built callback belongs to this operation alone. Reusing another operation's
        /// field would raise the wrong completion event.
        /// </summary>
        public void DownloadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId, object userState) {
            if ((this.DownloadFileAttachmentByItemIdOperationCompleted == null)) {
                this.DownloadFileAttachmentByItemIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadFileAttachmentByItemIdOperationCompleted);
            }
            this.InvokeAsync("DownloadFileAttachmentByItemId", new object[] {
                        token,
                        secretId,
                        secretItemId}, this.DownloadFileAttachmentByItemIdOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the generic completion into DownloadFileAttachmentByItemIdCompletedEventArgs
        /// for subscribers.
        /// </summary>
        private void OnDownloadFileAttachmentByItemIdOperationCompleted(object arg) {
            if ((this.DownloadFileAttachmentByItemIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DownloadFileAttachmentByItemIdCompleted(this, new DownloadFileAttachmentByItemIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// fileData is sent as base64 text inside its element, which grows the payload by a third.
        /// For example, 3 bytes become 4 characters, and a 300 KB file becomes about 400 KB of
        /// text.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UploadFileAttachment", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult UploadFileAttachment(string token, int secretId, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] fileData, string fileName) {
            // The whole file is passed in memory as one argument. Wire order is token, secretId,
            // fileData, fileName.
            object[] results = this.Invoke("UploadFileAttachment", new object[] {
                        token,
                        secretId,
                        fileData,
                        fileName});
            return ((WebServiceResult)(results[0]));
        }
        
        public void UploadFileAttachmentAsync(string token, int secretId, byte[] fileData, string fileName) {
            this.UploadFileAttachmentAsync(token, secretId, fileData, fileName, null);
        }
        
        /// <summary>
        /// The fileData array is handed to InvokeAsync for serialization after this method returns.
        /// Changing the array before the completion event fires may alter what is sent.
        /// </summary>
        public void UploadFileAttachmentAsync(string token, int secretId, byte[] fileData, string fileName, object userState) {
            if ((this.UploadFileAttachmentOperationCompleted == null)) {
                this.UploadFileAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadFileAttachmentOperationCompleted);
            }
            this.InvokeAsync("UploadFileAttachment", new object[] {
                        token,
                        secretId,
                        fileData,
                        fileName}, this.UploadFileAttachmentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises UploadFileAttachmentCompleted with the WebServiceResult, or with the error if the
        /// upload failed.
        /// </summary>
        private void OnUploadFileAttachmentOperationCompleted(object arg) {
            if ((this.UploadFileAttachmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UploadFileAttachmentCompleted(this, new UploadFileAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Targets one item of the secret through secretItemId. Like UploadFileAttachment, it sends
        /// fileData as base64Binary text.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UploadFileAttachmentByItemId", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult UploadFileAttachmentByItemId(string token, int secretId, int secretItemId, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] fileData, string fileName) {
            // Five arguments in wire order: token, secretId, secretItemId, fileData, fileName.
            object[] results = this.Invoke("UploadFileAttachmentByItemId", new object[] {
                        token,
                        secretId,
                        secretItemId,
                        fileData,
                        fileName});
            return ((WebServiceResult)(results[0]));
        }
        
        public void UploadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId, byte[] fileData, string fileName) {
            this.UploadFileAttachmentByItemIdAsync(token, secretId, secretItemId, fileData, fileName, null);
        }
        
        /// <summary>
        /// Queues the item-level upload. The callback field links it to
        /// OnUploadFileAttachmentByItemIdOperationCompleted.
        /// </summary>
        public void UploadFileAttachmentByItemIdAsync(string token, int secretId, int secretItemId, byte[] fileData, string fileName, object userState) {
            if ((this.UploadFileAttachmentByItemIdOperationCompleted == null)) {
                this.UploadFileAttachmentByItemIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadFileAttachmentByItemIdOperationCompleted);
            }
            this.InvokeAsync("UploadFileAttachmentByItemId", new object[] {
                        token,
                        secretId,
                        secretItemId,
                        fileData,
                        fileName}, this.UploadFileAttachmentByItemIdOperationCompleted, userState);
        }
        
        /// <summary>
        /// Typed completion for the item-level upload. It is raised only when a handler is
        /// attached.
        /// </summary>
        private void OnUploadFileAttachmentByItemIdOperationCompleted(object arg) {
            if ((this.UploadFileAttachmentByItemIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UploadFileAttachmentByItemIdCompleted(this, new UploadFileAttachmentByItemIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes only the XML string and no token, so the request body carries no token element.
        /// The XML is sent as ordinary string content of the xml element, escaped by the
        /// serializer.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ImportXML", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult ImportXML(string xml) {
            // A single-element argument array. A null xml is still passed through to the
            // serializer as the only argument.
            object[] results = this.Invoke("ImportXML", new object[] {
                        xml});
            return ((WebServiceResult)(results[0]));
        }
        
        public void ImportXMLAsync(string xml) {
            this.ImportXMLAsync(xml, null);
        }
        
        /// <summary>
        /// Queues the import and returns at once. The outcome arrives through ImportXMLCompleted.
        /// </summary>
        public void ImportXMLAsync(string xml, object userState) {
            if ((this.ImportXMLOperationCompleted == null)) {
                this.ImportXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImportXMLOperationCompleted);
            }
            this.InvokeAsync("ImportXML", new object[] {
                        xml}, this.ImportXMLOperationCompleted, userState);
        }
        
        /// <summary>
        /// Builds ImportXMLCompletedEventArgs from the raw completion data for any subscriber.
        /// </summary>
        private void OnImportXMLOperationCompleted(object arg) {
            if ((this.ImportXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ImportXMLCompleted(this, new ImportXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// IsNullable=true means a null checkOutInterval is sent as an element marked xsi:nil
        /// rather than left out. A value such as 30 is sent as plain element text.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SetCheckOutEnabled", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult SetCheckOutEnabled(int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> checkOutInterval) {
            // Wire order is secretId, setCheckOut, setPasswordChangeOnCheckIn, checkOutInterval.
            // The two bools sit next to each other, so swapping them compiles silently and sends
            // the wrong settings.
            object[] results = this.Invoke("SetCheckOutEnabled", new object[] {
                        secretId,
                        setCheckOut,
                        setPasswordChangeOnCheckIn,
                        checkOutInterval});
            return ((WebServiceResult)(results[0]));
        }
        
        /// <summary>
        /// Passes no state. A null checkOutInterval is forwarded as it is and serialized as nil.
        /// </summary>
        public void SetCheckOutEnabledAsync(int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, System.Nullable<int> checkOutInterval) {
            this.SetCheckOutEnabledAsync(secretId, setCheckOut, setPasswordChangeOnCheckIn, checkOutInterval, null);
        }
        
        public void SetCheckOutEnabledAsync(int secretId, bool setCheckOut, bool setPasswordChangeOnCheckIn, System.Nullable<int> checkOutInterval, object userState) {
            if ((this.SetCheckOutEnabledOperationCompleted == null)) {
                this.SetCheckOutEnabledOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetCheckOutEnabledOperationCompleted);
            }
            this.InvokeAsync("SetCheckOutEnabled", new object[] {
                        secretId,
                        setCheckOut,
                        setPasswordChangeOnCheckIn,
                        checkOutInterval}, this.SetCheckOutEnabledOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises SetCheckOutEnabledCompleted with the typed args when a handler is attached.
        /// </summary>
        private void OnSetCheckOutEnabledOperationCompleted(object arg) {
            if ((this.SetCheckOutEnabledCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetCheckOutEnabledCompleted(this, new SetCheckOutEnabledCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes no arguments and returns GetSitesResult. The reply type follows the site-based
        /// data rather than the operation name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetDistributedEngines", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSitesResult GetDistributedEngines() {
            // An empty array is still required, because Invoke expects one entry per parameter.
            // The wrapper element is sent with no children.
            object[] results = this.Invoke("GetDistributedEngines", new object[0]);
            return ((GetSitesResult)(results[0]));
        }
        
        public void GetDistributedEnginesAsync() {
            this.GetDistributedEnginesAsync(null);
        }
        
        /// <summary>
        /// Queues the parameterless request with an empty argument array and the optional caller
        /// state.
        /// </summary>
        public void GetDistributedEnginesAsync(object userState) {
            if ((this.GetDistributedEnginesOperationCompleted == null)) {
                this.GetDistributedEnginesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDistributedEnginesOperationCompleted);
            }
            // Uses the shared callback field, so the reply is routed to
            // OnGetDistributedEnginesOperationCompleted.
            this.InvokeAsync("GetDistributedEngines", new object[0], this.GetDistributedEnginesOperationCompleted, userState);
        }
        
        private void OnGetDistributedEnginesOperationCompleted(object arg) {
            if ((this.GetDistributedEnginesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDistributedEnginesCompleted(this, new GetDistributedEnginesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A parameterless query whose reply is typed GetTicketSystemsResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetTicketSystems", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetTicketSystemsResult GetTicketSystems() {
            object[] results = this.Invoke("GetTicketSystems", new object[0]);
            return ((GetTicketSystemsResult)(results[0]));
        }
        
        public void GetTicketSystemsAsync() {
            this.GetTicketSystemsAsync(null);
        }
        
        /// <summary>
        /// Queues the query. The lazily built callback sends the reply to
        /// OnGetTicketSystemsOperationCompleted.
        /// </summary>
        public void GetTicketSystemsAsync(object userState) {
            if ((this.GetTicketSystemsOperationCompleted == null)) {
                this.GetTicketSystemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTicketSystemsOperationCompleted);
            }
            this.InvokeAsync("GetTicketSystems", new object[0], this.GetTicketSystemsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises GetTicketSystemsCompleted only when a subscriber exists.
        /// </summary>
        private void OnGetTicketSystemsOperationCompleted(object arg) {
            if ((this.GetTicketSystemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTicketSystemsCompleted(this, new GetTicketSystemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Links a secret to a site by their two ids. No token parameter exists, so none is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AssignSite", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AssignSite(int secretId, int siteId) {
            object[] results = this.Invoke("AssignSite", new object[] {
                        secretId,
                        siteId});
            // Casts index 0, the return value, to WebServiceResult.
            return ((WebServiceResult)(results[0]));
        }
        
        public void AssignSiteAsync(int secretId, int siteId) {
            this.AssignSiteAsync(secretId, siteId, null);
        }
        
        /// <summary>
        /// Queues the assignment with the ids in the same order as the blocking call: secretId,
        /// then siteId.
        /// </summary>
        public void AssignSiteAsync(int secretId, int siteId, object userState) {
            if ((this.AssignSiteOperationCompleted == null)) {
                this.AssignSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAssignSiteOperationCompleted);
            }
            this.InvokeAsync("AssignSite", new object[] {
                        secretId,
                        siteId}, this.AssignSiteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the completion into AssignSiteCompletedEventArgs for subscribers.
        /// </summary>
        private void OnAssignSiteOperationCompleted(object arg) {
            if ((this.AssignSiteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AssignSiteCompleted(this, new AssignSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Only referenceId is nullable and marked IsNullable, so a null value is sent as nil. Null
        /// strings such as notes or ticketNumber follow the serializer's default handling for
        /// strings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AddSecretCustomAudit", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult AddSecretCustomAudit(int secretId, string notes, string ipAddress, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> referenceId, string ticketNumber, int userId) {
            // Six arguments in wire order: secretId, notes, ipAddress, referenceId, ticketNumber,
            // userId. The strings notes, ipAddress and ticketNumber share one type, so putting
            // them out of order compiles and sends values under the wrong elements.
            object[] results = this.Invoke("AddSecretCustomAudit", new object[] {
                        secretId,
                        notes,
                        ipAddress,
                        referenceId,
                        ticketNumber,
                        userId});
            return ((WebServiceResult)(results[0]));
        }
        
        public void AddSecretCustomAuditAsync(int secretId, string notes, string ipAddress, System.Nullable<int> referenceId, string ticketNumber, int userId) {
            this.AddSecretCustomAuditAsync(secretId, notes, ipAddress, referenceId, ticketNumber, userId, null);
        }
        
        /// <summary>
        /// Queues the audit entry. userState comes back unchanged in AddSecretCustomAuditCompleted.
        /// </summary>
        public void AddSecretCustomAuditAsync(int secretId, string notes, string ipAddress, System.Nullable<int> referenceId, string ticketNumber, int userId, object userState) {
            if ((this.AddSecretCustomAuditOperationCompleted == null)) {
                this.AddSecretCustomAuditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSecretCustomAuditOperationCompleted);
            }
            this.InvokeAsync("AddSecretCustomAudit", new object[] {
                        secretId,
                        notes,
                        ipAddress,
                        referenceId,
                        ticketNumber,
                        userId}, this.AddSecretCustomAuditOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddSecretCustomAuditCompleted, passing Error and Cancelled through so a handler
        /// can check them before it reads the result.
        /// </summary>
        private void OnAddSecretCustomAuditOperationCompleted(object arg) {
            if ((this.AddSecretCustomAuditCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSecretCustomAuditCompleted(this, new AddSecretCustomAuditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// groupOrUserRecord is serialized as a nested element by XmlSerializer. The three bools
        /// after it are the view, edit and owner flags to apply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/UpdateSecretPermission", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult UpdateSecretPermission(int secretId, GroupOrUserRecord groupOrUserRecord, bool view, bool edit, bool owner) {
            // Wire order is secretId, groupOrUserRecord, view, edit, owner. The three adjacent
            // bools are easy to swap without any compile error.
            object[] results = this.Invoke("UpdateSecretPermission", new object[] {
                        secretId,
                        groupOrUserRecord,
                        view,
                        edit,
                        owner});
            return ((WebServiceResult)(results[0]));
        }
        
        public void UpdateSecretPermissionAsync(int secretId, GroupOrUserRecord groupOrUserRecord, bool view, bool edit, bool owner) {
            this.UpdateSecretPermissionAsync(secretId, groupOrUserRecord, view, edit, owner, null);
        }
        
        /// <summary>
        /// Queues the permission change with the same argument order as the blocking call.
        /// </summary>
        public void UpdateSecretPermissionAsync(int secretId, GroupOrUserRecord groupOrUserRecord, bool view, bool edit, bool owner, object userState) {
            if ((this.UpdateSecretPermissionOperationCompleted == null)) {
                this.UpdateSecretPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateSecretPermissionOperationCompleted);
            }
            this.InvokeAsync("UpdateSecretPermission", new object[] {
                        secretId,
                        groupOrUserRecord,
                        view,
                        edit,
                        owner}, this.UpdateSecretPermissionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Builds UpdateSecretPermissionCompletedEventArgs from the raw results and raises the
        /// event.
        /// </summary>
        private void OnUpdateSecretPermissionOperationCompleted(object arg) {
            if ((this.UpdateSecretPermissionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateSecretPermissionCompleted(this, new UpdateSecretPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Identifies the item to check in only by sessionKey, and takes no token or secret id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/CheckInByKey", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult CheckInByKey(string sessionKey) {
            // A single argument, so the sessionKey string is the whole request body inside the
            // wrapper element.
            object[] results = this.Invoke("CheckInByKey", new object[] {
                        sessionKey});
            return ((WebServiceResult)(results[0]));
        }
        
        public void CheckInByKeyAsync(string sessionKey) {
            this.CheckInByKeyAsync(sessionKey, null);
        }
        
        /// <summary>
        /// Queues the check-in. The reply is delivered through CheckInByKeyCompleted on the context
        /// captured at call time.
        /// </summary>
        public void CheckInByKeyAsync(string sessionKey, object userState) {
            if ((this.CheckInByKeyOperationCompleted == null)) {
                this.CheckInByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckInByKeyOperationCompleted);
            }
            this.InvokeAsync("CheckInByKey", new object[] {
                        sessionKey}, this.CheckInByKeyOperationCompleted, userState);
        }
        
        /// <summary>
        /// Last completion handler. Like the others, it does nothing when no handler is attached,
        /// so the outcome of an unobserved check-in is never seen.
        /// </summary>
        private void OnCheckInByKeyOperationCompleted(object arg) {
            if ((this.CheckInByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckInByKeyCompleted(this, new CheckInByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
