namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    /// <summary>
    /// The service's answer to Authenticate and AuthenticateRADIUS: the session token, or the errors that
    /// refused the sign-in.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class AuthenticateResult {
        
        private string[] errorsField;
        
        private string tokenField;
        
        /// <remarks/>
        public string[] Errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        /// <remarks/>
        public string Token {
            get {
                return this.tokenField;
            }
            set {
                this.tokenField = value;
            }
        }
    }
}
