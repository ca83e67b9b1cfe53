/*
 * Presents a CyberArkAccountV10 record to Cocoa bindings as key-value properties and raises
 * PropertyChanged for .NET code. On a real change, each writable property sends will-change,
 * assigns to the wrapped account, sends did-change and then raises PropertyChanged.
 * AutomaticallyNotifiesObserversForKey disables automatic notification for those nineteen keys, so
 * each edit is reported once. Read-only members add check-in and connect flags, plus a checked-out
 * image and a tooltip that is built from LockedBy and localized messages in MsgResources.
 */
using System;
using System.ComponentModel;
using AppKit;
using ObjCRuntime;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Scaffolds
{
	public class CyberArkAccountV10Model : NSObject
	{
		/// <summary>
		/// Set only by the two-argument constructor; it stays null after the other constructors.
		/// </summary>
		private readonly ConnectionEngine engine;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Runs when the runtime wraps an existing native instance. It gives setters an empty
		/// account to write into.
		/// </summary>
		public CyberArkAccountV10Model(NativeHandle handle) : base(handle)
		{
			cyberArkAccountV10 = new CyberArkAccountV10();
		}

		/// <summary>
		/// Backs every exported member. It is null only after the protected parameterless
		/// constructor; getters then return null, false or 0, and setters throw on the unchecked
		/// dereference.
		/// </summary>
		protected CyberArkAccountV10 cyberArkAccountV10
		{
			get;
			set;
		}

		/// <summary>
		/// Keeps the caller's account by reference, so edits made through the model are visible
		/// through CyberArkAccount and to the caller.
		/// </summary>
		public CyberArkAccountV10Model(ConnectionEngine engine, CyberArkAccountV10 cyberArkAccountV10)
		{
			this.cyberArkAccountV10 = cyberArkAccountV10;
			this.engine = engine;
		}

		protected CyberArkAccountV10Model()
		{
		}

		[Export("accessRestrictedToRemoteMachines")]
		public bool AccessRestrictedToRemoteMachines
		{
			get
			{
				// Boolean getters return false when there is no account, so that case reads the
				// same as a stored false.
				if (cyberArkAccountV10 == null) return false;
				return cyberArkAccountV10.AccessRestrictedToRemoteMachines;
			}

			set
			{
				if (cyberArkAccountV10.AccessRestrictedToRemoteMachines != value)
				{
					WillChangeValue("accessRestrictedToRemoteMachines");
					cyberArkAccountV10.AccessRestrictedToRemoteMachines = value;
					DidChangeValue("accessRestrictedToRemoteMachines");
					OnPropertyChanged("AccessRestrictedToRemoteMachines");
				}
			}
		}

		[Export("address")]
		public string Address
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				// A null account gives null, while an unset field gives string.Empty; every string
				// getter in this class follows this rule.
				return cyberArkAccountV10.Address == null ? string.Empty : cyberArkAccountV10.Address;
			}

			set
			{
				// Compares with the raw field, so replacing a null address with "" still notifies
				// even though the getter showed "" before. An equal string sends nothing.
				if (cyberArkAccountV10.Address != value)
				{
					// The will/did pair must surround the assignment, so that observers see the
					// old value first and the new one second. It is sent by hand because this key
					// opts out of automatic notification.
					WillChangeValue("address");
					cyberArkAccountV10.Address = value;
					DidChangeValue("address");
					OnPropertyChanged("Address");
				}
			}
		}

		[Export("automaticManagementEnabled")]
		public bool AutomaticManagementEnabled
		{
			get
			{
				if (cyberArkAccountV10 == null) return false;
				return cyberArkAccountV10.AutomaticManagementEnabled;
			}

			set
			{
				if (cyberArkAccountV10.AutomaticManagementEnabled != value)
				{
					WillChangeValue("automaticManagementEnabled");
					cyberArkAccountV10.AutomaticManagementEnabled = value;
					DidChangeValue("automaticManagementEnabled");
					OnPropertyChanged("AutomaticManagementEnabled");
				}
			}
		}

		[Export("createdTime")]
		public long CreatedTime
		{
			get
			{
				// CreatedTime and ModifiedTime pass the stored long through unchanged. A result of
				// 0 can mean either a missing account or a stored zero.
				if (cyberArkAccountV10 == null) return 0;
				return cyberArkAccountV10.CreatedTime;
			}

			set
			{
				if (cyberArkAccountV10.CreatedTime != value)
				{
					WillChangeValue("createdTime");
					cyberArkAccountV10.CreatedTime = value;
					DidChangeValue("createdTime");
					OnPropertyChanged("CreatedTime");
				}
			}
		}

		[Export("domain")]
		public string Domain
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.Domain == null ? string.Empty : cyberArkAccountV10.Domain;
			}

			set
			{
				if (cyberArkAccountV10.Domain != value)
				{
					WillChangeValue("domain");
					cyberArkAccountV10.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}

		[Export("domainCustomField")]
		public string DomainCustomField
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.DomainCustomField == null ? string.Empty : cyberArkAccountV10.DomainCustomField;
			}

			set
			{
				if (cyberArkAccountV10.DomainCustomField != value)
				{
					WillChangeValue("domainCustomField");
					cyberArkAccountV10.DomainCustomField = value;
					DidChangeValue("domainCustomField");
					OnPropertyChanged("DomainCustomField");
				}
			}
		}

		[Export("iD")]
		public string ID
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.ID == null ? string.Empty : cyberArkAccountV10.ID;
			}

			set
			{
				if (cyberArkAccountV10.ID != value)
				{
					WillChangeValue("iD");
					cyberArkAccountV10.ID = value;
					DidChangeValue("iD");
					OnPropertyChanged("ID");
				}
			}
		}

		[Export("isFavorite")]
		public bool IsFavorite
		{
			get
			{
				if (cyberArkAccountV10 == null) return false;
				return cyberArkAccountV10.IsFavorite;
			}

			set
			{
				if (cyberArkAccountV10.IsFavorite != value)
				{
					WillChangeValue("isFavorite");
					cyberArkAccountV10.IsFavorite = value;
					DidChangeValue("isFavorite");
					OnPropertyChanged("IsFavorite");
				}
			}
		}

		[Export("logonDomain")]
		public string LogonDomain
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.LogonDomain == null ? string.Empty : cyberArkAccountV10.LogonDomain;
			}

			set
			{
				if (cyberArkAccountV10.LogonDomain != value)
				{
					WillChangeValue("logonDomain");
					cyberArkAccountV10.LogonDomain = value;
					DidChangeValue("logonDomain");
					OnPropertyChanged("LogonDomain");
				}
			}
		}

		[Export("manualManagementReason")]
		public string ManualManagementReason
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.ManualManagementReason == null ? string.Empty : cyberArkAccountV10.ManualManagementReason;
			}

			set
			{
				if (cyberArkAccountV10.ManualManagementReason != value)
				{
					WillChangeValue("manualManagementReason");
					cyberArkAccountV10.ManualManagementReason = value;
					DidChangeValue("manualManagementReason");
					OnPropertyChanged("ManualManagementReason");
				}
			}
		}

		[Export("modifiedTime")]
		public long ModifiedTime
		{
			get
			{
				if (cyberArkAccountV10 == null) return 0;
				return cyberArkAccountV10.ModifiedTime;
			}

			set
			{
				if (cyberArkAccountV10.ModifiedTime != value)
				{
					WillChangeValue("modifiedTime");
					cyberArkAccountV10.ModifiedTime = value;
					DidChangeValue("modifiedTime");
					OnPropertyChanged("ModifiedTime");
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.Name == null ? string.Empty : cyberArkAccountV10.Name;
			}

			set
			{
				if (cyberArkAccountV10.Name != value)
				{
					WillChangeValue("name");
					cyberArkAccountV10.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}

		[Export("platformID")]
		public string PlatformID
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.PlatformID == null ? string.Empty : cyberArkAccountV10.PlatformID;
			}

			set
			{
				if (cyberArkAccountV10.PlatformID != value)
				{
					WillChangeValue("platformID");
					cyberArkAccountV10.PlatformID = value;
					DidChangeValue("platformID");
					OnPropertyChanged("PlatformID");
				}
			}
		}

		[Export("safeName")]
		public string SafeName
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.SafeName == null ? string.Empty : cyberArkAccountV10.SafeName;
			}

			set
			{
				if (cyberArkAccountV10.SafeName != value)
				{
					WillChangeValue("safeName");
					cyberArkAccountV10.SafeName = value;
					DidChangeValue("safeName");
					OnPropertyChanged("SafeName");
				}
			}
		}

		[Export("username")]
		public string Username
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.Username == null ? string.Empty : cyberArkAccountV10.Username;
			}

			set
			{
				if (cyberArkAccountV10.Username != value)
				{
					WillChangeValue("username");
					cyberArkAccountV10.Username = value;
					DidChangeValue("username");
					OnPropertyChanged("Username");
				}
			}
		}

		/// <summary>
		/// Read-only mirror of the account's flag, false when there is no account. It is not in the
		/// opt-out list below.
		/// </summary>
		[Export("canCheckIn")]
		public bool CanCheckIn
		{
			get
			{
				if (cyberArkAccountV10 == null) return false;
				return cyberArkAccountV10.CanCheckIn;
			}
		}

		[Export("canConnect")]
		public bool CanConnect
		{
			get
			{
				if (cyberArkAccountV10 == null) return false;
				return cyberArkAccountV10.CanConnect;
			}
		}

		[Export("defaultConnectionComponent")]
		public string DefaultConnectionComponent
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.DefaultConnectionComponent == null ? string.Empty : cyberArkAccountV10.DefaultConnectionComponent;
			}

			set
			{
				if (cyberArkAccountV10.DefaultConnectionComponent != value)
				{
					WillChangeValue("defaultConnectionComponent");
					cyberArkAccountV10.DefaultConnectionComponent = value;
					DidChangeValue("defaultConnectionComponent");
					OnPropertyChanged("DefaultConnectionComponent");
				}
			}
		}

		/// <summary>
		/// Drives IsCheckedOutTooltip: an empty value gives no tooltip, "N/A" gives the generic
		/// message, and any other value is inserted into the message as the holder.
		/// </summary>
		[Export("lockedBy")]
		public string LockedBy
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.LockedBy == null ? string.Empty : cyberArkAccountV10.LockedBy;
			}

			set
			{
				if (cyberArkAccountV10.LockedBy != value)
				{
					WillChangeValue("lockedBy");
					cyberArkAccountV10.LockedBy = value;
					DidChangeValue("lockedBy");
					OnPropertyChanged("LockedBy");
				}
			}
		}

		[Export("requestID")]
		public string RequestID
		{
			get
			{
				if (cyberArkAccountV10 == null) return null;
				return cyberArkAccountV10.RequestID == null ? string.Empty : cyberArkAccountV10.RequestID;
			}

			set
			{
				if (cyberArkAccountV10.RequestID != value)
				{
					WillChangeValue("requestID");
					cyberArkAccountV10.RequestID = value;
					DidChangeValue("requestID");
					OnPropertyChanged("RequestID");
				}
			}
		}

		[Export("skipDualControlByPSM")]
		public bool SkipDualControlByPSM
		{
			get
			{
				if (cyberArkAccountV10 == null) return false;
				return cyberArkAccountV10.SkipDualControlByPSM;
			}

			set
			{
				if (cyberArkAccountV10.SkipDualControlByPSM != value)
				{
					WillChangeValue("skipDualControlByPSM");
					cyberArkAccountV10.SkipDualControlByPSM = value;
					DidChangeValue("skipDualControlByPSM");
					OnPropertyChanged("SkipDualControlByPSM");
				}
			}
		}

