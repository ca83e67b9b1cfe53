/*
 * Exposes credential settings as Cocoa key-value-coding properties on an NSObject, so AppKit
 * bindings can read and write them under the exported keys. Each property forwards to the matching
 * member of the single object held in cc23c438bf8fd003014b7bcac03830f33, so every property reads
 * and writes that one shared object. Getters return null or false when that object is absent.
 * Setters do nothing when the value is unchanged; otherwise they send the key-value-observing
 * will/did pair around the assignment and then call OnPropertyChanged with the C# property name.
 */
using Foundation;
using AppKit;
using Daldevel.Images;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.Shell.Mac;
using Daldevel.Resources;
using Daldevel.Style.Data;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel : NSObject
    {
		/// <summary>
		/// The Export attribute registers this property with the Objective-C runtime under the
		/// lower-camel key, which is the name Cocoa bindings and observers use. The key strings
		/// passed to WillChangeValue and DidChangeValue below must match this Export name exactly,
		/// or observers of the key will not be told about the change.
		/// </summary>
		[Export("keepassServerPassword")]
		public string KeepassServerPassword
		{
			get
			{
				// The getter first checks whether the shared object exists, so a binding that
				// reads the key before the object is assigned gets null instead of an exception.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				// Once the shared object exists, a null member is shown as an empty string, so a
				// bound text field sees "" rather than nil; only a missing shared object makes
				// this getter return null.
				return cc23c438bf8fd003014b7bcac03830f33.KeepassServerPassword ?? string.Empty;
			}
			set
			{
				// Unlike the getter, the setter reads cc23c438bf8fd003014b7bcac03830f33 with no
				// null check, so that field must already be assigned before any value is written.
				// The string != operator compares contents, so writing text equal to the stored
				// text sends no notifications.
				if (cc23c438bf8fd003014b7bcac03830f33.KeepassServerPassword != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// so observers can record the old value and then read the new one; this
					// bracketing is the usual key-value-observing order.
					this.WillChangeValue("keepassServerPassword");
					cc23c438bf8fd003014b7bcac03830f33.KeepassServerPassword = value;
					this.DidChangeValue("keepassServerPassword");
					// After the Cocoa notification, OnPropertyChanged is called with the C#
					// property name from nameof, not the exported lower-camel key, so listeners on
					// the .NET side match on names such as KeepassServerPassword.
					this.OnPropertyChanged(nameof(KeepassServerPassword));
				}
			}
		}

		[Export("keepassServerUsername")]
		public string KeepassServerUsername
		{
			get
			{
				// Same guard as every other getter in this class: a missing shared object gives
				// null for strings and false for flags.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeepassServerUsername ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.KeepassServerUsername != value)
				{
					this.WillChangeValue("keepassServerUsername");
					cc23c438bf8fd003014b7bcac03830f33.KeepassServerUsername = value;
					this.DidChangeValue("keepassServerUsername");
					this.OnPropertyChanged(nameof(KeepassServerUsername));
				}
			}
		}

		/// <summary>
		/// Boolean properties follow the same pattern as the string ones, but with no null mapping,
		/// because the stored member is returned directly.
		/// </summary>
		[Export("keePassUseMyAccountSettings")]
		public bool KeePassUseMyAccountSettings
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					// With no shared object this returns false, which a caller cannot tell apart
					// from a stored false.
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeePassUseMyAccountSettings;
			}
			set
			{
				// The setter compares the two bool values directly, so writing the current value
				// again sends no notifications.
				if (cc23c438bf8fd003014b7bcac03830f33.KeePassUseMyAccountSettings != value)
				{
					this.WillChangeValue("keePassUseMyAccountSettings");
					cc23c438bf8fd003014b7bcac03830f33.KeePassUseMyAccountSettings = value;
					this.DidChangeValue("keePassUseMyAccountSettings");
					this.OnPropertyChanged(nameof(KeePassUseMyAccountSettings));
				}
			}
		}

		/// <summary>
		/// Holds an identifier as a string; the getter and setter do not check its format, and any
		/// text is stored as given.
		/// </summary>
		[Export("keepassUuid")]
		public string KeepassUuid
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeepassUuid ?? string.Empty;
			}
			set
			{
				// Worked case: if the stored value is null and the UI writes "", then null != ""
				// is true, so the will/did pair and OnPropertyChanged all fire and "" is stored.
				// The getter returned "" before and after, so observers see a change notice with
				// the same visible value.
				if (cc23c438bf8fd003014b7bcac03830f33.KeepassUuid != value)
				{
					this.WillChangeValue("keepassUuid");
					cc23c438bf8fd003014b7bcac03830f33.KeepassUuid = value;
					this.DidChangeValue("keepassUuid");
					this.OnPropertyChanged(nameof(KeepassUuid));
				}
			}
		}

		/// <summary>
		/// This and the next properties use the same forwarding shape. Only the member name and the
		/// exported key differ, and both must be edited together when a property is renamed.
		/// </summary>
		[Export("keeperAccountId")]
		public string KeeperAccountId
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperAccountId ?? string.Empty;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperAccountId != value)
				{
					// The key string is the literal Export name; using nameof here would give the
					// upper-case C# name and would not match the observed key.
					this.WillChangeValue("keeperAccountId");
					cc23c438bf8fd003014b7bcac03830f33.KeeperAccountId = value;
					this.DidChangeValue("keeperAccountId");
					this.OnPropertyChanged(nameof(KeeperAccountId));
				}
            }
        }

		/// <summary>
		/// String property with the same behaviour: null when there is no shared object, "" when
		/// the member is null, and the stored text otherwise.
		/// </summary>
		[Export("keeperAccountName")]
		public string KeeperAccountName
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperAccountName ?? string.Empty;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperAccountName != value)
				{
					this.WillChangeValue("keeperAccountName");
					cc23c438bf8fd003014b7bcac03830f33.KeeperAccountName = value;
					this.DidChangeValue("keeperAccountName");
					this.OnPropertyChanged(nameof(KeeperAccountName));
				}
            }
        }

		/// <summary>
		/// Boolean flag forwarded directly to the matching member of the shared object.
		/// </summary>
		[Export("keeperAlwaysPromptForPassword")]
		public bool KeeperAlwaysPromptForPassword
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperAlwaysPromptForPassword;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperAlwaysPromptForPassword != value)
				{
					this.WillChangeValue("keeperAlwaysPromptForPassword");
					cc23c438bf8fd003014b7bcac03830f33.KeeperAlwaysPromptForPassword = value;
					this.DidChangeValue("keeperAlwaysPromptForPassword");
					this.OnPropertyChanged(nameof(KeeperAlwaysPromptForPassword));
				}
            }
        }

		/// <summary>
		/// Another boolean flag; the getter gives false while cc23c438bf8fd003014b7bcac03830f33 is
		/// null, and the setter needs that object to be present.
		/// </summary>
		[Export("keeperAlwaysPromptWithList")]
		public bool KeeperAlwaysPromptWithList
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperAlwaysPromptWithList;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperAlwaysPromptWithList != value)
				{
					this.WillChangeValue("keeperAlwaysPromptWithList");
					cc23c438bf8fd003014b7bcac03830f33.KeeperAlwaysPromptWithList = value;
					this.DidChangeValue("keeperAlwaysPromptWithList");
					this.OnPropertyChanged(nameof(KeeperAlwaysPromptWithList));
				}
            }
        }

		/// <summary>
		/// String property; the getter does not trim, validate or otherwise change the stored text
		/// beyond turning null into "".
		/// </summary>
		[Export("keeperEnterpriseDomain")]
		public string KeeperEnterpriseDomain
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperEnterpriseDomain ?? string.Empty;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperEnterpriseDomain != value)
				{
					this.WillChangeValue("keeperEnterpriseDomain");
					cc23c438bf8fd003014b7bcac03830f33.KeeperEnterpriseDomain = value;
					this.DidChangeValue("keeperEnterpriseDomain");
					this.OnPropertyChanged(nameof(KeeperEnterpriseDomain));
				}
            }
        }

		/// <summary>
		/// The getter returns the stored password text unchanged, and the setter stores whatever
		/// value the binding sends, so any masking happens only in the view.
		/// </summary>
		[Export("keeperPassword")]
		public string KeeperPassword
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperPassword ?? string.Empty;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperPassword != value)
				{
					this.WillChangeValue("keeperPassword");
					cc23c438bf8fd003014b7bcac03830f33.KeeperPassword = value;
					this.DidChangeValue("keeperPassword");
					this.OnPropertyChanged(nameof(KeeperPassword));
				}
            }
        }

		/// <summary>
		/// Boolean flag; the setter raises notifications only when the new value differs from the
		/// stored one.
		/// </summary>
		[Export("keeperUseAlternatePassword")]
		public bool KeeperUseAlternatePassword
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperUseAlternatePassword;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperUseAlternatePassword != value)
				{
					this.WillChangeValue("keeperUseAlternatePassword");
					cc23c438bf8fd003014b7bcac03830f33.KeeperUseAlternatePassword = value;
					this.DidChangeValue("keeperUseAlternatePassword");
					this.OnPropertyChanged(nameof(KeeperUseAlternatePassword));
				}
            }
        }

		/// <summary>
		/// Boolean flag with the same key-value-observing bracketing as the properties above.
		/// </summary>
		[Export("keeperUseMyAccountSettings")]
		public bool KeeperUseMyAccountSettings
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperUseMyAccountSettings;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperUseMyAccountSettings != value)
				{
					this.WillChangeValue("keeperUseMyAccountSettings");
					cc23c438bf8fd003014b7bcac03830f33.KeeperUseMyAccountSettings = value;
					this.DidChangeValue("keeperUseMyAccountSettings");
					this.OnPropertyChanged(nameof(KeeperUseMyAccountSettings));
				}
            }
        }

		/// <summary>
		/// String property; a null write is stored as null, and later reads return "".
		/// </summary>
		[Export("keeperUsername")]
		public string KeeperUsername
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeeperUsername ?? string.Empty;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeeperUsername != value)
				{
					this.WillChangeValue("keeperUsername");
					cc23c438bf8fd003014b7bcac03830f33.KeeperUsername = value;
					this.DidChangeValue("keeperUsername");
					this.OnPropertyChanged(nameof(KeeperUsername));
				}
            }
        }

		/// <summary>
		/// Boolean flag forwarded to the shared object; the property itself does not act on the
		/// flag.
		/// </summary>
		[Export("keepMyPersonalCredentialInMemory")]
		public bool KeepMyPersonalCredentialInMemory
        {
            get
            {
				if(cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.KeepMyPersonalCredentialInMemory;
            }
            set
            {
				if(cc23c438bf8fd003014b7bcac03830f33.KeepMyPersonalCredentialInMemory != value)
				{
					this.WillChangeValue("keepMyPersonalCredentialInMemory");
					cc23c438bf8fd003014b7bcac03830f33.KeepMyPersonalCredentialInMemory = value;
					this.DidChangeValue("keepMyPersonalCredentialInMemory");
					this.OnPropertyChanged(nameof(KeepMyPersonalCredentialInMemory));
				}
            }
        }

		/// <summary>
		/// The next properties repeat the same forwarding shape for another group of members on the
		/// same shared object.
		/// </summary>
		[Export("lastPassAccountName")]
		public string LastPassAccountName
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassAccountName ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassAccountName != value)
				{
					this.WillChangeValue("lastPassAccountName");
					cc23c438bf8fd003014b7bcac03830f33.LastPassAccountName = value;
					this.DidChangeValue("lastPassAccountName");
					this.OnPropertyChanged(nameof(LastPassAccountName));
				}
			}
		}

		/// <summary>
		/// Boolean flag; false while the shared object is missing.
		/// </summary>
		[Export("lastPassAlwaysPromptForPassword")]
		public bool LastPassAlwaysPromptForPassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassAlwaysPromptForPassword;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassAlwaysPromptForPassword != value)
				{
					this.WillChangeValue("lastPassAlwaysPromptForPassword");
					cc23c438bf8fd003014b7bcac03830f33.LastPassAlwaysPromptForPassword = value;
					this.DidChangeValue("lastPassAlwaysPromptForPassword");
					this.OnPropertyChanged(nameof(LastPassAlwaysPromptForPassword));
				}
			}
		}

		/// <summary>
		/// Boolean flag; the exported key and the literal passed to WillChangeValue and
		/// DidChangeValue are the same string.
		/// </summary>
		[Export("lastPassAlwaysPromptWithList")]
		public bool LastPassAlwaysPromptWithList
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassAlwaysPromptWithList;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassAlwaysPromptWithList != value)
				{
					this.WillChangeValue("lastPassAlwaysPromptWithList");
					cc23c438bf8fd003014b7bcac03830f33.LastPassAlwaysPromptWithList = value;
					this.DidChangeValue("lastPassAlwaysPromptWithList");
					this.OnPropertyChanged(nameof(LastPassAlwaysPromptWithList));
				}
			}
		}

		/// <summary>
		/// String property forwarded unchanged, apart from null being shown as "".
		/// </summary>
		[Export("lastPassName")]
		public string LastPassName
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassName ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassName != value)
				{
					this.WillChangeValue("lastPassName");
					cc23c438bf8fd003014b7bcac03830f33.LastPassName = value;
					this.DidChangeValue("lastPassName");
					this.OnPropertyChanged(nameof(LastPassName));
				}
			}
		}

		/// <summary>
		/// Password text is passed through as stored, with null shown as "" once the shared object
		/// exists.
		/// </summary>
		[Export("lastPassPassword")]
		public string LastPassPassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassPassword ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassPassword != value)
				{
					this.WillChangeValue("lastPassPassword");
					cc23c438bf8fd003014b7bcac03830f33.LastPassPassword = value;
					this.DidChangeValue("lastPassPassword");
					this.OnPropertyChanged(nameof(LastPassPassword));
				}
			}
		}

		/// <summary>
		/// A separate password member from the one above; the two are stored and notified
		/// separately, so changing one never raises notifications for the other.
		/// </summary>
		[Export("lastPassSafePassword")]
		public string LastPassSafePassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassSafePassword ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassSafePassword != value)
				{
					this.WillChangeValue("lastPassSafePassword");
					cc23c438bf8fd003014b7bcac03830f33.LastPassSafePassword = value;
					this.DidChangeValue("lastPassSafePassword");
					this.OnPropertyChanged(nameof(LastPassSafePassword));
				}
			}
		}

		/// <summary>
		/// String identifier; as with every setter here, the assignment is skipped when the text is
		/// unchanged.
		/// </summary>
		[Export("lastPassUuid")]
		public string LastPassUuid
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.LastPassUuid ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.LastPassUuid != value)
				{
					this.WillChangeValue("lastPassUuid");
					cc23c438bf8fd003014b7bcac03830f33.LastPassUuid = value;
					this.DidChangeValue("lastPassUuid");
					this.OnPropertyChanged(nameof(LastPassUuid));
				}
			}
		}

		/// <summary>
		/// The remaining properties apply the same pattern to a further group of members.
		/// </summary>
		[Export("matesoPasswordSafeAlwaysAskPassword")]
		public bool MatesoPasswordSafeAlwaysAskPassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				// Returns the stored flag directly once the shared object exists.
				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeAlwaysAskPassword;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeAlwaysAskPassword != value)
				{
					this.WillChangeValue("matesoPasswordSafeAlwaysAskPassword");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeAlwaysAskPassword = value;
					this.DidChangeValue("matesoPasswordSafeAlwaysAskPassword");
					this.OnPropertyChanged(nameof(MatesoPasswordSafeAlwaysAskPassword));
				}
			}
		}

		/// <summary>
		/// Boolean flag; observers bound to this key are told only about real changes.
		/// </summary>
		[Export("matesoPasswordSafeAlwaysPromptWithList")]
		public bool MatesoPasswordSafeAlwaysPromptWithList
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return false;
				}

				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeAlwaysPromptWithList;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeAlwaysPromptWithList != value)
				{
					this.WillChangeValue("matesoPasswordSafeAlwaysPromptWithList");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeAlwaysPromptWithList = value;
					this.DidChangeValue("matesoPasswordSafeAlwaysPromptWithList");
					this.OnPropertyChanged(nameof(MatesoPasswordSafeAlwaysPromptWithList));
				}
			}
		}

		/// <summary>
		/// String property; null from the shared object is shown as "".
		/// </summary>
		[Export("matesoPasswordSafeDatabase")]
		public string MatesoPasswordSafeDatabase
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeDatabase ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeDatabase != value)
				{
					this.WillChangeValue("matesoPasswordSafeDatabase");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeDatabase = value;
					this.DidChangeValue("matesoPasswordSafeDatabase");
					this.OnPropertyChanged(nameof(MatesoPasswordSafeDatabase));
				}
			}
		}

		/// <summary>
		/// Host text is stored exactly as written, with no parsing or checking.
		/// </summary>
		[Export("matesoPasswordSafeHost")]
		public string MatesoPasswordSafeHost
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeHost ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeHost != value)
				{
					this.WillChangeValue("matesoPasswordSafeHost");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeHost = value;
					this.DidChangeValue("matesoPasswordSafeHost");
					this.OnPropertyChanged(nameof(MatesoPasswordSafeHost));
				}
			}
		}

		/// <summary>
		/// Password text forwarded unchanged; the getter maps a null member to "".
		/// </summary>
		[Export("matesoPasswordSafePassword")]
		public string MatesoPasswordSafePassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafePassword ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafePassword != value)
				{
					this.WillChangeValue("matesoPasswordSafePassword");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafePassword = value;
					this.DidChangeValue("matesoPasswordSafePassword");
					this.OnPropertyChanged(nameof(MatesoPasswordSafePassword));
				}
			}
		}

		/// <summary>
		/// Holds the selected entry's password text, kept apart from the ID property below; setting
		/// one does not update the other.
		/// </summary>
		[Export("matesoPasswordSafeSelectedPassword")]
		public string MatesoPasswordSafeSelectedPassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeSelectedPassword ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeSelectedPassword != value)
				{
					this.WillChangeValue("matesoPasswordSafeSelectedPassword");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeSelectedPassword = value;
					this.DidChangeValue("matesoPasswordSafeSelectedPassword");
					this.OnPropertyChanged(nameof(MatesoPasswordSafeSelectedPassword));
				}
			}
		}

		/// <summary>
		/// The exported key ends in upper-case "ID", so anything observing or binding this property
		/// must use that exact casing.
		/// </summary>
		[Export("matesoPasswordSafeSelectedPasswordID")]
		public string MatesoPasswordSafeSelectedPasswordID
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
				{
					return null;
				}

				return cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeSelectedPasswordID ?? string.Empty;
			}
			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeSelectedPasswordID != value)
				{
					// WillChangeValue and DidChangeValue use the same key, and both surround the
					// single assignment, so observers see exactly one change for each write.
					this.WillChangeValue("matesoPasswordSafeSelectedPasswordID");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeSelectedPasswordID = value;
					this.DidChangeValue("matesoPasswordSafeSelectedPasswordID");
					this.OnPropertyChanged(nameof(MatesoPasswordSafeSelectedPasswordID));
				}
			}
		}
    }
}
