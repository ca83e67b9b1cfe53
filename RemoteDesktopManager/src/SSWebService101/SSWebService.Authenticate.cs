/*
 * A SOAP client proxy for a remote secret store, covering access-request approval, several sign-in
 * forms, token checks, secret reads and field-value searches. Each operation follows the same
 * pattern: a blocking method calls the base Invoke and casts the first returned value, two async
 * overloads start the same request through InvokeAsync, and a private relay turns the completion
 * into a typed event. The async overloads share per-operation callback fields, each created on
 * first use and reused afterwards. Most operations take a token string first, and the proxy
 * forwards it unchanged.
 */
namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Public event using UpdateScriptCompletedEventHandler; callers subscribe with += as with
        /// any .NET event.
        /// </summary>
        public event UpdateScriptCompletedEventHandler UpdateScriptCompleted;

        /// <summary>
        /// The attribute makes this a document/literal, wrapped call: the first argument is sent as
        /// the SOAPAction header, and the parameters become child elements of a request element in
        /// the given namespace. The reply is read the same way from the response namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ApproveSecretAccessRequest", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestApprovalResult ApproveSecretAccessRequest(string approvalId, string hours, bool userOverride) {
            // Invoke treats its first argument as the name of a proxy method whose SOAP attribute
            // describes the call, and it blocks until the reply arrives or the proxy's Timeout
            // expires. The array is matched to that method's parameters by position, so the order
            // here must follow the signature. The async overload below passes the same key, which
            // binds both paths to one operation; changing only one would make them differ.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10927), new object[] {
                        approvalId,
                        hours,
                        userOverride});
            // Invoke returns the return value first, followed by any out values, so index 0 is the
            // reply body. A SOAP fault is thrown as SoapException before this line runs, and
            // transport failures surface as WebException.
            return ((RequestApprovalResult)(results[0]));
        }

        /// <summary>
        /// Convenience overload that passes a null userState. The completion event then carries no
        /// caller token for telling apart overlapping calls.
        /// </summary>
        public void ApproveSecretAccessRequestAsync(string approvalId, string hours, bool userOverride) {
            this.ApproveSecretAccessRequestAsync(approvalId, hours, userOverride, null);
        }

        /// <summary>
        /// Starts the request and returns at once. The outcome arrives only through
        /// ApproveSecretAccessRequestCompleted, and faults are delivered in the event's Error
        /// rather than thrown here.
        /// </summary>
        public void ApproveSecretAccessRequestAsync(string approvalId, string hours, bool userOverride, object userState) {
            // The callback delegate is built once and kept in the field, so later calls reuse it.
            // It must be assigned before InvokeAsync, which receives it as an argument.
            if ((this.ApproveSecretAccessRequestOperationCompleted == null)) {
                this.ApproveSecretAccessRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnApproveSecretAccessRequestOperationCompleted);
            }
            // InvokeAsync captures the current synchronization context, so the callback runs on
            // the caller's context, for example the UI thread in a Windows Forms app. userState is
            // returned unchanged in the event args and is also the key the base class's
            // CancelAsync uses.
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10927), new object[] {
                        approvalId,
                        hours,
                        userOverride}, this.ApproveSecretAccessRequestOperationCompleted, userState);
        }

        /// <summary>
        /// Completion relay passed to InvokeAsync. With no subscriber attached, the result is
        /// dropped, and that includes any error.
        /// </summary>
        private void OnApproveSecretAccessRequestOperationCompleted(object arg) {
            if ((this.ApproveSecretAccessRequestCompleted != null)) {
                // The cast holds because InvokeAsync always calls its callback with an
                // InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied into the operation-specific
                // args type, which gives handlers a typed view of results[0].
                this.ApproveSecretAccessRequestCompleted(this, new ApproveSecretAccessRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Same wire shape and result type as the approval call, but with no hours parameter, so
        /// only the id and the override flag are sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/DenySecretAccessRequest", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestApprovalResult DenySecretAccessRequest(string approvalId, bool userOverride) {
            // Two parameters in signature order, approvalId then userOverride, under the same key
            // the async overload uses.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10980), new object[] {
                        approvalId,
                        userOverride});
            return ((RequestApprovalResult)(results[0]));
        }

        public void DenySecretAccessRequestAsync(string approvalId, bool userOverride) {
            this.DenySecretAccessRequestAsync(approvalId, userOverride, null);
        }

        /// <summary>
        /// Mirrors the approval async path, with its own callback field and completion event so the
        /// two operations never share handlers.
        /// </summary>
        public void DenySecretAccessRequestAsync(string approvalId, bool userOverride, object userState) {
            if ((this.DenySecretAccessRequestOperationCompleted == null)) {
                this.DenySecretAccessRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDenySecretAccessRequestOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10980), new object[] {
                        approvalId,
                        userOverride}, this.DenySecretAccessRequestOperationCompleted, userState);
        }

        /// <summary>
        /// The event is raised only when someone has subscribed; otherwise the reply is discarded.
        /// </summary>
        private void OnDenySecretAccessRequestOperationCompleted(object arg) {
            if ((this.DenySecretAccessRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DenySecretAccessRequestCompleted(this, new DenySecretAccessRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sign-in with four string parameters. Each one, the password included, is written as a
        /// plain element value in the SOAP body.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/Authenticate", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AuthenticateResult Authenticate(string username, string password, string organization, string domain) {
            // The order is username, password, organization, domain. Swapping the middle two would
            // send the password in the organization element, because Invoke maps the array by
            // position.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14065), new object[] {
                        username,
                        password,
                        organization,
                        domain});
            // The reply is cast to AuthenticateResult. The RADIUS variant below uses the same
            // type, so callers can handle both replies alike.
            return ((AuthenticateResult)(results[0]));
        }

        public void AuthenticateAsync(string username, string password, string organization, string domain) {
            this.AuthenticateAsync(username, password, organization, domain, null);
        }

        /// <summary>
        /// userState comes back in AuthenticateCompleted, which lets one handler tell apart several
        /// sign-in attempts started with different state objects.
        /// </summary>
        public void AuthenticateAsync(string username, string password, string organization, string domain, object userState) {
            if ((this.AuthenticateOperationCompleted == null)) {
                this.AuthenticateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14065), new object[] {
                        username,
                        password,
                        organization,
                        domain}, this.AuthenticateOperationCompleted, userState);
        }

        /// <summary>
        /// Relays the sign-in outcome as AuthenticateCompletedEventArgs on the context captured
        /// when the call started.
        /// </summary>
        private void OnAuthenticateOperationCompleted(object arg) {
            if ((this.AuthenticateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateCompleted(this, new AuthenticateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Unlike the other sign-in calls, this one sends the existing token first, followed by the
        /// user to act as and that user's organization and domain. The reply type is
        /// ImpersonateResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ImpersonateUser", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ImpersonateResult ImpersonateUser(string token, string username, string organization, string domain) {
            // Four strings in signature order: token, username, organization, domain.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14090), new object[] {
                        token,
                        username,
                        organization,
                        domain});
            return ((ImpersonateResult)(results[0]));
        }

        public void ImpersonateUserAsync(string token, string username, string organization, string domain) {
            this.ImpersonateUserAsync(token, username, organization, domain, null);
        }

        /// <summary>
        /// The async path follows the same lazy-callback pattern, with the
        /// ImpersonateUserOperationCompleted field as its shared state.
        /// </summary>
        public void ImpersonateUserAsync(string token, string username, string organization, string domain, object userState) {
            if ((this.ImpersonateUserOperationCompleted == null)) {
                this.ImpersonateUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImpersonateUserOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14090), new object[] {
                        token,
                        username,
                        organization,
                        domain}, this.ImpersonateUserOperationCompleted, userState);
        }

        /// <summary>
        /// Wraps the completion in ImpersonateUserCompletedEventArgs for subscribers.
        /// </summary>
        private void OnImpersonateUserOperationCompleted(object arg) {
            if ((this.ImpersonateUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ImpersonateUserCompleted(this, new ImpersonateUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Like Authenticate, with a fifth value, radiusPassword, appended after domain. The reply
        /// is the same AuthenticateResult type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/AuthenticateRADIUS", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AuthenticateResult AuthenticateRADIUS(string username, string password, string organization, string domain, string radiusPassword) {
            // Five parameters; radiusPassword must stay last to match the signature Invoke reads.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14121), new object[] {
                        username,
                        password,
                        organization,
                        domain,
                        radiusPassword});
            return ((AuthenticateResult)(results[0]));
        }

        public void AuthenticateRADIUSAsync(string username, string password, string organization, string domain, string radiusPassword) {
            this.AuthenticateRADIUSAsync(username, password, organization, domain, radiusPassword, null);
        }

        /// <summary>
        /// Uses its own callback field, AuthenticateRADIUSOperationCompleted, so its completions
        /// never reach AuthenticateCompleted subscribers.
        /// </summary>
        public void AuthenticateRADIUSAsync(string username, string password, string organization, string domain, string radiusPassword, object userState) {
            if ((this.AuthenticateRADIUSOperationCompleted == null)) {
                this.AuthenticateRADIUSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateRADIUSOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14121), new object[] {
                        username,
                        password,
                        organization,
                        domain,
                        radiusPassword}, this.AuthenticateRADIUSOperationCompleted, userState);
        }

        /// <summary>
        /// Raises AuthenticateRADIUSCompleted only when a handler is attached.
        /// </summary>
        private void OnAuthenticateRADIUSOperationCompleted(object arg) {
            if ((this.AuthenticateRADIUSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateRADIUSCompleted(this, new AuthenticateRADIUSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends only the token and returns a TokenIsValidResult. This is the one call in this part
        /// of the class that sends a single parameter.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetTokenIsValid", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TokenIsValidResult GetTokenIsValid(string token) {
            // A one-element array still needs to be an array, because Invoke always takes the
            // parameters as object[].
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14158), new object[] {
                        token});
            return ((TokenIsValidResult)(results[0]));
        }

        public void GetTokenIsValidAsync(string token) {
            this.GetTokenIsValidAsync(token, null);
        }

        /// <summary>
        /// The lazy callback field and the key are the same ones the synchronous token check uses.
        /// </summary>
        public void GetTokenIsValidAsync(string token, object userState) {
            if ((this.GetTokenIsValidOperationCompleted == null)) {
                this.GetTokenIsValidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTokenIsValidOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14158), new object[] {
                        token}, this.GetTokenIsValidOperationCompleted, userState);
        }

        /// <summary>
        /// Relays the token-check outcome as GetTokenIsValidCompletedEventArgs.
        /// </summary>
        private void OnGetTokenIsValidOperationCompleted(object arg) {
            if ((this.GetTokenIsValidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTokenIsValidCompleted(this, new GetTokenIsValidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Reads one secret by integer id. secretId is a value type, so it is always sent as a
        /// number and can never be omitted.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretLegacy", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretResult GetSecretLegacy(string token, int secretId) {
            // Token then secretId. The int is boxed into the object array, and the serializer
            // writes it back out as an integer element.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11225), new object[] {
                        token,
                        secretId});
            return ((GetSecretResult)(results[0]));
        }

        public void GetSecretLegacyAsync(string token, int secretId) {
            this.GetSecretLegacyAsync(token, secretId, null);
        }

        /// <summary>
        /// The async form of the id-based read, with its own callback field separate from
        /// GetSecret's.
        /// </summary>
        public void GetSecretLegacyAsync(string token, int secretId, object userState) {
            if ((this.GetSecretLegacyOperationCompleted == null)) {
                this.GetSecretLegacyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretLegacyOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11225), new object[] {
                        token,
                        secretId}, this.GetSecretLegacyOperationCompleted, userState);
        }

        /// <summary>
        /// Subscribers receive GetSecretLegacyCompletedEventArgs; with none attached, the reply is
        /// dropped.
        /// </summary>
        private void OnGetSecretLegacyOperationCompleted(object arg) {
            if ((this.GetSecretLegacyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretLegacyCompleted(this, new GetSecretLegacyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Because of IsNullable=true on loadSettingsAndPermissions, a null value is sent as an
        /// element marked xsi:nil instead of being left out. This lets the server tell an explicit
        /// null apart from true or false. codeResponses is sent as an array of CodeResponse
        /// elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecret", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretResult GetSecret(string token, int secretId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses) {
            // Four values in signature order. The nullable bool is boxed as either a bool or null,
            // and both are valid for the element declared above.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11256), new object[] {
                        token,
                        secretId,
                        loadSettingsAndPermissions,
                        codeResponses});
            // The same GetSecretResult type that GetSecretLegacy returns, so callers can treat
            // both replies alike.
            return ((GetSecretResult)(results[0]));
        }

        public void GetSecretAsync(string token, int secretId, System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses) {
            this.GetSecretAsync(token, secretId, loadSettingsAndPermissions, codeResponses, null);
        }

        /// <summary>
        /// The async overload takes the same nullable bool and array, and passes them through
        /// unchanged.
        /// </summary>
        public void GetSecretAsync(string token, int secretId, System.Nullable<bool> loadSettingsAndPermissions, CodeResponse[] codeResponses, object userState) {
            if ((this.GetSecretOperationCompleted == null)) {
                this.GetSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11256), new object[] {
                        token,
                        secretId,
                        loadSettingsAndPermissions,
                        codeResponses}, this.GetSecretOperationCompleted, userState);
        }

        /// <summary>
        /// Relays the GetSecret outcome as GetSecretCompletedEventArgs.
        /// </summary>
        private void OnGetSecretOperationCompleted(object arg) {
            if ((this.GetSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretCompleted(this, new GetSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Queries check-out status for one secret id and returns a GetCheckOutStatusResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetCheckOutStatus", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetCheckOutStatusResult GetCheckOutStatus(string token, int secretId) {
            // Token then secretId, under the key shared with the async overload below.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12079), new object[] {
                        token,
                        secretId});
            return ((GetCheckOutStatusResult)(results[0]));
        }

        public void GetCheckOutStatusAsync(string token, int secretId) {
            this.GetCheckOutStatusAsync(token, secretId, null);
        }

        /// <summary>
        /// The lazy GetCheckOutStatusOperationCompleted field keeps one delegate instance across
        /// repeated status polls.
        /// </summary>
        public void GetCheckOutStatusAsync(string token, int secretId, object userState) {
            if ((this.GetCheckOutStatusOperationCompleted == null)) {
                this.GetCheckOutStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCheckOutStatusOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12079), new object[] {
                        token,
                        secretId}, this.GetCheckOutStatusOperationCompleted, userState);
        }

        /// <summary>
        /// Raises GetCheckOutStatusCompleted with the typed reply when a handler is present.
        /// </summary>
        private void OnGetCheckOutStatusOperationCompleted(object arg) {
            if ((this.GetCheckOutStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCheckOutStatusCompleted(this, new GetCheckOutStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends the current and new password together with the token. The reply is the general
        /// WebServiceResult rather than an operation-specific type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/ChangePassword", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WebServiceResult ChangePassword(string token, string currentPassword, string newPassword) {
            // The order is token, currentPassword, newPassword. Swapping the two passwords would
            // still compile but would send them in reversed elements.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14189), new object[] {
                        token,
                        currentPassword,
                        newPassword});
            return ((WebServiceResult)(results[0]));
        }

        public void ChangePasswordAsync(string token, string currentPassword, string newPassword) {
            this.ChangePasswordAsync(token, currentPassword, newPassword, null);
        }

        /// <summary>
        /// Callers that change passwords from a UI can use this overload and read the outcome in
        /// ChangePasswordCompleted without blocking.
        /// </summary>
        public void ChangePasswordAsync(string token, string currentPassword, string newPassword, object userState) {
            if ((this.ChangePasswordOperationCompleted == null)) {
                this.ChangePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangePasswordOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(14189), new object[] {
                        token,
                        currentPassword,
                        newPassword}, this.ChangePasswordOperationCompleted, userState);
        }

        /// <summary>
        /// Relays the password-change outcome as ChangePasswordCompletedEventArgs.
        /// </summary>
        private void OnChangePasswordOperationCompleted(object arg) {
            if ((this.ChangePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ChangePasswordCompleted(this, new ChangePasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Looks up secrets by a field name and search term. The showDeleted flag is sent as a
        /// boolean element, and the reply is GetSecretsByFieldValueResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretsByFieldValueResult GetSecretsByFieldValue(string token, string fieldName, string searchTerm, bool showDeleted) {
            // Four values in signature order, with the bool boxed last.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11275), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted});
            return ((GetSecretsByFieldValueResult)(results[0]));
        }

        public void GetSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted) {
            this.GetSecretsByFieldValueAsync(token, fieldName, searchTerm, showDeleted, null);
        }

        /// <summary>
        /// This async path keeps its own callback field, GetSecretsByFieldValueOperationCompleted.
        /// </summary>
        public void GetSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, object userState) {
            if ((this.GetSecretsByFieldValueOperationCompleted == null)) {
                this.GetSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretsByFieldValueOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11275), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted}, this.GetSecretsByFieldValueOperationCompleted, userState);
        }

        /// <summary>
        /// Subscribers receive GetSecretsByFieldValueCompletedEventArgs.
        /// </summary>
        private void OnGetSecretsByFieldValueOperationCompleted(object arg) {
            if ((this.GetSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSecretsByFieldValueCompleted(this, new GetSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes the same first four parameters as GetSecretsByFieldValue plus showRestricted, but
        /// returns a different type, SearchSecretsResult. Callers switching between the two must
        /// change how they read the reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/SearchSecretsByFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SearchSecretsResult SearchSecretsByFieldValue(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            // Five values; showDeleted and showRestricted are both bools, so their order must
            // follow the signature or the flags are silently exchanged.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11320), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted});
            return ((SearchSecretsResult)(results[0]));
        }

        public void SearchSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted) {
            this.SearchSecretsByFieldValueAsync(token, fieldName, searchTerm, showDeleted, showRestricted, null);
        }

        /// <summary>
        /// The async search shares one lazily created callback with every other call to it on this
        /// proxy instance.
        /// </summary>
        public void SearchSecretsByFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showRestricted, object userState) {
            if ((this.SearchSecretsByFieldValueOperationCompleted == null)) {
                this.SearchSecretsByFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchSecretsByFieldValueOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11320), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showRestricted}, this.SearchSecretsByFieldValueOperationCompleted, userState);
        }

        /// <summary>
        /// Relays the search outcome as SearchSecretsByFieldValueCompletedEventArgs.
        /// </summary>
        private void OnSearchSecretsByFieldValueOperationCompleted(object arg) {
            if ((this.SearchSecretsByFieldValueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchSecretsByFieldValueCompleted(this, new SearchSecretsByFieldValueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Returns the same GetSecretsByFieldValueResult type as GetSecretsByFieldValue, but adds
        /// showPartialMatches as a fifth flag after showDeleted.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:thesecretserver.com/GetSecretsByExposedFieldValue", RequestNamespace="urn:thesecretserver.com", ResponseNamespace="urn:thesecretserver.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetSecretsByFieldValueResult GetSecretsByExposedFieldValue(string token, string fieldName, string searchTerm, bool showDeleted, bool showPartialMatches) {
            // The order is token, fieldName, searchTerm, showDeleted, showPartialMatches, which
            // matches the signature Invoke reads by position.
            object[] results = this.Invoke(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11371), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showPartialMatches});
            return ((GetSecretsByFieldValueResult)(results[0]));
        }

        public void GetSecretsByExposedFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showPartialMatches) {
            this.GetSecretsByExposedFieldValueAsync(token, fieldName, searchTerm, showDeleted, showPartialMatches, null);
        }

        /// <summary>
        /// The last async pair in this part of the class. It starts the exposed-field search
        /// through the same lazy-callback, InvokeAsync and event flow as every operation above.
        /// </summary>
        public void GetSecretsByExposedFieldValueAsync(string token, string fieldName, string searchTerm, bool showDeleted, bool showPartialMatches, object userState) {
            if ((this.GetSecretsByExposedFieldValueOperationCompleted == null)) {
                this.GetSecretsByExposedFieldValueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSecretsByExposedFieldValueOperationCompleted);
            }
            this.InvokeAsync(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11371), new object[] {
                        token,
                        fieldName,
                        searchTerm,
                        showDeleted,
                        showPartialMatches}, this.GetSecretsByExposedFieldValueOperationCompleted, userState);
        }
    }
}
