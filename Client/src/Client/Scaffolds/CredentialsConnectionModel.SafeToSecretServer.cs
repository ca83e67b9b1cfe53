/*
 * Exposes a set of string settings on the wrapped connection to Cocoa key-value coding, so AppKit
 * bindings can read and write them by key. Every property follows one pattern. The getter returns
 * null when no connection is attached, and otherwise the stored value with null turned into an
 * empty string. The setter writes through to the connection only when the value differs, wrapping
 * the write in manual key-value-observing change calls and then calling OnPropertyChanged with the
 * property name plus "Set".
 */
using AppKit;
using Foundation;
using MSTSCLib;

using Daldevel.Crypto;
using Daldevel.IdentityModel;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.ExternalCredentialProviders;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel : NSObject
	{
		/// <summary>
		/// The exported key is the name Objective-C bindings use for this property. It must match
		/// the strings passed to WillChangeValue and DidChangeValue below, or observers bound to
		/// this key will not learn of changes.
		/// </summary>
		[Export ("safeKeePassPassword")]
		public string SafeKeePassPassword {
			get {
				// Returning null here, rather than an empty string, lets a binding tell "no
				// connection loaded" apart from "connection with an empty value".
				if (this.connection == null)
					return null;

				// A null stored on the connection reads as "", so bound text fields never receive
				// nil while a connection is present.
				return this.connection.SafeKeePassPassword ?? string.Empty;
			}
			// The setter reads this.connection without a null check, so a connection must already
			// be attached before any value is written.
			set {
				// This compares against the raw stored value, not the coalesced getter result. If
				// null is stored and the UI writes "", the values differ, so "" is stored and
				// notifications fire. Writing the same text twice fires them only once.
				if (this.connection.SafeKeePassPassword != value) {
					// WillChangeValue comes before the assignment and DidChangeValue after it, so
					// key-value observers can see the old value before the change and the new one
					// after.
					WillChangeValue ("safeKeePassPassword");
					this.connection.SafeKeePassPassword = value;
					DidChangeValue ("safeKeePassPassword");
					// OnPropertyChanged runs after the key-value-observing pair and receives the
					// property name with a "Set" suffix, not the exported key.
					OnPropertyChanged("SafeKeePassPasswordSet");
				}
			}
		}

		/// <summary>
		/// Same contract as the property above: getter null only without a connection, setter
		/// guarded by an inequality check and followed by key-value-observing and "Set"
		/// notifications.
		/// </summary>
		[Export ("safeKeeperPassword")]
		public string SafeKeeperPassword {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeKeeperPassword ?? string.Empty;
			}
			set {
				// String inequality in C# compares by value and ordinally. Writing "Secret" over
				// "secret" counts as a change and fires all three notifications.
				if (this.connection.SafeKeeperPassword != value) {
					WillChangeValue ("safeKeeperPassword");
					this.connection.SafeKeeperPassword = value;
					DidChangeValue ("safeKeeperPassword");
					OnPropertyChanged ("SafeKeeperPasswordSet");
				}
			}
		}

		[Export ("safeMatesoPasswordSafePassword")]
		public string SafeMatesoPasswordSafePassword {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeMatesoPasswordSafePassword ?? string.Empty;
			}
			set {
				if (this.connection.SafeMatesoPasswordSafePassword != value) {
					WillChangeValue ("safeMatesoPasswordSafePassword");
					this.connection.SafeMatesoPasswordSafePassword = value;
					DidChangeValue ("safeMatesoPasswordSafePassword");
					OnPropertyChanged("SafeMatesoPasswordSafePasswordSet");
				}
			}
		}

		/// <summary>
		/// Same pattern. Because the value is an opaque string here, no trimming or validation
		/// happens before it reaches the connection.
		/// </summary>
		[Export ("safeOTPKey")]
		public string SafeOTPKey {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeOTPKey ?? string.Empty;
			}
			set {
				if (this.connection.SafeOTPKey != value) {
					WillChangeValue ("safeOTPKey");
					this.connection.SafeOTPKey = value;
					DidChangeValue ("safeOTPKey");
					OnPropertyChanged("SafeOTPKeySet");
				}
			}
		}

		/// <summary>
		/// The exported key is the property name with a lowercase first letter. Renaming one
		/// without the other breaks Cocoa bindings that look the property up by key.
		/// </summary>
		[Export ("safePassPortalOrganizationPassphrase")]
		public string SafePassPortalOrganizationPassphrase {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePassPortalOrganizationPassphrase ?? string.Empty;
			}
			set {
				if (this.connection.SafePassPortalOrganizationPassphrase != value) {
					WillChangeValue ("safePassPortalOrganizationPassphrase");
					this.connection.SafePassPortalOrganizationPassphrase = value;
					DidChangeValue ("safePassPortalOrganizationPassphrase");
					OnPropertyChanged("SafePassPortalOrganizationPassphraseSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as the properties above.
		/// </summary>
		[Export ("safePassPortalPassword")]
		public string SafePassPortalPassword {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePassPortalPassword ?? string.Empty;
			}
			set {
				if (this.connection.SafePassPortalPassword != value) {
					WillChangeValue ("safePassPortalPassword");
					this.connection.SafePassPortalPassword = value;
					DidChangeValue ("safePassPortalPassword");
					OnPropertyChanged("SafePassPortalPasswordSet");
				}
			}
		}

		/// <summary>
		/// Same contract. The key given to Export, WillChangeValue and DidChangeValue is the same
		/// literal, and all three must change together.
		/// </summary>
		[Export ("safePassword")]
		public string SafePassword {			     
			get {
				if (this.connection == null)
					return null;

				// Example: if the connection holds null, bindings read ""; if it holds "pw", they
				// read "pw".
				return this.connection.SafePassword ?? string.Empty;
			}
			set {
				if (this.connection.SafePassword != value) {
					WillChangeValue ("safePassword");
					this.connection.SafePassword = value;
					DidChangeValue ("safePassword");
					OnPropertyChanged ("SafePasswordSet");
				}
			}
		}

		/// <summary>
		/// Same pattern as the other wrappers in this class.
		/// </summary>
		[Export ("safePasswordstateAPIKey")]
		public string SafePasswordstateAPIKey {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePasswordstateAPIKey ?? string.Empty;
			}
			set {
				if (this.connection.SafePasswordstateAPIKey != value) {
					WillChangeValue ("safePasswordstateAPIKey");
					this.connection.SafePasswordstateAPIKey = value;
					DidChangeValue ("safePasswordstateAPIKey");
					OnPropertyChanged("SafePasswordstateAPIKeySet");
				}
			}
		}

		/// <summary>
		/// Same pattern. Setting null over a stored "abc" counts as a change, so null is stored and
		/// later reads return "".
		/// </summary>
		[Export ("safePasswordstatePassword")]
		public string SafePasswordstatePassword {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePasswordstatePassword ?? string.Empty;
			}
			set {
				if (this.connection.SafePasswordstatePassword != value) {
					WillChangeValue ("safePasswordstatePassword");
					this.connection.SafePasswordstatePassword = value;
					DidChangeValue ("safePasswordstatePassword");
					OnPropertyChanged("SafePasswordstatePasswordSet");
				}
			}
		}

		/// <summary>
		/// Same pattern as the other wrappers.
		/// </summary>
		[Export ("safePleasantPasswordServerPassword")]
		public string SafePleasantPasswordServerPassword {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePleasantPasswordServerPassword ?? string.Empty;
			}
			set {
				if (this.connection.SafePleasantPasswordServerPassword != value) {
					WillChangeValue ("safePleasantPasswordServerPassword");
					this.connection.SafePleasantPasswordServerPassword = value;
					DidChangeValue ("safePleasantPasswordServerPassword");
					OnPropertyChanged("SafePleasantPasswordServerPasswordSet");
				}
			}
		}

		/// <summary>
		/// Same pattern. The whole string is compared on each write, so a long value that is set
		/// again unchanged produces no notifications.
		/// </summary>
		[Export ("safePrivateKeyData")]
		public string SafePrivateKeyData {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePrivateKeyData ?? string.Empty;
			}
			set {
				if (this.connection.SafePrivateKeyData != value) {
					WillChangeValue ("safePrivateKeyData");
					this.connection.SafePrivateKeyData = value;
					DidChangeValue ("safePrivateKeyData");
					OnPropertyChanged("SafePrivateKeyDataSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safePrivateKeyOverridePassword")]
		public string SafePrivateKeyOverridePassword {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePrivateKeyOverridePassword ?? string.Empty;
			}
			set {
				if (this.connection.SafePrivateKeyOverridePassword != value) {
					WillChangeValue ("safePrivateKeyOverridePassword");
					this.connection.SafePrivateKeyOverridePassword = value;
					DidChangeValue ("safePrivateKeyOverridePassword");
					OnPropertyChanged("SafePrivateKeyOverridePasswordSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safePrivateKeyPassPhrase")]
		public string SafePrivateKeyPassPhrase {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafePrivateKeyPassPhrase ?? string.Empty;
			}
			set {
				if (this.connection.SafePrivateKeyPassPhrase != value) {
					WillChangeValue ("safePrivateKeyPassPhrase");
					this.connection.SafePrivateKeyPassPhrase = value;
					DidChangeValue ("safePrivateKeyPassPhrase");
					OnPropertyChanged("SafePrivateKeyPassPhraseSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safeRoboFormPassword")]
		public string SafeRoboFormPassword {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeRoboFormPassword ?? string.Empty;
			}
			set {
				if (this.connection.SafeRoboFormPassword != value) {
					WillChangeValue ("safeRoboFormPassword");
					this.connection.SafeRoboFormPassword = value;
					DidChangeValue ("safeRoboFormPassword");
					OnPropertyChanged("SafeRoboFormPasswordSet");
				}
			}
		}

		/// <summary>
		/// Same pattern. With no connection attached, a binding reading this key gets null and
		/// shows nothing.
		/// </summary>
		[Export ("safeRSASecurIDPin")]
		public string SafeRSASecurIDPin {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeRSASecurIDPin ?? string.Empty;
			}
			set {
				if (this.connection.SafeRSASecurIDPin != value) {
					WillChangeValue ("safeRSASecurIDPin");
					this.connection.SafeRSASecurIDPin = value;
					DidChangeValue ("safeRSASecurIDPin");
					OnPropertyChanged("SafeRSASecurIDPinSet");
				}
			}
		}

		/// <summary>
		/// Same pattern. The "Set"-suffixed name passed to OnPropertyChanged is built from the
		/// property name, not from the exported key.
		/// </summary>
		[Export ("safeSecretServerPrivateKeyModePassword")]
		public string SafeSecretServerPrivateKeyModePassword {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeSecretServerPrivateKeyModePassword ?? string.Empty;
			}
			set {
				if (this.connection.SafeSecretServerPrivateKeyModePassword != value) {
					WillChangeValue ("safeSecretServerPrivateKeyModePassword");
					this.connection.SafeSecretServerPrivateKeyModePassword = value;
					DidChangeValue ("safeSecretServerPrivateKeyModePassword");
					OnPropertyChanged("SafeSecretServerPrivateKeyModePasswordSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safeStickyPasswordPassword")]
		public string SafeStickyPasswordPassword {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeStickyPasswordPassword ?? string.Empty;
			}
			set {
				if (this.connection.SafeStickyPasswordPassword != value) {
					WillChangeValue ("safeStickyPasswordPassword");
					this.connection.SafeStickyPasswordPassword = value;
					DidChangeValue ("safeStickyPasswordPassword");
					OnPropertyChanged("SafeStickyPasswordPasswordSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safeTrueKeyPassword")]
		public string SafeTrueKeyPassword {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeTrueKeyPassword ?? string.Empty;
			}
			set {
				if (this.connection.SafeTrueKeyPassword != value) {
					WillChangeValue ("safeTrueKeyPassword");
					this.connection.SafeTrueKeyPassword = value;
					DidChangeValue ("safeTrueKeyPassword");
					OnPropertyChanged("SafeTrueKeyPasswordSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safeZohoVaultPassphrase")]
		public string SafeZohoVaultPassphrase {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeZohoVaultPassphrase ?? string.Empty;
			}
			set {
				if (this.connection.SafeZohoVaultPassphrase != value) {
					WillChangeValue ("safeZohoVaultPassphrase");
					this.connection.SafeZohoVaultPassphrase = value;
					DidChangeValue ("safeZohoVaultPassphrase");
					OnPropertyChanged("SafeZohoVaultPassphraseSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("safeZohoVaultPassword")]
		public string SafeZohoVaultPassword {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SafeZohoVaultPassword ?? string.Empty;
			}
			set {
				if (this.connection.SafeZohoVaultPassword != value) {
					WillChangeValue ("safeZohoVaultPassword");
					this.connection.SafeZohoVaultPassword = value;
					DidChangeValue ("safeZohoVaultPassword");
					OnPropertyChanged("SafeZohoVaultPasswordSet");
				}
			}
		}

		/// <summary>
		/// These properties have no "Safe" prefix but follow the same rules: null without a
		/// connection, "" for a stored null, and notifications only on an actual change.
		/// </summary>
		[Export ("secretServerDomain")]
		public string SecretServerDomain {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerDomain ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerDomain != value) {
					WillChangeValue ("secretServerDomain");
					this.connection.SecretServerDomain = value;
					DidChangeValue ("secretServerDomain");
					OnPropertyChanged("SecretServerDomainSet");
				}
			}
		}

		/// <summary>
		/// Same pattern as the other wrappers in this class.
		/// </summary>
		[Export ("secretServerDomainField")]
		public string SecretServerDomainField {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerDomainField ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerDomainField != value) {
					WillChangeValue ("secretServerDomainField");
					this.connection.SecretServerDomainField = value;
					DidChangeValue ("secretServerDomainField");
					OnPropertyChanged("SecretServerDomainFieldSet");
				}
			}
		}

		/// <summary>
		/// Same pattern. Example: stored "a", UI writes "a", so nothing happens; UI writes "b", so
		/// the value is stored and the three notifications run in order.
		/// </summary>
		[Export ("secretServerFilter")]
		public string SecretServerFilter {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerFilter ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerFilter != value) {
					WillChangeValue ("secretServerFilter");
					this.connection.SecretServerFilter = value;
					DidChangeValue ("secretServerFilter");
					OnPropertyChanged("SecretServerFilterSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("secretServerName")]
		public string SecretServerName {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerName ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerName != value) {
					WillChangeValue ("secretServerName");
					this.connection.SecretServerName = value;
					DidChangeValue ("secretServerName");
					OnPropertyChanged("SecretServerNameSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("secretServerOrganization")]
		public string SecretServerOrganization {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerOrganization ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerOrganization != value) {
					WillChangeValue ("secretServerOrganization");
					this.connection.SecretServerOrganization = value;
					DidChangeValue ("secretServerOrganization");
					OnPropertyChanged("SecretServerOrganizationSet");
				}
			}
		}

		/// <summary>
		/// Same getter and setter contract as above.
		/// </summary>
		[Export ("secretServerPasswordField")]
		public string SecretServerPasswordField {			     
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerPasswordField ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerPasswordField != value) {
					WillChangeValue ("secretServerPasswordField");
					this.connection.SecretServerPasswordField = value;
					DidChangeValue ("secretServerPasswordField");
					OnPropertyChanged("SecretServerPasswordFieldSet");
				}
			}
		}

		/// <summary>
		/// Same pattern. The key-value-observing key and the "Set" name must be kept in step with
		/// the property name if it is renamed.
		/// </summary>
		[Export ("secretServerPrivateKeyModeDomain")]
		public string SecretServerPrivateKeyModeDomain {
			get {
				if (this.connection == null)
					return null;

				return this.connection.SecretServerPrivateKeyModeDomain ?? string.Empty;
			}
			set {
				if (this.connection.SecretServerPrivateKeyModeDomain != value) {
					WillChangeValue ("secretServerPrivateKeyModeDomain");
					this.connection.SecretServerPrivateKeyModeDomain = value;
					DidChangeValue ("secretServerPrivateKeyModeDomain");
					OnPropertyChanged("SecretServerPrivateKeyModeDomainSet");
				}
			}
		}
	}
}
