/*
 * Holds the settings for one synchronization entry as a flat set of serializable properties, with
 * only the password kept in encrypted form. The constructor gives most strings an empty value and
 * several flags and enums the value named in their DefaultValue attribute. Password is a computed
 * view: its setter encrypts into SafePassword with the class key, and its getter decrypts from
 * SafePassword on each read, so SafePassword is the only state behind it. Clone returns a shallow
 * copy that carries SafePassword unchanged.
 */
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// One settings class covers every sync type; SyncType selects the source, and fields for other
    /// sources are simply left at their defaults.
    /// </summary>
    [Serializable]
    public partial class SyncConnection : BaseConnection
    {
        /// <summary>
        /// Each string is initialised to empty so that DefaultValue("") matches and untouched
        /// fields are omitted from XML. ConnectionSubType and GroupTemplateID are not initialised
        /// here, so they start as null.
        /// </summary>
        public SyncConnection()
        {
            // Assigning Password here runs its setter, which turns the empty string into an empty
            // SafePassword without calling EncryptBasic, so a new instance reads Password back as
            // empty with no decryption.
            this.UserName = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
            // Each enum assignment in this constructor repeats the value named in that property's
            // DefaultValue, so the two must be changed together; if they disagree, a new instance
            // no longer matches its declared default.
            this.DomainControllerSelection = ActiveDirectoryDomainType.Custom;
            this.DestinationGroup = string.Empty;
            this.TemplateID = string.Empty;
            this.FileName = string.Empty;
            this.Host = string.Empty;
            // PingDomainMachine here and ScreenConnectUseSyncCredentials below are set to true to
            // match their DefaultValue(true); left at the CLR default of false, a fresh instance
            // would hold a non-default value for both flags.
            this.PingDomainMachine = true;
            this.OrganizationalUnit = string.Empty;
            this.ActiveDirectoryFilter = string.Empty;
            this.ActiveDirectoryComputerType = ActiveDirectoryComputerType.All;
            this.SearchScope = ActiveDirectorySearchScope.Subtree;
            this.DuplicateCheck = ActiveDirectoryDuplicateCheck.Root;
            this.ActiveDirectorySessionName = ActiveDirectorySyncValueMapping.CommonName;
            this.ActiveDirectoryHostName = ActiveDirectorySyncValueMapping.SameAsSessionName;
            this.SpiceworksGroup = string.Empty;

            this.ScreenConnectGroupFilter = string.Empty;
            this.ScreenConnectNameFilter = string.Empty;
            this.ScreenConnectUseSyncCredentials = true;

            this.EntryMismatchDestinationGroup = string.Empty;
            this.EntryMismatchExpirationMessage = string.Empty;

            // Zero means no custom port is set for LDAPS.
            this.ActiveDirectoryLDAPSCustomPort = 0;

            this.VMWareConnectionType = VMWareSyncConnectionType.Default;

            this.Region = string.Empty;
            this.CustomImportName = string.Empty;
            this.CustomImportHost = string.Empty;
            this.CustomImportUsername = string.Empty;
            
            // Properties not assigned in this constructor, such as SyncType, HyperVHostType,
            // EntryMismatchAction or AllowDeletion, start at the CLR default (false, 0 or the enum
            // member whose value is zero), which matches their DefaultValue only when that
            // attribute names the same value.
            this.KeePassEntryType = XmlTransferType.Credential;
            this.DescriptionAttributeOverride = string.Empty;
        }

        [DefaultValue(ActiveDirectoryComputerType.All)]
        public ActiveDirectoryComputerType ActiveDirectoryComputerType
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ActiveDirectoryFilter
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectorySyncValueMapping.SameAsSessionName)]
        public ActiveDirectorySyncValueMapping ActiveDirectoryHostName
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing in this class checks this flag against ActiveDirectoryLDAPSCustomPort; the two
        /// are stored independently.
        /// </summary>
        [DefaultValue(false)]
        public bool ActiveDirectoryIsLDAPS
        {
            get;
            set;
        }

        /// <summary>
        /// Zero is the default and is left out of XML.
        /// </summary>
        [DefaultValue(0)]
        public int ActiveDirectoryLDAPSCustomPort
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectorySyncValueMapping.CommonName)]
        public ActiveDirectorySyncValueMapping ActiveDirectorySessionName
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool AllowDeletion
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool AlwaysDeleteEntriesOnSync
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool AutomaticSync
        {
            get;
            set;
        }

        /// <summary>
        /// A new instance holds null here although DefaultValue is empty, so code reading
        /// ConnectionSubType or GroupTemplateID should treat null and empty alike.
        /// </summary>
        [DefaultValue("")]
        public string ConnectionSubType
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int ContainersOUGroupsLevel
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool CreateGroups
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool CreateVirtualGroups
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string CustomImportHost
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string CustomImportName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string CustomImportUsername
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string DescriptionAttributeOverride
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string DestinationGroup
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Domain
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryDomainType.Custom)]
        public ActiveDirectoryDomainType DomainControllerSelection
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryDuplicateCheck.Root)]
        public ActiveDirectoryDuplicateCheck DuplicateCheck
        {
            get;
            set;
        }

        [DefaultValue(SyncActionEntryMismatch.None)]
        public SyncActionEntryMismatch EntryMismatchAction
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string EntryMismatchDestinationGroup
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string EntryMismatchExpirationMessage
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string FileName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string GroupTemplateID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Host
        {
            get;
            set;
        }

        [DefaultValue(HyperVHostType.Default)]
        public HyperVHostType HyperVHostType
        {
            get;
            set;
        }

        [DefaultValue(HyperVVersion.Default)]
        public HyperVVersion HyperVVersion
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ImportDescription
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ImportGroup
        {
            get;
            set;
        }

        [DefaultValue(AwsFieldImportSettings.Default)]
        public AwsFieldImportSettings ImportHost
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ImportKeywords
        {
            get;
            set;
        }

        [DefaultValue(AwsFieldImportSettings.Default)]
        public AwsFieldImportSettings ImportName
        {
            get;
            set;
        }

        [DefaultValue(AwsFieldImportSettings.Default)]
        public AwsFieldImportSettings ImportUsername
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool IsSilent
        {
            get;
            set;
        }

        [DefaultValue(XmlTransferType.Credential)]
        public XmlTransferType KeePassEntryType
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool MergeUsernameAndDomain
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OrganizationalUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Empty or null clears SafePassword rather than encrypting, so an empty password is stored
        /// as an empty string.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            // Every read decrypts anew, costing one DecryptBasic call each time; when SafePassword
            // is null or empty the getter returns empty and never reaches DecryptBasic.
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }
                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, Key());
            }

            set
            {
                // Null and empty both take this branch, so setting null and then reading gives an
                // empty string, not null. For a value such as "abc", SafePassword receives
                // EncryptBasic("abc", Key()), and the getter later passes that stored text back to
                // DecryptBasic with the same key.
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue(true)]
        public bool PingDomainMachine
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Region
        {
            get;
            set;
        }

        /// <summary>
        /// This is the serialized form behind Password; writing it directly skips the empty check
        /// in the setter, and any non-empty value put here is handed to DecryptBasic on the next
        /// Password read.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ScreenConnectGroupFilter
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ScreenConnectNameFilter
        {
            get;
            set;
        }

        [DefaultValue(ScreenConnectNameFilterMode.None)]
        public ScreenConnectNameFilterMode ScreenConnectNameFilterMode
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ScreenConnectTrustThisDevice
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ScreenConnectUseOneTimePassword
        {
            get;
            set;
        }

        [DefaultValue(ScreenConnectUserDisplayName.Default)]
        public ScreenConnectUserDisplayName ScreenConnectUserDisplayName
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool ScreenConnectUseSyncCredentials
        {
            get;
            set;
        }

        [DefaultValue(ScreenConnectVersion.Default)]
        public ScreenConnectVersion ScreenConnectVersion
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectorySearchScope.Subtree)]
        public ActiveDirectorySearchScope SearchScope
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SpiceworksGroup
        {
            get;
            set;
        }

        [DefaultValue(SyncConnectionType.None)]
        public SyncConnectionType SyncType
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string TemplateID
        {
            get;
            set;
        }

        /// <summary>
        /// UserName and Domain are stored as plain text, unlike Password; MergeUsernameAndDomain is
        /// a separate flag that nothing in this class applies to them.
        /// </summary>
        [DefaultValue("")]
        public string UserName
        {
            get;
            set;
        }

        [DefaultValue(VMWareSyncConnectionType.Default)]
        public VMWareSyncConnectionType VMWareConnectionType
        {
            get;
            set;
        }

        [DefaultValue(VMWareConsoleType.Default)]
        public VMWareConsoleType VMWareConsoleType
        {
            get;
            set;
        }

        /// <summary>
        /// Shallow copy; all fields here are value types or strings.
        /// </summary>
        public SyncConnection Clone()
        {
            // MemberwiseClone creates an object of the instance's runtime type, so the as cast
            // succeeds for SyncConnection and any type derived from it; the copy holds the same
            // encrypted SafePassword, so its Password reads the same.
            var connection = this.MemberwiseClone() as SyncConnection;
            return connection;
        }

        /// <summary>
        /// Changing this key makes every saved sync password unreadable.
        /// </summary>
        private static string Key()
        {
            // Both the EncryptBasic call in the Password setter and the DecryptBasic call in its
            // getter receive this same value, which is what lets a stored SafePassword be read
            // back.
            return "SYNC_CONNECTION_KEY_PLACEHOLDER";
        }
    }
}
