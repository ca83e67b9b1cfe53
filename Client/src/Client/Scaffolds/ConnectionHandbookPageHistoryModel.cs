/*
 * Wraps a ConnectionHandbookPageHistory business object in an NSObject so that Cocoa bindings and
 * .NET listeners can read and edit it by key. Each exported property forwards to the wrapped
 * object. When a setter gets a different value, it sends the Objective-C will-change and
 * did-change notifications by hand and then raises PropertyChanged.
 * AutomaticallyNotifiesObserversForKey turns off the runtime's automatic notification for every
 * writable key, so each change is reported once, by the setter. The creation and modification
 * dates are exposed only as preformatted, read-only strings.
 */
using System;
using System.ComponentModel;
using AppKit;
using ObjCRuntime;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connections;


namespace Client.Scaffolds
{
	public class ConnectionHandbookPageHistoryModel : NSObject
	{
		/// <summary>
		/// Stored only by the two-argument constructor; the handle and parameterless constructors
		/// leave it null.
		/// </summary>
		private readonly ConnectionEngine engine;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies the delegate to a local before testing it, so a handler removed between the check
		/// and the call cannot cause a null invocation. Callers pass the PascalCase .NET property
		/// name, not the camelCase exported key.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Runs when the runtime creates a managed peer for an existing native instance. It gives
		/// the model a fresh, empty business object so setters have something to write into, but
		/// the engine stays null.
		/// </summary>
		public ConnectionHandbookPageHistoryModel(NativeHandle handle) : base(handle)
		{
			connectionHandbookPageHistory = new ConnectionHandbookPageHistory();
		}

		/// <summary>
		/// The object that every exported property reads and writes. It is null only after the
		/// protected parameterless constructor; getters then return null, false or 0, while setters
		/// dereference it unchecked and throw.
		/// </summary>
		protected ConnectionHandbookPageHistory connectionHandbookPageHistory
		{
			get;
			set;
		}

		/// <summary>
		/// Keeps a reference to the caller's instance rather than a copy, so edits made through the
		/// model land in that same object and can be read back through the
		/// ConnectionHandbookPageHistory property.
		/// </summary>
		public ConnectionHandbookPageHistoryModel(ConnectionEngine engine, ConnectionHandbookPageHistory connectionHandbookPageHistory)
		{
			this.connectionHandbookPageHistory = connectionHandbookPageHistory;
			this.engine = engine;
		}

		protected ConnectionHandbookPageHistoryModel()
		{
		}

		[Export("connectionHandbookPageID")]
		public string ConnectionHandbookPageID
		{
			get
			{
				// A null result means there is no wrapped object, while string.Empty means the
				// object exists but the field is unset; every string getter in this class keeps
				// this split.
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.ConnectionHandbookPageID == null ? string.Empty : connectionHandbookPageHistory.ConnectionHandbookPageID;
			}

			set
			{
				// Compares against the raw field, not the getter. If the field is null, assigning
				// "" still counts as a change: the getter showed "" before and after, yet
				// observers are notified and "" is stored. String != compares content, so
				// assigning an equal string sends nothing.
				if (connectionHandbookPageHistory.ConnectionHandbookPageID != value)
				{
					// WillChangeValue and DidChangeValue must bracket the assignment in this
					// order, because observers capture the old value on the first call and the new
					// one on the second. They are sent manually because this key is excluded from
					// automatic notification below.
					WillChangeValue("connectionHandbookPageID");
					connectionHandbookPageHistory.ConnectionHandbookPageID = value;
					DidChangeValue("connectionHandbookPageID");
					// Raised after the native notification, and only on a real change, for .NET
					// code subscribed to PropertyChanged.
					OnPropertyChanged("ConnectionHandbookPageID");
				}
			}
		}

		[Export("connectionID")]
		public string ConnectionID
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.ConnectionID == null ? string.Empty : connectionHandbookPageHistory.ConnectionID;
			}

