/*
 * Client-side SOAP proxy that sends each remote operation to a web service and hands back its
 * typed reply. Each operation comes in three forms: a synchronous method, two asynchronous
 * overloads, and a private completion callback. The synchronous method packs its arguments into an
 * object array, in parameter order, and calls Invoke; its reply is the first element of the
 * returned array. The asynchronous path calls InvokeAsync with a cached SendOrPostCallback, and
 * that callback turns the framework's InvokeCompletedEventArgs into an operation-specific event
 * args object. All operations except CreateAccount send the session header.
 */
namespace Daldevel.RemoteDesktopManager.RDMOProxy {
    using System.Xml.Serialization;
    
    
    public partial class RDMServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The SoapHeader attribute makes the framework serialize the member named
        /// SessionHeaderValue as a SOAP header on this call. The Wrapped style puts the parameters
        /// inside a request element named after the operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/AddCustomInstaller", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMOSaveResult AddCustomInstaller(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstaller customInstaller, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] data) {
            // The argument order in this array must match the parameter order of the method,
            // because the serializer maps array slots to message parts by position. The byte array
            // is sent as base64 text: for example, three bytes 1, 2, 3 become the four characters
            // "AQID".
            object[] results = this.Invoke("AddCustomInstaller", new object[] {
                        customInstaller,
                        data});
            // Invoke returns the reply's output values, and the declared return value sits at
            // index zero. The cast throws InvalidCastException if the deserialized object is of
            // another type. A SOAP fault surfaces as an exception from Invoke before this line
            // runs.
            return ((RDMOSaveResult)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null user state, so callers who don't need to tell overlapping calls
        /// apart can omit it.
        /// </summary>
        public void AddCustomInstallerAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstaller customInstaller, byte[] data) {
            this.AddCustomInstallerAsync(customInstaller, data, null);
        }
        