/// <summary>
/// Every writable exported key, spelled exactly as in its Export attribute. The read-only keys
/// canCheckIn and canConnect are not included.
/// </summary>
static readonly string[] KeysIgnoringAutoNotification = {
			 "accessRestrictedToRemoteMachines",
			 "address",
			 "automaticManagementEnabled",
			 "createdTime",
			 "domain",
			 "domainCustomField",
			 "iD",
			 "isFavorite",
			 "logonDomain",
			 "manualManagementReason",
			 "modifiedTime",
			 "name",
			 "platformID",
			 "safeName",
			 "username",
			 "defaultConnectionComponent",
			 "lockedBy",
			 "requestID",
			 "skipDualControlByPSM",
		};
		/// <summary>
		/// Returns false for any key in the array before the switch is reached. Keys not listed,
		/// such as canConnect, fall to the default and keep automatic notification.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (KeysIgnoringAutoNotification != null && Array.Exists(KeysIgnoringAutoNotification, (string x) => x == key))
				return false;

			switch(key)
			{
				case "accessRestrictedToRemoteMachines":
				case "address":
				case "automaticManagementEnabled":
				case "createdTime":
				case "domain":
				case "domainCustomField":
				case "iD":
				case "isFavorite":
				case "logonDomain":
				case "manualManagementReason":
				case "modifiedTime":
				case "name":
				case "platformID":
				case "safeName":
				case "username":
				case "defaultConnectionComponent":
				case "lockedBy":
				case "requestID":
				case "skipDualControlByPSM":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Not exported; it returns the wrapped account to .NET callers and is the path
		/// IsCheckedOutImage reads through.
		/// </summary>
		public CyberArkAccountV10 CyberArkAccount
		{
			get
			{
				return cyberArkAccountV10;
			}
		}


		/// <summary>
		/// Requires a wrapped account: it reads through CyberArkAccount without the null check the
		/// other getters use, and casts the account's image value to NSImage.
		/// </summary>
		[Export("isCheckedOutImage")]
		public NSImage IsCheckedOutImage => (NSImage)(CyberArkAccount.IsCheckedOutImage);

		[Export("isCheckedOutTooltip")]
		public string IsCheckedOutTooltip {
			get {
				// Goes through the LockedBy getter, so a missing account (null) and an unlocked
				// one ("") both produce an empty tooltip.
				if (string.IsNullOrEmpty(LockedBy))
				{
					return string.Empty;
				}
				else {
					// Example: LockedBy "N/A" returns MsgResources.ThisAccountIsCheckedOut
					// unchanged, while LockedBy "svc_admin" is passed to string.Format as the only
					// argument of ThisAccountIsCheckedOutByX.
					return LockedBy == "N/A" ? MsgResources.ThisAccountIsCheckedOut : string.Format(MsgResources.ThisAccountIsCheckedOutByX, LockedBy);
				}
			}
		}

	}
}
