/*
 * Exposes credential settings for several password-manager and one-time-password providers as
 * key-value-coding properties on an NSObject. Each property forwards to a member of the same name
 * on the object held in cc23c438bf8fd003014b7bcac03830f33. Getters return a default (null, false
 * or 0) when that object is null, and most string getters turn a stored null into an empty string.
 * Every setter writes only when the new value differs. It brackets the write with WillChangeValue
 * and DidChangeValue for the exported key, then calls OnPropertyChanged with that same key. One
 * property converts between a stored integer client ID and its text form.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using AppKit;

namespace Client.Scaffolds {
	public partial class CredentialsConnectionModel : NSObject
	{
		/// <summary>
		/// The Export name is the key that Cocoa bindings and key-value observers use. It must
		/// match the strings passed to WillChangeValue, DidChangeValue and OnPropertyChanged below,
		/// or observers of this key get no change notification.
		/// </summary>
		[Export("matesoPasswordSafeUseMyAccountSettings")]
		public bool MatesoPasswordSafeUseMyAccountSettings {
			// With no backing object this flag reads as false, which looks the same as a stored
			// false.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? false : cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeUseMyAccountSettings;
			set {
				// The setter reads the backing object without a null check, so that object must be
				// set before any value is assigned; only the getters tolerate its absence.
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeUseMyAccountSettings != value)
				{
					// WillChangeValue has to run before the assignment and DidChangeValue after
					// it, so that key-value observers can capture both the old and the new value.
					// OnPropertyChanged runs last, once the new value is already stored.
					WillChangeValue("matesoPasswordSafeUseMyAccountSettings");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeUseMyAccountSettings = value;
					DidChangeValue("matesoPasswordSafeUseMyAccountSettings");
					// The whole block is skipped when the value is unchanged, so assigning the
					// same value twice raises no notification of any kind.
					OnPropertyChanged("matesoPasswordSafeUseMyAccountSettings");
				}
			}
		}

		[Export("matesoPasswordSafeUsername")]
		public string MatesoPasswordSafeUsername {
			// The conditional operator binds looser than ??, so this reads as "no backing object
			// gives null, otherwise a null stored value gives an empty string". For example, a
			// null backing object returns null, a stored null returns "", and a stored "admin"
			// returns "admin".
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeUsername ?? string.Empty;
			set {
				// String inequality compares by value, and null differs from "". If the stored
				// value is null the getter already shows "", yet assigning "" still stores "" and
				// fires all three notifications.
				if (cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeUsername != value)
				{
					WillChangeValue("matesoPasswordSafeUsername");
					cc23c438bf8fd003014b7bcac03830f33.MatesoPasswordSafeUsername = value;
					DidChangeValue("matesoPasswordSafeUsername");
					OnPropertyChanged("matesoPasswordSafeUsername");
				}
			}
		}

		[Export("mnemonicPassword")]
		public string MnemonicPassword {
			// The password passes through exactly as stored; apart from the null-to-empty
			// substitution, this property does no transformation.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.MnemonicPassword ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.MnemonicPassword != value)
				{
					WillChangeValue("mnemonicPassword");
					cc23c438bf8fd003014b7bcac03830f33.MnemonicPassword = value;
					DidChangeValue("mnemonicPassword");
					OnPropertyChanged("mnemonicPassword");
				}
			}
		}

		[Export("onePasswordAccountId")]
		public string OnePasswordAccountId {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordAccountId ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordAccountId != value)
				{
					WillChangeValue("onePasswordAccountId");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordAccountId = value;
					DidChangeValue("onePasswordAccountId");
					OnPropertyChanged("onePasswordAccountId");
				}
			}
		}

		[Export("onePasswordAccountName")]
		public string OnePasswordAccountName {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordAccountName ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordAccountName != value)
				{
					WillChangeValue("onePasswordAccountName");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordAccountName = value;
					DidChangeValue("onePasswordAccountName");
					OnPropertyChanged("onePasswordAccountName");
				}
			}
		}

		[Export("onePasswordAlwaysPromptForPassword")]
		public bool OnePasswordAlwaysPromptForPassword {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? false : cc23c438bf8fd003014b7bcac03830f33.OnePasswordAlwaysPromptForPassword;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordAlwaysPromptForPassword != value)
				{
					WillChangeValue("onePasswordAlwaysPromptForPassword");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordAlwaysPromptForPassword = value;
					DidChangeValue("onePasswordAlwaysPromptForPassword");
					OnPropertyChanged("onePasswordAlwaysPromptForPassword");
				}
			}
		}

		[Export("onePasswordDatabase")]
		public string OnePasswordDatabase {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabase ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabase != value)
				{
					WillChangeValue("onePasswordDatabase");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabase = value;
					DidChangeValue("onePasswordDatabase");
					OnPropertyChanged("onePasswordDatabase");
				}
			}
		}

		[Export("onePasswordDatabasePassword")]
		public string OnePasswordDatabasePassword {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabasePassword ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabasePassword != value)
				{
					WillChangeValue("onePasswordDatabasePassword");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabasePassword = value;
					DidChangeValue("onePasswordDatabasePassword");
					OnPropertyChanged("onePasswordDatabasePassword");
				}
			}
		}

		[Export("onePasswordDatabaseSafePassword")]
		public string OnePasswordDatabaseSafePassword {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabaseSafePassword ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabaseSafePassword != value)
				{
					WillChangeValue("onePasswordDatabaseSafePassword");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordDatabaseSafePassword = value;
					DidChangeValue("onePasswordDatabaseSafePassword");
					OnPropertyChanged("onePasswordDatabaseSafePassword");
				}
			}
		}

		[Export("onePasswordName")]
		public string OnePasswordName {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordName ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordName != value)
				{
					WillChangeValue("onePasswordName");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordName = value;
					DidChangeValue("onePasswordName");
					OnPropertyChanged("onePasswordName");
				}
			}
		}

		[Export("onePasswordSafeSecretKey")]
		public string OnePasswordSafeSecretKey {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordSafeSecretKey ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordSafeSecretKey != value)
				{
					WillChangeValue("onePasswordSafeSecretKey");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordSafeSecretKey = value;
					DidChangeValue("onePasswordSafeSecretKey");
					OnPropertyChanged("onePasswordSafeSecretKey");
				}
			}
		}

		[Export("onePasswordSecretKey")]
		public string OnePasswordSecretKey {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordSecretKey ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordSecretKey != value)
				{
					WillChangeValue("onePasswordSecretKey");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordSecretKey = value;
					DidChangeValue("onePasswordSecretKey");
					OnPropertyChanged("onePasswordSecretKey");
				}
			}
		}

		[Export("onePasswordUseMyAccountSettings")]
		public bool OnePasswordUseMyAccountSettings {
			// Only this one key is notified when the flag changes. Fields whose meaning depends on
			// it are not re-announced, so bindings showing them refresh only through their own
			// keys.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? false : cc23c438bf8fd003014b7bcac03830f33.OnePasswordUseMyAccountSettings;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordUseMyAccountSettings != value)
				{
					WillChangeValue("onePasswordUseMyAccountSettings");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordUseMyAccountSettings = value;
					DidChangeValue("onePasswordUseMyAccountSettings");
					OnPropertyChanged("onePasswordUseMyAccountSettings");
				}
			}
		}

		[Export("onePasswordUsername")]
		public string OnePasswordUsername {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordUsername ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordUsername != value)
				{
					WillChangeValue("onePasswordUsername");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordUsername = value;
					DidChangeValue("onePasswordUsername");
					OnPropertyChanged("onePasswordUsername");
				}
			}
		}

		[Export("onePasswordUuid")]
		public string OnePasswordUuid {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordUuid ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordUuid != value)
				{
					WillChangeValue("onePasswordUuid");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordUuid = value;
					DidChangeValue("onePasswordUuid");
					OnPropertyChanged("onePasswordUuid");
				}
			}
		}

		[Export("onePasswordVaultID")]
		public string OnePasswordVaultID {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordVaultID ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordVaultID != value)
				{
					WillChangeValue("onePasswordVaultID");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordVaultID = value;
					DidChangeValue("onePasswordVaultID");
					OnPropertyChanged("onePasswordVaultID");
				}
			}
		}

		[Export("onePasswordWebDomainField")]
		public string OnePasswordWebDomainField {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebDomainField ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebDomainField != value)
				{
					WillChangeValue("onePasswordWebDomainField");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebDomainField = value;
					DidChangeValue("onePasswordWebDomainField");
					OnPropertyChanged("onePasswordWebDomainField");
				}
			}
		}

		[Export("onePasswordWebUrl")]
		public string OnePasswordWebUrl {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebUrl ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebUrl != value)
				{
					WillChangeValue("onePasswordWebUrl");
					cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebUrl = value;
					DidChangeValue("onePasswordWebUrl");
					OnPropertyChanged("onePasswordWebUrl");
				}
			}
		}

		[Export("oTPCounter")]
		public int OTPCounter {
			// With no backing object the counter reads as 0, the same as a stored 0. Because the
			// setter compares plain ints, assigning 0 to a stored 0 does nothing.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? 0 : cc23c438bf8fd003014b7bcac03830f33.OTPCounter;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OTPCounter != value)
				{
					// The key keeps the exported casing "oTPCounter", with only the first letter
					// lowered. Observers must use that exact spelling; "otpCounter" would not
					// match.
					WillChangeValue("oTPCounter");
					cc23c438bf8fd003014b7bcac03830f33.OTPCounter = value;
					DidChangeValue("oTPCounter");
					OnPropertyChanged("oTPCounter");
				}
			}
		}

		[Export("oTPKey")]
		public string OTPKey {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OTPKey ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OTPKey != value)
				{
					WillChangeValue("oTPKey");
					cc23c438bf8fd003014b7bcac03830f33.OTPKey = value;
					DidChangeValue("oTPKey");
					OnPropertyChanged("oTPKey");
				}
			}
		}

		[Export("oTPQRCodeAccountName")]
		public string OTPQRCodeAccountName {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OTPQRCodeAccountName ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OTPQRCodeAccountName != value)
				{
					WillChangeValue("oTPQRCodeAccountName");
					cc23c438bf8fd003014b7bcac03830f33.OTPQRCodeAccountName = value;
					DidChangeValue("oTPQRCodeAccountName");
					OnPropertyChanged("oTPQRCodeAccountName");
				}
			}
		}

		[Export("oTPQRCodeApplicationName")]
		public string OTPQRCodeApplicationName {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.OTPQRCodeApplicationName ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OTPQRCodeApplicationName != value)
				{
					WillChangeValue("oTPQRCodeApplicationName");
					cc23c438bf8fd003014b7bcac03830f33.OTPQRCodeApplicationName = value;
					DidChangeValue("oTPQRCodeApplicationName");
					OnPropertyChanged("oTPQRCodeApplicationName");
				}
			}
		}

		[Export("oTPTimeStep")]
		public int OTPTimeStep {
			// The time step is forwarded without checks, so zero or negative values are stored as
			// given; this layer applies no range rule.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? 0 : cc23c438bf8fd003014b7bcac03830f33.OTPTimeStep;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.OTPTimeStep != value)
				{
					WillChangeValue("oTPTimeStep");
					cc23c438bf8fd003014b7bcac03830f33.OTPTimeStep = value;
					DidChangeValue("oTPTimeStep");
					OnPropertyChanged("oTPTimeStep");
				}
			}
		}

		[Export("passPortalEndPoint")]
		public string PassPortalEndPoint {
			// The endpoint text is stored exactly as entered, with no URL parsing, trimming or
			// validation here.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.PassPortalEndPoint ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.PassPortalEndPoint != value)
				{
					WillChangeValue("passPortalEndPoint");
					cc23c438bf8fd003014b7bcac03830f33.PassPortalEndPoint = value;
					DidChangeValue("passPortalEndPoint");
					OnPropertyChanged("passPortalEndPoint");
				}
			}
		}

		[Export("passPortalOrganizationPassphrase")]
		public string PassPortalOrganizationPassphrase {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.PassPortalOrganizationPassphrase ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.PassPortalOrganizationPassphrase != value)
				{
					WillChangeValue("passPortalOrganizationPassphrase");
					cc23c438bf8fd003014b7bcac03830f33.PassPortalOrganizationPassphrase = value;
					DidChangeValue("passPortalOrganizationPassphrase");
					OnPropertyChanged("passPortalOrganizationPassphrase");
				}
			}
		}

		[Export("passPortalPassword")]
		public string PassPortalPassword {
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.PassPortalPassword ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPassword != value)
				{
					WillChangeValue("passPortalPassword");
					cc23c438bf8fd003014b7bcac03830f33.PassPortalPassword = value;
					DidChangeValue("passPortalPassword");
					OnPropertyChanged("passPortalPassword");
				}
			}
		}

		[Export("passPortalPasswordClientID")]
		public string PassPortalPasswordClientID {
			// The stored ID is an int shown as text. A negative value such as -1 reads as "", 42
			// reads as "42", and a null backing object reads as null. A stored -5 therefore also
			// reads as "".
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientID < 0 ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientID.ToString();
			set {
				// Any text that does not parse as a 32-bit integer maps to -1 before the
				// comparison. That includes null, "", "abc" and the out-of-range "3000000000", so
				// clearing the field and typing invalid text both store -1 and read back as "".
				// int.TryParse accepts surrounding whitespace and a leading sign, so " 7 " stores
				// 7. Because the parsed numbers are compared, typing "007" over a stored 7 changes
				// nothing and sends no notification, and the getter keeps returning "7".
				if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientID != (int.TryParse(value, out var clientID) ? clientID : -1))
				{
					WillChangeValue("passPortalPasswordClientID");
					// The text is parsed a second time using the same rule, so the value stored is
					// always the one just compared.
					cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientID = int.TryParse(value, out clientID) ? clientID : -1;
					DidChangeValue("passPortalPasswordClientID");
					OnPropertyChanged("passPortalPasswordClientID");
				}
			}
		}

		[Export("passPortalPasswordClientName")]
		public string PassPortalPasswordClientName {
			// The client name is held apart from the numeric client ID above. Setting one neither
			// updates nor notifies the other, so keeping them consistent is up to the caller.
			get => cc23c438bf8fd003014b7bcac03830f33 == null ? null : cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientName ?? string.Empty;
			set {
				if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientName != value)
				{
					WillChangeValue("passPortalPasswordClientName");
					cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordClientName = value;
					DidChangeValue("passPortalPasswordClientName");
					OnPropertyChanged("passPortalPasswordClientName");
				}
			}
		}
	}
}
