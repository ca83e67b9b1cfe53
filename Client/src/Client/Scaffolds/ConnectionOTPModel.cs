/*
 * Wraps a ConnectionOTP business object in an NSObject so that Cocoa bindings and key-value
 * observing can read and edit its one-time-password settings. The string and TimeStep setters
 * write through to the wrapped object, send KVO change notifications by hand and then raise the
 * .NET PropertyChanged event, which is why AutomaticallyNotifiesObserversForKey turns automatic
 * notification off for those keys. Enum-backed settings are written through EnumValueModel
 * setters, and lazily built NSArrays supply the choices for them. The IsSelected helpers compare a
 * choice against the current value, and Entry and PrivateEntry both write ConnectionID, to which
 * their KVO notifications are tied.
 */
namespace Client.Scaffolds {
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using Foundation;
	using ObjCRuntime;
	using System.Linq;
	using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Settings;
	using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Preferences;
using Daldevel.RemoteDesktopManager.Localization;

	public class ConnectionOTPModel : NSObject {

		/// <summary>
		/// The wrapped settings object that every property reads from and writes to.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.ConnectionOTP _connectionOTP;

		/// <summary>
		/// Used when the native runtime creates the object from a handle; it starts with a new,
		/// empty ConnectionOTP.
		/// </summary>
		public ConnectionOTPModel (IntPtr handle): base(handle) {
			_connectionOTP = new Daldevel.RemoteDesktopManager.Business.ConnectionOTP ();
		}

