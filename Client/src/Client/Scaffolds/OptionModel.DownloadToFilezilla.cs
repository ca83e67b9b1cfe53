/*
 * Exposes fields of a wrapped options object to Cocoa key-value coding and bindings, one exported
 * property per field, each forwarding reads and writes to the object held in
 * c243c40e8506061110f9ed0179cedfe3e. Reads tolerate a missing object by returning null, 0 or
 * false, and a string that is null on the object comes back as empty. Writes compare against the
 * stored value first. Only on a real change do they bracket the assignment with WillChangeValue
 * and DidChangeValue for the exported key, then call OnPropertyChanged with "option". That shared
 * field must be assigned before any setter runs, since no setter checks it for null.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The Export name is the key that Objective-C code and bindings use. It must stay
		/// identical to the string passed to WillChangeValue and DidChangeValue in the setter, or
		/// observers of this key will not be told about changes.
		/// </summary>
		[Export("downloadRecordingPath")]
		public string DownloadRecordingPath
		{
			get
			{
				// A null result here means there is no options object at all. The next check
				// separates that case from an object whose path is simply unset.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.DownloadRecordingPath == null)
				{
					// An unset path becomes an empty string, so callers get a non-null string
					// whenever an options object exists.
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.DownloadRecordingPath;
			}
			set
			{
				// String == compares contents, so assigning the same text does nothing and sends
				// no notifications. Null and empty differ, though: with null stored the getter
				// shows "", yet writing "" back still counts as a change, stores "" and notifies.
				if (!(c243c40e8506061110f9ed0179cedfe3e.DownloadRecordingPath == value))
				{
					// Will must precede the assignment and Did must follow it, so key-value
					// observers can read the old value and then the new one.
					WillChangeValue("downloadRecordingPath");
					c243c40e8506061110f9ed0179cedfe3e.DownloadRecordingPath = value;
					DidChangeValue("downloadRecordingPath");
					// This is raised with the fixed name "option" rather than this property's key,
					// so anything listening for that name hears of a change to any option in this
					// class.
					OnPropertyChanged("option");
				}
			}
		}

		[Export("duplicateEntryStartAtFormat")]
		public string DuplicateEntryStartAtFormat
		{
			get
			{
				// Same three-way read as DownloadRecordingPath: null for no options object, empty
				// for an unset format, otherwise the stored text.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.DuplicateEntryStartAtFormat == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.DuplicateEntryStartAtFormat;
			}
			set
			{
				// Equal strings skip the whole block. Replacing null with "" or "" with null is
				// treated as a real change.
				if (!(c243c40e8506061110f9ed0179cedfe3e.DuplicateEntryStartAtFormat == value))
				{
					WillChangeValue("duplicateEntryStartAtFormat");
					c243c40e8506061110f9ed0179cedfe3e.DuplicateEntryStartAtFormat = value;
					DidChangeValue("duplicateEntryStartAtFormat");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("duplicateEntrySuffix")]
		public string DuplicateEntrySuffix
		{
			get
			{
				// The getter can only return null when the options object itself is missing, never
				// because the suffix is unset.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.DuplicateEntrySuffix == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.DuplicateEntrySuffix;
			}
			set
			{
				if (!(c243c40e8506061110f9ed0179cedfe3e.DuplicateEntrySuffix == value))
				{
					// The key passed here matches the Export name above. Renaming one without the
					// other silently stops key-value notifications for this property.
					WillChangeValue("duplicateEntrySuffix");
					c243c40e8506061110f9ed0179cedfe3e.DuplicateEntrySuffix = value;
					DidChangeValue("duplicateEntrySuffix");
					OnPropertyChanged("option");
				}
			}
		}

		/// <summary>
		/// Integer options report 0 when no options object exists, and a caller cannot tell that
		/// apart from a stored 0.
		/// </summary>
		[Export("embeddedDelay")]
		public int EmbeddedDelay
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return 0;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EmbeddedDelay;
			}
			set
			{
				// Value comparison on int. For example, with 250 stored, setting 250 skips
				// notifications, while setting 300 stores it and notifies for embeddedDelay and
				// then for option.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EmbeddedDelay == value))
				{
					WillChangeValue("embeddedDelay");
					c243c40e8506061110f9ed0179cedfe3e.EmbeddedDelay = value;
					DidChangeValue("embeddedDelay");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("embeddedSplitterDistance")]
		public int EmbeddedSplitterDistance
		{
			get
			{
				// Like EmbeddedDelay, this returns 0 without an options object. It is not
				// range-checked on read or write, so any int passes through unchanged.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return 0;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EmbeddedSplitterDistance;
			}
			set
			{
				if (!(c243c40e8506061110f9ed0179cedfe3e.EmbeddedSplitterDistance == value))
				{
					WillChangeValue("embeddedSplitterDistance");
					c243c40e8506061110f9ed0179cedfe3e.EmbeddedSplitterDistance = value;
					DidChangeValue("embeddedSplitterDistance");
					OnPropertyChanged("option");
				}
			}
		}

		/// <summary>
		/// Boolean options report false when no options object exists, which is also the default
		/// value of a bool.
		/// </summary>
		[Export("enableOfflineReadWriteLocks")]
		public bool EnableOfflineReadWriteLocks
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnableOfflineReadWriteLocks;
			}
			set
			{
				// Toggling from false to true runs the full notify sequence once. Writing true
				// again leaves the object and observers untouched.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnableOfflineReadWriteLocks == value))
				{
					WillChangeValue("enableOfflineReadWriteLocks");
					c243c40e8506061110f9ed0179cedfe3e.EnableOfflineReadWriteLocks = value;
					DidChangeValue("enableOfflineReadWriteLocks");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("enablePluginsInEmbeddedChrome")]
		public bool EnablePluginsInEmbeddedChrome
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnablePluginsInEmbeddedChrome;
			}
			set
			{
				// The option event fires after DidChangeValue, so listeners on "option" see the
				// new value already stored.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnablePluginsInEmbeddedChrome == value))
				{
					WillChangeValue("enablePluginsInEmbeddedChrome");
					c243c40e8506061110f9ed0179cedfe3e.EnablePluginsInEmbeddedChrome = value;
					DidChangeValue("enablePluginsInEmbeddedChrome");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("enableRebexLogging")]
		public bool EnableRebexLogging
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnableRebexLogging;
			}
			set
			{
				// Same guard as the other boolean setters: only a value that differs from the
				// stored one reaches the assignment.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnableRebexLogging == value))
				{
					WillChangeValue("enableRebexLogging");
					c243c40e8506061110f9ed0179cedfe3e.EnableRebexLogging = value;
					DidChangeValue("enableRebexLogging");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("enableSelectionInDescription")]
		public bool EnableSelectionInDescription
		{
			get
			{
				// Without an options object this reads as false, the same as an option that is
				// switched off.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnableSelectionInDescription;
			}
			set
			{
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnableSelectionInDescription == value))
				{
					WillChangeValue("enableSelectionInDescription");
					c243c40e8506061110f9ed0179cedfe3e.EnableSelectionInDescription = value;
					DidChangeValue("enableSelectionInDescription");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("enableSessionLogging")]
		public bool EnableSessionLogging
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnableSessionLogging;
			}
			set
			{
				// A write here needs the options object to exist. Unlike the getter, the setter
				// dereferences it directly.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnableSessionLogging == value))
				{
					WillChangeValue("enableSessionLogging");
					c243c40e8506061110f9ed0179cedfe3e.EnableSessionLogging = value;
					DidChangeValue("enableSessionLogging");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("enableSessionRecording")]
		public bool EnableSessionRecording
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnableSessionRecording;
			}
			set
			{
				// Each boolean setter notifies two names in order: its own exported key first,
				// then "option".
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnableSessionRecording == value))
				{
					WillChangeValue("enableSessionRecording");
					c243c40e8506061110f9ed0179cedfe3e.EnableSessionRecording = value;
					DidChangeValue("enableSessionRecording");
					OnPropertyChanged("option");
				}
			}
		}

		/// <summary>
		/// Each paired string property below, with and without the Plain suffix, is forwarded on
		/// its own. Setting one neither changes nor notifies its partner.
		/// </summary>
		[Export("encryptedTwoFactorDuo")]
		public string EncryptedTwoFactorDuo
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuo == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuo;
			}
			set
			{
				// Comparison is on the stored string as given. No transformation happens on write,
				// so the value passed in is exactly what the options object receives.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuo == value))
				{
					WillChangeValue("encryptedTwoFactorDuo");
					c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuo = value;
					DidChangeValue("encryptedTwoFactorDuo");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("encryptedTwoFactorDuoPlain")]
		public string EncryptedTwoFactorDuoPlain
		{
			get
			{
				// Null here again signals a missing options object rather than an empty value.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuoPlain == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuoPlain;
			}
			set
			{
				// Observers of encryptedTwoFactorDuo are not notified when this property changes,
				// and the reverse holds too. Only the shared "option" event links the two.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuoPlain == value))
				{
					WillChangeValue("encryptedTwoFactorDuoPlain");
					c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorDuoPlain = value;
					DidChangeValue("encryptedTwoFactorDuoPlain");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("encryptedTwoFactorGoogleAuthenticator")]
		public string EncryptedTwoFactorGoogleAuthenticator
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				// An unset value on the options object becomes "", so bound views never get null
				// while an options object is present.
				if (c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticator == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticator;
			}
			set
			{
				// The setter stores the value passed in, null included, so a later read of a
				// stored null returns "".
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticator == value))
				{
					WillChangeValue("encryptedTwoFactorGoogleAuthenticator");
					c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticator = value;
					DidChangeValue("encryptedTwoFactorGoogleAuthenticator");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("encryptedTwoFactorGoogleAuthenticatorPlain")]
		public string EncryptedTwoFactorGoogleAuthenticatorPlain
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticatorPlain == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticatorPlain;
			}
			set
			{
				// Same change guard as its non-Plain partner. Each property compares only against
				// its own stored field.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticatorPlain == value))
				{
					WillChangeValue("encryptedTwoFactorGoogleAuthenticatorPlain");
					c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorGoogleAuthenticatorPlain = value;
					DidChangeValue("encryptedTwoFactorGoogleAuthenticatorPlain");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("encryptedTwoFactorYubiKey")]
		public string EncryptedTwoFactorYubiKey
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				// Same null-to-empty mapping as the other string properties in this class.
				if (c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKey == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKey;
			}
			set
			{
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKey == value))
				{
					WillChangeValue("encryptedTwoFactorYubiKey");
					c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKey = value;
					DidChangeValue("encryptedTwoFactorYubiKey");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("encryptedTwoFactorYubiKeyPlain")]
		public string EncryptedTwoFactorYubiKeyPlain
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKeyPlain == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKeyPlain;
			}
			set
			{
				// Writing the same text twice produces a single set of notifications, from the
				// first write only.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKeyPlain == value))
				{
					WillChangeValue("encryptedTwoFactorYubiKeyPlain");
					c243c40e8506061110f9ed0179cedfe3e.EncryptedTwoFactorYubiKeyPlain = value;
					DidChangeValue("encryptedTwoFactorYubiKeyPlain");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("encryptionInfo")]
		public string EncryptionInfo
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				// Null means no options object, "" means the field is unset, and anything else is
				// returned as stored.
				if (c243c40e8506061110f9ed0179cedfe3e.EncryptionInfo == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EncryptionInfo;
			}
			set
			{
				// The change check, key notifications and the "option" event follow the same order
				// as every other setter here.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EncryptionInfo == value))
				{
					WillChangeValue("encryptionInfo");
					c243c40e8506061110f9ed0179cedfe3e.EncryptionInfo = value;
					DidChangeValue("encryptionInfo");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("ensureKeePassPresent")]
		public bool EnsureKeePassPresent
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.EnsureKeePassPresent;
			}
			set
			{
				// Only an actual flip of the flag is stored and announced. Repeated writes of the
				// current value are ignored.
				if (!(c243c40e8506061110f9ed0179cedfe3e.EnsureKeePassPresent == value))
				{
					WillChangeValue("ensureKeePassPresent");
					c243c40e8506061110f9ed0179cedfe3e.EnsureKeePassPresent = value;
					DidChangeValue("ensureKeePassPresent");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("errorCompany")]
		public string ErrorCompany
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				// The getter returns the stored text or "". Null is returned only when the options
				// object is absent.
				if (c243c40e8506061110f9ed0179cedfe3e.ErrorCompany == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.ErrorCompany;
			}
			set
			{
				// Setting null over a stored "" is a change: the field becomes null, observers are
				// notified, and later reads still show "".
				if (!(c243c40e8506061110f9ed0179cedfe3e.ErrorCompany == value))
				{
					WillChangeValue("errorCompany");
					c243c40e8506061110f9ed0179cedfe3e.ErrorCompany = value;
					DidChangeValue("errorCompany");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("errorEmail")]
		public string ErrorEmail
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.ErrorEmail == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.ErrorEmail;
			}
			set
			{
				// This string passes straight through with no checks on its format. The only test
				// is whether it differs from the stored value.
				if (!(c243c40e8506061110f9ed0179cedfe3e.ErrorEmail == value))
				{
					WillChangeValue("errorEmail");
					c243c40e8506061110f9ed0179cedfe3e.ErrorEmail = value;
					DidChangeValue("errorEmail");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("errorIncludeDiagnostic")]
		public bool ErrorIncludeDiagnostic
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.ErrorIncludeDiagnostic;
			}
			set
			{
				// As with the other boolean options, the setter dereferences the options object
				// without a null check.
				if (!(c243c40e8506061110f9ed0179cedfe3e.ErrorIncludeDiagnostic == value))
				{
					WillChangeValue("errorIncludeDiagnostic");
					c243c40e8506061110f9ed0179cedfe3e.ErrorIncludeDiagnostic = value;
					DidChangeValue("errorIncludeDiagnostic");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("errorName")]
		public string ErrorName
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				// The null-to-empty mapping means a bound view sees "" both for an unset field and
				// for one explicitly set to "".
				if (c243c40e8506061110f9ed0179cedfe3e.ErrorName == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.ErrorName;
			}
			set
			{
				if (!(c243c40e8506061110f9ed0179cedfe3e.ErrorName == value))
				{
					WillChangeValue("errorName");
					c243c40e8506061110f9ed0179cedfe3e.ErrorName = value;
					DidChangeValue("errorName");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("expandSelectionTreeView")]
		public bool ExpandSelectionTreeView
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.ExpandSelectionTreeView;
			}
			set
			{
				// Key-value observers of expandSelectionTreeView are notified only when the stored
				// flag actually changes.
				if (!(c243c40e8506061110f9ed0179cedfe3e.ExpandSelectionTreeView == value))
				{
					WillChangeValue("expandSelectionTreeView");
					c243c40e8506061110f9ed0179cedfe3e.ExpandSelectionTreeView = value;
					DidChangeValue("expandSelectionTreeView");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("favoriteApplyFilter")]
		public bool FavoriteApplyFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.FavoriteApplyFilter;
			}
			set
			{
				// The exported key string is repeated in both notification calls and must match
				// the Export attribute.
				if (!(c243c40e8506061110f9ed0179cedfe3e.FavoriteApplyFilter == value))
				{
					WillChangeValue("favoriteApplyFilter");
					c243c40e8506061110f9ed0179cedfe3e.FavoriteApplyFilter = value;
					DidChangeValue("favoriteApplyFilter");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("favoriteListViewShowGroups")]
		public bool FavoriteListViewShowGroups
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.FavoriteListViewShowGroups;
			}
			set
			{
				// Reads give false without an options object. Writes assume the object is present.
				if (!(c243c40e8506061110f9ed0179cedfe3e.FavoriteListViewShowGroups == value))
				{
					WillChangeValue("favoriteListViewShowGroups");
					c243c40e8506061110f9ed0179cedfe3e.FavoriteListViewShowGroups = value;
					DidChangeValue("favoriteListViewShowGroups");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("favoriteShowSubConnections")]
		public bool FavoriteShowSubConnections
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return false;
				}

				return c243c40e8506061110f9ed0179cedfe3e.FavoriteShowSubConnections;
			}
			set
			{
				// Each write that changes the value produces exactly three notifications, always
				// in the same order: will-change, did-change, then "option".
				if (!(c243c40e8506061110f9ed0179cedfe3e.FavoriteShowSubConnections == value))
				{
					WillChangeValue("favoriteShowSubConnections");
					c243c40e8506061110f9ed0179cedfe3e.FavoriteShowSubConnections = value;
					DidChangeValue("favoriteShowSubConnections");
					OnPropertyChanged("option");
				}
			}
		}

		[Export("filezillaInstallationPath")]
		public string FilezillaInstallationPath
		{
			get
			{
				// Null for a missing options object, "" for an unset path, otherwise the stored
				// path unchanged.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return null;
				}

				if (c243c40e8506061110f9ed0179cedfe3e.FilezillaInstallationPath == null)
				{
					return string.Empty;
				}

				return c243c40e8506061110f9ed0179cedfe3e.FilezillaInstallationPath;
			}
			set
			{
				// The path is stored exactly as given. Nothing here checks that it exists or is
				// well formed.
				if (!(c243c40e8506061110f9ed0179cedfe3e.FilezillaInstallationPath == value))
				{
					WillChangeValue("filezillaInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.FilezillaInstallationPath = value;
					DidChangeValue("filezillaInstallationPath");
					// As in every setter in this class, the closing event uses the shared name
					// "option" rather than this property's own key.
					OnPropertyChanged("option");
				}
			}
		}
	}

}
