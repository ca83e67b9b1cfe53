/*
 * Exposes fields of the wrapped DataEntryConnection to Objective-C key-value coding as exported
 * properties, so AppKit bindings can read and edit them by key. Every string getter returns null
 * when no connection is attached, and returns an empty string when the connection's own field is
 * null, so a bound control always gets text for an attached entry. Every setter compares before
 * writing, and only on a real change does it call WillChangeValue, write the field, call
 * DidChangeValue, then call OnPropertyChanged, all with the same key string as the Export
 * attribute. The two boolean properties fall back to false instead of null.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
    public partial class DataEntryConnectionModel: NSObject
    {
		/// <summary>
		/// The Export key is the name that observers and bindings use, and the three notification
		/// calls in the setter repeat it exactly. If they ever differ, observers of this key stop
		/// being notified even though the value still changes.
		/// </summary>
		[Export("safeDepositCustomerServiceNumber")]
        public string SafeDepositCustomerServiceNumber 
        { 
            // Null and empty are kept apart here. Null means no connection is attached, while an
            // attached connection whose stored value is null reads as "". For example, a freshly
            // created entry shows an empty field rather than nothing.
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeDepositCustomerServiceNumber == null) return string.Empty;

				return this.DataEntryConnection.SafeDepositCustomerServiceNumber;
            }
            // The setter reads the current value through DataEntryConnection before comparing, so
            // it needs a connection to be assigned. Unlike the getter, it has no fallback when the
            // connection is missing.
            set
            {
                // String != compares contents, so assigning an equal string does nothing and sends
                // no notifications. The comparison uses the raw stored value, not the getter's
                // normalized one. With null stored, assigning "" counts as a change: it stores ""
                // and notifies, even though the getter returned "" both before and after.
                if (this.DataEntryConnection.SafeDepositCustomerServiceNumber != value)
                {
					// WillChangeValue must come before the write and DidChangeValue after it. This
					// lets key-value observers capture the old value first and then read the new
					// one. Swapping them or leaving one out leaves the change notification
					// unbalanced.
					this.WillChangeValue("safeDepositCustomerServiceNumber");
	                this.DataEntryConnection.SafeDepositCustomerServiceNumber = value;
					this.DidChangeValue("safeDepositCustomerServiceNumber");
					// OnPropertyChanged runs last, after key-value observers have already seen the
					// new value. It receives the exported lower-case key rather than the C#
					// property name.
					this.OnPropertyChanged("safeDepositCustomerServiceNumber");
                }
            }
        }

		[Export("safeDepositInstitution")]
        public string SafeDepositInstitution 
        { 
            get
			{
				// Same null-versus-empty split as above. A text field bound to this key shows
				// blank both for an unset institution and for an empty one.
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeDepositInstitution == null) return string.Empty;

				return this.DataEntryConnection.SafeDepositInstitution;
            }
            set
            {
                if (this.DataEntryConnection.SafeDepositInstitution != value)
                {
					this.WillChangeValue("safeDepositInstitution");
	                this.DataEntryConnection.SafeDepositInstitution = value;
					this.DidChangeValue("safeDepositInstitution");
					this.OnPropertyChanged("safeDepositInstitution");
                }
            }
        }

		/// <summary>
		/// The passcode goes through this wrapper unchanged in both directions. Nothing here trims,
		/// validates or masks it; any masking would happen in the bound control.
		/// </summary>
		[Export("safeDepositPasscode")]
        public string SafeDepositPasscode 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeDepositPasscode == null) return string.Empty;

				return this.DataEntryConnection.SafeDepositPasscode;
            }
            set
            {
                // Because the comparison comes before WillChangeValue, re-entering the same
                // passcode produces no change notification and leaves the connection untouched.
                if (this.DataEntryConnection.SafeDepositPasscode != value)
                {
					this.WillChangeValue("safeDepositPasscode");
	                this.DataEntryConnection.SafeDepositPasscode = value;
					this.DidChangeValue("safeDepositPasscode");
					this.OnPropertyChanged("safeDepositPasscode");
                }
            }
        }

		/// <summary>
		/// As with every key in this file, the exported name is the C# name with its first letter
		/// lower-cased. Binding code must use that exact casing.
		/// </summary>
		[Export("safePassportNumber")]
        public string SafePassportNumber 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafePassportNumber == null) return string.Empty;

				return this.DataEntryConnection.SafePassportNumber;
            }
            set
            {
                if (this.DataEntryConnection.SafePassportNumber != value)
                {
					this.WillChangeValue("safePassportNumber");
	                this.DataEntryConnection.SafePassportNumber = value;
					this.DidChangeValue("safePassportNumber");
					this.OnPropertyChanged("safePassportNumber");
                }
            }
        }

		[Export("safePassword")]
        public string SafePassword 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafePassword == null) return string.Empty;

				return this.DataEntryConnection.SafePassword;
            }
            set
            {
                if (this.DataEntryConnection.SafePassword != value)
                {
					this.WillChangeValue("safePassword");
	                this.DataEntryConnection.SafePassword = value;
					this.DidChangeValue("safePassword");
					this.OnPropertyChanged("safePassword");
                }
            }
        }

		/// <summary>
		/// The doubled "Safe" prefix appears in the property name, in the connection field and in
		/// the key. It has to be kept as written when binding, or the key will not match.
		/// </summary>
		[Export("safeSafeDepositBoxNumber")]
        public string SafeSafeDepositBoxNumber 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSafeDepositBoxNumber == null) return string.Empty;

				return this.DataEntryConnection.SafeSafeDepositBoxNumber;
            }
            set
            {
                if (this.DataEntryConnection.SafeSafeDepositBoxNumber != value)
                {
					this.WillChangeValue("safeSafeDepositBoxNumber");
	                this.DataEntryConnection.SafeSafeDepositBoxNumber = value;
					this.DidChangeValue("safeSafeDepositBoxNumber");
					this.OnPropertyChanged("safeSafeDepositBoxNumber");
                }
            }
        }

		/// <summary>
		/// This is a separate field from SafeDepositPasscode above. Editing one notifies only its
		/// own key, so observers of the other see no change.
		/// </summary>
		[Export("safeSafeDepositPasscode")]
        public string SafeSafeDepositPasscode 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSafeDepositPasscode == null) return string.Empty;

				return this.DataEntryConnection.SafeSafeDepositPasscode;
            }
            set
            {
                if (this.DataEntryConnection.SafeSafeDepositPasscode != value)
                {
					this.WillChangeValue("safeSafeDepositPasscode");
	                this.DataEntryConnection.SafeSafeDepositPasscode = value;
					this.DidChangeValue("safeSafeDepositPasscode");
					this.OnPropertyChanged("safeSafeDepositPasscode");
                }
            }
        }

		/// <summary>
		/// The numbered SafeSecurityAnswer fields are each backed by their own connection field.
		/// This series runs from 1 to 5, while the unprefixed SecurityAnswer series further down
		/// goes to 4 here.
		/// </summary>
		[Export("safeSecurityAnswer1")]
        public string SafeSecurityAnswer1 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSecurityAnswer1 == null) return string.Empty;

				return this.DataEntryConnection.SafeSecurityAnswer1;
            }
            set
            {
                if (this.DataEntryConnection.SafeSecurityAnswer1 != value)
                {
					this.WillChangeValue("safeSecurityAnswer1");
	                this.DataEntryConnection.SafeSecurityAnswer1 = value;
					this.DidChangeValue("safeSecurityAnswer1");
					this.OnPropertyChanged("safeSecurityAnswer1");
                }
            }
        }

		[Export("safeSecurityAnswer2")]
        public string SafeSecurityAnswer2 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSecurityAnswer2 == null) return string.Empty;

				return this.DataEntryConnection.SafeSecurityAnswer2;
            }
            set
            {
                // Assigning null when the stored answer is non-null counts as a change. The field
                // becomes null, and the getter then reports "" for it.
                if (this.DataEntryConnection.SafeSecurityAnswer2 != value)
                {
					this.WillChangeValue("safeSecurityAnswer2");
	                this.DataEntryConnection.SafeSecurityAnswer2 = value;
					this.DidChangeValue("safeSecurityAnswer2");
					this.OnPropertyChanged("safeSecurityAnswer2");
                }
            }
        }

		[Export("safeSecurityAnswer3")]
        public string SafeSecurityAnswer3 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSecurityAnswer3 == null) return string.Empty;

				return this.DataEntryConnection.SafeSecurityAnswer3;
            }
            set
            {
                if (this.DataEntryConnection.SafeSecurityAnswer3 != value)
                {
					this.WillChangeValue("safeSecurityAnswer3");
	                this.DataEntryConnection.SafeSecurityAnswer3 = value;
					this.DidChangeValue("safeSecurityAnswer3");
					this.OnPropertyChanged("safeSecurityAnswer3");
                }
            }
        }

		[Export("safeSecurityAnswer4")]
        public string SafeSecurityAnswer4 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSecurityAnswer4 == null) return string.Empty;

				return this.DataEntryConnection.SafeSecurityAnswer4;
            }
            set
            {
                if (this.DataEntryConnection.SafeSecurityAnswer4 != value)
                {
					this.WillChangeValue("safeSecurityAnswer4");
	                this.DataEntryConnection.SafeSecurityAnswer4 = value;
					this.DidChangeValue("safeSecurityAnswer4");
					this.OnPropertyChanged("safeSecurityAnswer4");
                }
            }
        }

		[Export("safeSecurityAnswer5")]
        public string SafeSecurityAnswer5 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeSecurityAnswer5 == null) return string.Empty;

				return this.DataEntryConnection.SafeSecurityAnswer5;
            }
            set
            {
                if (this.DataEntryConnection.SafeSecurityAnswer5 != value)
                {
					this.WillChangeValue("safeSecurityAnswer5");
	                this.DataEntryConnection.SafeSecurityAnswer5 = value;
					this.DidChangeValue("safeSecurityAnswer5");
					this.OnPropertyChanged("safeSecurityAnswer5");
                }
            }
        }

		/// <summary>
		/// The key and property carry a "Safe" prefix, but the backing field on the connection is
		/// named SoftwareSerials without it. Renaming either side means updating the getter, the
		/// comparison and the write separately.
		/// </summary>
		[Export("safeSoftwareSerials")]
        public string SafeSoftwareSerials 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SoftwareSerials == null) return string.Empty;

				return this.DataEntryConnection.SoftwareSerials;
            }
            set
            {
                // The comparison and the write both target SoftwareSerials, matching the getter.
                // The notifications still use the prefixed key safeSoftwareSerials.
                if (this.DataEntryConnection.SoftwareSerials != value)
                {
					this.WillChangeValue("safeSoftwareSerials");
	                this.DataEntryConnection.SoftwareSerials = value;
					this.DidChangeValue("safeSoftwareSerials");
					this.OnPropertyChanged("safeSoftwareSerials");
                }
            }
        }

		[Export("safeWalletDriverLicense")]
        public string SafeWalletDriverLicense 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWalletDriverLicense == null) return string.Empty;

				return this.DataEntryConnection.SafeWalletDriverLicense;
            }
            set
            {
                if (this.DataEntryConnection.SafeWalletDriverLicense != value)
                {
					this.WillChangeValue("safeWalletDriverLicense");
	                this.DataEntryConnection.SafeWalletDriverLicense = value;
					this.DidChangeValue("safeWalletDriverLicense");
					this.OnPropertyChanged("safeWalletDriverLicense");
                }
            }
        }

		/// <summary>
		/// The stored string is returned exactly as held on the connection. No formatting or
		/// separator handling is applied on the way in or out.
		/// </summary>
		[Export("safeWalletSocialSecurityNumber")]
        public string SafeWalletSocialSecurityNumber 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWalletSocialSecurityNumber == null) return string.Empty;

				return this.DataEntryConnection.SafeWalletSocialSecurityNumber;
            }
            set
            {
                if (this.DataEntryConnection.SafeWalletSocialSecurityNumber != value)
                {
					this.WillChangeValue("safeWalletSocialSecurityNumber");
	                this.DataEntryConnection.SafeWalletSocialSecurityNumber = value;
					this.DidChangeValue("safeWalletSocialSecurityNumber");
					this.OnPropertyChanged("safeWalletSocialSecurityNumber");
                }
            }
        }

		/// <summary>
		/// The OTP key is stored and read back as plain text, with no validation or formatting
		/// here. A malformed key is written to the connection as typed.
		/// </summary>
		[Export("safeWebOTPKey")]
        public string SafeWebOTPKey 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWebOTPKey == null) return string.Empty;

				return this.DataEntryConnection.SafeWebOTPKey;
            }
            set
            {
                if (this.DataEntryConnection.SafeWebOTPKey != value)
                {
					this.WillChangeValue("safeWebOTPKey");
	                this.DataEntryConnection.SafeWebOTPKey = value;
					this.DidChangeValue("safeWebOTPKey");
					this.OnPropertyChanged("safeWebOTPKey");
                }
            }
        }

		[Export("safeWebPassword")]
        public string SafeWebPassword 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWebPassword == null) return string.Empty;

				return this.DataEntryConnection.SafeWebPassword;
            }
            set
            {
                if (this.DataEntryConnection.SafeWebPassword != value)
                {
					this.WillChangeValue("safeWebPassword");
	                this.DataEntryConnection.SafeWebPassword = value;
					this.DidChangeValue("safeWebPassword");
					this.OnPropertyChanged("safeWebPassword");
                }
            }
        }

		/// <summary>
		/// Each of the three Wi-Fi password properties has its own field and key. A control bound
		/// to one of them is never refreshed by edits to another.
		/// </summary>
		[Export("safeWifiAttachedStoragePassword")]
        public string SafeWifiAttachedStoragePassword 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWifiAttachedStoragePassword == null) return string.Empty;

				return this.DataEntryConnection.SafeWifiAttachedStoragePassword;
            }
            set
            {
                if (this.DataEntryConnection.SafeWifiAttachedStoragePassword != value)
                {
					this.WillChangeValue("safeWifiAttachedStoragePassword");
	                this.DataEntryConnection.SafeWifiAttachedStoragePassword = value;
					this.DidChangeValue("safeWifiAttachedStoragePassword");
					this.OnPropertyChanged("safeWifiAttachedStoragePassword");
                }
            }
        }

		[Export("safeWifiBaseStationPassword")]
        public string SafeWifiBaseStationPassword 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWifiBaseStationPassword == null) return string.Empty;

				return this.DataEntryConnection.SafeWifiBaseStationPassword;
            }
            set
            {
                if (this.DataEntryConnection.SafeWifiBaseStationPassword != value)
                {
					this.WillChangeValue("safeWifiBaseStationPassword");
	                this.DataEntryConnection.SafeWifiBaseStationPassword = value;
					this.DidChangeValue("safeWifiBaseStationPassword");
					this.OnPropertyChanged("safeWifiBaseStationPassword");
                }
            }
        }

		/// <summary>
		/// When the connection field is null this returns "", so a password field bound here shows
		/// empty rather than losing its binding value.
		/// </summary>
		[Export("safeWifiWirelessNetworkPassword")]
        public string SafeWifiWirelessNetworkPassword 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SafeWifiWirelessNetworkPassword == null) return string.Empty;

				return this.DataEntryConnection.SafeWifiWirelessNetworkPassword;
            }
            set
            {
                if (this.DataEntryConnection.SafeWifiWirelessNetworkPassword != value)
                {
					this.WillChangeValue("safeWifiWirelessNetworkPassword");
	                this.DataEntryConnection.SafeWifiWirelessNetworkPassword = value;
					this.DidChangeValue("safeWifiWirelessNetworkPassword");
					this.OnPropertyChanged("safeWifiWirelessNetworkPassword");
                }
            }
        }

		[Export("scriptErrorsSuppressed")]
        public bool ScriptErrorsSuppressed 
        { 
            // The boolean getters return false when no connection is attached, so a bound checkbox
            // shows unchecked instead of receiving null. There is no separate unset state.
            get
			{
				if (this.DataEntryConnection == null) return false;

				return this.DataEntryConnection.ScriptErrorsSuppressed;
            }
            set
            {
                // Bool != is a plain value comparison. Switching true to false notifies once,
                // while assigning false again when false is stored sends nothing.
                if (this.DataEntryConnection.ScriptErrorsSuppressed != value)
                {
					this.WillChangeValue("scriptErrorsSuppressed");
	                this.DataEntryConnection.ScriptErrorsSuppressed = value;
					this.DidChangeValue("scriptErrorsSuppressed");
					this.OnPropertyChanged("scriptErrorsSuppressed");
                }
            }
        }

		[Export("secureNoteIsProtected")]
        public bool SecureNoteIsProtected 
        { 
            // This returns false both when no connection is attached and when the note is not
            // protected. Callers cannot tell those two cases apart through this property.
            get
			{
				if (this.DataEntryConnection == null) return false;

				return this.DataEntryConnection.SecureNoteIsProtected;
            }
            set
            {
                if (this.DataEntryConnection.SecureNoteIsProtected != value)
                {
					this.WillChangeValue("secureNoteIsProtected");
	                this.DataEntryConnection.SecureNoteIsProtected = value;
					this.DidChangeValue("secureNoteIsProtected");
					this.OnPropertyChanged("secureNoteIsProtected");
                }
            }
        }

		/// <summary>
		/// The note is held as an RTF string and passed through as is. For an attached entry with
		/// no note, code that parses the result gets "" rather than null.
		/// </summary>
		[Export("secureNoteRtf")]
        public string SecureNoteRtf 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SecureNoteRtf == null) return string.Empty;

				return this.DataEntryConnection.SecureNoteRtf;
            }
            set
            {
                // An edited RTF string only counts as a change if its contents differ. Re-saving
                // the same text sends no notification and does not touch the connection.
                if (this.DataEntryConnection.SecureNoteRtf != value)
                {
					this.WillChangeValue("secureNoteRtf");
	                this.DataEntryConnection.SecureNoteRtf = value;
					this.DidChangeValue("secureNoteRtf");
					this.OnPropertyChanged("secureNoteRtf");
                }
            }
        }

		/// <summary>
		/// The unprefixed answers are separate fields from the SafeSecurityAnswer series. Binding
		/// to securityAnswer1 never reads or writes safeSecurityAnswer1.
		/// </summary>
		[Export("securityAnswer1")]
        public string SecurityAnswer1 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SecurityAnswer1 == null) return string.Empty;

				return this.DataEntryConnection.SecurityAnswer1;
            }
            set
            {
                if (this.DataEntryConnection.SecurityAnswer1 != value)
                {
					this.WillChangeValue("securityAnswer1");
	                this.DataEntryConnection.SecurityAnswer1 = value;
					this.DidChangeValue("securityAnswer1");
					this.OnPropertyChanged("securityAnswer1");
                }
            }
        }

		[Export("securityAnswer2")]
        public string SecurityAnswer2 
        { 
            // Same rule as the other answers: null with no connection attached, and "" for an
            // attached entry whose answer was never set.
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SecurityAnswer2 == null) return string.Empty;

				return this.DataEntryConnection.SecurityAnswer2;
            }
            set
            {
                if (this.DataEntryConnection.SecurityAnswer2 != value)
                {
					this.WillChangeValue("securityAnswer2");
	                this.DataEntryConnection.SecurityAnswer2 = value;
					this.DidChangeValue("securityAnswer2");
					this.OnPropertyChanged("securityAnswer2");
                }
            }
        }

		[Export("securityAnswer3")]
        public string SecurityAnswer3 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SecurityAnswer3 == null) return string.Empty;

				return this.DataEntryConnection.SecurityAnswer3;
            }
            set
            {
                if (this.DataEntryConnection.SecurityAnswer3 != value)
                {
					// The key passed to all three notification calls must stay identical to the
					// Export key above; a typo in any one of them breaks notification for that
					// step.
					this.WillChangeValue("securityAnswer3");
	                this.DataEntryConnection.SecurityAnswer3 = value;
					this.DidChangeValue("securityAnswer3");
					this.OnPropertyChanged("securityAnswer3");
                }
            }
        }

		[Export("securityAnswer4")]
        public string SecurityAnswer4 
        { 
            get
			{
				if (this.DataEntryConnection == null) return null;

                if (this.DataEntryConnection.SecurityAnswer4 == null) return string.Empty;

				return this.DataEntryConnection.SecurityAnswer4;
            }
            set
            {
                // The compare-then-notify sequence is the same as in every setter here. Setting
                // the answer to its current text is a no-op.
                if (this.DataEntryConnection.SecurityAnswer4 != value)
                {
					// The value is written between the two key-value calls, so an observer that
					// reads the property while DidChangeValue runs already sees the new answer.
					this.WillChangeValue("securityAnswer4");
	                this.DataEntryConnection.SecurityAnswer4 = value;
					this.DidChangeValue("securityAnswer4");
					this.OnPropertyChanged("securityAnswer4");
                }
            }
        }
    }
}
