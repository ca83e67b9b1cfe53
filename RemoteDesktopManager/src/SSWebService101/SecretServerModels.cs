namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class Dependency {
        
        private int secretIdField;
        
        private int secretDependencyTypeIdField;
        
        private string machineNameField;
        
        private string serviceNameField;
        
        private int privilegedAccountSecretIdField;
        
        private bool activeField;
        
        private bool restartOnPasswordChangeField;
        
        private int waitBeforeSecondsField;
        
        private AdditionalDependencyInfoJson additionalInfoField;
        
        private string descriptionField;
        
        private int scriptIdField;
        
        private int secretDependencyIdField;
        
        private System.Nullable<int> sSHKeySecretIdField;
        
        private System.Nullable<int> secretDependencyTemplateIdField;
        
        private System.Nullable<int> secretDependencyGroupIdField;
        
        /// <remarks/>
        public int SecretId {
            get {
                return this.secretIdField;
            }
            set {
                this.secretIdField = value;
            }
        }
        
        /// <remarks/>
        public int SecretDependencyTypeId {
            get {
                return this.secretDependencyTypeIdField;
            }
            set {
                this.secretDependencyTypeIdField = value;
            }
        }
        
        /// <remarks/>
        public string MachineName {
            get {
                return this.machineNameField;
            }
            set {
                this.machineNameField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceName {
            get {
                return this.serviceNameField;
            }
            set {
                this.serviceNameField = value;
            }
        }
        
        /// <remarks/>
        public int PrivilegedAccountSecretId {
            get {
                return this.privilegedAccountSecretIdField;
            }
            set {
                this.privilegedAccountSecretIdField = value;
            }
        }
        
        /// <remarks/>
        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        /// <remarks/>
        public bool RestartOnPasswordChange {
            get {
                return this.restartOnPasswordChangeField;
            }
            set {
                this.restartOnPasswordChangeField = value;
            }
        }
        
        /// <remarks/>
        public int WaitBeforeSeconds {
            get {
                return this.waitBeforeSecondsField;
            }
            set {
                this.waitBeforeSecondsField = value;
            }
        }
        
        /// <remarks/>
        public AdditionalDependencyInfoJson AdditionalInfo {
            get {
                return this.additionalInfoField;
            }
            set {
                this.additionalInfoField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public int ScriptId {
            get {
                return this.scriptIdField;
            }
            set {
                this.scriptIdField = value;
            }
        }
        
        /// <remarks/>
        public int SecretDependencyId {
            get {
                return this.secretDependencyIdField;
            }
            set {
                this.secretDependencyIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> SSHKeySecretId {
            get {
                return this.sSHKeySecretIdField;
            }
            set {
                this.sSHKeySecretIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> SecretDependencyTemplateId {
            get {
                return this.secretDependencyTemplateIdField;
            }
            set {
                this.secretDependencyTemplateIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> SecretDependencyGroupId {
            get {
                return this.secretDependencyGroupIdField;
            }
            set {
                this.secretDependencyGroupIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SqlScriptArgument {
        
        private string nameField;
        
        private object valueField;
        
        private DbType dbTypeField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public object Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public DbType DbType {
            get {
                return this.dbTypeField;
            }
            set {
                this.dbTypeField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public enum DbType {
        AnsiString, Binary, Byte, Boolean, Currency, Date, DateTime, Decimal, Double, Guid, Int16, Int32, Int64, Object, SByte,
        Single, String, Time, UInt16, UInt32, UInt64, VarNumeric, AnsiStringFixedLength, StringFixedLength, Xml, DateTime2, DateTimeOffset,
    }

    /// <summary>
    /// A dependency's extra settings as the server sends them; nothing reads its content.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class AdditionalDependencyInfoJson {
    }

    /// <summary>
    /// Base of the results that carry only the server's error messages.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public partial class GenericResult {
        public string[] Errors { get; set; }
    }
}
