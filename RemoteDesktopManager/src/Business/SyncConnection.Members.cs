using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class SyncConnection
    {
        public Entities.SyncField[] Fields { get; set; } = Array.Empty<Entities.SyncField>();

        [DefaultValue("")]
        public string SessionNameSuffix { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SessionNamePrefix { get; set; } = string.Empty;

        public bool VerifyFolderOnMismatch { get; set; }

        [DefaultValue("")]
        public string AfterSynchronizationMovePath { get; set; } = string.Empty;

        public SyncHostSource HostSource { get; set; }

        public string[] BitwardenFolders { get; set; } = Array.Empty<string>();

        [DefaultValue("")]
        public string CustomImportTags { get; set; } = string.Empty;

        public AwsFieldImportSettings ImportTags { get; set; }

        public string[] BitwardenCollectionIDs { get; set; } = Array.Empty<string>();

        [DefaultValue("")]
        public string ProxmoxContainerTemplateID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ProxmoxVmTemplateID { get; set; } = string.Empty;

        public BitwardenHostMode BitwardenHostMode { get; set; }

        [DefaultValue("")]
        public string ExcludeByNameFilter { get; set; } = string.Empty;

        public bool SyncFolders { get; set; }

        public bool IgnoreEntryTypeOnDuplicateCheck { get; set; }

        public ADSyncField[] ADFields { get; set; } = Array.Empty<ADSyncField>();

        public AfterSynchronizationAction AfterSynchronizationAction { get; set; }

        public SynchronizationMode SynchronizationMode { get; set; }

        public ProxmoxSyncMode ProxmoxSyncMode { get; set; }

        public ProxmoxSyncResourceType ProxmoxSyncResourceType { get; set; }

        [DefaultValue("")]
        public string ProxmoxRealm { get; set; } = string.Empty;

        public SearchItemLogicalOperator JamfSelectedGroupMatchOption { get; set; }

        public BitwardenSyncType BitwardenItemType { get; set; }

        [DefaultValue("")]
        public string BitwardenCustomUrl { get; set; } = string.Empty;

        [XmlIgnore]
        public string BitwardenClientSecret
        {
            get => string.IsNullOrEmpty(this.SafeBitwardenClientSecret) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeBitwardenClientSecret, nameof(SyncConnection));
            set => this.SafeBitwardenClientSecret = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(SyncConnection));
        }

        [DefaultValue("")]
        public string SafeBitwardenClientSecret { get; set; } = string.Empty;

        [DefaultValue("")]
        public string BitwardenClientID { get; set; } = string.Empty;

        [XmlIgnore]
        public string BitwardenPassword
        {
            get => string.IsNullOrEmpty(this.SafeBitwardenPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeBitwardenPassword, nameof(SyncConnection));
            set => this.SafeBitwardenPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(SyncConnection));
        }

        [DefaultValue("")]
        public string SafeBitwardenPassword { get; set; } = string.Empty;

        public bool UpdateNonCriticalFieldsOnMismatch { get; set; }

        public bool AzureVMsGroupByResourceGroup { get; set; }

        public string[] AzureVMsResourceGroups { get; set; } = Array.Empty<string>();

        public AzureSyncVMsAuthType AzureVMsAuthType { get; set; }

        public bool UseIPAddress { get; set; }

        [DefaultValue("")]
        public string GroupFilter { get; set; } = string.Empty;

        public bool GroupFilteringEnabled { get; set; }

        [DefaultValue("")]
        public string VMWareDatacenterId { get; set; } = string.Empty;

        public bool VMWareIgnoreCertificateErrors { get; set; }

        public VMWareApiMode VMwareApiMode { get; set; }

        [DefaultValue("")]
        public string HostNameSuffix { get; set; } = string.Empty;

        [DefaultValue("")]
        public string HostNamePrefix { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ProxmoxCredentialID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ProxmoxNodeName { get; set; } = string.Empty;

        public bool ProxmoxIgnoreCertificateErrors { get; set; }

        [XmlIgnore]
        public string ProxmoxToken
        {
            get => string.IsNullOrEmpty(this.SafeProxmoxToken) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeProxmoxToken, nameof(SyncConnection));
            set => this.SafeProxmoxToken = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(SyncConnection));
        }

        [DefaultValue("")]
        public string SafeProxmoxToken { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ProxmoxTokenId { get; set; } = string.Empty;

        public ProxmoxAuthenticationMode ProxmoxAuthenticationMode { get; set; }

        public SyncHostType SyncHostType { get; set; }

        public bool IncludeVirtualMachines { get; set; }

        public bool OnlyDevicesContainingAManagementIP { get; set; }

        [XmlIgnore]
        public string NetBoxToken
        {
            get => string.IsNullOrEmpty(this.SafeNetBoxToken) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeNetBoxToken, nameof(SyncConnection));
            set => this.SafeNetBoxToken = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(SyncConnection));
        }

        [DefaultValue("")]
        public string SafeNetBoxToken { get; set; } = string.Empty;

        [DefaultValue("")]
        public string NetBoxUrl { get; set; } = string.Empty;

        [DefaultValue("")]
        public string LansweeperIdentityCode { get; set; } = string.Empty;

        public bool LansweeperUseMyAcountSettings { get; set; }

        public LansweeperAssetQueryParameters LansweeperAssetQueryParameters { get; set; }

        [DefaultValue("")]
        public string LansweeperSiteID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string JamfRsqlFilter { get; set; } = string.Empty;

        public string[] JamfAdvancedComputerSearchIds { get; set; } = Array.Empty<string>();

        public string[] JamfComputerGroups { get; set; } = Array.Empty<string>();

        public JamfFilteringTypes JamfSelectedFilteringOption { get; set; }

        [DefaultValue("")]
        public string JamfUrl { get; set; } = string.Empty;

        public bool BitwardenCreateTags { get; set; }

        [DefaultValue("")]
        public string BitwardenMyVaultName { get; set; } = string.Empty;

        public AzureSyncVMsHostType AzureVMsHostType { get; set; }

        [DefaultValue("")]
        public string AzureVMsSubscriptionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AzureVMsTenantID { get; set; } = string.Empty;

        [XmlIgnore]
        public string AzureVMsClientSecret
        {
            get => string.IsNullOrEmpty(this.SafeAzureVMsClientSecret) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeAzureVMsClientSecret, nameof(SyncConnection));
            set => this.SafeAzureVMsClientSecret = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(SyncConnection));
        }

        [DefaultValue("")]
        public string SafeAzureVMsClientSecret { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AzureVMsClientID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string AzureVMsLoginHint { get; set; } = string.Empty;
    }
}
