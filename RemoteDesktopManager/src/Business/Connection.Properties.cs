/*
 * Exposes the serializable properties of a connection entry, plus two static GZip helpers. Many
 * host-related members only forward to underscore-prefixed helper overloads, so the real logic
 * lives in those helpers. Several getters fill a private field on first read and reuse it: the ID,
 * the image hash, the expanded and formatted names, the repository ID, the stamp and the main
 * browser URL. Some setters clear those fields so they are rebuilt. IsPrivate, SerializationMode
 * and NameLabel consult the Parent entry. TemplateGroup converts between a Connection array and
 * GZip-compressed XML held in TemplateGroupData.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using System.Xml;
using System.Xml.XPath;

using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Web;
using RemoteDesktopManager.AddOn;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;


using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class Connection : BaseConnection, ISessionDataEntry, IDisposable, ISession2, ISession
    {
        /// <summary>
        /// Every read goes through the _HostExtended helper and nothing is stored here. XmlIgnore
        /// keeps the value out of XML output.
        /// </summary>
        [XmlIgnore]
        public string HostExtended
        {
            get
            {
                return this._HostExtended();
            }
        }

        /// <summary>
        /// Both directions route through the _HostFull overloads, so this property holds no state
        /// of its own. The same OfflineOriginalData tag is on HostPort, HostUrl, HostUserName,
        /// HostWithPort and UpdateDateTime.
        /// </summary>
        [DefaultValue("")]
        [XmlIgnore]
        [OfflineOriginalData]
        public string HostFull
        {
            get
            {
                return this._HostFull();
            }
            set
            {
                this._HostFull(value);
            }
        }

        [XmlIgnore]
        public bool HostHasPromptForCredentials
        {
            get
            {
                return this._HostHasPromptForCredentials();
            }
        }

        /// <summary>
        /// XmlSerializer omits the value when it equals the declared default "en0", so an entry
        /// that still holds "en0" writes no element for it.
        /// </summary>
        [DefaultValue("en0")]
        public string HostNetworkInterfaceMac
        {
            get;
            set;
        }

        /// <summary>
        /// The getter passes true to _HostPassword, as HostUserName does. The setter uses the
        /// one-argument overload.
        /// </summary>
        [XmlIgnore]
        public string HostPassword
        {
            get
            {
                return this._HostPassword(true);
            }
            set
            {
                this._HostPassword(value);
            }
        }

        [XmlIgnore]
        [OfflineOriginalData]
        public int HostPort
        {
            get
            {
                return this._HostPort();
            }
            set
            {
                this._HostPort(value);
            }
        }

        [XmlIgnore]
        [OfflineOriginalData]
        public string HostUrl
        {
            get
            {
                return this._HostUrl();
            }
            set
            {
                this._HostUrl(value);
            }
        }

        [XmlIgnore]
        public string HostUrlMain
        {
            get
            {
                return this._HostUrlMain();
            }
        }

        /// <summary>
        /// The getter calls _HostUserName with true. HostUserNameValue below calls the same helper
        /// with false, so the flag picks between two read modes of one helper.
        /// </summary>
        [XmlIgnore]
        [OfflineOriginalData]
        public string HostUserName
        {
            get
            {
                return this._HostUserName(true);
            }
            set
            {
                this._HostUserName(value);
            }
        }

        [XmlIgnore]
        public string HostUserNameValue
        {
            get
            {
                return this._HostUserName(false);
            }
        }

        [DefaultValue("")]
        [XmlIgnore]
        [OfflineOriginalData]
        public string HostWithPort
        {
            get
            {
                return this._HostWithPort();
            }
            set
            {
                this._HostWithPort(value);
            }
        }

        /// <summary>
        /// While isPromptOnConnectionID is set, reads return Guid.Empty whatever is stored in id.
        /// Otherwise the first read on an empty id creates a new Guid and stores it, so later reads
        /// return that same value.
        /// </summary>
        public Guid ID
        {
            get
            {
                if (this.isPromptOnConnectionID)
                {
                    return Guid.Empty;
                }

                if (this.id == Guid.Empty)
                {
                    this.id = Guid.NewGuid();
                }

                return this.id;
            }
            set
            {
                this.id = value;
                // Assigning Guid.Empty turns the flag on, so later reads keep returning Empty
                // instead of generating a Guid. Example: set Empty, then get returns Empty; set X,
                // the flag clears, then get returns X.
                this.isPromptOnConnectionID = (value == Guid.Empty);
                // The new value is copied into Cid of every sub-connection so they stay matched to
                // this entry. Null slots in LazySubConnections are skipped.
                foreach (BaseConnection con in LazySubConnections)
                {
                    if(con != null)
                    {
                        con.Cid = value;
                    }
                }
            }
        }

        public byte[] Image
        {
            get;
            set;
        }

        /// <summary>
        /// Lookup order: a stored or cached hash, then an MD5 of ImageName's UTF-8 bytes, then an
        /// MD5 of the Image bytes, else an empty string that is not cached. Once computed, the hash
        /// is kept. Only the setter replaces it, so changing ImageName or Image afterwards leaves
        /// the cached value as it was.
        /// </summary>
        [DefaultValue("")]
        public string ImageMD5
        {
            get
            {
                if (!string.IsNullOrEmpty(this.imageMd5))
                {
                    return this.imageMd5;
                }
                else if (!string.IsNullOrEmpty(this.ImageName))
                {
                    // When both are set, ImageName wins, so Image bytes are hashed only for
                    // entries without an image name.
                    this.imageMd5 = Managers.EncryptionManager.CalculateMD5(Encoding.UTF8.GetBytes(this.ImageName));
                    return this.imageMd5;
                }
                else if (!ArrayUtils.IsNullOrEmpty(this.Image))
                {
                    this.imageMd5 = Managers.EncryptionManager.CalculateMD5(this.Image);
                    return this.imageMd5;
                }

                return string.Empty;
            }
            set
            {
                this.imageMd5 = value;
            }
        }

        [DefaultValue("")]
        public string ImageName
        {
            get;
            set;
        }

        [XmlIgnore]
        public string ImportSource
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool IncludeInFavorite
        {
            get;
            set;
        }

        public IntelligentCacheAction IntelligentCacheAction
        {
            get;
            set;
        }

        /// <summary>
        /// Root is always available. SessionTool is available only for the Macro, AutoIT,
        /// AutoHotKey and JitBit tool types. Credential is available only for the six credential
        /// types listed. Among the remaining types, only DataEntry, Group, Document and Contact are
        /// available, and every other type returns false. Tools and Credentials are read only
        /// inside their own branch.
        /// </summary>
        public bool IsAvailableInPasswordVault
        {
            get
            {
                if (this.ConnectionType == ConnectionType.Root)
                {
                    return true;
                }
                else if (this.ConnectionType == ConnectionType.SessionTool)
                {
                    return Tools.ConnectionType == SessionToolConnectionType.Macro
                        || Tools.ConnectionType == SessionToolConnectionType.AutoIT
                        || Tools.ConnectionType == SessionToolConnectionType.AutoHotKey
                        || Tools.ConnectionType == SessionToolConnectionType.JitBit;
                }
                else if (this.ConnectionType == ConnectionType.Credential)
                {
                    return Credentials.CredentialType == CredentialResolverConnectionType.Normal
                       || Credentials.CredentialType == CredentialResolverConnectionType.WindowsVault
                       || Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString
                       || Credentials.CredentialType == CredentialResolverConnectionType.PrivateKey
                       || Credentials.CredentialType == CredentialResolverConnectionType.PasswordList
                       || Credentials.CredentialType == CredentialResolverConnectionType.OTP;
                }

                return this.ConnectionType == ConnectionType.DataEntry
                    || this.ConnectionType == ConnectionType.Group
                    || this.ConnectionType == ConnectionType.Document
                    || this.ConnectionType == ConnectionType.Contact;
            }
        }

        public bool IsChild
        {
            get
            {
                return this.Parent != null;
            }
        }


        [XmlIgnore]
        public bool IsDynamic
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsExternalRepository
        {
            get;
            set;
        }

        public bool IsLinux
        {
            get
            {
                return this._IsLinux();
            }
        }

        public bool IsMac
        {
            get
            {
                return this._IsMac();
            }
        }

        /// <summary>
        /// The getter reads the parent's isPrivate field, not its IsPrivate property, so privacy is
        /// inherited from the direct parent only, one level up. The setter changes only this
        /// entry's flag. An entry set to false still reads true while its parent's flag is set.
        /// </summary>
        [XmlIgnore]
        public bool IsPrivate
        {
            get
            {
                return this.isPrivate || (Parent != null && Parent.isPrivate);
            }
            set
            {
                this.isPrivate = value;
            }
        }

        /// <summary>
        /// An entry counts as quick connect as soon as QuickConnectValue is non-empty; nothing else
        /// is checked.
        /// </summary>
        public bool IsQuickConnect
        {
            get
            {
                return !String.IsNullOrEmpty(this.QuickConnectValue);
            }
        }

        /// <summary>
        /// An entry is a shortcut when the folder it is shown in (Group) differs from its home
        /// folder (GroupMain). C# string != compares by value and is case-sensitive.
        /// </summary>
        public bool IsShortcut
        {
            get
            {
                return (this.GroupMain != this.Group);
            }
        }

        /// <summary>
        /// A macro or session tool shown as a shortcut in another folder: its rights come from the folder it is shown in.
        /// </summary>
        public bool IsShortcutMacro => IsShortcut && (ConnectionType == ConnectionType.SessionTool || ConnectionType == ConnectionType.TypingMacro);

        /// <summary>
        /// Only shortcuts qualify, and only when the shown folder lies under the home folder.
        /// Appending the backslash first stops sibling names from matching. Example: with GroupMain
        /// "Servers", Group "Servers\Prod" gives true, while Group "ServersOld" gives false because
        /// the prefix "Servers\" is required.
        /// </summary>
        public bool IsShortcutRoot
        {
            get
            {
                if (!this.IsShortcut)
                {
                    return false;
                }

                string fullGroup = this.GroupMain + "\\";

                return this.Group.StartsWith(fullGroup);
            }
        }

        public bool IsWindows
        {
            get
            {
                return this._IsWindows();
            }
        }

        /// <summary>
        /// An unknown OS is grouped with Windows here, unlike IsWindows, which goes through its own
        /// helper.
        /// </summary>
        public bool IsWindowsOrUnknown
        {
            get
            {
                OSType osType = this._GetOSType();
                return osType == OSType.Windows || osType == OSType.Unknown;
            }
        }

        [DefaultValue(KeyboardHook.OnTheLocalComputer)]
        public KeyboardHook KeyboardHook
        {
            get;
            set;
        }

        /// <summary>
        /// Converts through int in both directions, so the two enums are matched by numeric value,
        /// not by name. A value with no counterpart passes through as an undefined enum value
        /// without error.
        /// </summary>
        [XmlIgnore]
        public ConnectionKind Kind
        {
            get
            {
                int val = (int)this.ConnectionType;
                return (ConnectionKind)val;
            }
            set
            {
                int val = (int)value;
                this.ConnectionType = (ConnectionType)val;
            }
        }

        [XmlIgnore]
        public bool LocalTemplate
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Name
        {
            get
            {
                return this.name;
            }
            // The caches are cleared only on a real change, so assigning the same name keeps the
            // already formatted and expanded results.
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.formattedName = null;
                    this.expandedName = null;
                }
            }
        }

        public string NameExpanded
        {
            get
            {
                // A nested read during FormatAddhoc, which receives this entry, gets the raw name
                // instead of starting a second format.
                if (this.formatingName)
                {
                    return name;
                }

                // The ".." entry is returned as-is and is never formatted or cached.
                if (this.Name == "..")
                {
                    return this.Name;
                }

                // An empty result fails this test again on the next read, so empty expansions are
                // reformatted each time. The finally block resets the guard even if FormatAddhoc
                // throws, so later reads are not stuck returning the raw name.
                if (string.IsNullOrEmpty(this.expandedName))
                {
                    this.formatingName = true;

                    try
                    {
                        this.expandedName = VariableManager.FormatAddhoc(this.Name, false, this);
                    }
                    finally
                    {
                        this.formatingName = false;
                    }
                }

                return this.expandedName;
            }
        }

        public string NameFormatted
        {
            get
            {
                // During loading, the raw name is returned and nothing is cached, so formatting
                // waits until the entry is fully read.
                if (IsLoading)
                {
                    return this.name;
                }

                if (this.formatingName)
                {
                    return this.name;
                }

                if (this.Name == "..")
                {
                    return this.Name;
                }

                if (string.IsNullOrEmpty(this.formattedName))
                {
                    this.formatingName = true;
                    
                    try
                    {
                        this.formattedName = VariableManager.FormatAddhoc(this.Name, false, this);

                        // The plain formatted text is shared with NameExpanded before any status
                        // markup is added, so that property can reuse it without formatting again.
                        this.expandedName = this.formattedName;

                        // Status is read only when this cache is rebuilt. Example: name "Web01"
                        // with status text "Locked" becomes "Web01   <span ...>Locked</span>",
                        // while NameExpanded stays "Web01".
                        if (!ConnectionStatusManager.IsDefault(this.Status))
                        {
                            string status = ConnectionStatusManager.GetConnectionStatusText(this.Status);

                            if (!string.IsNullOrEmpty(status))
                            {
                                this.formattedName = string.Format("{0}   <span style=\"font-size:small; color:#777\">{1}</span>", this.formattedName, status);
                            }
                        }
                    }
                    finally
                    {
                        this.formatingName = false;
                    }
                }

                return this.formattedName;
            }
        }

        public string NameFull
        {
            get
            {
                return this.ToString();
            }
        }

        /// <summary>
        /// Group entries return their Group path. Children build their label recursively as the
        /// parent's label, a backslash, then their own expanded name. Top-level entries fall to the
        /// else branch.
        /// </summary>
        public string NameLabel
        {
            get
            {
                if (this.ConnectionType == ConnectionType.Group)
                {
                    return this.Group;
                }

                if (this.Parent != null)
                {
                    return this.Parent.NameLabel + @"\" + this.NameExpanded;
                }
                else
                {
                    // The folder is made null-safe before trimming its trailing slash. The
                    // emptiness tests below read GroupMain directly, so a null or empty folder
                    // returns only the name, and an empty name returns only the folder.
                    string shortcutGroup = StringUtils.NullToEmpty(this.GroupMain);
                    string nameEx = StringUtils.NullToEmpty(this.NameExpanded);

                    if(string.IsNullOrEmpty(this.GroupMain))
                    {
                        return nameEx;
                    }
                    else if (string.IsNullOrEmpty(nameEx))
                    {
                        return this.GroupMain;
                    }
                    
                    // Both parts present gives "name (folder)", with the folder passed through
                    // RemoveTraillingSlash first.
                    return nameEx + " (" +  StringUtils.RemoveTraillingSlash(shortcutGroup) + ")";
                }
            }
        }

        [OfflineOperation]
        public OfflineAction OfflineAction
        {
            get;
            set;
        }

        [OfflineOperation]
        public string OfflineOriginalData
        {
            get;
            set;
        }

        [XmlIgnore]
        public string OldPassword
        {
            get;
            private set;
        }

        [DefaultValue(false)]
        public bool OpenEmbedded
        {
            get;
            set;
        }

        [XmlIgnore]
        public Connection Parent
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool PermissionChanged
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string PersonalConnectionID
        {
            get;
            set;
        }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean PinEmbeddedMode
        {
            get;
            set;
        }

        [DefaultValue(PingConnectionMethod.Default)]
        public PingConnectionMethod PingConnectionMethod
        {
            get;
            set;
        }

        [DefaultValue(PingConnectionMode.Default)]
        public PingConnectionMode PingConnectionMode
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int PingConnectionScanPort
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string PrivateKeyConnectionID
        {
            get;
            set;
        }

        [DefaultValue(PrivateVaultGlobalAvailability.Default)]
        public PrivateVaultGlobalAvailability PrivateVaultGlobalAvailability
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool PromptCredentials
        {
            get;
            set;
        }

        [XmlIgnore]
        public string QuickConnectValue
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string RDPFileName
        {
            get;
            set;
        }

        /// <summary>
        /// For any size other than Custom, VertRes is indexed by the ScreenSize value, so the array
        /// order must follow the enum order. Custom reads the height stored on the RDP settings.
        /// </summary>
        public int RdpScreenHeight
        {
            get
            {
                if (this.ScreenSize != ScreenSize.Custom)
                {
                    return RDPConnection.VertRes[(int)this.ScreenSize];
                }
                else
                {
                    return this.RDP.CustomHeight;
                }
            }
        }

        /// <summary>
        /// Same rule as RdpScreenHeight, using HorzRes for preset sizes and RDP.CustomWidth for
        /// Custom.
        /// </summary>
        public int RdpScreenWidth
        {
            get
            {
                if (this.ScreenSize != ScreenSize.Custom)
                {
                    return RDPConnection.HorzRes[(int)this.ScreenSize];
                }
                else
                {
                    return this.RDP.CustomWidth;
                }
            }
        }

        [DefaultValue(ReconnectMode.Default)]
        public ReconnectMode ReconnectMode
        {
            get;
            set;
        }

        /// <summary>
        /// Only RDPConfigured and Desktone entries report a program name. Every other type, and a
        /// missing RDP object, yield String.Empty.
        /// </summary>
        public string RemoteAppName
        {
            get
            {
                if (this.ConnectionType == ConnectionType.RDPConfigured ||
                    this.ConnectionType == ConnectionType.Desktone)
                {
                    var rdp = this.RDP;
                    return rdp == null ? string.Empty : StringUtils.NullToEmpty(rdp.RemoteApplicationProgram);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Whether the entry opens this remote application; an empty name means the entry itself, not
        /// one of its remote applications.
        /// </summary>
        public bool IsRemoteApp(string remoteAppName)
        {
            // The argument is passed through NullToEmpty, as the program name is, so both sides
            // are normalized the same way before a case-insensitive ordinal comparison.
            return string.Equals(RemoteAppName, StringUtils.NullToEmpty(remoteAppName), StringComparison.OrdinalIgnoreCase);
        }

        [XmlIgnore]
        public string RepositoryID
        {
            // Only null triggers the fallback, which is stored on first read. An empty string is
            // kept as-is, and setting null brings the default back on the next read.
            get
            {
                if (this.repositoryId == null)
                {
                    this.repositoryId = ConnectionDefinitionManager.DefaultRepositoryID.ToString();
                }

                return this.repositoryId;
            }
            set
            {
                this.repositoryId = value;
            }
        }

        /// <summary>
        /// SessionTool and Credential entries have their own roots; every other type falls under
        /// Sessions.
        /// </summary>
        public ConnectionRootType RootType
        {
            get
            {
                if (this.ConnectionType == ConnectionType.SessionTool)
                {
                    return ConnectionRootType.SessionTools;
                }

                if (this.ConnectionType == ConnectionType.Credential)
                {
                    return ConnectionRootType.Credentials;
                }

                return ConnectionRootType.Sessions;
            }
        }

        [DefaultValue(ScreenColor.C32Bits)]
        public ScreenColor ScreenColor
        {
            get;
            set;
        }

        [DefaultValue(ScreenSize.Default)]
        public ScreenSize ScreenSize
        {
            get;
            set;
        }

        public Guid SecurityGroup
        {
            get;
            set;
        }

        [DefaultValue(false)]
        [XmlIgnore]
        public bool SecurityGroupInherited
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        [XmlIgnore]
        public SerializationMode SerializationMode
        {
            // A child reads its direct parent's field, so any mode set on the child is ignored
            // while Parent is assigned. Setting a child's mode still writes its own field, which
            // takes effect once Parent is null.
            get
            {
                if (this.Parent != null)
                {
                    return this.Parent.serializationMode;
                }

                return this.serializationMode;
            }
            set
            {
                this.serializationMode = value;
            }
        }

        [DefaultValue(false)]
        public bool SharedTemplate
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ShellWorkingDirectory
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowFooterEmbedded
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool ShowInTrayIcon
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int SortPriority
        {
            get;
            set;
        }

        [DefaultValue(SoundHook.BringToThisComputer)]
        public SoundHook SoundHook
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool Span
        {
            get;
            set;
        }

        public string Stamp
        {
            get
            {
                // An empty stamp is replaced by a new Guid string on first read and kept from then
                // on.
                if (string.IsNullOrEmpty(this.stamp))
                {
                    this.stamp = Guid.NewGuid().ToString();
                }
                return this.stamp;
            }
            set
            {
                // Assignments are discarded unless KeepStamp is true, so the entry keeps or
                // generates its own stamp otherwise.
                if (KeepStamp)
                {
                    this.stamp = value;
                }
            }
        }

        [DefaultValue("")]
        public string Status
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string StatusLockedBy
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string StatusMessage
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int SubMode
        {
            get
            {
                // Negative values are clamped to 0 on read and the clamp is stored back. Example:
                // set -3, then read 0, and the field now holds 0.
                if (this.subMode < 0)
                {
                    this.subMode = 0;
                }
                return this.subMode;
            }
            set
            {
                this.subMode = value;
            }
        }

        [DefaultValue("")]
        public string SwitchDataSourceID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SwitchDataSourceName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SwitchRepositoryFolder
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SwitchRepositoryID
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string SwitchRepositoryName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string TabTitle
        {
            get;
            set;
        }

        [XmlIgnore]
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Only TemplateGroupData is kept. Each read decompresses and deserializes a fresh array,
        /// so editing the returned entries does not change the stored data; the array must be
        /// assigned back. Null or empty data reads as an empty array.
        /// </summary>
        [XmlIgnore]
        public Connection[] TemplateGroup
        {
            get
            {
                if (ArrayUtils.IsNullOrEmpty(this.TemplateGroupData))
                {
                    return new Connection[0];
                }

                string compressedXml = CompressionUtils.DecompressAsString(this.TemplateGroupData, CompressionUtilsMode.DotNetGZipStream);
                return (Connection[])Managers.SerializationManager.LoadObjectFromString(compressedXml, typeof(Connection[]), false, null);
            }
            set
            {
                // Assigning null or an empty array clears the data to null instead of storing an
                // empty serialized array.
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    this.TemplateGroupData = (null);
                    return;
                }

                // The array is serialized to XML, then GZip-compressed in the same mode the getter
                // uses to decompress.
                string xml = Managers.SerializationManager.SaveObjectToString(value);
                this.TemplateGroupData = CompressionUtils.CompressString(xml, CompressionUtilsMode.DotNetGZipStream);
            }
        }

        public byte[] TemplateGroupData
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string TemplateName
        {
            get
            {
                return this.templateName;
            }
            set
            {
                this.templateName = value;

                // MetaInformation.InitializeSegoe runs for each non-empty name assigned. Clearing
                // the name does not undo it.
                if (!string.IsNullOrEmpty(value))
                {
                    this.MetaInformation.InitializeSegoe();
                }
            }
        }

        [DefaultValue("")]
        public string TemplateSecurityGroup
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string TemplateSourceID
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool Undocked
        {
            get;
            set;
        }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean UndockMaximized
        {
            get;
            set;
        }

        /// <summary>
        /// The value is kept only as UpdateDateTimeString, which is serialized under the element
        /// name "UpdateDateTime". This typed view converts through GetDateTimeFromString and
        /// GetDateTimeString on each access.
        /// </summary>
        [DefaultValue(null)]
        [XmlIgnore]
        [OfflineOriginalData]
        public DateTime? UpdateDateTime
        {
            get
            {
                return GetDateTimeFromString(this.UpdateDateTimeString);
            }
            set
            {
                this.UpdateDateTimeString = GetDateTimeString(value);
            }
        }

        [DefaultValue("")]
        [XmlElement("UpdateDateTime")]
        [OfflineOperation]
        public string UpdateDateTimeString
        {
            get
            {
                // Reads never return null: an unset value comes back through NullToEmpty.
                return StringUtils.NullToEmpty(this.updateDateTimeString);
            }
            set
            {
                this.updateDateTimeString = value;
            }
        }

        [DefaultValue("")]
        public string UpdatedBy
        {
            get
            {
                // When no updater is recorded but an update time exists, the creator is reported.
                // With no update time, the stored value is returned as-is.
                if (string.IsNullOrEmpty(this.updatedBy))
                {
                    if (this.UpdateDateTime.HasValue)
                    {
                        return this.CreatedBy;
                    }
                }
                return this.updatedBy;
            }
            set
            {
                this.updatedBy = value;
            }
        }

        [DefaultValue("")]
        public string Url
        {
            get
            {
                try
                {
                    // A trailing "/32" is removed on read only and the stored field is left
                    // unchanged. Example: "host/32" reads as "host".
                    if (!string.IsNullOrEmpty(this.url))
                    {
                        if (this.url.EndsWith("/32"))
                        {
                            return StringUtils.TrimEnd(this.url, "/32");
                        }
                    }
                    return this.url;
                }
                catch
                {
                    // Any exception while trimming yields an empty string instead of propagating.
                    return string.Empty;
                }
            }
            set
            {
                this.url = value;
            }
        }

        [DefaultValue(ConnectionUserNameFormat.Default)]
        public ConnectionUserNameFormat UserNameFormat
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool UsesClipboard
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UsesDevices
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool UsesHardDrives
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UsesPrinters
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool UsesSerialPorts
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool UsesSmartDevices
        {
            get;
            set;
        }

        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean Visibility
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string WakeOnLANBroadcastIPAddress
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int WakeOnLANPort
        {
            get;
            set;
        }

        [DefaultValue(WebBrowserApplication.Default)]
        public WebBrowserApplication WebBrowserApplication
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string WebBrowserUrl
        {
            get
            {
                var webBrowserUrl = StringUtils.NullToEmpty(this.webBrowserUrl);

                // Without ForceHttps the stored URL is returned unchanged.
                if (!this.Web.ForceHttps)
                {
                    return webBrowserUrl;
                }

                if (!webBrowserUrl.ToLowerInvariant().StartsWith("http://") &&
                    !webBrowserUrl.ToLowerInvariant().StartsWith("https://"))
                {
                    webBrowserUrl = "https://" + webBrowserUrl;
                }

                if (webBrowserUrl.ToLowerInvariant().StartsWith("http://"))
                {
                    webBrowserUrl = "https://" + webBrowserUrl.Substring("http://".Length);
                }
                return webBrowserUrl;
            }
            set
            {
                this.webBrowserUrl = value;
                // Clearing the cached main URL makes WebBrowserUrlMain recompute from the new
                // value.
                this.webBrowserUrlMain = null;
            }
        }

        public string WebBrowserUrlMain
        {
            get
            {
                // The result is cached from the processed WebBrowserUrl. Only that setter clears
                // it, so changing Web.ForceHttps later leaves the earlier main URL in place.
                if (this.webBrowserUrlMain == null)
                {
                    this.webBrowserUrlMain = UrlUtils.GetUrlMain(this.WebBrowserUrl);
                }

                return this.webBrowserUrlMain;
            }
        }







        /// <summary>
        /// Explicit implementation: the add-on data is reachable through ISession2 as AddOnData,
        /// backed by this entry's AddOn.
        /// </summary>
        ISessionAddOnData ISession2.AddOnData
        {
            get
            {
                return this.AddOn;
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged, so callers receive the same null or empty
        /// array back.
        /// </summary>
        public static byte[] Zip(byte[] uncompressed)
        {
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(uncompressed))
            {
                return uncompressed;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen true keeps the MemoryStream usable after the GZip stream closes.
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    zip.Write(uncompressed, 0, uncompressed.Length);
                    // Closing writes the final GZip block, so ToArray must come after it to get
                    // complete compressed data.
                    zip.Close();
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Null and empty input stay distinct: null returns null and an empty array returns an
        /// empty string. Any other input is GZip-compressed with Zip and then Base64-encoded.
        /// </summary>
        public static string ZipToBase64(byte[] uncompressed)
        {
            if (uncompressed == null)
            {
                return null;
            }

            if (uncompressed.Length == 0)
            {
                return string.Empty;
            }

            return Convert.ToBase64String(Connection.Zip(uncompressed));
        }


    }
}
