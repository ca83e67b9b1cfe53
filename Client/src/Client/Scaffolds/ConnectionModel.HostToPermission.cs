/*
 * Exposes values held by the object in c776a41b8682456bb5342249892ced939 as Objective-C
 * key-value-coding properties, so Cocoa bindings and .NET code can read and observe them under the
 * exported keys. Each getter forwards to that object, returning a default (0, false or null) when
 * it is absent and turning a null string into String.Empty. Each setter writes through only when
 * the value differs, wrapping the write in WillChangeValue and DidChangeValue for the export key
 * and then calling OnPropertyChanged with the C# property name. Read-only keys here carry no
 * setter.
 */
using System;

using Foundation;

namespace Client.Scaffolds
{
	public partial class ConnectionModel : NSObject
	{
		/// <summary>
		/// Exported under the key "hostPort"; with no backing object the getter yields 0, which
		/// callers cannot tell apart from a stored port of 0.
		/// </summary>
		[Export("hostPort")]
		public int HostPort
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return 0;

				return c776a41b8682456bb5342249892ced939.HostPort;
			}
			set
			{
				// The setter assumes the backing object is present, since it reads HostPort from
				// it before any write; the inequality guard keeps an unchanged value from raising
				// any notification.
				if (c776a41b8682456bb5342249892ced939.HostPort != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// key-value observers see the old and new values around the real change; the
					// two calls are paired and use the same export key.
					WillChangeValue("hostPort");
					c776a41b8682456bb5342249892ced939.HostPort = value;
					DidChangeValue("hostPort");
					// OnPropertyChanged receives the C# name "HostPort", not the export key, so
					// .NET listeners and KVO observers each match on their own spelling.
					OnPropertyChanged("HostPort");
				}
			}
		}

		[Export("hostUrl")]
		public string HostUrl
		{
			get
			{
				// A missing backing object gives null, while a present object with a null HostUrl
				// gives String.Empty, so null here means "no backing object" rather than "no
				// value".
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.HostUrl ?? String.Empty;
			}
			set
			{
				// String inequality compares by value: if the stored HostUrl is null, assigning ""
				// counts as a change and raises notifications even though the getter returned ""
				// both before and after.
				if (c776a41b8682456bb5342249892ced939.HostUrl != value)
				{
					WillChangeValue("hostUrl");
					c776a41b8682456bb5342249892ced939.HostUrl = value;
					DidChangeValue("hostUrl");
					OnPropertyChanged("HostUrl");
				}
			}
		}

		/// <summary>
		/// Read-only: no setter is declared, so bindings cannot write this key, and its value
		/// changes only through the backing object itself.
		/// </summary>
		[Export("hostUrlMain")]
		public string HostUrlMain
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.HostUrlMain ?? String.Empty;
			}
		}

		[Export("hostUserName")]
		public string HostUserName
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.HostUserName ?? String.Empty;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.HostUserName != value)
				{
					WillChangeValue("hostUserName");
					c776a41b8682456bb5342249892ced939.HostUserName = value;
					DidChangeValue("hostUserName");
					OnPropertyChanged("HostUserName");
				}
			}
		}

		/// <summary>
		/// Read-only sibling of HostUserName; it follows the same null-to-empty rule but is read
		/// from its own member on the backing object, not derived from HostUserName.
		/// </summary>
		[Export("hostUserNameValue")]
		public string HostUserNameValue
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.HostUserNameValue ?? String.Empty;
			}
		}

		[Export("hostWithPort")]
		public string HostWithPort
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.HostWithPort ?? String.Empty;
			}
			set
			{
				// Assigning a value equal to the stored one, for example the same host-and-port
				// string, skips the notification pair entirely.
				if (c776a41b8682456bb5342249892ced939.HostWithPort != value)
				{
					WillChangeValue("hostWithPort");
					c776a41b8682456bb5342249892ced939.HostWithPort = value;
					DidChangeValue("hostWithPort");
					OnPropertyChanged("HostWithPort");
				}
			}
		}

		/// <summary>
		/// The hash string is passed through as stored; nothing here computes or checks it.
		/// </summary>
		[Export("imageMD5")]
		public string ImageMD5
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.ImageMD5 ?? String.Empty;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.ImageMD5 != value)
				{
					WillChangeValue("imageMD5");
					c776a41b8682456bb5342249892ced939.ImageMD5 = value;
					DidChangeValue("imageMD5");
					OnPropertyChanged("ImageMD5");
				}
			}
		}

		[Export("imageName")]
		public string ImageName
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.ImageName ?? String.Empty;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.ImageName != value)
				{
					WillChangeValue("imageName");
					c776a41b8682456bb5342249892ced939.ImageName = value;
					DidChangeValue("imageName");
					OnPropertyChanged("ImageName");
				}
			}
		}

		[Export("importSource")]
		public string ImportSource
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.ImportSource ?? String.Empty;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.ImportSource != value)
				{
					WillChangeValue("importSource");
					c776a41b8682456bb5342249892ced939.ImportSource = value;
					DidChangeValue("importSource");
					OnPropertyChanged("ImportSource");
				}
			}
		}

		/// <summary>
		/// Boolean keys default to false when the backing object is missing, so false can mean
		/// either "unset" or "no backing object".
		/// </summary>
		[Export("includeInFavorite")]
		public bool IncludeInFavorite
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IncludeInFavorite;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.IncludeInFavorite != value)
				{
					WillChangeValue("includeInFavorite");
					c776a41b8682456bb5342249892ced939.IncludeInFavorite = value;
					DidChangeValue("includeInFavorite");
					OnPropertyChanged("IncludeInFavorite");
				}
			}
		}

		/// <summary>
		/// The export key here is "IsFavorite" with a capital I, unlike the camel-case keys around
		/// it, so observers and bindings must use that exact spelling.
		/// </summary>
		[Export("IsFavorite")]
		public bool IsFavorite
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsFavorite;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.IsFavorite != value)
				{
					WillChangeValue("IsFavorite");
					c776a41b8682456bb5342249892ced939.IsFavorite = value;
					DidChangeValue("IsFavorite");
					OnPropertyChanged("IsFavorite");
				}
			}
		}

		[Export("iPAddressLabel")]
		public string IPAddressLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.IPAddressLabel ?? String.Empty;
			}
		}

		/// <summary>
		/// Read-only flag: the value comes straight from the backing object and no change
		/// notification is raised for it here.
		/// </summary>
		[Export("isChild")]
		public bool IsChild
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsChild;
			}
		}

		[Export("isConnected")]
		public bool IsConnected
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsConnected;
			}
		}

		[Export("isCrossDepartment")]
		public bool IsCrossDepartment
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsCrossDepartment;
			}
		}

		[Export("isDisposed")]
		public bool IsDisposed
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsDisposed;
			}
			// Only the flag on the backing object is written; nothing here releases or disposes
			// anything.
			set
			{
				if (c776a41b8682456bb5342249892ced939.IsDisposed != value)
				{
					WillChangeValue("isDisposed");
					c776a41b8682456bb5342249892ced939.IsDisposed = value;
					DidChangeValue("isDisposed");
					OnPropertyChanged("IsDisposed");
				}
			}
		}

		[Export("isDynamic")]
		public bool IsDynamic
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsDynamic;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.IsDynamic != value)
				{
					WillChangeValue("isDynamic");
					c776a41b8682456bb5342249892ced939.IsDynamic = value;
					DidChangeValue("isDynamic");
					OnPropertyChanged("IsDynamic");
				}
			}
		}

		/// <summary>
		/// The expired and expiring flags that follow are each read separately from the backing
		/// object; the "Any" variants are not combined here from the passport, software-renewal and
		/// warranty flags.
		/// </summary>
		[Export("isExpired")]
		public bool IsExpired
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpired;
			}
		}

		[Export("isExpiredAny")]
		public bool IsExpiredAny
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiredAny;
			}
		}

		[Export("isExpiredPassport")]
		public bool IsExpiredPassport
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiredPassport;
			}
		}

		[Export("isExpiredSoftwareRenewal")]
		public bool IsExpiredSoftwareRenewal
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiredSoftwareRenewal;
			}
		}

		[Export("isExpiredWarranty")]
		public bool IsExpiredWarranty
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiredWarranty;
			}
		}

		[Export("isExpiring")]
		public bool IsExpiring
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiring;
			}
		}

		[Export("isExpiringAny")]
		public bool IsExpiringAny
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiringAny;
			}
		}

		[Export("isExpiringPassport")]
		public bool IsExpiringPassport
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiringPassport;
			}
		}

		[Export("isExpiringSoftwareRenewal")]
		public bool IsExpiringSoftwareRenewal
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiringSoftwareRenewal;
			}
		}

		[Export("isExpiringWarranty")]
		public bool IsExpiringWarranty
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExpiringWarranty;
			}
		}

		[Export("isExternalRepository")]
		public bool IsExternalRepository
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsExternalRepository;
			}
		}

		/// <summary>
		/// Like the other read-only flags, it returns false when the backing object is missing.
		/// </summary>
		[Export("isJump")]
		public bool IsJump
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsJump;
			}
		}

		[Export("isLinux")]
		public bool IsLinux
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsLinux;
			}
		}

		[Export("isMac")]
		public bool IsMac
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsMac;
			}
		}

		[Export("isPrepared")]
		public bool IsPrepared
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsPrepared;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.IsPrepared != value)
				{
					WillChangeValue("isPrepared");
					c776a41b8682456bb5342249892ced939.IsPrepared = value;
					DidChangeValue("isPrepared");
					OnPropertyChanged("IsPrepared");
				}
			}
		}

		[Export("isPrivate")]
		public bool IsPrivate
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsPrivate;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.IsPrivate != value)
				{
					WillChangeValue("isPrivate");
					c776a41b8682456bb5342249892ced939.IsPrivate = value;
					DidChangeValue("isPrivate");
					OnPropertyChanged("IsPrivate");
				}
			}
		}

		[Export("isQuickConnect")]
		public bool IsQuickConnect
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsQuickConnect;
			}
		}

		[Export("isSecureGroup")]
		public bool IsSecureGroup
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsSecureGroup;
			}
		}

		[Export("isShortcut")]
		public bool IsShortcut
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsShortcut;
			}
		}

		[Export("isShortcutRoot")]
		public bool IsShortcutRoot
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsShortcutRoot;
			}
		}

		[Export("isTemplate")]
		public bool IsTemplate
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsTemplate;
			}
		}

		/// <summary>
		/// Despite its name this key returns a string, and it follows the string rules: null with
		/// no backing object, otherwise String.Empty in place of null.
		/// </summary>
		[Export("isVirtualMachineLabel")]
		public string IsVirtualMachineLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.IsVirtualMachineLabel ?? String.Empty;
			}
		}

		[Export("isWindows")]
		public bool IsWindows
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsWindows;
			}
		}

		/// <summary>
		/// Read from its own member on the backing object, not computed from IsWindows, so the two
		/// flags are not tied together here.
		/// </summary>
		[Export("isWindowsOrUnknown")]
		public bool IsWindowsOrUnknown
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.IsWindowsOrUnknown;
			}
		}

		[Export("localTemplate")]
		public bool LocalTemplate
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.LocalTemplate;
			}
			// Same guarded write and notification sequence as the other writable keys, with
			// "localTemplate" for KVO and "LocalTemplate" for OnPropertyChanged.
			set
			{
				if (c776a41b8682456bb5342249892ced939.LocalTemplate != value)
				{
					WillChangeValue("localTemplate");
					c776a41b8682456bb5342249892ced939.LocalTemplate = value;
					DidChangeValue("localTemplate");
					OnPropertyChanged("LocalTemplate");
				}
			}
		}

		[Export("modelInformation")]
		public string ModelInformation
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.ModelInformation ?? String.Empty;
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.Name ?? String.Empty;
			}
			set
			{
				// A rename raises notifications only for "name"/"Name"; the derived name keys
				// below have no setter, so nothing here signals their changes when Name changes.
				if (c776a41b8682456bb5342249892ced939.Name != value)
				{
					WillChangeValue("name");
					c776a41b8682456bb5342249892ced939.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// One of several read-only name forms; each is read from its own member on the backing
		/// object rather than built from Name here.
		/// </summary>
		[Export("nameExpanded")]
		public string NameExpanded
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.NameExpanded ?? String.Empty;
			}
		}

		[Export("nameFormatted")]
		public string NameFormatted
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.NameFormatted ?? String.Empty;
			}
		}

		[Export("nameFull")]
		public string NameFull
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.NameFull ?? String.Empty;
			}
		}

		[Export("nameLabel")]
		public string NameLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.NameLabel ?? String.Empty;
			}
		}

		[Export("nameWithParent")]
		public string NameWithParent
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.NameWithParent ?? String.Empty;
			}
		}

		[Export("offlineOriginalData")]
		public string OfflineOriginalData
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.OfflineOriginalData ?? String.Empty;
			}
			// Writes go straight to the backing object as given; no parsing or validation of the
			// string happens here.
			set
			{
				if (c776a41b8682456bb5342249892ced939.OfflineOriginalData != value)
				{
					WillChangeValue("offlineOriginalData");
					c776a41b8682456bb5342249892ced939.OfflineOriginalData = value;
					DidChangeValue("offlineOriginalData");
					OnPropertyChanged("OfflineOriginalData");
				}
			}
		}

		/// <summary>
		/// Read-only: the stored string is returned, or String.Empty when it is null.
		/// </summary>
		[Export("oldPassword")]
		public string OldPassword
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.OldPassword ?? String.Empty;
			}
		}

		[Export("openEmbedded")]
		public bool OpenEmbedded
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.OpenEmbedded;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.OpenEmbedded != value)
				{
					WillChangeValue("openEmbedded");
					c776a41b8682456bb5342249892ced939.OpenEmbedded = value;
					DidChangeValue("openEmbedded");
					OnPropertyChanged("OpenEmbedded");
				}
			}
		}

		[Export("oSLabel")]
		public string OSLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.OSLabel ?? String.Empty;
			}
		}

		[Export("overrideModeLabel")]
		public string OverrideModeLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.OverrideModeLabel ?? String.Empty;
			}
		}

		[Export("pamCredentialID")]
		public string PamCredentialID
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.PamCredentialID ?? String.Empty;
			}
			// The guarded setter writes through for the identifier; PamCredentialName below has
			// its own setter, and changing one raises no notification for the other.
			set
			{
				if (c776a41b8682456bb5342249892ced939.PamCredentialID != value)
				{
					WillChangeValue("pamCredentialID");
					c776a41b8682456bb5342249892ced939.PamCredentialID = value;
					DidChangeValue("pamCredentialID");
					OnPropertyChanged("PamCredentialID");
				}
			}
		}

		[Export("pamCredentialName")]
		public string PamCredentialName
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.PamCredentialName ?? String.Empty;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.PamCredentialName != value)
				{
					WillChangeValue("pamCredentialName");
					c776a41b8682456bb5342249892ced939.PamCredentialName = value;
					DidChangeValue("pamCredentialName");
					OnPropertyChanged("PamCredentialName");
				}
			}
		}

		[Export("parameter")]
		public string Parameter
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.Parameter ?? String.Empty;
			}
		}

		[Export("parentGroupName")]
		public string ParentGroupName
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.ParentGroupName ?? String.Empty;
			}
		}

		[Export("passwordAgoLabel")]
		public string PasswordAgoLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.PasswordAgoLabel ?? String.Empty;
			}
		}

		/// <summary>
		/// Setting the flag to the value it already has, for example false over false, raises no
		/// notification, so observers see only real transitions.
		/// </summary>
		[Export("permissionChanged")]
		public bool PermissionChanged
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return false;

				return c776a41b8682456bb5342249892ced939.PermissionChanged;
			}
			set
			{
				if (c776a41b8682456bb5342249892ced939.PermissionChanged != value)
				{
					WillChangeValue("permissionChanged");
					c776a41b8682456bb5342249892ced939.PermissionChanged = value;
					DidChangeValue("permissionChanged");
					OnPropertyChanged("PermissionChanged");
				}
			}
		}

		/// <summary>
		/// Last of the read-only labels: null with no backing object, otherwise the stored label or
		/// String.Empty.
		/// </summary>
		[Export("permissionLabel")]
		public string PermissionLabel
		{
			get
			{
				if (c776a41b8682456bb5342249892ced939 == null)
					return null;

				return c776a41b8682456bb5342249892ced939.PermissionLabel ?? String.Empty;
			}
		}
	}
}
