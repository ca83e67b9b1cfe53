using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Members of the entry that its callers use and its other pieces don't hold.
    /// </summary>
    public partial class Connection
    {
        /// <summary>
        /// The value of an entry link (such as CredentialConnectionID) that points at no entry.
        /// </summary>
        public const string NoGuid = "";

        public string IDString => ID.ToString();

        /// <summary>
        /// The data source marks an entry the server reports broken with this status.
        /// </summary>
        [XmlIgnore]
        public bool IsBroken => Status == "{3B07FDA8-FF2A-428B-8D96-24D77365A47E}";

        /// <summary>
        /// The web settings of the entry's kind: IDrac and ILO hold their own; the other kinds give the Web part, its
        /// URL synced first (null for a data entry).
        /// </summary>
        public IWebConnection AsWebConnection() => ConnectionType switch
        {
            ConnectionType.IDrac => IDrac,
            ConnectionType.ILO => ILO,
            _ => GetDataEntryConnection() as IWebConnection,
        };

        /// <summary>
        /// Applies a user's or vault's override: the entry's own settings first, then those its RDP, tool and VPN
        /// settings take from it. Credentials are replaced only when applyCredentials is set.
        /// </summary>
        public void ApplyOverride(BaseConnectionOverride connectionOverride, bool applyCredentials)
        {
            OverridePropertyIfExists(this, connectionOverride, applyCredentials);
            rdp?.ApplyConnectionOverrideSettings(this, connectionOverride, applyCredentials);
            tools?.ApplyOverride(this, connectionOverride, applyCredentials);
            vpn?.OverrideEntryConnection(this, connectionOverride, applyCredentials);
        }

        /// <summary>
        /// The gzip-compressed form of embedded data, the form Decompress reads; null or empty stays as it is.
        /// </summary>
        public static byte[] SerializeData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return data;
            }

            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        public static byte[] DeserializeData(byte[] data)
        {
            return Decompress(data);
        }

        /// <summary>
        /// The kinds of vault an entry can stand in.
        /// </summary>
        public enum RepositoryType
        {
            Default,
            Private,
            Global,
            Favorite,
        }

        /// <summary>
        /// The static credential IDs: an entry's own credentials, inherited ones and the user's
        /// personal ones are set by these fixed IDs rather than by another entry's ID.
        /// </summary>
        private static readonly string[] staticCredentialIDs =
        {
            "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC", "9F3C3BCF-068A-4927-B996-CA52154CAE3B", "4B8A0DD6-4DD8-4C0E-B3E2-4D2D85F1C3FB",
        };

        [DefaultValue(false)]
        public bool ConnectedThroughAzureBastion { get; set; }

        [XmlIgnore]
        public bool ConnectedThroughDaldevelGateway { get; set; }

        public VaultContentType ContentType { get; set; }

        [DefaultValue("")]
        public string CredentialRepositoryID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomImageID { get; set; } = string.Empty;

        /// <summary>
        /// The entry shows one of the vault's custom images, linked by CustomImageID.
        /// </summary>
        [XmlIgnore]
        public bool HasLinkedImage => !string.IsNullOrEmpty(CustomImageID);

        /// <summary>
        /// A custom image entry's image: the entry's own Image bytes and ImageMD5.
        /// </summary>
        [XmlIgnore, Newtonsoft.Json.JsonIgnore]
        public ConnectionCustomImage CustomImage => new ConnectionCustomImage(this);

        /// <summary>
        /// The number of sub-entries (see Children), without sorting a copy of them.
        /// </summary>
        [XmlIgnore]
        public int ChildrenCount => children?.Count ?? 0;

        public DisplayVirtualDesktop DisplayVirtualDesktop { get; set; }

        [DefaultValue(0L)]
        public long DocumentSize { get; set; }

        public DocumentationType DocumentationType { get; set; }

        public DocumentationExternalType DocumentationExternalType { get; set; }

        public DocumentationVariableSupport DocumentationVariables { get; set; }

        [XmlIgnore]
        public DocumentDataMode DocumentDataMode => ConnectionType == ConnectionType.Document ? Document.DocumentDataMode : DocumentDataMode.Link;

        /// <summary>
        /// The earliest date the entry or its data expires on: its own expiration, its warranty, a
        /// credit card, a passport or a software licence.
        /// </summary>
        [XmlIgnore]
        public DateTime? ExpirationAny
        {
            get
            {
                DateTime?[] dates =
                {
                    HasMetaInformation ? MetaInformation.Expiration : null,
                    HasMetaInformation ? MetaInformation.Warranty : null,
                    HasDataEntry ? DataEntry.CreditCardExpirationDate : null,
                    HasDataEntry && DataEntry.PassportExpiration != DateTime.MinValue ? DataEntry.PassportExpiration : null,
                    HasDataEntry ? DataEntry.SoftwareExpiration : null,
                };

                return dates.Where(d => d.HasValue).OrderBy(d => d.Value).FirstOrDefault();
            }
        }

        [XmlIgnore]
        public bool HasAttachedDocument => DocumentDataMode is DocumentDataMode.EmbeddedInAttachment or DocumentDataMode.Database;

        [XmlIgnore]
        public bool HasDataEntry => dataEntry != null;

        [XmlIgnore]
        public bool HasMetaInformation => metaInformation != null;

        [XmlIgnore]
        public bool HasPAM => pam != null;

        [XmlIgnore]
        public bool HasTools => tools != null;

        [XmlIgnore]
        public bool HasVPN => vpn != null;

        [DefaultValue("")]
        public string HostConnectionID { get; set; } = string.Empty;

        public HostSourceMode HostSourceMode { get; set; }

        [XmlIgnore]
        public bool IsCyberArkPVWAConnection { get; set; }

        [XmlIgnore]
        public bool IsExpiredPassport => HasDataEntry && DataEntry.PassportExpiration != DateTime.MinValue && DataEntry.PassportExpiration < DateTime.Now;

        [XmlIgnore]
        public bool IsExpiredSoftwareRenewal => HasDataEntry && DataEntry.SoftwareExpiration < DateTime.Now;

        [XmlIgnore]
        public bool IsExpiringSoftwareRenewal => HasDataEntry && !IsExpiredSoftwareRenewal && DataEntry.SoftwareExpiration < DateTime.Now.AddDays(30);

        [XmlIgnore]
        public bool IsGlobal => RepositoryConsts.IsGlobalRepositoryID(RepositoryID);

        [XmlIgnore]
        public bool IsPrepared { get; set; }

        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        [XmlIgnore]
        public bool IsRepositoryIDSet => repositoryId != null;

        /// <summary>
        /// A sub-entry: an entry of its own that belongs to another (ParentID), unlike the
        /// embedded children of the older model.
        /// </summary>
        [XmlIgnore]
        public bool IsSubConnection => !string.IsNullOrEmpty(ParentID);

        [XmlIgnore]
        public bool IsTemplateGroup => IsTemplate && !ArrayUtils.IsNullOrEmpty(TemplateGroupData);

        /// <summary>
        /// The ID the entry had before it was copied into another vault or data source.
        /// </summary>
        public Guid? OriginalId { get; set; }

        [DefaultValue("")]
        public string PamCredentialID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PamCredentialName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PamCredentialVaultID { get; set; } = string.Empty;

        /// <summary>
        /// The ID of the entry this sub-entry belongs to.
        /// </summary>
        [DefaultValue("")]
        public string ParentID { get; set; } = string.Empty;

        [XmlIgnore]
        public string PermissionCacheID { get; set; }

        [DefaultValue("")]
        public string PrivateKeySearchString { get; set; } = string.Empty;

        /// <summary>The private key given by a dynamic (variable) value, and its description.</summary>
        public string PrivateKeyDynamicValue { get; set; } = string.Empty;

        public string PrivateKeyDynamicDescription { get; set; } = string.Empty;

        public SealState SealState { get; set; }

        public SecurityRoleOverride ShowDocumentationTab { get; set; }

        /// <summary>
        /// Where a synchronizer put the entry, and the ID of the item it came from.
        /// </summary>
        [DefaultValue("")]
        public string SyncedDestination { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SynchronizedItemID { get; set; } = string.Empty;

        /// <summary>
        /// Where the entry's templates are looked for (see TemplateSearchPathMode).
        /// </summary>
        [DefaultValue("")]
        public string TemplateSearchPath { get; set; } = string.Empty;

        [XmlIgnore]
        public string UserSpecifiedServerName { get; set; }

        public static Connection CreateRoot(Guid? id = null)
        {
            return new Connection { ConnectionType = ConnectionType.Root, ID = id ?? Guid.NewGuid() };
        }

        public static bool IsStaticCredentialID(string credentialConnectionID)
        {
            return staticCredentialIDs.Any(id => string.Equals(id, credentialConnectionID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each folder along a path, from the top: "A\B\C" gives "A", "A\B" and "A\B\C".
        /// </summary>
        public static string[] SplitGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return Array.Empty<string>();
            }

            var parts = group.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Select((p, i) => string.Join("\\", parts.Take(i + 1))).ToArray();
        }

        public static string[] SplitGroups(string group) => SplitGroup(group);

        /// <summary>
        /// A copy of the entry as another kind: the same settings, the kind changed.
        /// </summary>
        public Connection CloneToOtherType(bool cloneId, bool deep, ConnectionType connectionType)
        {
            var copy = Clone(cloneId, deep);
            copy.ConnectionType = connectionType;
            return copy;
        }

        public int CompareTo(Connection other)
        {
            return other == null ? 1 : string.Compare(GroupMain + "\\" + Name, other.GroupMain + "\\" + other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public string GetHostPassword(CredentialResolveMode mode = CredentialResolveMode.Full)
        {
            return ConnectionTypeManager.GetHostPassword(this);
        }

        public object GetPropertyValue(string propertyName) => BusinessHelper.GetProperty(this, null, propertyName);

        public void SetPropertyValue(string propertyName, object value) => BusinessHelper.SetProperty(this, propertyName, value);

        public bool IsPamType() => ConnectionType == ConnectionType.PAM;

        /// <summary>
        /// Replaces the folder oldGroup (and its sub-folders) by newGroup in the entry's folder; true
        /// when the entry's folder changed.
        /// </summary>
        public bool ReplaceGroup(string oldGroup, string newGroup)
        {
            if (string.Equals(Group, oldGroup, StringComparison.OrdinalIgnoreCase))
            {
                Group = newGroup;
                return true;
            }

            if (Group != null && Group.StartsWith(oldGroup + "\\", StringComparison.OrdinalIgnoreCase))
            {
                Group = newGroup + Group.Substring(oldGroup.Length);
                return true;
            }

            return false;
        }

        public bool SetUserName(string userName) => CanSetUserName(userName);

        /// <summary>
        /// Drops the cached expanded and formatted names, so the next read builds them again.
        /// </summary>
        public void ResetNameFormatted()
        {
            formattedName = null;
            expandedName = null;
        }

        public bool IsGlobalCustomImage() => ConnectionDefinitionManager.IsGlobalCustomImage(this);

        /// <summary>
        /// Whether the entry has no status of its own.
        /// </summary>
        public bool IsDefault() => ConnectionStatusManager.IsDefault(this);

        /// <summary>
        /// Makes a loaded entry ready for use: its list of children exists.
        /// </summary>
        public void Initialize() => InitializeChildren();

        /// <summary>
        /// Forgets the previous passwords kept with the entry.
        /// </summary>
        public void ClearPasswordHistory()
        {
            MetaInformation.PasswordHistory = Array.Empty<PasswordHistory>();
            MetaInformation.SafePasswordHistory = string.Empty;
        }

        /// <summary>The account lifecycle policy the entry's PAM provider settings name.</summary>
        public PamAccountLifecyclePolicyInfo GetPamAccountLifecyclePolicy() => PAMProvider.AccountLifecyclePolicy ??= new PamAccountLifecyclePolicyInfo();

        public bool SetDomain(string domain) => CanSetDomain(domain);

        /// <summary>
        /// Trims the folder's trailing backslash.
        /// </summary>
        public void NormalizeGroup()
        {
            Group = StringUtils.RemoveTraillingSlash(Group);
        }

        public void ResetVPN() => vpn = null;

        public void SetHost(string host) => Host = host;

        public Connection[] ToSingleArray() => new[] { this };

        public bool ShouldSerializeMetaInformation() => HasMetaInformation;

    }
}
