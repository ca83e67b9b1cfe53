using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
	public partial class InventoryReportConnectionModel : NSObject
	{
		/// <summary>
		/// Constructor for an instance created from an existing native object handle. It gives the
		/// wrapper a fresh, empty business object so the getters and setters always have something
		/// to read and write.
		/// </summary>
		public InventoryReportConnectionModel(IntPtr handle) : base(handle)
		{
			inventoryReportConnection = new Daldevel.RemoteDesktopManager.Business.InventoryReportConnection();
		}

		/// <summary>
		/// Wraps an existing business object without copying it, so every change made through the
		/// exported properties lands directly on that instance. The getters tolerate a null
		/// argument and return null or false, but the setters dereference the object and so expect
		/// it to be non-null.
		/// </summary>
		public InventoryReportConnectionModel(Daldevel.RemoteDesktopManager.Business.InventoryReportConnection inventoryReportConnection)
		{
			this.inventoryReportConnection = inventoryReportConnection;
		}

		/// <summary>
		/// Lets .NET-side listeners see the same changes that key-value observers see. It uses the
		/// C# property names, such as "Domain", instead of the camelCase exported keys, such as
		/// "domain".
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Raised only after DidChangeValue, so a .NET listener reading the property sees the
			// new value.
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		[Export("domain")]
		public string Domain
		{
			get
			{
				// The conditional binds looser than ??, so this reads as "no object gives null,
				// otherwise the field or an empty string". A wrapped object whose Domain is null
				// therefore yields "" rather than null.
				return inventoryReportConnection == null ? null : inventoryReportConnection.Domain ?? string.Empty;
			}
			set
			{
				// Unchanged values are skipped, so no notifications fire. The comparison uses the
				// raw field, not the getter: if the field is null and "" is assigned, null != ""
				// holds, and notifications fire even though the getter returned "" both before and
				// after.
				if (inventoryReportConnection.Domain != value)
				{
					// Manual bracketing is required because automatic notification is turned off
					// for this key below. Without these calls, observers of "domain" would never
					// hear about the change, and the key string must match the Export name
					// exactly.
					this.WillChangeValue("domain");
					inventoryReportConnection.Domain = value;
					this.DidChangeValue("domain");
					// Fired last, after the key-value observers have been told the change is
					// finished.
					this.OnPropertyChanged("Domain");
				}
			}
		}

		[Export("host")]
		public string Host
		{
			get
			{
				// Same null handling as Domain: a null object gives null, and a null Host gives
				// "".
				return inventoryReportConnection == null ? null : inventoryReportConnection.Host ?? string.Empty;
			}
			set
			{
				if (inventoryReportConnection.Host != value)
				{
					this.WillChangeValue("host");
					inventoryReportConnection.Host = value;
					this.DidChangeValue("host");
					this.OnPropertyChanged("Host");
				}
			}
		}

		[Export("parentConnectionID")]
		public string ParentConnectionID
		{
			get
			{
				// Same pattern: a missing object yields null and a missing value yields an empty
				// string.
				return inventoryReportConnection == null ? null : inventoryReportConnection.ParentConnectionID ?? string.Empty;
			}
			set
			{
				if (inventoryReportConnection.ParentConnectionID != value)
				{
					this.WillChangeValue("parentConnectionID");
					inventoryReportConnection.ParentConnectionID = value;
					this.DidChangeValue("parentConnectionID");
					this.OnPropertyChanged("ParentConnectionID");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				// Passwords follow the same null-to-empty rule, so bound fields never receive null
				// while an object is wrapped.
				return inventoryReportConnection == null ? null : inventoryReportConnection.Password ?? string.Empty;
			}
			set
			{
				if (inventoryReportConnection.Password != value)
				{
					this.WillChangeValue("password");
					inventoryReportConnection.Password = value;
					this.DidChangeValue("password");
					this.OnPropertyChanged("Password");
				}
			}
		}

		[Export("promptForOptions")]
		public bool PromptForOptions
		{
			get
			{
				// Boolean options read as false both when no object is wrapped and when the option
				// is off, so the two cases cannot be told apart here.
				return inventoryReportConnection?.PromptForOptions ?? false;
			}
			set
			{
				// Compares against the stored flag, so assigning the same value twice notifies
				// observers only once.
				if (inventoryReportConnection.PromptForOptions != value)
				{
					this.WillChangeValue("promptForOptions");
					inventoryReportConnection.PromptForOptions = value;
					this.DidChangeValue("promptForOptions");
					this.OnPropertyChanged("PromptForOptions");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				// Same string pattern as Password, keyed "safePassword" for bindings.
				return inventoryReportConnection == null ? null : inventoryReportConnection.SafePassword ?? string.Empty;
			}
			set
			{
				if (inventoryReportConnection.SafePassword != value)
				{
					this.WillChangeValue("safePassword");
					inventoryReportConnection.SafePassword = value;
					this.DidChangeValue("safePassword");
					this.OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("showLocalAccounts")]
		public bool ShowLocalAccounts
		{
			get
			{
				return inventoryReportConnection?.ShowLocalAccounts ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowLocalAccounts != value)
				{
					this.WillChangeValue("showLocalAccounts");
					inventoryReportConnection.ShowLocalAccounts = value;
					this.DidChangeValue("showLocalAccounts");
					this.OnPropertyChanged("ShowLocalAccounts");
				}
			}
		}

		[Export("showLogicalDrives")]
		public bool ShowLogicalDrives
		{
			get
			{
				return inventoryReportConnection?.ShowLogicalDrives ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowLogicalDrives != value)
				{
					this.WillChangeValue("showLogicalDrives");
					inventoryReportConnection.ShowLogicalDrives = value;
					this.DidChangeValue("showLogicalDrives");
					this.OnPropertyChanged("ShowLogicalDrives");
				}
			}
		}

		[Export("showNetworkAdapters")]
		public bool ShowNetworkAdapters
		{
			get
			{
				return inventoryReportConnection?.ShowNetworkAdapters ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowNetworkAdapters != value)
				{
					this.WillChangeValue("showNetworkAdapters");
					inventoryReportConnection.ShowNetworkAdapters = value;
					this.DidChangeValue("showNetworkAdapters");
					this.OnPropertyChanged("ShowNetworkAdapters");
				}
			}
		}

		[Export("showPrinters")]
		public bool ShowPrinters
		{
			get
			{
				// Every boolean option from here on follows the same compare, will-change, assign,
				// did-change and PropertyChanged sequence.
				return inventoryReportConnection?.ShowPrinters ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowPrinters != value)
				{
					this.WillChangeValue("showPrinters");
					inventoryReportConnection.ShowPrinters = value;
					this.DidChangeValue("showPrinters");
					this.OnPropertyChanged("ShowPrinters");
				}
			}
		}

		[Export("showProducts")]
		public bool ShowProducts
		{
			get
			{
				return inventoryReportConnection?.ShowProducts ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowProducts != value)
				{
					this.WillChangeValue("showProducts");
					inventoryReportConnection.ShowProducts = value;
					this.DidChangeValue("showProducts");
					this.OnPropertyChanged("ShowProducts");
				}
			}
		}

		[Export("showServices")]
		public bool ShowServices
		{
			get
			{
				return inventoryReportConnection?.ShowServices ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowServices != value)
				{
					this.WillChangeValue("showServices");
					inventoryReportConnection.ShowServices = value;
					this.DidChangeValue("showServices");
					this.OnPropertyChanged("ShowServices");
				}
			}
		}

		[Export("showShares")]
		public bool ShowShares
		{
			get
			{
				return inventoryReportConnection?.ShowShares ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowShares != value)
				{
					this.WillChangeValue("showShares");
					inventoryReportConnection.ShowShares = value;
					this.DidChangeValue("showShares");
					this.OnPropertyChanged("ShowShares");
				}
			}
		}

		[Export("showStartUp")]
		public bool ShowStartUp
		{
			get
			{
				return inventoryReportConnection?.ShowStartUp ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowStartUp != value)
				{
					this.WillChangeValue("showStartUp");
					inventoryReportConnection.ShowStartUp = value;
					this.DidChangeValue("showStartUp");
					this.OnPropertyChanged("ShowStartUp");
				}
			}
		}

		[Export("showSystemInformations")]
		public bool ShowSystemInformations
		{
			get
			{
				return inventoryReportConnection?.ShowSystemInformations ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowSystemInformations != value)
				{
					this.WillChangeValue("showSystemInformations");
					inventoryReportConnection.ShowSystemInformations = value;
					this.DidChangeValue("showSystemInformations");
					this.OnPropertyChanged("ShowSystemInformations");
				}
			}
		}

		[Export("showWindowsHotFixs")]
		public bool ShowWindowsHotFixs
		{
			get
			{
				return inventoryReportConnection?.ShowWindowsHotFixs ?? false;
			}
			set
			{
				if (inventoryReportConnection.ShowWindowsHotFixs != value)
				{
					this.WillChangeValue("showWindowsHotFixs");
					inventoryReportConnection.ShowWindowsHotFixs = value;
					this.DidChangeValue("showWindowsHotFixs");
					this.OnPropertyChanged("ShowWindowsHotFixs");
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			get
			{
				// Last string property; its key "userName" appears both in the key list and in the
				// switch below.
				return inventoryReportConnection == null ? null : inventoryReportConnection.UserName ?? string.Empty;
			}
			set
			{
				if (inventoryReportConnection.UserName != value)
				{
					this.WillChangeValue("userName");
					inventoryReportConnection.UserName = value;
					this.DidChangeValue("userName");
					this.OnPropertyChanged("UserName");
				}
			}
		}

/// <summary>
/// The only state the wrapper holds. No values are cached here, so reads always reflect the
/// business object's current fields.
/// </summary>
private Daldevel.RemoteDesktopManager.Business.InventoryReportConnection inventoryReportConnection;
		/// <summary>
		/// Lists every exported key whose notifications are sent by hand. A new property needs its
		/// key added here and in the switch below, or observers receive duplicate notifications or
		/// none at all.
		/// </summary>
		private static readonly string[] domainForKeys = new string[] {
			"domain"
			
			,"host"
			
			,"parentConnectionID"
			
			,"password"
			
			,"promptForOptions"
			
			,"safePassword"
			
			,"showLocalAccounts"
			
			,"showLogicalDrives"
			
			,"showNetworkAdapters"
			
			,"showPrinters"
			
			,"showProducts"
			
			,"showServices"
			
			,"showShares"
			
			,"showStartUp"
			
			,"showSystemInformations"
			
			,"showWindowsHotFixs"
			
			,"userName"
			
		};

		/// <summary>
		/// Tells the runtime not to send its own change notifications for the listed keys, because
		/// the setters already call WillChangeValue/DidChangeValue and automatic ones would fire
		/// twice. It is declared static new to hide the inherited member.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The array lookup and the switch cover the same seventeen keys, so either check alone
			// returns false for them. For example, "host" is found here and returns before the
			// switch is reached.
			if (domainForKeys != null && Array.Exists(domainForKeys, element => element == key))
			{
				return false;
			}
			switch (key)
			{
				case "domain":
				case "host":
				case "parentConnectionID":
				case "password":
				case "promptForOptions":
				case "safePassword":
				case "showLocalAccounts":
				case "showLogicalDrives":
				case "showNetworkAdapters":
				case "showPrinters":
				case "showProducts":
				case "showServices":
				case "showShares":
				case "showStartUp":
				case "showSystemInformations":
				case "showWindowsHotFixs":
				case "userName":
					return false;
				// Keys not managed by this class, such as inherited ones, keep the default
				// automatic behaviour.
				default:
					return true;
			}
		}
	}
}
