/*
 * Wraps one credential override record as an Objective-C visible object so Cocoa bindings and .NET
 * listeners can read and edit it. Each exported string getter turns a missing record into null and
 * a missing value into an empty string. Each setter writes through to the record between manual
 * WillChangeValue and DidChangeValue calls, then raises PropertyChanged. Bind and Unbind register
 * the supported keys with a lazily created TwoWayBindingObserver, and Dispose clears that observer
 * before the base object is released.
 */
using AppKit;
using Foundation;
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;

namespace Client.Scaffolds
{
    public class CredentialOverrideDataModel : NSObject
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so setters can call it even if
        /// no .NET code is listening.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

		#region Fields

		/// <summary>
		/// The record that every exported property reads and writes; the getters fall back to null
		/// or false when it is null.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.CredentialOverrideData credentialOverrideData;
		#endregion

        /// <summary>
        /// Used when the native runtime creates the instance from a handle; it starts with a new,
        /// empty record so the getters return empty strings instead of null.
        /// </summary>
        public CredentialOverrideDataModel(IntPtr handle) : base(handle)
		{
			this.credentialOverrideData = new Daldevel.RemoteDesktopManager.Business.CredentialOverrideData();
		}

		/// <summary>
		/// Keeps the caller's record by reference, so edits made through this object change that
		/// same record.
		/// </summary>
		public CredentialOverrideDataModel(Daldevel.RemoteDesktopManager.Business.CredentialOverrideData credentialOverrideData)
		{
			this.credentialOverrideData = credentialOverrideData;
		}
			
		#region Properties

