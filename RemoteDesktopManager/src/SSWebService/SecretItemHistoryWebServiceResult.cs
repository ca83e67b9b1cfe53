namespace Daldevel.RemoteDesktopManager.SSWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class SecretItemHistoryWebServiceResult {
        
        private int secretItemHistoryIdField;
        
        private int userIdField;
        
        private int secretItemIdField;
        
        private int secretIdField;
        
        private System.DateTime dateField;
        
        private string itemValueNewField;
        
        private string itemValueNew2Field;
        
        public int SecretItemHistoryId {
            get {
                return this.secretItemHistoryIdField;
            }
            set {
                this.secretItemHistoryIdField = value;
            }
        }
        
        public int UserId {
            get {
                return this.userIdField;
            }
            set {
                this.userIdField = value;
            }
        }
        
        public int SecretItemId {
            get {
                return this.secretItemIdField;
            }
            set {
                this.secretItemIdField = value;
            }
        }
        
        public int SecretId {
            get {
                return this.secretIdField;
            }
            set {
                this.secretIdField = value;
            }
        }
        
        public System.DateTime Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        public string ItemValueNew {
            get {
                return this.itemValueNewField;
            }
            set {
                this.itemValueNewField = value;
            }
        }
        
        public string ItemValueNew2 {
            get {
                return this.itemValueNew2Field;
            }
            set {
                this.itemValueNew2Field = value;
            }
        }
    }
}
