/*
 * Carries the outcome of asynchronous calls to a secret-management SOAP web service to their
 * completion handlers. Each class pairs the error, cancellation flag and caller state kept by
 * AsyncCompletedEventArgs with the raw array of values returned by the call. Its typed Result
 * property first lets the base class throw if the call failed or was cancelled, and only then
 * casts the first array element to that operation's result type. The eleven classes share this
 * pattern and differ only in the result type they expose.
 */
namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members, and the "code" designer
    /// category keeps designer tools from treating the class as a visual component.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ApproveSecretAccessRequestCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Raw return values of the call; Result reads only index 0, so any further elements are
        /// ignored.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create these objects. The
        /// exception, cancellation flag and user state go to the base class, and only the array
        /// reference is stored, without a copy.
        /// </summary>
        internal ApproveSecretAccessRequestCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public RequestApprovalResult Result {
            get {
                // Runs before the array is touched. If Error is set, this throws a
                // TargetInvocationException wrapping that error, and if Cancelled is true it
                // throws InvalidOperationException, so a failed call never reaches the cast.
                this.RaiseExceptionIfNecessary();
                // Requires a non-null array with at least one element once the checks pass. A null
                // element yields null, and an element of another type throws InvalidCastException.
                return ((RequestApprovalResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DenySecretAccessRequestCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal DenySecretAccessRequestCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public RequestApprovalResult Result {
            get {
                // Reading Result on a failed or cancelled deny call throws here. Handlers that
                // only log should check Error or Cancelled first rather than reading Result.
                this.RaiseExceptionIfNecessary();
                return ((RequestApprovalResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AuthenticateCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal AuthenticateCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public AuthenticateResult Result {
            get {
                // Every read of Result repeats this check, so each access to a failed call's
                // Result throws again rather than returning a cached value.
                this.RaiseExceptionIfNecessary();
                return ((AuthenticateResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetSecretCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal GetSecretCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetSecretResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetSecretResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetCheckOutStatusCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal GetCheckOutStatusCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetCheckOutStatusResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetCheckOutStatusResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SearchSecretsByExposedValuesCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal SearchSecretsByExposedValuesCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SearchSecretsResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SearchSecretsResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SearchSecretsCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal SearchSecretsCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SearchSecretsResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SearchSecretsResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SearchSecretsByFolderCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal SearchSecretsByFolderCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SearchSecretsResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SearchSecretsResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SearchSecretsByFolderLegacyCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal SearchSecretsByFolderLegacyCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SearchSecretsResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SearchSecretsResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UpdateIsFavoriteCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal UpdateIsFavoriteCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public WebServiceResult Result {
            get {
                // Error and cancellation are still raised before the cast, even though this call
                // returns only the base result type.
                this.RaiseExceptionIfNecessary();
                return ((WebServiceResult)(this.results[0]));
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AddSecretCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal AddSecretCompletedEventArgs(object[] results, global::System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public AddSecretResult Result {
            get {
                // As in every class here, Result cannot be read safely when Error is set or
                // Cancelled is true, because this call throws first.
                this.RaiseExceptionIfNecessary();
                return ((AddSecretResult)(this.results[0]));
            }
        }
    }
}
