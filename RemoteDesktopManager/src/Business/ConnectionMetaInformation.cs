using System;
using System.Linq;
using System.Xml.Serialization;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an entry records about what it points at: contact details, asset and inventory data, custom fields,
    /// expiration, server roles and the password history.
    /// </summary>
    [Serializable]
    public class ConnectionMetaInformation : BaseConnection
    {
        public string AccountingNumber { get; set; }
        public string Address { get; set; }
        public DefaultBoolean AllowMultipleConnections { get; set; }
        public string Architecture { get; set; }
        public string AssetTag { get; set; }
        public string AssociatedEmail { get; set; }
        public string BirthdayDateTimeString { get; set; }
        public string Blade { get; set; }
        public string BladeDetails { get; set; }
        public string Cell { get; set; }
        public string ChatLabel { get; set; }
        public string City { get; set; }
        public string Company { get; set; }
        public string CompanyLinkID { get; set; }
        public string ConnectionSubType { get; set; }
        public string ContactDomain { get; set; }
        public string ContactLinkID { get; set; }

        /// <summary>
        /// The entry's contacts besides the main one.
        /// </summary>
        public ContactLinkItem[] OtherContactLinkList { get; set; } = [];

        /// <summary>
        /// The entry's custom fields beyond the five numbered ones.
        /// </summary>
        public CustomFieldEntity[] CustomFieldEntities { get; set; } = [];
        public string ContactPassword { get; set; }
        public ContactConnectionType ContactType { get; set; }
        public string ContactUsername { get; set; }
        public string Country { get; set; }
        public string Cpu { get; set; }
        public string CustomerNumber { get; set; }
        public string CustomerNumberLabel { get; set; }
        public bool CustomField1Hidden { get; set; }
        public string CustomField1Title { get; set; }
        public string CustomField1Value { get; set; }
        public string CustomField1ValueSensitive { get; set; }
        public bool CustomField2Hidden { get; set; }
        public string CustomField2Title { get; set; }
        public string CustomField2Value { get; set; }
        public string CustomField2ValueSensitive { get; set; }
        public bool CustomField3Hidden { get; set; }
        public string CustomField3Title { get; set; }
        public string CustomField3Value { get; set; }
        public string CustomField3ValueSensitive { get; set; }
        public bool CustomField4Hidden { get; set; }
        public string CustomField4Title { get; set; }
        public string CustomField4Value { get; set; }
        public string CustomField4ValueSensitive { get; set; }
        public bool CustomField5Hidden { get; set; }
        public string CustomField5Title { get; set; }
        public string CustomField5Value { get; set; }
        public string CustomField5ValueSensitive { get; set; }
        public string[] CustomServerFeatureRoles { get; set; }
        public string DeviceType { get; set; }
        public string Domain { get; set; }
        public string Drives { get; set; }
        public string Email { get; set; }
        public DateTime? Expiration { get; set; }
        public string Fax { get; set; }
        public string FirstName { get; set; }
        public Gender Gender { get; set; }
        public string Hardware { get; set; }
        public string HypervisorParentID { get; set; }
        public string HypervisorParentName { get; set; }
        public InventoryManagementType InventoryManagementType { get; set; }
        public string InventoryManagementUrl { get; set; }
        public string InvoiceNumber { get; set; }
        public string IP { get; set; }
        public bool IsHyperVServer { get; set; }
        public HyperVVersion HyperVVersion { get; set; }
        public bool IsJumpHost { get; set; }
        public bool IsTerminalServer { get; set; }
        public bool IsVirtualMachine { get; set; }
        public bool IsVMwareServer { get; set; }
        public bool IsXenServer { get; set; }
        public string Keywords { get; set; }
        public DateTime? LastLoadFromInventoryDate { get; set; }
        public string LastName { get; set; }
        public string MAC { get; set; } = string.Empty;
        public string MachineName { get; set; }
        public string Manufacturer { get; set; }
        public string Memory { get; set; }
        public string MiddleName { get; set; }
        public string ModelInformation { get; set; }
        public string Monitors { get; set; }
        public string NameLabel { get; set; }
        public string Notes { get; set; }
        public string OS { get; set; }
        public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }
        public PasswordHistory[] PasswordHistory { get; set; } = [];
        public string Phone { get; set; }
        public string PONumber { get; set; }
        public string Prefix { get; set; }
        public DateTime? PurchaseDate { get; set; }
        public string Rack { get; set; }
        public string Role { get; set; }
        public string Room { get; set; }
        public string SafeContactPassword { get; set; }
        public string SafeCustomField1ValueSensitive { get; set; }
        public string SafeCustomField2ValueSensitive { get; set; }
        public string SafeCustomField3ValueSensitive { get; set; }
        public string SafeCustomField4ValueSensitive { get; set; }
        public string SafeCustomField5ValueSensitive { get; set; }
        public string SafePasswordHistory { get; set; }
        public string SerialNumber { get; set; }
        public string[] ServerFeatureRoles { get; set; }
        public string ServerHomePageUrl { get; set; }
        public string ServerRemoteManagementUrl { get; set; }
        public string ServerRemoteManagementUrlLabelOverride { get; set; }
        public string ServiceTag { get; set; }
        public string Site { get; set; }
        public string SiteLinkID { get; set; }
        public string Skype { get; set; }
        public string Softwares { get; set; }
        public string State { get; set; }
        public string SupportServiceLevel { get; set; }
        public string TeamLinkID { get; set; }
        public string Title { get; set; }
        public string UPN { get; set; }
        public string Vendor { get; set; }
        public string VendorLinkID { get; set; }
        public string Version { get; set; }
        public string VirtualMachineName { get; set; }
        public string VirtualMachineType { get; set; }
        public DateTime? Warranty { get; set; }
        public string Website { get; set; }
        public string WorkPhone { get; set; }
        public string ZipCode { get; set; }

        [XmlIgnore]
        public bool HasContact => !string.IsNullOrEmpty(ContactLinkID);

        [XmlIgnore]
        public bool IsEmpty => HasOnlyDefaultValues();

        [XmlIgnore]
        public bool IsExpired => Expiration.HasValue && Expiration.Value < DateTime.Now;

        /// <summary>
        /// Not yet expired, but within the next 30 days.
        /// </summary>
        [XmlIgnore]
        public bool IsExpiring => Expiration.HasValue && !IsExpired && Expiration.Value < DateTime.Now.AddDays(ExpiringDays);

        [XmlIgnore]
        public bool IsExpiredWarranty => Warranty.HasValue && Warranty.Value < DateTime.Now;

        [XmlIgnore]
        public bool IsExpiringWarranty => Warranty.HasValue && !IsExpiredWarranty && Warranty.Value < DateTime.Now.AddDays(ExpiringDays);

        private const int ExpiringDays = 30;

        /// <summary>
        /// Forgets what was read from the host: its addresses, name, system and hardware.
        /// </summary>
        public void ClearHost()
        {
            IP = string.Empty;
            MAC = string.Empty;
            MachineName = string.Empty;
            OS = string.Empty;
            Architecture = string.Empty;
            Cpu = string.Empty;
            Memory = string.Empty;
            Drives = string.Empty;
        }

        /// <summary>
        /// Gives the list values their empty form, so a template's meta information is never read as null.
        /// </summary>
        public void InitializeSegoe()
        {
            ServerFeatureRoles ??= [];
            CustomServerFeatureRoles ??= [];
            PasswordHistory ??= [];
        }

        /// <summary>
        /// Stores the value of a custom field in its protected form when the field is hidden, in
        /// its plain form otherwise.
        /// </summary>
        /// <summary>
        /// Adds a password to the history, unless it is empty or the same as the last one kept. The
        /// previous password (isOldPassword) has no known date of change, so it is kept undated.
        /// ModifiedBy is the system user and LoggedModifiedBy the data source user.
        /// </summary>
        public void SavePasswordHistory(string password, bool isOldPassword, string windowsUserName, string userName, string itemID = null)
        {
            var history = PasswordHistory ?? [];
            if (string.IsNullOrEmpty(password) || history.LastOrDefault(h => h.ItemID == itemID)?.Password == password)
                return;

            var item = new PasswordHistory { ItemID = itemID, ModifiedBy = windowsUserName, LoggedModifiedBy = userName, Password = password };
            if (!isOldPassword)
                item.ModifiedDateTime = DateTime.Now;

            PasswordHistory = [.. history, item];
        }

        /// <summary>
        /// A password list keeps the history of each of its items, under the item's ID.
        /// </summary>
        public void SavePasswordHistory(PasswordListItem[] passwordList, string windowsUserName, string userName)
        {
            foreach (var listItem in passwordList ?? [])
                SavePasswordHistory(listItem.Password, false, windowsUserName, userName, listItem.Id);
        }

        public void SetCustomField1ValueOrSensitive(string value) { if (CustomField1Hidden) CustomField1ValueSensitive = value; else CustomField1Value = value; }

        public void SetCustomField2ValueOrSensitive(string value) { if (CustomField2Hidden) CustomField2ValueSensitive = value; else CustomField2Value = value; }

        public void SetCustomField3ValueOrSensitive(string value) { if (CustomField3Hidden) CustomField3ValueSensitive = value; else CustomField3Value = value; }

        public void SetCustomField4ValueOrSensitive(string value) { if (CustomField4Hidden) CustomField4ValueSensitive = value; else CustomField4Value = value; }

        public void SetCustomField5ValueOrSensitive(string value) { if (CustomField5Hidden) CustomField5ValueSensitive = value; else CustomField5Value = value; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public ContactMode ContactMode { get; set; }

        // Asset, network, jump host and owner settings read and written by the entry editors.
        public int AgentConnectionTimeOut { get; set; } = -1;
        /// <summary>The asset type (an AssetTypeEntity's AssetSubType) of an IT asset entry.</summary>
        public string AssetSubType { get; set; }
        public HardwareStatus HardwareStatus { get; set; }
        public string Amortization { get; set; }
        public ContactLinkHistory[] ContactLinkHistory { get; set; } = [];
        public string ContactLinkCustom { get; set; }
        public double Cost { get; set; }
        public int CPUCoreCount { get; set; }
        public DateTime? DisposedDate { get; set; }
        public string Floor { get; set; }
        public bool JumpForceNewSession { get; set; }
        public bool JumpShowWaitDialog { get; set; }
        public int LogicalCPUCount { get; set; }
        public string NetworkDHCPRange { get; set; }
        public string NetworkDHCPServer { get; set; }
        public string NetworkFirewallZone { get; set; }
        public string NetworkGateway { get; set; }
        public string NetworkIPRange { get; set; }
        public string NetworkSubnet { get; set; }
        public string NetworkVLANID { get; set; }
        public string RackUnit { get; set; }
        public int SocketCount { get; set; }
        public string SocketType { get; set; }
        public string TeamLinkCustom { get; set; }

        public string GetCustomField1ValueOrSensitive() => CustomField1Hidden ? CustomField1ValueSensitive : CustomField1Value;

        public string GetCustomField2ValueOrSensitive() => CustomField2Hidden ? CustomField2ValueSensitive : CustomField2Value;

        public string GetCustomField3ValueOrSensitive() => CustomField3Hidden ? CustomField3ValueSensitive : CustomField3Value;

        public string GetCustomField4ValueOrSensitive() => CustomField4Hidden ? CustomField4ValueSensitive : CustomField4Value;

        public string GetCustomField5ValueOrSensitive() => CustomField5Hidden ? CustomField5ValueSensitive : CustomField5Value;

        /// <summary>
        /// The contact's own login (ContactUsername, ContactDomain, ContactPassword) as a credential.
        /// </summary>
        public CredentialInfo ToContactCredentialInfo() =>
            new() { UserName = ContactUsername, Domain = ContactDomain, Password = ContactPassword };

        public void FromContactCredentialInfo(CredentialInfo credentialInfo)
        {
            ContactUsername = credentialInfo?.UserName;
            ContactDomain = credentialInfo?.Domain;
            ContactPassword = credentialInfo?.Password;
        }
    }
}