		/// <summary>
		/// Wraps the given ConnectionOTP, so the setters below edit that object directly.
		/// </summary>
		public ConnectionOTPModel (Daldevel.RemoteDesktopManager.Business.ConnectionOTP connectionOTP) {
			_connectionOTP = connectionOTP;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Trigger the PropertyChanged event.
		/// </summary>
		protected void OnPropertyChanged(string name) {
			// Copies the delegate to a local first, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		public		string ConnectionID {
			[Export("connectionID")]			get {
				// Returns null only when there is no wrapped object; a null field comes back as an
				// empty string, so bound controls get "" instead of nil.
				if (_connectionOTP == null)
					return null;

				if (_connectionOTP.ConnectionID == null)
					return string.Empty;
				return _connectionOTP.ConnectionID;
			}
			[Export("setConnectionID:")]			set {
				// Notifies only on a real change: setting the same ID twice sends no KVO or
				// PropertyChanged events.
				if (_connectionOTP.ConnectionID != value) {
					// The Will/Did pair must surround the assignment so observers can capture the
					// old value and then the new one.
					WillChangeValue ("connectionID");
					_connectionOTP.ConnectionID = value;
					DidChangeValue ("connectionID");
					// PropertyChanged uses the .NET property name, while KVO uses the exported
					// camel-case key.
					OnPropertyChanged ("ConnectionID");
				}
			}
		}

		public		string Key {
			[Export("key")]			get {
				// Follows the same null versus empty-string rules as ConnectionID.
				if (_connectionOTP == null)
					return null;

				if (_connectionOTP.Key == null)
					return string.Empty;
				return _connectionOTP.Key;
			}
			[Export("setKey:")]			set {
				if (_connectionOTP.Key != value) {
					WillChangeValue ("key");
					_connectionOTP.Key = value;
					DidChangeValue ("key");
					OnPropertyChanged ("Key");
				}
			}
		}

		public		string PrivateVaultSearchString {
			[Export("privateVaultSearchString")]			get {
				// An unset search string is reported as an empty string.
				if (_connectionOTP == null)
					return null;

				if (_connectionOTP.PrivateVaultSearchString == null)
					return string.Empty;
				return _connectionOTP.PrivateVaultSearchString;
			}
			[Export("setPrivateVaultSearchString:")]			set {
				if (_connectionOTP.PrivateVaultSearchString != value) {
					WillChangeValue ("privateVaultSearchString");
					_connectionOTP.PrivateVaultSearchString = value;
					DidChangeValue ("privateVaultSearchString");
					OnPropertyChanged ("PrivateVaultSearchString");
				}
			}
		}

		public		string QRCodeAccountName {
			[Export("qRCodeAccountName")]			get {
				// An unset account name is reported as an empty string.
				if (_connectionOTP == null)
					return null;

				if (_connectionOTP.QRCodeAccountName == null)
					return string.Empty;
				return _connectionOTP.QRCodeAccountName;
			}
			[Export("setQRCodeAccountName:")]			set {
				if (_connectionOTP.QRCodeAccountName != value) {
					WillChangeValue ("qRCodeAccountName");
					_connectionOTP.QRCodeAccountName = value;
					DidChangeValue ("qRCodeAccountName");
					OnPropertyChanged ("QRCodeAccountName");
				}
			}
		}

		public		string QRCodeApplicationName {
			[Export("qRCodeApplicationName")]			get {
				// An unset application name is reported as an empty string.
				if (_connectionOTP == null)
					return null;

				if (_connectionOTP.QRCodeApplicationName == null)
					return string.Empty;
				return _connectionOTP.QRCodeApplicationName;
			}
			[Export("setQRCodeApplicationName:")]			set {
				if (_connectionOTP.QRCodeApplicationName != value) {
					WillChangeValue ("qRCodeApplicationName");
					_connectionOTP.QRCodeApplicationName = value;
					DidChangeValue ("qRCodeApplicationName");
					OnPropertyChanged ("QRCodeApplicationName");
				}
			}
		}

		public		string SafeKey {
			[Export("safeKey")]			get {
				// An unset value is reported as an empty string.
				if (_connectionOTP == null)
					return null;

				if (_connectionOTP.SafeKey == null)
					return string.Empty;
				return _connectionOTP.SafeKey;
			}
			[Export("setSafeKey:")]			set {
				if (_connectionOTP.SafeKey != value) {
					WillChangeValue ("safeKey");
					_connectionOTP.SafeKey = value;
					DidChangeValue ("safeKey");
					OnPropertyChanged ("SafeKey");
				}
			}
		}

		public		int TimeStep {
			[Export("timeStep")]			get {
				// With no wrapped object this returns 0, since an int cannot be null.
				if (_connectionOTP == null)
					return default(int);

				return _connectionOTP.TimeStep;
			}
			[Export("setTimeStep:")]			set {
				if (_connectionOTP.TimeStep != value) {
					WillChangeValue ("timeStep");
					_connectionOTP.TimeStep = value;
					DidChangeValue ("timeStep");
					OnPropertyChanged ("TimeStep");
				}
			}
		}

		[Export ("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key) {
			// Each key listed here has a setter that sends its own Will/Did notifications; leaving
			// automatic notification on would report every change twice.
			var notifyConnectionOTP = new string [] { "connectionID", "key", "privateVaultSearchString", "qRCodeAccountName", "qRCodeApplicationName", "safeKey", "timeStep" };
			if (notifyConnectionOTP != null && notifyConnectionOTP.Contains (key))
				return false;

			switch (key) {
			case "connectionID":
			case "key":
			case "privateVaultSearchString":
			case "qRCodeAccountName":
			case "qRCodeApplicationName":
			case "safeKey":
			case "timeStep":
				return false;
			default:
				// Any other key, such as combineMode or entry, keeps the default automatic
				// behaviour.
				return true;
			}
		}

		NSArray _availableCombineModes;
		[Export ("availableCombineModes")]
		public NSArray AvailableCombineModes {
			get {
				// Built on first read and then reused for the life of this model instance.
				if (_availableCombineModes == null)
					_availableCombineModes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.OTPCombineMode>(null);
				return _availableCombineModes;
			}
		}

		NSArray _availableCodeSizes;
		[Export ("availableCodeSizes")]
		public NSArray AvailableCodeSizes {
			get {
				if (_availableCodeSizes == null)
					_availableCodeSizes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.OTPCodeSize>(null);
				return _availableCodeSizes;
			}
		}

		NSArray _availableEntries;
		[Export ("availableEntries")]
		public NSArray AvailableEntries {
			get {
				// The entry list comes from the data source engine, whereas
				// AvailablePrivateEntries uses the private vault engine.
				if (_availableEntries == null)
					_availableEntries = UIHelper.GetAvailableOTPEntries(Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine);
				return _availableEntries;
			}
		}

		NSArray _availableHashAlgorithms;
		[Export ("availableHashAlgorithms")]
		public NSArray AvailableHashAlgorithms {
			get {
				if (_availableHashAlgorithms == null)
					_availableHashAlgorithms = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.OTPHashAlgorithm>(null);
				return _availableHashAlgorithms;
			}
		}

		NSArray _availablePrivateEntries;
		[Export ("availablePrivateEntries")]
		public NSArray AvailablePrivateEntries {
			get {
				if (_availablePrivateEntries == null)
					_availablePrivateEntries = UIHelper.GetAvailableOTPEntries(Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.PrivateVaultEngine);
				return _availablePrivateEntries;
			}
		}

		NSArray _availableSourceMode;
		[Export ("availableSourceMode")]
		public NSArray AvailableSourceMode {
			get {
				if (_availableSourceMode == null) {
			// Inherited and Local are offered in every case; the remaining modes depend on private
			// vault support.
			var included = new List<Daldevel.RemoteDesktopManager.CredentialSourceMode>();
			included.Add(Daldevel.RemoteDesktopManager.CredentialSourceMode.Inherited);
			included.Add(Daldevel.RemoteDesktopManager.CredentialSourceMode.Local);
			var privateVaultSupported = Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.IsSupported(null);
			// LocalEncrypted is left out only when the private vault is supported and current and
			// the data source settings disallow credential repositories in it. For example,
			// supported, current and disallowed gives Inherited, Local and CredentialEntry.
			if (privateVaultSupported && Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.IsCurrent && Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault == false) {}
			else
			{
				included.Add(Daldevel.RemoteDesktopManager.CredentialSourceMode.LocalEncrypted);
			}
			// When the private vault is supported, one more mode is added: CredentialEntry if the
			// vault is current, otherwise EmergencySecret. When it is not supported, the list is
			// Inherited, Local and LocalEncrypted.
			if (privateVaultSupported) {
				included.Add(Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.IsCurrent ? Daldevel.RemoteDesktopManager.CredentialSourceMode.CredentialEntry : Daldevel.RemoteDesktopManager.CredentialSourceMode.EmergencySecret);
			}
		_availableSourceMode = UIHelper.GetEnumValuesIncluded<Daldevel.RemoteDesktopManager.CredentialSourceMode>(included, null);
				}
				return _availableSourceMode;
			}
		}

		[Export ("combineMode")]
		public EnumValueModel CombineModeValue {
			// This property is write-only; CombineModeValueIsSelected reports which choice matches
			// the stored value.
			set {
				WillChangeValue ("combineMode");
				// A null model or a number that is not a defined OTPCombineMode value falls back
				// to Digit.
				if (value == null || !Enum.IsDefined(typeof(OTPCombineMode), value.Value))
					_connectionOTP.CombineMode = Daldevel.RemoteDesktopManager.OTPCombineMode.Digit;
				else
					_connectionOTP.CombineMode = (Daldevel.RemoteDesktopManager.OTPCombineMode) value.Value;
				DidChangeValue ("combineMode");
			}
		}

		[Export ("codeSize")]
		public EnumValueModel CodeSizeValue {
			set {
				WillChangeValue ("codeSize");
				// A null or undefined value falls back to Size6.
				if (value == null || !Enum.IsDefined(typeof(OTPCodeSize), value.Value))
					_connectionOTP.CodeSize = Daldevel.RemoteDesktopManager.OTPCodeSize.Size6;
				else
					_connectionOTP.CodeSize = (Daldevel.RemoteDesktopManager.OTPCodeSize) value.Value;
				DidChangeValue ("codeSize");
			}
		}

		[Export ("entry")]
		public ConnectionModel Entry {
			set {
				WillChangeValue ("entry");
				// Stores the chosen connection's ID through the ConnectionID property, so that
				// setter's own notifications also fire. A null connection or a null ID becomes an
				// empty string.
				ConnectionID = (value == null ? null : value.ID) ?? string.Empty;
				DidChangeValue ("entry");
			}
		}

		[Export ("hashAlgorithm")]
		public EnumValueModel HashAlgorithmValue {
			set {
				WillChangeValue ("hashAlgorithm");
				// A null model or an undefined number, such as 99, falls back to SHA1.
				if (value == null || !Enum.IsDefined(typeof(OTPHashAlgorithm), value.Value))
					_connectionOTP.HashAlgorithm = Daldevel.RemoteDesktopManager.OTPHashAlgorithm.SHA1;
				else
					_connectionOTP.HashAlgorithm = (Daldevel.RemoteDesktopManager.OTPHashAlgorithm) value.Value;
				DidChangeValue ("hashAlgorithm");
			}
		}

		[Export ("privateEntry")]
		public ConnectionModel PrivateEntry {
			set {
				WillChangeValue ("privateEntry");
				// Writes the same ConnectionID field as Entry, so choosing a private entry
				// replaces any entry chosen before it.
				ConnectionID = (value == null ? null : value.ID) ?? string.Empty;
				DidChangeValue ("privateEntry");
			}
		}

		[Export ("sourceMode")]
		public EnumValueModel SourceModeValue {
			set {
				WillChangeValue ("sourceMode");
				// A null or undefined value falls back to Inherited.
				if (value == null || !Enum.IsDefined(typeof(CredentialSourceMode), value.Value))
					_connectionOTP.SourceMode = Daldevel.RemoteDesktopManager.CredentialSourceMode.Inherited;
				else
					_connectionOTP.SourceMode = (Daldevel.RemoteDesktopManager.CredentialSourceMode) value.Value;
				DidChangeValue ("sourceMode");
			}
		}

		[Export ("keyPathsForValuesAffectingEntry")]
		public static NSSet KeyPathsForValuesAffectingEntry () {
			// KVO calls this by naming convention, so a change to connectionID also notifies
			// observers of entry.
			return new NSSet ("connectionID");
		}

		[Export ("keyPathsForValuesAffectingPrivateEntry")]
		public static NSSet KeyPathsForValuesAffectingPrivateEntry () {
			// Observers of privateEntry are also notified whenever connectionID changes.
			return new NSSet ("connectionID");
		}

		bool CombineModeValueIsSelected (EnumValueModel model) { 
			// Compares the enum's integer value with the choice's numeric Value.
			return model.Value == (int)_connectionOTP.CombineMode;
		}

		bool CodeSizeValueIsSelected (EnumValueModel model) { 
			return model.Value == (int)_connectionOTP.CodeSize;
		}

		bool EntryIsSelected (ConnectionModel model) { 
			// Matches by ID string only, so both entry lists count as selected when they share the
			// stored ID.
			return model.ID == _connectionOTP.ConnectionID;
		}

		bool HashAlgorithmValueIsSelected (EnumValueModel model) { 
			return model.Value == (int)_connectionOTP.HashAlgorithm;
		}

		bool PrivateEntryIsSelected (ConnectionModel model) { 
			return model.ID == _connectionOTP.ConnectionID;
		}

		bool SourceModeValueIsSelected (EnumValueModel model) { 
			return model.Value == (int)_connectionOTP.SourceMode;
		}
	}
}