		/// <summary>
		/// All the string properties follow one pattern, shown with this key: a null record gives
		/// null, a null value gives "", and otherwise the stored value is returned.
		/// </summary>
		[Export ("credentialConnectionGroup")]
		public string CredentialConnectionGroup {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.CredentialConnectionGroup == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.CredentialConnectionGroup;
			}
			set
			{
				// The equality check skips notifications when the value is unchanged, so a binding
				// that writes the same text back does not notify again.
				if (this.credentialOverrideData.CredentialConnectionGroup != value)
				{
					// Notification is manual because AutomaticallyNotifiesObserversForKey returns
					// false for this key, so these calls are the only change notices observers
					// get.
					WillChangeValue("credentialConnectionGroup");
					this.credentialOverrideData.CredentialConnectionGroup = value;
					DidChangeValue("credentialConnectionGroup");
					// The name raised to .NET listeners is "CredentialConnection", not the
					// property's own name, so handlers must match on that string.
					this.OnPropertyChanged("CredentialConnection");
				}
			}
		}

		[Export ("credentialConnectionID")]
		public string CredentialConnectionID {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.CredentialConnectionID == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.CredentialConnectionID;
			}
			set
			{
				if (this.credentialOverrideData.CredentialConnectionID != value)
				{
					WillChangeValue("credentialConnectionID");
					this.credentialOverrideData.CredentialConnectionID = value;
					DidChangeValue("credentialConnectionID");
					// Raises "CredentialID" to .NET listeners rather than the property name.
					this.OnPropertyChanged("CredentialID");
				}
			}
		}

		[Export ("credentialDynamicDescription")]
		public string CredentialDynamicDescription {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.CredentialDynamicDescription == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.CredentialDynamicDescription;
			}
			set
			{
				if (this.credentialOverrideData.CredentialDynamicDescription != value)
				{
					WillChangeValue("credentialDynamicDescription");
					this.credentialOverrideData.CredentialDynamicDescription = value;
					DidChangeValue("credentialDynamicDescription");
					this.OnPropertyChanged("CredentialDynamicDescription");
				}
			}
		}

		[Export ("credentialDynamicValue")]
		public string CredentialDynamicValue {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.CredentialDynamicValue == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.CredentialDynamicValue;
			}
			set
			{
				if (this.credentialOverrideData.CredentialDynamicValue != value)
				{
					WillChangeValue("credentialDynamicValue");
					this.credentialOverrideData.CredentialDynamicValue = value;
					DidChangeValue("credentialDynamicValue");
					this.OnPropertyChanged("CredentialDynamicValue");
				}
			}
		}

		[Export ("domain")]
		public string Domain {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.Domain == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.Domain;
			}
			set
			{
				if (this.credentialOverrideData.Domain != value)
				{
					WillChangeValue("domain");
					this.credentialOverrideData.Domain = value;
					DidChangeValue("domain");
					this.OnPropertyChanged("Domain");
				}
			}
		}

		/// <summary>
		/// Unlike the string properties, a missing record reads as false, not null.
		/// </summary>
		[Export ("overrideCredential")]
		public bool OverrideCredential {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return false;
				}
				return this.credentialOverrideData.OverrideCredential;
			}
			set
			{
				if (this.credentialOverrideData.OverrideCredential != value)
				{
					WillChangeValue("overrideCredential");
					this.credentialOverrideData.OverrideCredential = value;
					DidChangeValue("overrideCredential");
					// Raises "OverridePassword" to .NET listeners rather than the property name.
					this.OnPropertyChanged("OverridePassword");
				}
			}
		}

		[Export ("pamCredentialId")]
		public string PamCredentialId {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.PamCredentialId == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.PamCredentialId;
			}
			set
			{
				if (this.credentialOverrideData.PamCredentialId != value)
				{
					WillChangeValue("pamCredentialId");
					this.credentialOverrideData.PamCredentialId = value;
					DidChangeValue("pamCredentialId");
					this.OnPropertyChanged("PamCredentialId");
				}
			}
		}

		[Export ("pamCredentialName")]
		public string PamCredentialName {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.PamCredentialName == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.PamCredentialName;
			}
			set
			{
				if (this.credentialOverrideData.PamCredentialName != value)
				{
					WillChangeValue("pamCredentialName");
					this.credentialOverrideData.PamCredentialName = value;
					DidChangeValue("pamCredentialName");
					this.OnPropertyChanged("PamCredentialName");
				}
			}
		}

		[Export ("password")]
		public string Password {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.Password == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.Password;
			}
			set
			{
				if (this.credentialOverrideData.Password != value)
				{
					WillChangeValue("password");
					this.credentialOverrideData.Password = value;
					DidChangeValue("password");
					this.OnPropertyChanged("Password");
				}
			}
		}

		[Export ("personalCredentialConnectionID")]
		public string PersonalCredentialConnectionID {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.PersonalCredentialConnectionID == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.PersonalCredentialConnectionID;
			}
			set
			{
				if (this.credentialOverrideData.PersonalCredentialConnectionID != value)
				{
					WillChangeValue("personalCredentialConnectionID");
					this.credentialOverrideData.PersonalCredentialConnectionID = value;
					DidChangeValue("personalCredentialConnectionID");
					// Raises "PersonalCredential" to .NET listeners rather than the property name.
					this.OnPropertyChanged("PersonalCredential");
				}
			}
		}

		[Export ("safePassword")]
		public string SafePassword {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.SafePassword == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.SafePassword;
			}
			set
			{
				if (this.credentialOverrideData.SafePassword != value)
				{
					WillChangeValue("safePassword");
					this.credentialOverrideData.SafePassword = value;
					DidChangeValue("safePassword");
					this.OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export ("userName")]
		public string UserName {
			get
			{
				if (this.credentialOverrideData == null)
				{
					return null;
				}

				if (this.credentialOverrideData.UserName == null)
				{
					return String.Empty;
				}
				return this.credentialOverrideData.UserName;
			}
			set
			{
				if (this.credentialOverrideData.UserName != value)
				{
					WillChangeValue("userName");
					this.credentialOverrideData.UserName = value;
					DidChangeValue("userName");
					this.OnPropertyChanged("UserName");
				}
			}
		}
		#endregion

		/// <summary>
		/// Queried by the Objective-C runtime for each key to decide whether KVO should send change
		/// notices itself.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			string[] exceptions = null;
			if (exceptions != null && exceptions.Contains (key)) 
			{
				return false;
			}
			// The twelve keys listed here return false because their setters already call
			// WillChangeValue and DidChangeValue; any other key returns true and gets automatic
			// notices.
			switch (key)
			{
				case "credentialConnectionGroup":
				case "credentialConnectionID":
				case "credentialDynamicDescription":
				case "credentialDynamicValue":
					case "domain":
				case "overrideCredential":
				case "pamCredentialId":
				case "pamCredentialName":
				case "password":
				case "personalCredentialConnectionID":
				case "safePassword":
				case "userName":
				return false;
			}
			return true;
		}

		/// <summary>
		/// The list is fetched from UIHelper on first read and cached for the rest of this object's
		/// life, so later reads return the same array.
		/// </summary>
		[Export ("availableCredentials")]
		public NSArray AvailableCredentials {
			get {
				if (this.availableCredentials == null)
				{
					this.availableCredentials = UIHelper.GetAvailableCredentials ();
				}
				return this.availableCredentials;
			}
		}
		NSArray availableCredentials;

		/// <summary>
		/// Cached after the first read in the same way as AvailableCredentials.
		/// </summary>
		[Export ("availablePersonalCredentials")]
		public NSArray AvailablePersonalCredentials {
			get {
				if (this.availablePersonalCredentials == null)
				{
					this.availablePersonalCredentials = UIHelper.GetAvailablePersonalCredentials ();
				}
				return this.availablePersonalCredentials;
			}
		}
		NSArray availablePersonalCredentials;
		

		/// <summary>
		/// Write-only: a chosen connection is stored only by its ID, and null is stored as an empty
		/// string. The CredentialConnectionID setter runs inside this key's change notice, so
		/// observers of both keys are told.
		/// </summary>
		[Export ("credentialConnection")]
		public ConnectionModel CredentialConnection {
			set
			{
				WillChangeValue("credentialConnection");
				if (value == null)
				{
					this.CredentialConnectionID = String.Empty;
				}
				else
				{
					this.CredentialConnectionID = value.ID;
				}
				DidChangeValue("credentialConnection");
			}
		}

		/// <summary>
		/// Gives callers the underlying record this object reads and writes.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.CredentialOverrideData CredentialOverrideData {
			get { return this.credentialOverrideData; }
		}

		/// <summary>
		/// Each read builds a new CredentialsConnectionModel around the stored credentials, so two
		/// reads never return the same wrapper instance.
		/// </summary>
		[Export ("credentials")]
		public CredentialsConnectionModel Credentials {
			get {
				if (this.credentialOverrideData != null && this.credentialOverrideData.Credentials != null)
				{
					return new Client.Scaffolds.CredentialsConnectionModel(this.credentialOverrideData.Credentials);
				}
				return null;
			}
			// Stores the wrapped CredentialsConnection of the given model, or null, directly on
			// the record.
			set
			{
				WillChangeValue("credentials");
				if (value == null)
				{
                    this.credentialOverrideData.Credentials = null;
				}
				else
				{
                    this.credentialOverrideData.Credentials = value.CredentialsConnection;
				}
				DidChangeValue("credentials");
			}
		}

		/// <summary>
		/// Write-only, like CredentialConnection: the selected connection is reduced to its ID,
		/// with null stored as an empty string.
		/// </summary>
		[Export ("personalCredentialConnection")]
		public ConnectionModel PersonalCredentialConnection {
			set
			{
				WillChangeValue("personalCredentialConnection");
				if (value == null)
				{
					this.PersonalCredentialConnectionID = String.Empty;
				}
				else
				{
					this.PersonalCredentialConnectionID = value.ID;
				}
				DidChangeValue("personalCredentialConnection");
			}
		}

		/// <summary>
		/// Backing field for the observer, created on first use by the property below.
		/// </summary>
		TwoWayBindingObserver twoWayBindingObserver;

		/// <summary>
		/// Creates the observer on first access, so Bind, Unbind and Dispose can all use it without
		/// checking for null.
		/// </summary>
		TwoWayBindingObserver TwoWayBindingObserver
		{
			get
			{
				if (this.twoWayBindingObserver == null)
				{
					this.twoWayBindingObserver = new TwoWayBindingObserver(this);
				}
				return this.twoWayBindingObserver;
			}
		}

		/// <summary>
		/// Binding names for which Bind also registers the two-way observer; other names get only
		/// the base binding.
		/// </summary>
		readonly string[] supportedBindings = new string[]
		{
			"overrideCredential",
			"userName",
			"domain",
			"password",
			"personalCredentialConnection",
			"personalCredentialConnectionID",
			"credentialConnection",
			"credentialConnectionID",
			"credentialDynamicDescription",
			"credentialDynamicValue",
			"credentialConnectionGroup",
			"credentials",
			"pamCredentialName",
			"pamCredentialId",
		};

		/// <summary>
		/// For supported names the base binding is made first and then the observer is added for
		/// the same key path and object, which lets changes on this side flow back to the bound
		/// object.
		/// </summary>
		[Obsolete]
		public override void Bind (string binding, NSObject observable, string keyPath, NSDictionary options)
		{
			if (this.supportedBindings.Contains (binding)) 
			{
				base.Bind (binding, observable, keyPath, options);
				this.TwoWayBindingObserver.AddObserver (binding, keyPath, observable);
				return;
			}
			base.Bind (binding, observable, keyPath, options);
		}

		/// <summary>
		/// Mirrors Bind: the base binding is removed first, then the observer entry for that
		/// binding name.
		/// </summary>
		[Obsolete]
		public override void Unbind (string binding)
		{
			if (this.supportedBindings.Contains (binding)) 
			{
				base.Unbind (binding);
				this.TwoWayBindingObserver.RemoveObserver (binding);
				return;
			}
			base.Unbind (binding);
		}

		/// <summary>
		/// Clears the observer before base disposal. If no observer existed yet, the property
		/// creates one here just to clear it.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			this.TwoWayBindingObserver.Clear ();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Compares a connection's ID with the current CredentialConnectionID. That getter returns
		/// "" for a missing value, so an unset record matches a connection whose ID is "".
		/// </summary>
		bool FindCredentialConnection (ConnectionModel connection)
		{
			return connection.ID == this.CredentialConnectionID;
		}

		/// <summary>
		/// Same test as FindCredentialConnection, applied to the personal credential ID.
		/// </summary>
		bool FindPersonalCredentialConnection (ConnectionModel connection)
		{
			return connection.ID == this.PersonalCredentialConnectionID;
		}

	}
}
