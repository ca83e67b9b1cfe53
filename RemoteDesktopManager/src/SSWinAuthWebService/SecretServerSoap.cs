#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class GetSecretTemplateFieldsResult {
        
        private string[] errorsField;
        
        private SecretField[] fieldsField;
        
        public string[] Errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        public SecretField[] Fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class CodeResponse {
        
        private string errorCodeField;
        
        private string commentField;
        
        private string additionalCommentField;
        
        public string ErrorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        public string AdditionalComment {
            get {
                return this.additionalCommentField;
            }
            set {
                this.additionalCommentField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class SecretError {
        
        private string errorCodeField;
        
        private string errorMessageField;
        
        private bool allowsResponseField;
        
        private string commentTitleField;
        
        private string additionalCommentTitleField;
        
        public string ErrorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        public string ErrorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
            }
        }
        
        public bool AllowsResponse {
            get {
                return this.allowsResponseField;
            }
            set {
                this.allowsResponseField = value;
            }
        }
        
        public string CommentTitle {
            get {
                return this.commentTitleField;
            }
            set {
                this.commentTitleField = value;
            }
        }
        
        public string AdditionalCommentTitle {
            get {
                return this.additionalCommentTitleField;
            }
            set {
                this.additionalCommentTitleField = value;
            }
        }
    }
}
#pragma warning restore 1591
