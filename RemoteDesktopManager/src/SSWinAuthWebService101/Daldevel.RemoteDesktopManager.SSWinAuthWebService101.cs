namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101 {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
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
        
        public int SecretId {
            get {
                return this.secretIdField;
            }
            set {
                this.secretIdField = value;
            }
        }
        
        public int SecretDependencyTypeId {
            get {
                return this.secretDependencyTypeIdField;
            }
            set {
                this.secretDependencyTypeIdField = value;
            }
        }
        
        public string MachineName {
            get {
                return this.machineNameField;
            }
            set {
                this.machineNameField = value;
            }
        }
        
        public string ServiceName {
            get {
                return this.serviceNameField;
            }
            set {
                this.serviceNameField = value;
            }
        }
        
        public int PrivilegedAccountSecretId {
            get {
                return this.privilegedAccountSecretIdField;
            }
            set {
                this.privilegedAccountSecretIdField = value;
            }
        }
        
        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        public bool RestartOnPasswordChange {
            get {
                return this.restartOnPasswordChangeField;
            }
            set {
                this.restartOnPasswordChangeField = value;
            }
        }
        
        public int WaitBeforeSeconds {
            get {
                return this.waitBeforeSecondsField;
            }
            set {
                this.waitBeforeSecondsField = value;
            }
        }
        
        public AdditionalDependencyInfoJson AdditionalInfo {
            get {
                return this.additionalInfoField;
            }
            set {
                this.additionalInfoField = value;
            }
        }
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public int ScriptId {
            get {
                return this.scriptIdField;
            }
            set {
                this.scriptIdField = value;
            }
        }
        
        public int SecretDependencyId {
            get {
                return this.secretDependencyIdField;
            }
            set {
                this.secretDependencyIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> SSHKeySecretId {
            get {
                return this.sSHKeySecretIdField;
            }
            set {
                this.sSHKeySecretIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> SecretDependencyTemplateId {
            get {
                return this.secretDependencyTemplateIdField;
            }
            set {
                this.secretDependencyTemplateIdField = value;
            }
        }
        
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

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FolderSettings {
        
        private System.Nullable<bool> isChangeToSettingsField;
        
        private System.Nullable<bool> inheritSecretPolicyField;
        
        private System.Nullable<int> secretPolicyIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsChangeToSettings {
            get {
                return this.isChangeToSettingsField;
            }
            set {
                this.isChangeToSettingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> InheritSecretPolicy {
            get {
                return this.inheritSecretPolicyField;
            }
            set {
                this.inheritSecretPolicyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> SecretPolicyId {
            get {
                return this.secretPolicyIdField;
            }
            set {
                this.secretPolicyIdField = value;
            }
        }
    }
}
