#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedGetNewResult : FolderExtendedResultBase {
        
        private FolderExtended folderField;
        
        public FolderExtended Folder {
            get {
                return this.folderField;
            }
            set {
                this.folderField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class FolderExtendedUpdateResult : FolderExtendedResultBase {
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class Secret {
        
        private string nameField;
        
        private SecretItem[] itemsField;
        
        private int idField;
        
        private int secretTypeIdField;
        
        private int folderIdField;
        
        private bool isWebLauncherField;
        
        private System.Nullable<int> checkOutMinutesRemainingField;
        
        private System.Nullable<bool> isCheckedOutField;
        
        private string checkOutUserDisplayNameField;
        
        private System.Nullable<int> checkOutUserIdField;
        
        private System.Nullable<bool> isOutOfSyncField;
        
        private System.Nullable<bool> isRestrictedField;
        
        private string outOfSyncReasonField;
        
        private SecretSettings secretSettingsField;
        
        private SecretPermissions secretPermissionsField;
        
        private System.Nullable<bool> activeField;
        
        private bool activeFieldSpecified;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public SecretItem[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        public int Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public int SecretTypeId {
            get {
                return this.secretTypeIdField;
            }
            set {
                this.secretTypeIdField = value;
            }
        }
        
        public int FolderId {
            get {
                return this.folderIdField;
            }
            set {
                this.folderIdField = value;
            }
        }
        
        public bool IsWebLauncher {
            get {
                return this.isWebLauncherField;
            }
            set {
                this.isWebLauncherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> CheckOutMinutesRemaining {
            get {
                return this.checkOutMinutesRemainingField;
            }
            set {
                this.checkOutMinutesRemainingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsCheckedOut {
            get {
                return this.isCheckedOutField;
            }
            set {
                this.isCheckedOutField = value;
            }
        }
        
        public string CheckOutUserDisplayName {
            get {
                return this.checkOutUserDisplayNameField;
            }
            set {
                this.checkOutUserDisplayNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> CheckOutUserId {
            get {
                return this.checkOutUserIdField;
            }
            set {
                this.checkOutUserIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsOutOfSync {
            get {
                return this.isOutOfSyncField;
            }
            set {
                this.isOutOfSyncField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IsRestricted {
            get {
                return this.isRestrictedField;
            }
            set {
                this.isRestrictedField = value;
            }
        }
        
        public string OutOfSyncReason {
            get {
                return this.outOfSyncReasonField;
            }
            set {
                this.outOfSyncReasonField = value;
            }
        }
        
        public SecretSettings SecretSettings {
            get {
                return this.secretSettingsField;
            }
            set {
                this.secretSettingsField = value;
            }
        }
        
        public SecretPermissions SecretPermissions {
            get {
                return this.secretPermissionsField;
            }
            set {
                this.secretPermissionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActiveSpecified {
            get {
                return this.activeFieldSpecified;
            }
            set {
                this.activeFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class SecretPermissions {
        
        private bool currentUserHasViewField;
        
        private bool currentUserHasEditField;
        
        private bool currentUserHasOwnerField;
        
        private System.Nullable<bool> inheritPermissionsEnabledField;
        
        private bool isChangeToPermissionsField;
        
        private Permission[] permissionsField;
        
        public bool CurrentUserHasView {
            get {
                return this.currentUserHasViewField;
            }
            set {
                this.currentUserHasViewField = value;
            }
        }
        
        public bool CurrentUserHasEdit {
            get {
                return this.currentUserHasEditField;
            }
            set {
                this.currentUserHasEditField = value;
            }
        }
        
        public bool CurrentUserHasOwner {
            get {
                return this.currentUserHasOwnerField;
            }
            set {
                this.currentUserHasOwnerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> InheritPermissionsEnabled {
            get {
                return this.inheritPermissionsEnabledField;
            }
            set {
                this.inheritPermissionsEnabledField = value;
            }
        }
        
        public bool IsChangeToPermissions {
            get {
                return this.isChangeToPermissionsField;
            }
            set {
                this.isChangeToPermissionsField = value;
            }
        }
        
        public Permission[] Permissions {
            get {
                return this.permissionsField;
            }
            set {
                this.permissionsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:thesecretserver.com")]
    public class GetFavoritesResult {
        
        private string[] errorsField;
        
        private SecretSummary[] secretSummariesField;
        
        public string[] Errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        public SecretSummary[] SecretSummaries {
            get {
                return this.secretSummariesField;
            }
            set {
                this.secretSummariesField = value;
            }
        }
    }
}

#pragma warning restore 1591