        /// <summary>
        /// Returns at once; the result arrives later through the completion callback rather than as
        /// a return value.
        /// </summary>
        public void AddCustomInstallerAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstaller customInstaller, byte[] data, object userState) {
            // The callback delegate is created on first use and stored, so later calls reuse the
            // same instance instead of allocating a new one each time.
            if ((this.AddCustomInstallerOperationCompleted == null)) {
                this.AddCustomInstallerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddCustomInstallerOperationCompleted);
            }
            // InvokeAsync captures the current synchronization context when the call starts, so
            // the callback is later posted back to it. In a UI application that means the UI
            // thread.
            this.InvokeAsync("AddCustomInstaller", new object[] {
                        customInstaller,
                        data}, this.AddCustomInstallerOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when the asynchronous call finishes, whether it succeeded, failed or was cancelled.
        /// The framework passes the outcome in as a plain object.
        /// </summary>
        private void OnAddCustomInstallerOperationCompleted(object arg) {
            // If the checked delegate is null, nothing is raised and the outcome is dropped,
            // including any error.
            if ((this.m != null)) {
                // The framework always hands this callback an InvokeCompletedEventArgs, so the
                // cast matches what InvokeAsync supplies.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, the error, the cancellation flag and the caller's user state are copied
                // unchanged into the typed args. A failed call therefore reaches the handler with
                // Error set instead of throwing here.
                this.m(this, new AddCustomInstallerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends the session header the same way as the other authenticated operations.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/AddLogEntry", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMOSaveResult AddLogEntry(Daldevel.RemoteDesktopManager.Business.Entities.RDMOLogEntry logEntry) {
            // The single log entry is serialized as the only wrapped parameter.
            object[] results = this.Invoke("AddLogEntry", new object[] {
                        logEntry});
            return ((RDMOSaveResult)(results[0]));
        }
        
        /// <summary>
        /// Same as the three-argument pattern above: forwards with no user state.
        /// </summary>
        public void AddLogEntryAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOLogEntry logEntry) {
            this.AddLogEntryAsync(logEntry, null);
        }
        
        /// <summary>
        /// Lazily builds and caches its own callback, distinct from the other operations'
        /// callbacks, so completions are routed to the matching handler.
        /// </summary>
        public void AddLogEntryAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOLogEntry logEntry, object userState) {
            if ((this.AddLogEntryOperationCompleted == null)) {
                this.AddLogEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddLogEntryOperationCompleted);
            }
            // The callback passed here is the cached delegate; the user state travels through
            // unchanged and comes back in the event args.
            this.InvokeAsync("AddLogEntry", new object[] {
                        logEntry}, this.AddLogEntryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the outcome in AddLogEntryCompletedEventArgs only when the checked delegate is
        /// non-null.
        /// </summary>
        private void OnAddLogEntryOperationCompleted(object arg) {
            if ((this.n != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.n(this, new AddLogEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The serial is sent as a plain string parameter under the session header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/ApplyLicense", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMOApplyLicenseResult ApplyLicense(string serial) {
            // A null serial is still placed in the array, and the serializer decides how it
            // appears in the request.
            object[] results = this.Invoke("ApplyLicense", new object[] {
                        serial});
            return ((RDMOApplyLicenseResult)(results[0]));
        }
        
        /// <summary>
        /// Convenience overload that passes a null user state.
        /// </summary>
        public void ApplyLicenseAsync(string serial) {
            this.ApplyLicenseAsync(serial, null);
        }
        
        /// <summary>
        /// Caches the callback on first use, then starts the call without blocking the caller.
        /// </summary>
        public void ApplyLicenseAsync(string serial, object userState) {
            if ((this.ApplyLicenseOperationCompleted == null)) {
                this.ApplyLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnApplyLicenseOperationCompleted);
            }
            this.InvokeAsync("ApplyLicense", new object[] {
                        serial}, this.ApplyLicenseOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the generic completion into ApplyLicenseCompletedEventArgs for subscribers.
        /// </summary>
        private void OnApplyLicenseOperationCompleted(object arg) {
            if ((this.q != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.q(this, new ApplyLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Both passwords travel as wrapped string parameters in a single request that carries the
        /// session header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/ChangePassword", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMOSaveResult ChangePassword(string oldPassword, string newPassword) {
            // The old password must come first in the array and the new one second, matching the
            // parameter order the serializer expects.
            object[] results = this.Invoke("ChangePassword", new object[] {
                        oldPassword,
                        newPassword});
            return ((RDMOSaveResult)(results[0]));
        }
        
        public void ChangePasswordAsync(string oldPassword, string newPassword) {
            this.ChangePasswordAsync(oldPassword, newPassword, null);
        }
        
        /// <summary>
        /// The old and new passwords keep the same order in the async array as in the synchronous
        /// one.
        /// </summary>
        public void ChangePasswordAsync(string oldPassword, string newPassword, object userState) {
            if ((this.ChangePasswordOperationCompleted == null)) {
                this.ChangePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangePasswordOperationCompleted);
            }
            this.InvokeAsync("ChangePassword", new object[] {
                        oldPassword,
                        newPassword}, this.ChangePasswordOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the typed completion only when the checked delegate is set; otherwise the result
        /// is discarded.
        /// </summary>
        private void OnChangePasswordOperationCompleted(object arg) {
            if ((this.u != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.u(this, new ChangePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes an array of connection infos plus data source settings and returns an
        /// RDMOSaveInfo, not an RDMOSaveResult like the other save-style calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/ChangeSecurityProvider", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.Business.Entities.RDMOSaveInfo ChangeSecurityProvider(Daldevel.RemoteDesktopManager.Business.Entities.RDMOConnectionInfo[] connectionInfos, Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceSettings dataSourceSettings) {
            // The whole connection array is one slot in the argument array; the serializer expands
            // it into repeated elements.
            object[] results = this.Invoke("ChangeSecurityProvider", new object[] {
                        connectionInfos,
                        dataSourceSettings});
            // The reply is cast straight to the entity type from the business namespace.
            return ((Daldevel.RemoteDesktopManager.Business.Entities.RDMOSaveInfo)(results[0]));
        }
        
        public void ChangeSecurityProviderAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOConnectionInfo[] connectionInfos, Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceSettings dataSourceSettings) {
            this.ChangeSecurityProviderAsync(connectionInfos, dataSourceSettings, null);
        }
        
        /// <summary>
        /// Same async pattern as the others, passing both arguments in their original order.
        /// </summary>
        public void ChangeSecurityProviderAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOConnectionInfo[] connectionInfos, Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceSettings dataSourceSettings, object userState) {
            if ((this.ChangeSecurityProviderOperationCompleted == null)) {
                this.ChangeSecurityProviderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangeSecurityProviderOperationCompleted);
            }
            this.InvokeAsync("ChangeSecurityProvider", new object[] {
                        connectionInfos,
                        dataSourceSettings}, this.ChangeSecurityProviderOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the outcome in ChangeSecurityProviderCompletedEventArgs for subscribers.
        /// </summary>
        private void OnChangeSecurityProviderOperationCompleted(object arg) {
            if ((this.v != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.v(this, new ChangeSecurityProviderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Unlike the other operations here, this one has no SoapHeader attribute, so the request
        /// carries no session header. It can be called before a session exists.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/CreateAccount", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMOCreateAccountResult CreateAccount(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo) {
            // Sends the account info as the only parameter.
            object[] results = this.Invoke("CreateAccount", new object[] {
                        accountInfo});
            return ((RDMOCreateAccountResult)(results[0]));
        }
        
        public void CreateAccountAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo) {
            this.CreateAccountAsync(accountInfo, null);
        }
        
        /// <summary>
        /// The async form also sends no header, because headers follow the attribute on the
        /// synchronous method.
        /// </summary>
        public void CreateAccountAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo, object userState) {
            if ((this.CreateAccountOperationCompleted == null)) {
                this.CreateAccountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateAccountOperationCompleted);
            }
            this.InvokeAsync("CreateAccount", new object[] {
                        accountInfo}, this.CreateAccountOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises CreateAccountCompletedEventArgs only when the checked delegate is non-null.
        /// </summary>
        private void OnCreateAccountOperationCompleted(object arg) {
            if ((this.w != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.w(this, new CreateAccountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends the data source description together with a license key string and returns a data
        /// source info object from the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/CreateDataSource", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo CreateDataSource(Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo, string licenseKey) {
            // The data source info comes before the license key, matching the method signature.
            object[] results = this.Invoke("CreateDataSource", new object[] {
                        dataSourceInfo,
                        licenseKey});
            return ((Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo)(results[0]));
        }
        
        public void CreateDataSourceAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo, string licenseKey) {
            this.CreateDataSourceAsync(dataSourceInfo, licenseKey, null);
        }
        
        /// <summary>
        /// Caches its callback on first use, like the others, before starting the non-blocking
        /// call.
        /// </summary>
        public void CreateDataSourceAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo, string licenseKey, object userState) {
            if ((this.CreateDataSourceOperationCompleted == null)) {
                this.CreateDataSourceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateDataSourceOperationCompleted);
            }
            this.InvokeAsync("CreateDataSource", new object[] {
                        dataSourceInfo,
                        licenseKey}, this.CreateDataSourceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the outcome in CreateDataSourceCompletedEventArgs.
        /// </summary>
        private void OnCreateDataSourceOperationCompleted(object arg) {
            if ((this.x != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.x(this, new CreateDataSourceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Deletion calls return RDMODeleteResult, while save-style calls return RDMOSaveResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/DeleteAttachment", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMODeleteResult DeleteAttachment(Daldevel.RemoteDesktopManager.Business.Entities.RDMOAttachmentItem attachmentItem) {
            object[] results = this.Invoke("DeleteAttachment", new object[] {
                        attachmentItem});
            return ((RDMODeleteResult)(results[0]));
        }
        
        public void DeleteAttachmentAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOAttachmentItem attachmentItem) {
            this.DeleteAttachmentAsync(attachmentItem, null);
        }
        
        /// <summary>
        /// Starts the delete without blocking and reports back through the cached callback.
        /// </summary>
        public void DeleteAttachmentAsync(Daldevel.RemoteDesktopManager.Business.Entities.RDMOAttachmentItem attachmentItem, object userState) {
            if ((this.DeleteAttachmentOperationCompleted == null)) {
                this.DeleteAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteAttachmentOperationCompleted);
            }
            this.InvokeAsync("DeleteAttachment", new object[] {
                        attachmentItem}, this.DeleteAttachmentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises DeleteAttachmentCompletedEventArgs when the checked delegate is non-null.
        /// </summary>
        private void OnDeleteAttachmentOperationCompleted(object arg) {
            if ((this.y != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.y(this, new DeleteAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The backup is identified only by the data source name string.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/DeleteBackup", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMODeleteResult DeleteBackup(string dataSourceName) {
            object[] results = this.Invoke("DeleteBackup", new object[] {
                        dataSourceName});
            return ((RDMODeleteResult)(results[0]));
        }
        
        public void DeleteBackupAsync(string dataSourceName) {
            this.DeleteBackupAsync(dataSourceName, null);
        }
        
        /// <summary>
        /// Same lazy callback setup, then a non-blocking invoke.
        /// </summary>
        public void DeleteBackupAsync(string dataSourceName, object userState) {
            if ((this.DeleteBackupOperationCompleted == null)) {
                this.DeleteBackupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteBackupOperationCompleted);
            }
            this.InvokeAsync("DeleteBackup", new object[] {
                        dataSourceName}, this.DeleteBackupOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the outcome in DeleteBackupCompletedEventArgs.
        /// </summary>
        private void OnDeleteBackupOperationCompleted(object arg) {
            if ((this.z != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.z(this, new DeleteBackupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Identifies one history record by data source name and integer id.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/DeleteBackupHistory", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMODeleteResult DeleteBackupHistory(string dataSourceName, int historyId) {
            // The int is boxed into the object array. For example, the name "Main" with id 5
            // becomes an array holding "Main" and a boxed 5, serialized in that order.
            object[] results = this.Invoke("DeleteBackupHistory", new object[] {
                        dataSourceName,
                        historyId});
            return ((RDMODeleteResult)(results[0]));
        }
        
        public void DeleteBackupHistoryAsync(string dataSourceName, int historyId) {
            this.DeleteBackupHistoryAsync(dataSourceName, historyId, null);
        }
        
        /// <summary>
        /// Passes the name and id in the same order as the synchronous call.
        /// </summary>
        public void DeleteBackupHistoryAsync(string dataSourceName, int historyId, object userState) {
            if ((this.DeleteBackupHistoryOperationCompleted == null)) {
                this.DeleteBackupHistoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteBackupHistoryOperationCompleted);
            }
            this.InvokeAsync("DeleteBackupHistory", new object[] {
                        dataSourceName,
                        historyId}, this.DeleteBackupHistoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the outcome in DeleteBackupHistoryCompletedEventArgs.
        /// </summary>
        private void OnDeleteBackupHistoryOperationCompleted(object arg) {
            if ((this.aa != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.aa(this, new DeleteBackupHistoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The connection is named by a string id rather than an entity object.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/DeleteConnection", RequestNamespace="http://daldevel.net/", ResponseNamespace="http://daldevel.net/", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RDMODeleteResult DeleteConnection(string id) {
            object[] results = this.Invoke("DeleteConnection", new object[] {
                        id});
            // As with the other calls, a fault throws from Invoke, so this cast runs only on a
            // normal reply.
            return ((RDMODeleteResult)(results[0]));
        }
        
        /// <summary>
        /// Forwards to the user-state overload with null.
        /// </summary>
        public void DeleteConnectionAsync(string id) {
            this.DeleteConnectionAsync(id, null);
        }
        
        /// <summary>
        /// The event uses explicit accessors that combine or remove handlers on a private delegate
        /// field. The completion code then checks that field for null before raising it.
        /// </summary>
        public event SendTrialMessageCompletedEventHandler SendTrialMessageCompleted {
            add { this.dm += value; }
            remove { this.dm -= value; }
        }
        
        /// <summary>
        /// Subscribing here adds to a private delegate with the += operator. Removing a handler
        /// that was never added leaves that delegate unchanged.
        /// </summary>
        public event SessionAndAuthCompletedEventHandler SessionAndAuthCompleted {
            add { this.dn += value; }
            remove { this.dn -= value; }
        }
        
        /// <summary>
        /// Explicit add and remove accessors, following the same pattern as the other events.
        /// </summary>
        public event StarBackupHistoryCompletedEventHandler StarBackupHistoryCompleted {
            add { this.dp += value; }
            remove { this.dp -= value; }
        }
        
        /// <summary>
        /// Handlers attached here are combined into a multicast delegate, so each one is called in
        /// the order it was added.
        /// </summary>
        public event TruncateHistoryCompletedEventHandler TruncateHistoryCompleted {
            add { this.dq += value; }
            remove { this.dq -= value; }
        }
        
        /// <summary>
        /// Explicit accessors for the log-entry update completion event.
        /// </summary>
        public event UpdateLogEntryCompletedEventHandler UpdateLogEntryCompleted {
            add { this.dr += value; }
            remove { this.dr -= value; }
        }
        
        /// <summary>
        /// Separate event for the second log-entry update variant, so handlers for one variant
        /// don't receive another's results.
        /// </summary>
        public event UpdateLogEntry2CompletedEventHandler UpdateLogEntry2Completed {
            add { this.ds += value; }
            remove { this.ds -= value; }
        }
        
        /// <summary>
        /// Accessors for the third log-entry update variant's completion.
        /// </summary>
        public event UpdateLogEntry3CompletedEventHandler UpdateLogEntry3Completed {
            add { this.dt += value; }
            remove { this.dt -= value; }
        }
        
        /// <summary>
        /// Accessors for the fourth log-entry update variant's completion, kept apart from the
        /// other three.
        /// </summary>
        public event UpdateLogEntry4CompletedEventHandler UpdateLogEntry4Completed {
            add { this.du += value; }
            remove { this.du -= value; }
        }
    }
}
