/*
 * Exposes the fields of a wrapped connection entry to Cocoa key-value coding and bindings, as
 * properties on an NSObject subclass, each exported under a lower-camel key. Getters read straight
 * through to baseObject. A missing object gives null or the type default, and a missing string
 * gives an empty string. Setters write through to the same object only when the value differs.
 * They bracket the write with WillChangeValue and DidChangeValue under the exported key, then call
 * OnPropertyChanged with that key. Some keys, such as the control ids and the proxy settings, are
 * read-only here.
 */
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class DataEntryConnectionModel : NSObject
	{
        /// <summary>
        /// The wrapped entry that owns every value below. This part never assigns it, so it holds
        /// nothing until it is set elsewhere in the class. While it is null, every getter returns
        /// null or a default instead of throwing.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.DataEntryConnection baseObject;

		/// <summary>
		/// The exported key is the name that Objective-C code and bindings use. It is the property
		/// name with its first letter lowered, which is why OTP becomes "oTP" in later keys. There
		/// is no setter, so this key can only be read.
		/// </summary>
		[Export("mobileUserNameControlId")]
		public string MobileUserNameControlId 
		{ 
			// There are three outcomes. No wrapped object gives null, a wrapped object with a null
			// id gives "", and otherwise the stored string is returned. A caller can therefore
			// tell a missing object apart from an unset field.
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.MobileUserNameControlId == null) return string.Empty;
				return this.baseObject.MobileUserNameControlId; 
			}
		}

		[Export("noMerge")]
		public bool NoMerge 
		{ 
			// A null wrapped object reads as false, the same as a stored false, so this getter
			// cannot tell the two cases apart.
			get
			{
				if (this.baseObject == null) return default(bool);
				return this.baseObject.NoMerge; 
			}

			// Unlike the getter, the setter reads baseObject with no null check, so it may only be
			// called once the wrapped object is set.
			set
			{
				// Equal values skip the whole block with no notification, so re-assigning the
				// current value does not fire observers.
				if (this.baseObject.NoMerge != value)
				{
					// Will and Did must pair with the same key as the Export attribute so that
					// observers registered for "noMerge" are told. The store sits between the two
					// calls so the change is bracketed.
					WillChangeValue("noMerge");
					this.baseObject.NoMerge = value; 
					DidChangeValue("noMerge");
					// This runs only after DidChangeValue, once the new value is in place, so
					// whatever it triggers sees the updated state.
					OnPropertyChanged("noMerge");
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as noMerge: false when there is no object, and a notifying
		/// setter that skips unchanged values.
		/// </summary>
		[Export("onlySendPasswordInPasswordField")]
		public bool OnlySendPasswordInPasswordField 
		{ 
			get
			{
				if (this.baseObject == null) return default(bool);
				return this.baseObject.OnlySendPasswordInPasswordField; 
			}

			set
			{
				if (this.baseObject.OnlySendPasswordInPasswordField != value)
				{
					WillChangeValue("onlySendPasswordInPasswordField");
					this.baseObject.OnlySendPasswordInPasswordField = value; 
					DidChangeValue("onlySendPasswordInPasswordField");
					OnPropertyChanged("onlySendPasswordInPasswordField");
				}
			}
		}

		/// <summary>
		/// Read-only like mobileUserNameControlId. A null object gives null and a null id gives "".
		/// </summary>
		[Export("oTPControlId")]
		public string OTPControlId 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.OTPControlId == null) return string.Empty;
				return this.baseObject.OTPControlId; 
			}
		}

		/// <summary>
		/// Readable and writable. The key spells OTP as "oTP", and the string passed to the change
		/// calls must keep that exact spelling to reach observers of this key.
		/// </summary>
		[Export("oTPCredentialId")]
		public string OTPCredentialId 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.OTPCredentialId == null) return string.Empty;
				return this.baseObject.OTPCredentialId; 
			}

			// String != compares by value, not by reference, so two distinct strings with the same
			// text count as unchanged and nothing is written.
			set
			{
				// For example, a stored null and an incoming "" differ, so observers are told of a
				// change although the getter returned "" both before and after. A stored "" with
				// an incoming null behaves the same way in reverse.
				if (this.baseObject.OTPCredentialId != value)
				{
					WillChangeValue("oTPCredentialId");
					this.baseObject.OTPCredentialId = value; 
					DidChangeValue("oTPCredentialId");
					OnPropertyChanged("oTPCredentialId");
				}
			}
		}

		/// <summary>
		/// Uses the same null-to-empty getter and notifying setter as the other string keys, under
		/// its own "oTP"-prefixed key.
		/// </summary>
		[Export("oTPPrivateVaultSearchString")]
		public string OTPPrivateVaultSearchString 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.OTPPrivateVaultSearchString == null) return string.Empty;
				return this.baseObject.OTPPrivateVaultSearchString; 
			}

			set
			{
				if (this.baseObject.OTPPrivateVaultSearchString != value)
				{
					WillChangeValue("oTPPrivateVaultSearchString");
					this.baseObject.OTPPrivateVaultSearchString = value; 
					DidChangeValue("oTPPrivateVaultSearchString");
					OnPropertyChanged("oTPPrivateVaultSearchString");
				}
			}
		}

		/// <summary>
		/// The passport keys from here to passportNumber share one pattern. A null object yields
		/// null, an unset field yields "", and each write notifies under its own key only.
		/// </summary>
		[Export("passportCountryCode")]
		public string PassportCountryCode 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PassportCountryCode == null) return string.Empty;
				return this.baseObject.PassportCountryCode; 
			}

			set
			{
				if (this.baseObject.PassportCountryCode != value)
				{
					WillChangeValue("passportCountryCode");
					this.baseObject.PassportCountryCode = value; 
					DidChangeValue("passportCountryCode");
					OnPropertyChanged("passportCountryCode");
				}
			}
		}

		[Export("passportFirstName")]
		public string PassportFirstName 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PassportFirstName == null) return string.Empty;
				return this.baseObject.PassportFirstName; 
			}

			set
			{
				if (this.baseObject.PassportFirstName != value)
				{
					WillChangeValue("passportFirstName");
					this.baseObject.PassportFirstName = value; 
					DidChangeValue("passportFirstName");
					OnPropertyChanged("passportFirstName");
				}
			}
		}

		[Export("passportLastName")]
		public string PassportLastName 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PassportLastName == null) return string.Empty;
				return this.baseObject.PassportLastName; 
			}

			set
			{
				if (this.baseObject.PassportLastName != value)
				{
					WillChangeValue("passportLastName");
					this.baseObject.PassportLastName = value; 
					DidChangeValue("passportLastName");
					OnPropertyChanged("passportLastName");
				}
			}
		}

		[Export("passportMiddleName")]
		public string PassportMiddleName 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PassportMiddleName == null) return string.Empty;
				return this.baseObject.PassportMiddleName; 
			}

			set
			{
				if (this.baseObject.PassportMiddleName != value)
				{
					WillChangeValue("passportMiddleName");
					this.baseObject.PassportMiddleName = value; 
					DidChangeValue("passportMiddleName");
					OnPropertyChanged("passportMiddleName");
				}
			}
		}

		/// <summary>
		/// The number is held and compared as a string, so this wrapper accepts any text and
		/// applies no format check.
		/// </summary>
		[Export("passportNumber")]
		public string PassportNumber 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PassportNumber == null) return string.Empty;
				return this.baseObject.PassportNumber; 
			}

			set
			{
				if (this.baseObject.PassportNumber != value)
				{
					WillChangeValue("passportNumber");
					this.baseObject.PassportNumber = value; 
					DidChangeValue("passportNumber");
					OnPropertyChanged("passportNumber");
				}
			}
		}

		/// <summary>
		/// The value passes through unchanged in both directions. The getter hands out the stored
		/// string, or "" when none is stored.
		/// </summary>
		[Export("password")]
		public string Password 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.Password == null) return string.Empty;
				return this.baseObject.Password; 
			}

			set
			{
				if (this.baseObject.Password != value)
				{
					WillChangeValue("password");
					this.baseObject.Password = value; 
					DidChangeValue("password");
					OnPropertyChanged("password");
				}
			}
		}

		/// <summary>
		/// Read-only: only a getter is exported for this key, unlike the password key above it.
		/// </summary>
		[Export("passwordControlId")]
		public string PasswordControlId 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PasswordControlId == null) return string.Empty;
				return this.baseObject.PasswordControlId; 
			}
		}

		/// <summary>
		/// A boolean flag with the usual false result when no wrapped object exists. Its setter
		/// notifies only on a real flip.
		/// </summary>
		[Export("passwordForAdministrator")]
		public bool PasswordForAdministrator 
		{ 
			get
			{
				if (this.baseObject == null) return default(bool);
				return this.baseObject.PasswordForAdministrator; 
			}

			set
			{
				if (this.baseObject.PasswordForAdministrator != value)
				{
					WillChangeValue("passwordForAdministrator");
					this.baseObject.PasswordForAdministrator = value; 
					DidChangeValue("passwordForAdministrator");
					OnPropertyChanged("passwordForAdministrator");
				}
			}
		}

		[Export("passwordHtmlElementName")]
		public string PasswordHtmlElementName 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PasswordHtmlElementName == null) return string.Empty;
				return this.baseObject.PasswordHtmlElementName; 
			}

			set
			{
				if (this.baseObject.PasswordHtmlElementName != value)
				{
					WillChangeValue("passwordHtmlElementName");
					this.baseObject.PasswordHtmlElementName = value; 
					DidChangeValue("passwordHtmlElementName");
					OnPropertyChanged("passwordHtmlElementName");
				}
			}
		}

		/// <summary>
		/// Stored as a string. An unset id reads as "", so a caller testing for "no id" should
		/// check for empty, not null, unless the wrapped object itself is missing.
		/// </summary>
		[Export("personalConnectionID")]
		public string PersonalConnectionID 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PersonalConnectionID == null) return string.Empty;
				return this.baseObject.PersonalConnectionID; 
			}

			set
			{
				if (this.baseObject.PersonalConnectionID != value)
				{
					WillChangeValue("personalConnectionID");
					this.baseObject.PersonalConnectionID = value; 
					DidChangeValue("personalConnectionID");
					OnPropertyChanged("personalConnectionID");
				}
			}
		}

		/// <summary>
		/// A boolean key with the same default and change-only notification as noMerge.
		/// </summary>
		[Export("privateSession")]
		public bool PrivateSession 
		{ 
			get
			{
				if (this.baseObject == null) return default(bool);
				return this.baseObject.PrivateSession; 
			}

			set
			{
				if (this.baseObject.PrivateSession != value)
				{
					WillChangeValue("privateSession");
					this.baseObject.PrivateSession = value; 
					DidChangeValue("privateSession");
					OnPropertyChanged("privateSession");
				}
			}
		}

		/// <summary>
		/// The plain counterpart of oTPPrivateVaultSearchString. It is backed by a separate field,
		/// so a write to one does not notify the other's key.
		/// </summary>
		[Export("privateVaultSearchString")]
		public string PrivateVaultSearchString 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.PrivateVaultSearchString == null) return string.Empty;
				return this.baseObject.PrivateVaultSearchString; 
			}

			set
			{
				if (this.baseObject.PrivateVaultSearchString != value)
				{
					WillChangeValue("privateVaultSearchString");
					this.baseObject.PrivateVaultSearchString = value; 
					DidChangeValue("privateVaultSearchString");
					OnPropertyChanged("privateVaultSearchString");
				}
			}
		}

		/// <summary>
		/// Read-only integer. A missing wrapped object reads as 0, the same as a stored port of 0.
		/// </summary>
		[Export("proxyPort")]
		public int ProxyPort 
		{ 
			get
			{
				if (this.baseObject == null) return default(int);
				return this.baseObject.ProxyPort; 
			}
		}

		/// <summary>
		/// Read-only, like proxyPort. Neither proxy key has a setter here.
		/// </summary>
		[Export("proxyUrl")]
		public string ProxyUrl 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.ProxyUrl == null) return string.Empty;
				return this.baseObject.ProxyUrl; 
			}
		}

		/// <summary>
		/// The pattern is held as a plain string. Nothing here compiles or validates it, so any
		/// text is stored as given.
		/// </summary>
		[Export("regularExpression")]
		public string RegularExpression 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.RegularExpression == null) return string.Empty;
				return this.baseObject.RegularExpression; 
			}

			set
			{
				if (this.baseObject.RegularExpression != value)
				{
					WillChangeValue("regularExpression");
					this.baseObject.RegularExpression = value; 
					DidChangeValue("regularExpression");
					OnPropertyChanged("regularExpression");
				}
			}
		}

		/// <summary>
		/// The integer setter compares by value. Writing 30 when 30 is stored does nothing, while
		/// writing 0 over 30 notifies once under "resubmitTimeout". The unit is not fixed by this
		/// code.
		/// </summary>
		[Export("resubmitTimeout")]
		public int ResubmitTimeout 
		{ 
			get
			{
				if (this.baseObject == null) return default(int);
				return this.baseObject.ResubmitTimeout; 
			}

			set
			{
				if (this.baseObject.ResubmitTimeout != value)
				{
					WillChangeValue("resubmitTimeout");
					this.baseObject.ResubmitTimeout = value; 
					DidChangeValue("resubmitTimeout");
					OnPropertyChanged("resubmitTimeout");
				}
			}
		}

		/// <summary>
		/// The safe-prefixed keys from here on follow the string pattern. A null object gives null,
		/// a null field gives "", and a changed write notifies under its key.
		/// </summary>
		[Export("safeBankPin")]
		public string SafeBankPin 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeBankPin == null) return string.Empty;
				return this.baseObject.SafeBankPin; 
			}

			set
			{
				if (this.baseObject.SafeBankPin != value)
				{
					WillChangeValue("safeBankPin");
					this.baseObject.SafeBankPin = value; 
					DidChangeValue("safeBankPin");
					OnPropertyChanged("safeBankPin");
				}
			}
		}

		/// <summary>
		/// Card data is kept as a string, so spacing or separators in the number are stored and
		/// compared exactly as given.
		/// </summary>
		[Export("safeCreditCard")]
		public string SafeCreditCard 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeCreditCard == null) return string.Empty;
				return this.baseObject.SafeCreditCard; 
			}

			set
			{
				if (this.baseObject.SafeCreditCard != value)
				{
					WillChangeValue("safeCreditCard");
					this.baseObject.SafeCreditCard = value; 
					DidChangeValue("safeCreditCard");
					OnPropertyChanged("safeCreditCard");
				}
			}
		}

		[Export("safeCreditCardPassword")]
		public string SafeCreditCardPassword 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeCreditCardPassword == null) return string.Empty;
				return this.baseObject.SafeCreditCardPassword; 
			}

			set
			{
				if (this.baseObject.SafeCreditCardPassword != value)
				{
					WillChangeValue("safeCreditCardPassword");
					this.baseObject.SafeCreditCardPassword = value; 
					DidChangeValue("safeCreditCardPassword");
					OnPropertyChanged("safeCreditCardPassword");
				}
			}
		}

		[Export("safeCreditCardPin")]
		public string SafeCreditCardPin 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeCreditCardPin == null) return string.Empty;
				return this.baseObject.SafeCreditCardPin; 
			}

			set
			{
				if (this.baseObject.SafeCreditCardPin != value)
				{
					WillChangeValue("safeCreditCardPin");
					this.baseObject.SafeCreditCardPin = value; 
					DidChangeValue("safeCreditCardPin");
					OnPropertyChanged("safeCreditCardPin");
				}
			}
		}

		/// <summary>
		/// safeCreditCardSC and safeCreditCardSecureCode are separate keys backed by separate
		/// fields. A write to one notifies only that key and leaves the other unchanged.
		/// </summary>
		[Export("safeCreditCardSC")]
		public string SafeCreditCardSC 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeCreditCardSC == null) return string.Empty;
				return this.baseObject.SafeCreditCardSC; 
			}

			set
			{
				if (this.baseObject.SafeCreditCardSC != value)
				{
					WillChangeValue("safeCreditCardSC");
					this.baseObject.SafeCreditCardSC = value; 
					DidChangeValue("safeCreditCardSC");
					OnPropertyChanged("safeCreditCardSC");
				}
			}
		}

		[Export("safeCreditCardSecureCode")]
		public string SafeCreditCardSecureCode 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeCreditCardSecureCode == null) return string.Empty;
				return this.baseObject.SafeCreditCardSecureCode; 
			}

			set
			{
				if (this.baseObject.SafeCreditCardSecureCode != value)
				{
					WillChangeValue("safeCreditCardSecureCode");
					this.baseObject.SafeCreditCardSecureCode = value; 
					DidChangeValue("safeCreditCardSecureCode");
					OnPropertyChanged("safeCreditCardSecureCode");
				}
			}
		}

		[Export("safeCreditCardVerifiedBy")]
		public string SafeCreditCardVerifiedBy 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeCreditCardVerifiedBy == null) return string.Empty;
				return this.baseObject.SafeCreditCardVerifiedBy; 
			}

			set
			{
				if (this.baseObject.SafeCreditCardVerifiedBy != value)
				{
					WillChangeValue("safeCreditCardVerifiedBy");
					this.baseObject.SafeCreditCardVerifiedBy = value; 
					DidChangeValue("safeCreditCardVerifiedBy");
					OnPropertyChanged("safeCreditCardVerifiedBy");
				}
			}
		}

		/// <summary>
		/// The address is one string with no parts split out. An unset address reads as "".
		/// </summary>
		[Export("safeDepositAddress")]
		public string SafeDepositAddress 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeDepositAddress == null) return string.Empty;
				return this.baseObject.SafeDepositAddress; 
			}

			set
			{
				if (this.baseObject.SafeDepositAddress != value)
				{
					WillChangeValue("safeDepositAddress");
					this.baseObject.SafeDepositAddress = value; 
					DidChangeValue("safeDepositAddress");
					OnPropertyChanged("safeDepositAddress");
				}
			}
		}

		/// <summary>
		/// The box number is text, not an int, so values with leading zeros or letters are kept as
		/// typed.
		/// </summary>
		[Export("safeDepositBoxNumber")]
		public string SafeDepositBoxNumber 
		{ 
			get
			{
				if (this.baseObject == null) return null;
				if (this.baseObject.SafeDepositBoxNumber == null) return string.Empty;
				return this.baseObject.SafeDepositBoxNumber; 
			}

			// Like the setters above, this one requires a non-null baseObject and fires nothing
			// when the value is unchanged.
			set
			{
				if (this.baseObject.SafeDepositBoxNumber != value)
				{
					WillChangeValue("safeDepositBoxNumber");
					this.baseObject.SafeDepositBoxNumber = value; 
					DidChangeValue("safeDepositBoxNumber");
					OnPropertyChanged("safeDepositBoxNumber");
				}
			}
		}
	}
}