			set
			{
				if (connectionHandbookPageHistory.ConnectionID != value)
				{
					WillChangeValue("connectionID");
					connectionHandbookPageHistory.ConnectionID = value;
					DidChangeValue("connectionID");
					OnPropertyChanged("ConnectionID");
				}
			}
		}

		[Export("creationLoggedUserName")]
		public string CreationLoggedUserName
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.CreationLoggedUserName == null ? string.Empty : connectionHandbookPageHistory.CreationLoggedUserName;
			}

			set
			{
				if (connectionHandbookPageHistory.CreationLoggedUserName != value)
				{
					WillChangeValue("creationLoggedUserName");
					connectionHandbookPageHistory.CreationLoggedUserName = value;
					DidChangeValue("creationLoggedUserName");
					OnPropertyChanged("CreationLoggedUserName");
				}
			}
		}

		[Export("creationUsername")]
		public string CreationUsername
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.CreationUsername == null ? string.Empty : connectionHandbookPageHistory.CreationUsername;
			}

			set
			{
				if (connectionHandbookPageHistory.CreationUsername != value)
				{
					WillChangeValue("creationUsername");
					connectionHandbookPageHistory.CreationUsername = value;
					DidChangeValue("creationUsername");
					OnPropertyChanged("CreationUsername");
				}
			}
		}

		[Export("data")]
		public string Data
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.Data == null ? string.Empty : connectionHandbookPageHistory.Data;
			}

			set
			{
				if (connectionHandbookPageHistory.Data != value)
				{
					WillChangeValue("data");
					connectionHandbookPageHistory.Data = value;
					DidChangeValue("data");
					OnPropertyChanged("Data");
				}
			}
		}

		/// <summary>
		/// Read-only and absent from the keys that disable automatic notification, so this class
		/// never sends a change notice for it.
		/// </summary>
		[Export("displayName")]
		public string DisplayName
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.DisplayName == null ? string.Empty : connectionHandbookPageHistory.DisplayName;
			}
		}

		[Export("historyType")]
		public string HistoryType
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.HistoryType == null ? string.Empty : connectionHandbookPageHistory.HistoryType;
			}

			set
			{
				if (connectionHandbookPageHistory.HistoryType != value)
				{
					WillChangeValue("historyType");
					connectionHandbookPageHistory.HistoryType = value;
					DidChangeValue("historyType");
					OnPropertyChanged("HistoryType");
				}
			}
		}

		[Export("historyTypeDescription")]
		public string HistoryTypeDescription
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.HistoryTypeDescription == null ? string.Empty : connectionHandbookPageHistory.HistoryTypeDescription;
			}
		}

		[Export("iD")]
		public string ID
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.ID == null ? string.Empty : connectionHandbookPageHistory.ID;
			}

			set
			{
				if (connectionHandbookPageHistory.ID != value)
				{
					WillChangeValue("iD");
					connectionHandbookPageHistory.ID = value;
					DidChangeValue("iD");
					OnPropertyChanged("ID");
				}
			}
		}

		[Export("isRevertable")]
		public bool IsRevertable
		{
			get
			{
				// Value-type getters cannot return null, so a missing wrapped object reads as
				// false here and as 0 for Version.
				if (connectionHandbookPageHistory == null) return false;
				return connectionHandbookPageHistory.IsRevertable;
			}

			set
			{
				if (connectionHandbookPageHistory.IsRevertable != value)
				{
					WillChangeValue("isRevertable");
					connectionHandbookPageHistory.IsRevertable = value;
					DidChangeValue("isRevertable");
					OnPropertyChanged("IsRevertable");
				}
			}
		}

		[Export("modifiedLoggedUsername")]
		public string ModifiedLoggedUsername
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.ModifiedLoggedUsername == null ? string.Empty : connectionHandbookPageHistory.ModifiedLoggedUsername;
			}

			set
			{
				if (connectionHandbookPageHistory.ModifiedLoggedUsername != value)
				{
					WillChangeValue("modifiedLoggedUsername");
					connectionHandbookPageHistory.ModifiedLoggedUsername = value;
					DidChangeValue("modifiedLoggedUsername");
					OnPropertyChanged("ModifiedLoggedUsername");
				}
			}
		}

		[Export("modifiedUsername")]
		public string ModifiedUsername
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.ModifiedUsername == null ? string.Empty : connectionHandbookPageHistory.ModifiedUsername;
			}

			set
			{
				if (connectionHandbookPageHistory.ModifiedUsername != value)
				{
					WillChangeValue("modifiedUsername");
					connectionHandbookPageHistory.ModifiedUsername = value;
					DidChangeValue("modifiedUsername");
					OnPropertyChanged("ModifiedUsername");
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (connectionHandbookPageHistory == null) return null;
				return connectionHandbookPageHistory.Name == null ? string.Empty : connectionHandbookPageHistory.Name;
			}

			set
			{
				if (connectionHandbookPageHistory.Name != value)
				{
					WillChangeValue("name");
					connectionHandbookPageHistory.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}

		[Export("version")]
		public int Version
		{
			get
			{
				if (connectionHandbookPageHistory == null) return 0;
				return connectionHandbookPageHistory.Version;
			}

			set
			{
				if (connectionHandbookPageHistory.Version != value)
				{
					WillChangeValue("version");
					connectionHandbookPageHistory.Version = value;
					DidChangeValue("version");
					OnPropertyChanged("Version");
				}
			}
		}

/// <summary>
/// Keys whose setters above send change notifications themselves. Each entry must match an Export
/// name exactly, including case, as "iD" shows.
/// </summary>
static readonly string[] KeysIgnoringAutoNotification = {
			 "connectionHandbookPageID",
			 "connectionID",
			 "creationLoggedUserName",
			 "creationUsername",
			 "data",
			 "historyType",
			 "iD",
			 "isRevertable",
			 "modifiedLoggedUsername",
			 "modifiedUsername",
			 "name",
			 "version",
		};
		/// <summary>
		/// Cocoa calls this once per key. Returning false stops the runtime from adding its own
		/// will/did calls around the exported setter on top of the manual ones. Example: "name" is
		/// found in the array and returns false before the switch runs, while "displayName" appears
		/// in neither list and reaches the default, true.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (KeysIgnoringAutoNotification != null && Array.Exists(KeysIgnoringAutoNotification, (string x) => x == key))
				return false;

			switch(key)
			{
				case "connectionHandbookPageID":
				case "connectionID":
				case "creationLoggedUserName":
				case "creationUsername":
				case "data":
				case "historyType":
				case "iD":
				case "isRevertable":
				case "modifiedLoggedUsername":
				case "modifiedUsername":
				case "name":
				case "version":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Not exported, so bindings cannot see it. It gives .NET callers the wrapped object,
		/// carrying every edit made through the model.
		/// </summary>
		public ConnectionHandbookPageHistory ConnectionHandbookPageHistory => connectionHandbookPageHistory;

		/// <summary>
		/// Read-only text built by FormatManager.FormatDateTime from the stored date. With no
		/// wrapped object it yields string.Empty rather than the null that the other string getters
		/// return.
		/// </summary>
		[Export("creationDate")]
		public string CreationDate
		{
			get
			{
				if (connectionHandbookPageHistory == null)
				{
					return string.Empty;
				}
			
				return FormatManager.FormatDateTime(connectionHandbookPageHistory.CreationDate);
			}
		}
		
		/// <summary>
		/// Uses the same formatting and the same empty fallback as CreationDate, applied to the
		/// modified date.
		/// </summary>
		[Export("modifiedDate")]
		public string ModifiedDate
		{
			get
			{
				if (connectionHandbookPageHistory == null)
				{
					return string.Empty;
				}
			
				return FormatManager.FormatDateTime(connectionHandbookPageHistory.ModifiedDate);
			}
		}

	}
}
