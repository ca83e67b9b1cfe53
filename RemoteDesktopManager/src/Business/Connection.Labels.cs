/*
 * Adds read-only, display-oriented properties to the Connection entry, each deriving text, an
 * image or a flag from the entry's sub-objects (MetaInformation, GroupDetails, Jump, VPN and
 * others) or from shared managers and services. Many label getters treat a null metaInformation
 * field as nothing to show and return an empty string without touching MetaInformation. Several
 * values are computed on first read and cached in backing fields: host IP, host label, description
 * text, large image, favorite status, cross-department flag, override mode and contact name. Later
 * reads return the cached value while that field is set. The remaining properties are
 * XmlSerializer Specified flags that forward to matching Is...Specified methods and ignore
 * assignments.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Utils;
using System.Globalization;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{



    /// <summary>
    /// Represents a connection entry in Remote Desktop Manager.
    /// This is the main data structure that holds information about a connection, including its type, host, credentials, and settings.
    /// </summary>
	public partial class Connection : BaseConnection, ISessionDataEntry, IDisposable, ISession2, ISession
	{
		/// <summary>
		/// Gets the attachment count label.
		/// </summary>
		public string AttachmentCountLabel
		{
			// Missing stats and a zero count both give an empty string, so they look the same. Any
			// other count is formatted with the invariant culture, so 12 becomes "12" whatever the
			// user's locale.
			get
			{
				if (stats == null)
				{
					return string.Empty;
				}
				return stats.AttachmentCount == 0 ? string.Empty : stats.AttachmentCount.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets the connection sub type (data entry, group, contact, tool, credential, document or sync type).
		/// </summary>
		public string ConnectionMasterSubType
		{
			get
			{
				// Each branch maps the sub-object's default kind (None, Standard or Default) to an
				// empty string and any other enum value to its name via ToString. For example, a
				// group whose GroupType is Standard yields an empty string, while any other
				// GroupType yields that member's name. Connection types not listed fall through to
				// the empty string at the end.
				switch (this.ConnectionType)
				{
					case ConnectionType.DataEntry:
						{
							DataEntryConnectionType type = this.DataEntry.GetConnectionType();
							return (type == DataEntryConnectionType.None) ? string.Empty : type.ToString();
						}
					case ConnectionType.Group:
						return (this.GroupDetails.GroupType == GroupConnectionType.Standard) ? string.Empty : this.GroupDetails.GroupType.ToString();
					case ConnectionType.Contact:
						// Only the Contact branch checks the metaInformation field for null before
						// reading MetaInformation; the other branches read their sub-object
						// properties directly.
						if (this.metaInformation == null)
						{
							return string.Empty;
						}
						return (this.MetaInformation.ContactType == ContactConnectionType.Standard) ? string.Empty : this.MetaInformation.ContactType.ToString();
					case ConnectionType.SessionTool:
						return (this.Tools.ConnectionType == SessionToolConnectionType.None) ? string.Empty : this.Tools.ConnectionType.ToString();
					case ConnectionType.Credential:
						return (this.Credentials.CredentialType == CredentialResolverConnectionType.Default) ? string.Empty : this.Credentials.CredentialType.ToString();
					case ConnectionType.Document:
						return (this.Document.DocumentType == DocumentConnectionType.Standard) ? string.Empty : this.Document.DocumentType.ToString();
					case ConnectionType.Sync:
						{
							SyncConnectionType syncType = this.Sync.SyncType;
							return (syncType == SyncConnectionType.None) ? string.Empty : syncType.ToString();
						}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the connection type name.
		/// </summary>
		public string ConnectionTypeName
		{
			// Delegates to the connection type service on every read; nothing is cached here.
			get
			{
				return Kernel.ConnectionTypeService.GetTypeName(this);
			}
		}

		/// <summary>
		/// Gets the name of the contact linked through MetaInformation.ContactLinkID.
		/// </summary>
		public string ContactReference
		{
			get
			{
				// The link ID is read from MetaInformation only when the metaInformation field is
				// set. Otherwise join stays empty and no lookup runs.
				string join = string.Empty;
				if(this.metaInformation != null)
                {
					join = this.MetaInformation.ContactLinkID;
                }

				// The scan over the loaded connections runs only while no name is cached and a
				// link ID exists. A match needs connectionType Contact and an ID whose ToString
				// text equals the link ID exactly. The first match's Name is stored in
				// contactReference, so later reads skip the scan; if nothing matches, the field is
				// left unchanged and the scan repeats on the next read.
				if (string.IsNullOrEmpty(this.contactReference) && !string.IsNullOrEmpty(join))
				{
					foreach (Connection c in ConnectionManager.Connections.OrEmpty())
					{
						if (c.connectionType == ConnectionType.Contact && c.ID.ToString() == join)
						{
							contactReference = c.Name;
							break;
						}
					}
				}
				// May be null or empty when no link ID is set or no matching contact was found.
				return this.contactReference;
			}
		}

		/// <summary>
		/// Gets the custom field 1 value label.
		/// </summary>
		public string CustomField1ValueLabel
		{
			get
			{
				// An empty or hidden value becomes an empty string before formatting, and the
				// result is then expanded by VariableManager.FormatAddhoc with this entry as
				// context. With no metaInformation, formatting is skipped and an empty string is
				// returned.
				string customField1Value = string.Empty;
				if (this.metaInformation != null)
				{
					customField1Value = (!string.IsNullOrEmpty(MetaInformation.CustomField1Value) && !this.MetaInformation.CustomField1Hidden) ? this.MetaInformation.CustomField1Value : string.Empty;
					customField1Value = VariableManager.FormatAddhoc(customField1Value, false, this);
				}
				return customField1Value;
			}
		}

		/// <summary>
		/// Gets the custom field 2 value label.
		/// </summary>
		public string CustomField2ValueLabel
		{
			get
			{
				// Same rules as CustomField1ValueLabel, applied to the second custom field's value
				// and its hidden flag.
				string customField2Value = string.Empty;
				if (this.metaInformation != null)
				{
					customField2Value = (!string.IsNullOrEmpty(MetaInformation.CustomField2Value) && !this.MetaInformation.CustomField2Hidden) ? this.MetaInformation.CustomField2Value : string.Empty;
					customField2Value = VariableManager.FormatAddhoc(customField2Value, false, this);
				}
				return customField2Value;
			}
		}

		/// <summary>
		/// Gets the custom field 3 value label.
		/// </summary>
		public string CustomField3ValueLabel
		{
			get
			{
				// Same rules as CustomField1ValueLabel, applied to the third custom field's value
				// and its hidden flag.
				string customField3Value = string.Empty;
				if (this.metaInformation != null)
				{
					customField3Value = (!string.IsNullOrEmpty(MetaInformation.CustomField3Value) && !this.MetaInformation.CustomField3Hidden) ? this.MetaInformation.CustomField3Value : string.Empty;
					customField3Value = VariableManager.FormatAddhoc(customField3Value, false, this);
				}
				return customField3Value;
			}
		}

		/// <summary>
		/// Gets the description column value.
		/// </summary>
		public string DescriptionColumnValue
		{
			get
			{
				// Computed on first read and cached in descriptionColumnValue; a null description
				// becomes empty. Each Environment.NewLine is replaced by the two characters
				// backslash and n, so "a" + NewLine + "b" becomes the single line a\nb. A computed
				// empty string is non-null, so it is cached as well.
				if (this.descriptionColumnValue == null)
				{
					descriptionColumnValue = StringUtils.NullToEmpty(this.description).Replace(Environment.NewLine, @"\n");
				}
				return this.descriptionColumnValue;
			}
		}

		/// <summary>
		/// Gets the description RTF plain.
		/// </summary>
		public string DescriptionRtfPlain
		{
			get
			{
				// DescriptionRtf is converted to plain text by RtfHelper once and cached; later
				// reads return the cached text while the field is non-null.
				if (this.descriptionRtfPlain == null)
				{
					this.descriptionRtfPlain = RtfHelper.ToText(this.DescriptionRtf);
				}
				return this.descriptionRtfPlain;
			}
		}

		/// <summary>
		/// Gets the expiration text.
		/// </summary>
		public string ExpirationText
		{
			get
			{
				// Without metaInformation there is no expiration to show. Otherwise the Expiration
				// value is formatted by HtmlExportManager.GetRowValueDateAgo.
				if (this.metaInformation == null)
				{
					return string.Empty;
				}
				return HtmlExportManager.GetRowValueDateAgo(this.MetaInformation.Expiration);
			}
		}

		/// <summary>
		/// Gets the favorite image.
		/// </summary>
		public Image FavoriteImage
		{
			get
			{
				// Reads the cached FavoriteStatus, so the manager lookups do not repeat on each
				// read. Local is tested before the switch; Shared and Both get their own overlays,
				// and None falls through to the transparent image.
				FavoriteStatus status = this.FavoriteStatus;
				if (status == FavoriteStatus.Local)
				{
					return (ImageResources.FavoriteLocalOverlaySmall);
				}
				switch (status)
				{
					case FavoriteStatus.Shared:
						return (ImageResources.FavoriteOverlaySmall);
					case FavoriteStatus.Both:
						return (ImageResources.FavoriteBothOverlaySmall);
				}
				return (ImageResources.TransparentSmall);
			}
		}

		/// <summary>
		/// Gets the favorite status of this entry.
		/// </summary>
		/// <value>The favorite status.</value>
		public FavoriteStatus FavoriteStatus
		{
			get
			{
				// Computed once from FavoriteManager and cached in the nullable favoriteStatus.
				// Both checks always run, and the results combine as follows: shared and local
				// gives Both, shared only gives Shared, local only gives Local, and neither gives
				// None.
				if (!favoriteStatus.HasValue)
				{
					bool shared = FavoriteManager.IsSharedFavorite(this);
					bool local = FavoriteManager.IsLocalFavorite(this);

					if (shared && local)
						favoriteStatus = FavoriteStatus.Both;
					else if (shared)
						favoriteStatus = FavoriteStatus.Shared;
					else if (local)
						favoriteStatus = FavoriteStatus.Local;
					else
						favoriteStatus = FavoriteStatus.None;
				}
				return favoriteStatus.Value;
			}
		}

		/// <summary>
		/// Gets the main group name with parent group name included.
		/// </summary>
		public string GroupMainWithParent
		{
			get
			{
				// When a parent exists, the parent's formatted group name is returned instead of
				// this entry's own.
				if (Parent != null)
				{
					return Parent.GroupNameFormatted;
				}
				return GroupNameFormatted;
			}
		}

		/// <summary>
		/// Determines if there is a contact link ID, or is of type "Contact"
		/// </summary>
		/// <value><c>true</c> if there is a contact link ID, or is of type "Contact"; otherwise, <c>false</c>.</value>
		public bool HasContact
		{
			get
			{
				// Without metaInformation the entry reports no contact; otherwise the answer comes
				// from MetaInformation.HasContact.
				if (this.metaInformation == null)
				{
					return false;
				}
				return this.MetaInformation.HasContact;
			}
		}

		/// <summary>
		/// Gets the resolved host IP address.
		/// </summary>
		public string HostIP
		{
			get
			{
				// Resolution runs only while hostIP is null: through PingService when one is
				// registered, otherwise Host is used unchanged. An empty resolution result is
				// non-null, so it is cached and not retried, and the check below falls back to
				// Host. If Host is null and there is no service, hostIP stays null and this branch
				// runs again on the next read.
				if (this.hostIP == null)
				{
					if (Kernel.PingService != null)
					{
						this.hostIP = Kernel.PingService.ResolveHostIP(Host);
					}
					else
					{
						this.hostIP = this.Host;
					}
				}

				// A null or empty resolved value falls back to the raw Host text.
				if (string.IsNullOrEmpty(this.hostIP))
				{
					return this.Host;
				}
				return this.hostIP;
			}
		}

		/// <summary>
		/// Gets the host label.
		/// </summary>
		public string HostLabel
		{
			get
			{
				// Host is expanded through VariableManager.FormatAddhoc on first read, and later
				// reads return the cached text while hostLabel is non-null.
				if (this.hostLabel == null)
				{
					hostLabel = VariableManager.FormatAddhoc(this.Host, false, this);
				}
				return this.hostLabel;
			}
		}

		/// <summary>
		/// Gets the IP address label if it is defined.
		/// </summary>
		public string IPAddressLabel
		{
			get
			{
				// Returns an empty string when either metaInformation or its IP is null.
				if (this.metaInformation == null || this.metaInformation.IP == null)
				{
					return "";
				}
				return this.MetaInformation.IP;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is currently connected.
		/// </summary>
		/// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
		[XmlIgnore]
		public bool IsConnected { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this entry is cross department.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this entry is cross department; otherwise, <c>false</c>.
		/// </value>
		public bool IsCrossDepartment
		{
			get
			{
				// The result is cached in the nullable isCrossDepartment after
				// GroupConnectionTypeManager checks this entry's Group. If that check produced
				// null, the getter returns false, and because the field still has no value, the
				// lookup runs again on the next read.
				if (isCrossDepartment.HasValue)
				{
					return isCrossDepartment.Value;
				}
				else
				{
					isCrossDepartment = GroupConnectionTypeManager.IsCrossDepartment(this.Group);
					return isCrossDepartment != null && isCrossDepartment.Value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this entry defines a jump host to use before
		/// opening the connection.
		/// </summary>
		/// <value><c>true</c> if this instance is jump; otherwise, <c>false</c>.</value>
		public bool IsJump
		{
			get
			{
				// A jump settings object wins whenever its JumpType is anything but Off.
				// Otherwise, including when jump exists but is Off, a VPN object decides, and it
				// gives true only if its Application is JumpHost. With neither object the entry is
				// not a jump.
				if (this.jump != null && this.Jump.JumpType != JumpType.Off)
				{
					return true;
				}
				else if (this.vpn != null)
				{
					return this.VPN.Application == VPNApplication.JumpHost;
				}

				return false;
			}
		}

		/// <summary>
		/// Indicates whether this entry represents secure group.
		/// </summary>
		public bool IsSecureGroup
		{
			get
			{
				// Only a group whose SecurityGroup is a non-empty Guid counts; other connection
				// types always give false here.
				return this.ConnectionType == ConnectionType.Group && this.SecurityGroup != Guid.Empty;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a template.
		/// </summary>
		/// <value><c>true</c> if this instance is a template; otherwise, <c>false</c>.</value>
		public bool IsTemplate
		{
			get
			{
				// Either the shared or the local template flag is enough.
				return this.SharedTemplate || this.LocalTemplate;
			}
		}

		/// <summary>
		/// Gets the virtual machine label.
		/// </summary>
		public string IsVirtualMachineLabel
		{
			get
			{
				// Missing metaInformation or a false IsVirtualMachine gives an empty string. A
				// virtual machine shows its VirtualMachineName when set, else the localized lblVM
				// resource text.
				if (this.metaInformation == null || !this.MetaInformation.IsVirtualMachine)
				{
					return string.Empty;
				}
				if (!string.IsNullOrEmpty(this.MetaInformation.VirtualMachineName))
				{
					return this.MetaInformation.VirtualMachineName;
				}
				return UIResources.lblVM;
			}
		}

		/// <summary>
		/// Gets the large icons image.
		/// </summary>
		public Image LargeImage
		{
			get
			{
				// ImageManager builds the image on first read, and it is reused afterwards while
				// largeImage is non-null.
				if (this.largeImage == null)
				{
					largeImage = ImageManager.GetLargeImage(this);
				}

				return this.largeImage;
			}
		}

		/// <summary>
		/// Gets the name with parent.
		/// </summary>
		public string NameWithParent
		{
			get
			{
				// Example: a parent whose NameFormatted is "Servers" and an own NameFormatted of
				// "Web" give "Servers ► Web".
				if (this.Parent != null)
				{
					return this.Parent.NameFormatted + @" ► " + this.NameFormatted;
				}
				return this.NameFormatted;
			}
		}

		/// <summary>
		/// Gets the OS label.
		/// </summary>
		public string OSLabel
		{
			get
			{
				// A null metaInformation and a null OS both give an empty string.
				if (this.metaInformation == null)
				{
					return string.Empty;
				}
				return (this.MetaInformation.OS == null) ? string.Empty : this.MetaInformation.OS;
			}
		}

		/// <summary>
		/// Gets the override mode.
		/// </summary>
		public ConnectionSettingOverrideMode OverrideMode
		{
			get
			{
				// Obtained from ConnectionOverrideService on first read and cached in the nullable
				// overrideMode for later reads.
				if (!this.overrideMode.HasValue)
					this.overrideMode = Kernel.ConnectionOverrideService.GetOverrideMode(this);
				return overrideMode.Value;
			}
		}

		/// <summary>
		/// From here on, each bool follows the XmlSerializer XSpecified naming convention: a member
		/// name with a Specified suffix tells the serializer whether to write that member. Each
		/// getter forwards to the matching Is...Specified method. XmlIgnore keeps the flag itself
		/// out of the XML.
		/// </summary>
		[XmlIgnore]
		public bool DocumentSpecified
		{
			get
			{
				return this.IsDocumentSpecified();
			}
			// The empty setter discards any assigned value, including one set while deserializing,
			// so DocumentSpecified always reflects IsDocumentSpecified.
			set
			{ }
		}
		[XmlIgnore]
		public bool DropBoxSpecified
		{
			get
			{
				return this.IsDropBoxSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool EncryptSpecified
		{
			get
			{
				return this.IsEncryptSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool EventsSpecified
		{
			get
			{
				return this.IsEventsSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool FileExplorerSpecified
		{
			get
			{
				return this.IsFileExplorerSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool FtpSpecified
		{
			get
			{
				return this.IsFtpSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool GoogleCloudSpecified
		{
			get
			{
				return this.IsGoogleCloudSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool GoogleDriveSpecified
		{
			get
			{
				return this.IsGoogleDriveSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool GotoAssistSpecified
		{
			get
			{
				return this.IsGotoAssistSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool GroupDetailsSpecified
		{
			get
			{
				return this.IsGroupDetailsSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool HostDetailsSpecified
		{
			get
			{
				return this.IsHostDetailsSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool HpRGSSpecified
		{
			get
			{
				return this.IsHpRGSSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool HyperVSpecified
		{
			get
			{
				return this.IsHyperVSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool IDracSpecified
		{
			get
			{
				return this.IsIDracSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ILOSpecified
		{
			get
			{
				return this.IsILOSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ImageMD5Specified
		{
			get
			{
				return this.IsImageMD5Specified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool IntelSpecified
		{
			get
			{
				return this.IsIntelSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool IntelligentCacheActionSpecified
		{
			get
			{
				return this.IsIntelligentCacheActionSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool InventoryReportSpecified
		{
			get
			{
				return this.IsInventoryReportSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ITermSpecified
		{
			get
			{
				return this.IsITermSpecified();
			}
			set
			{ }
		}
		/// <summary>
		/// JumpSpecified only decides whether the jump settings are written; IsJump above reads the
		/// same jump object to decide whether a jump host is used.
		/// </summary>
		[XmlIgnore]
		public bool JumpSpecified
		{
			get
			{
				return this.IsJumpSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool JumpCommandSpecified
		{
			get
			{
				return this.IsJumpCommandSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool JumpDesktopSpecified
		{
			get
			{
				return this.IsJumpDesktopSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool LogMeInSpecified
		{
			get
			{
				return this.IsLogMeInSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool MatesoPasswordSafeSpecified
		{
			get
			{
				return this.IsMatesoPasswordSafeSpecified();
			}
			set
			{ }
		}
		/// <summary>
		/// Whether MetaInformation is written depends on IsMetaInformationSpecified, whereas the
		/// label properties above only check the metaInformation field for null.
		/// </summary>
		[XmlIgnore]
		public bool MetaInformationSpecified
		{
			get
			{
				return this.IsMetaInformationSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool OfflineActionSpecified
		{
			get
			{
				return this.IsOfflineActionSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool OfflineOriginalDataSpecified
		{
			get
			{
				return this.IsOfflineOriginalDataSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool OpenEmbeddedSpecified
		{
			get
			{
				return this.IsOpenEmbeddedSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool PCAnywhereSpecified
		{
			get
			{
				return this.IsPCAnywhereSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool PlayListSpecified
		{
			get
			{
				return this.IsPlayListSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool PowerShellSpecified
		{
			get
			{
				return this.IsPowerShellSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ProxyServerSpecified
		{
			get
			{
				return this.IsProxyServerSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ProxyTunnelSpecified
		{
			get
			{
				return this.IsProxyTunnelSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ProxyTunnelMacSpecified
		{
			get
			{
				return this.IsProxyTunnelMacSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool PuttySpecified
		{
			get
			{
				return this.IsPuttySpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RadminSpecified
		{
			get
			{
				return this.IsRadminSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RDCommanderSpecified
		{
			get
			{
				return this.IsRDCommanderSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RDPSpecified
		{
			get
			{
				return this.IsRDPSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RecordingSpecified
		{
			get
			{
				return this.IsRecordingSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RemoteAssistanceSpecified
		{
			get
			{
				return this.IsRemoteAssistanceSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RemoteCommandSpecified
		{
			get
			{
				return this.IsRemoteCommandSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ReportToolSpecified
		{
			get
			{
				return this.IsReportToolSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RootSpecified
		{
			get
			{
				return this.IsRootSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool RunAsConnectionSpecified
		{
			get
			{
				return this.IsRunAsConnectionSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool S3Specified
		{
			get
			{
				return this.IsS3Specified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ScpSpecified
		{
			get
			{
				return this.IsScpSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ScreenConnectSpecified
		{
			get
			{
				return this.IsScreenConnectSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ScriptSpecified
		{
			get
			{
				return this.IsScriptSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SecuritySpecified
		{
			get
			{
				return this.IsSecuritySpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SecurityGroupSpecified
		{
			get
			{
				return this.IsSecurityGroupSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ShortcutSpecified
		{
			get
			{
				return this.IsShortcutSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ShowInTrayIconSpecified
		{
			get
			{
				return this.IsShowInTrayIconSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SkyDriveSpecified
		{
			get
			{
				return this.IsSkyDriveSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SmartFolderSpecified
		{
			get
			{
				return this.IsSmartFolderSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SNMPReportSpecified
		{
			get
			{
				return this.IsSNMPReportSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SpiceworksSpecified
		{
			get
			{
				return this.IsSpiceworksSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SplunkSpecified
		{
			get
			{
				return this.IsSplunkSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool StampSpecified
		{
			get
			{
				return this.IsStampSpecified();
			}
			set
			{ }
		}
		/// <summary>
		/// Stats, whose AttachmentCount feeds AttachmentCountLabel, is written only when
		/// IsStatsSpecified returns true.
		/// </summary>
		[XmlIgnore]
		public bool StatsSpecified
		{
			get
			{
				return this.IsStatsSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool SyncSpecified
		{
			get
			{
				return this.IsSyncSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TeamViewerSpecified
		{
			get
			{
				return this.IsTeamViewerSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TeamViewerConsoleSpecified
		{
			get
			{
				return this.IsTeamViewerConsoleSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TemplateSpecified
		{
			get
			{
				return this.IsTemplateSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TemplateGroupDataSpecified
		{
			get
			{
				return this.IsTemplateGroupDataSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TerminalSpecified
		{
			get
			{
				return this.IsTerminalSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TerminalConsoleSpecified
		{
			get
			{
				return this.IsTerminalConsoleSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool TerminalMacSpecified
		{
			get
			{
				return this.IsTerminalMacSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool ToolsSpecified
		{
			get
			{
				return this.IsToolsSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool UpdateDateTimeSpecified
		{
			get
			{
				return this.IsUpdateDateTimeSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool UpdatedBySpecified
		{
			get
			{
				return this.IsUpdatedBySpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool UsesSerialPortsSpecified
		{
			get
			{
				return this.IsUsesSerialPortsSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VirtualBoxSpecified
		{
			get
			{
				return this.IsVirtualBoxSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VirtualPCSpecified
		{
			get
			{
				return this.IsVirtualPCSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VMRCSpecified
		{
			get
			{
				return this.IsVMRCSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VMWareSpecified
		{
			get
			{
				return this.IsVMWareSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VNCSpecified
		{
			get
			{
				return this.IsVNCSpecified();
			}
			set
			{ }
		}
		/// <summary>
		/// VPN and VPNMac each have their own flag, so one can be written without the other.
		/// </summary>
		[XmlIgnore]
		public bool VPNSpecified
		{
			get
			{
				return this.IsVPNSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VPNMacSpecified
		{
			get
			{
				return this.IsVPNMacSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool WaykSpecified
		{
			get
			{
				return this.IsWaykSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool WebSpecified
		{
			get
			{
				return this.IsWebSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool WebDavSpecified
		{
			get
			{
				return this.IsWebDavSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool WindowsVirtualPCSpecified
		{
			get
			{
				return this.IsWindowsVirtualPCSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool XenServerSpecified
		{
			get
			{
				return this.IsXenServerSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool XWindowSpecified
		{
			get
			{
				return this.IsXWindowSpecified();
			}
			set
			{ }
		}
		/// <summary>
		/// JumpConnectionID, JumpType and VNCType below are governed the same way as the
		/// sub-objects above, each by its own Is...Specified method.
		/// </summary>
		[XmlIgnore]
		public bool JumpConnectionIDSpecified
		{
			get
			{
				return this.IsJumpConnectionIDSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool JumpTypeSpecified
		{
			get
			{
				return this.IsJumpTypeSpecified();
			}
			set
			{ }
		}
		[XmlIgnore]
		public bool VNCTypeSpecified
		{
			get
			{
				return this.IsVNCTypeSpecified();
			}
			set
			{ }
		}
	}
}
