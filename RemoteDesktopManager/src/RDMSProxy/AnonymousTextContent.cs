namespace Daldevel.RemoteDesktopManager.RDMSProxy {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1038.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://daldevel.net/rdms")]
    public partial class AnonymousTextContent {
        
        private System.Xml.XmlText ItemField;

        [System.Xml.Serialization.XmlTextAttribute()]
        public System.Xml.XmlText Item {
            get {
                return this.ItemField;
            }
            set {
                this.ItemField = value;
            }
        }
    }
}
