#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.Business {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetPasswordCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal GetPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public PasswordResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PasswordResponse)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
