/*
 * Wraps a GroupConnection business object as an NSObject so Cocoa bindings can read and write its
 * fields through exported key-value-coding keys. Each setter compares the new value with the
 * current one, then brackets the write with WillChangeValue/DidChangeValue and raises the .NET
 * PropertyChanged event. AutomaticallyNotifiesObserversForKey switches off Cocoa's automatic
 * notifications for those keys, so the manual calls are what observers receive. The scope key is
 * write-only and folds into the IsCredendialOnly and IsSessionToolOnly flags, while the data
 * provider and data source keys convert between display names and numeric types through
 * ConnectionStringService.
 */
using System;
using System.ComponentModel;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Scaffolds
{
	public class GroupConnectionModel : NSObject
	{
		/// <summary>
		/// Backing object for every exported key; reads and writes pass straight through to it, so
		/// this model holds no copy of the values.
		/// </summary>
		private GroupConnection groupConnection;

		/// <summary>
		/// Extra keys whose automatic notification is switched off; they are checked before the
		/// fixed switch list, and a null array is simply skipped.
		/// </summary>
		private static readonly string[] CustomAutomaticallyNotifyObserversKeys;

		/// <summary>
		/// Cached scope list, built on the first read of AvailableScopes and reused afterwards.
		/// </summary>
		private NSArray _availableScopes;

		#region Publisher

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor taking a native handle; it starts with a fresh GroupConnection so the
		/// setters have an object to write into.
		/// </summary>
		public GroupConnectionModel(IntPtr handle) : base(handle)
		{
			groupConnection = new GroupConnection();
		}

		/// <summary>
		/// Wraps an existing instance, so edits made through the model change that same object.
		/// </summary>
		public GroupConnectionModel(GroupConnection groupConnection)
		{
			this.groupConnection = groupConnection;
		}

		#endregion

		#region Properties

		[Export ("allowAddEntryInGroup")]
		public bool AllowAddEntryInGroup
		{
			get
			{
				// With no wrapped object, boolean keys read as false.
				if(groupConnection == null)
					return false;

				return groupConnection.AllowAddEntryInGroup;
			}
			set
			{
				// Only a real change notifies; setting the same value again sends no Will/Did pair
				// and no PropertyChanged.
				if (groupConnection.AllowAddEntryInGroup != value)
				{
					WillChangeValue("allowAddEntryInGroup");
					groupConnection.AllowAddEntryInGroup = value;
					DidChangeValue("allowAddEntryInGroup");
					OnPropertyChanged(nameof(AllowAddEntryInGroup));
				}
			}
		}

		[Export ("connectionString")]
		public string ConnectionString
		{
			get
			{
				if (groupConnection == null)
					return null;
				// A null string is shown as empty so bound text fields display blank; null is
				// returned only when there is no wrapped object.
				return groupConnection.ConnectionString == null ? string.Empty : groupConnection.ConnectionString;
			}
			set
			{
				if (groupConnection.ConnectionString != value)
				{
					WillChangeValue ("connectionString");
					groupConnection.ConnectionString = value;
					DidChangeValue("connectionString");
					OnPropertyChanged(nameof(ConnectionString));
				}
			}
		}

		[Export ("connectionStringAdvancedParameters")]
		public string ConnectionStringAdvancedParameters
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.ConnectionStringAdvancedParameters == null ? string.Empty : groupConnection.ConnectionStringAdvancedParameters;
			}
			set
			{
				if (groupConnection.ConnectionStringAdvancedParameters != value)
				{
					WillChangeValue ("connectionStringAdvancedParameters");
					groupConnection.ConnectionStringAdvancedParameters = value;
					DidChangeValue("connectionStringAdvancedParameters");
					OnPropertyChanged(nameof(ConnectionStringAdvancedParameters));
				}
			}
		}

		[Export ("connectionSubType")]
		public string ConnectionSubType
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.ConnectionSubType == null ? string.Empty : groupConnection.ConnectionSubType;
			}
			set
			{
				if (groupConnection.ConnectionSubType != value)
				{
					WillChangeValue ("connectionSubType");
					groupConnection.ConnectionSubType = value;
					DidChangeValue("connectionSubType");
					OnPropertyChanged(nameof(ConnectionSubType));
				}
			}
		}

		[Export ("domain")]
		public string Domain
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.Domain == null ? string.Empty : groupConnection.Domain;
			}
			set
			{
				if (groupConnection.Domain != value)
				{
					WillChangeValue ("domain");
					groupConnection.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged(nameof(Domain));
				}
			}
		}

		[Export ("host")]
		public string Host
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.Host == null ? string.Empty : groupConnection.Host;
			}
			set
			{
				if (groupConnection.Host != value)
				{
					WillChangeValue ("host");
					groupConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged(nameof(Host));
				}
			}
		}

		[Export ("iP")]
		public string IP
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.IP == null ? string.Empty : groupConnection.IP;
			}
			set
			{
				if (groupConnection.IP != value)
				{
					WillChangeValue ("iP");
					groupConnection.IP = value;
					DidChangeValue("iP");
					OnPropertyChanged(nameof(IP));
				}
			}
		}

		[Export ("isCredendialOnly")]
		public bool IsCredendialOnly
		{
			get
			{
				if(groupConnection == null)
					return false;
				return groupConnection.IsCredendialOnly;
			}
			set
			{
				if (groupConnection.IsCredendialOnly != value)
				{
					WillChangeValue("isCredendialOnly");
					groupConnection.IsCredendialOnly = value;
					DidChangeValue("isCredendialOnly");
					OnPropertyChanged(nameof(IsCredendialOnly));
				}
			}
		}

		/// <summary>
		/// Read-only and absent from the manual key list, so Cocoa's default handling applies to
		/// this key.
		/// </summary>
		[Export ("isEmpty")]
		public bool IsEmpty
		{
			get
			{
				if(groupConnection == null)
					return false;
				return groupConnection.IsEmpty;
			}
		}

		[Export ("isSessionToolOnly")]
		public bool IsSessionToolOnly
		{
			get
			{
				if(groupConnection == null)
					return false;
				return groupConnection.IsSessionToolOnly;
			}
			set
			{
				if (groupConnection.IsSessionToolOnly != value)
				{
					WillChangeValue("isSessionToolOnly");
					groupConnection.IsSessionToolOnly = value;
					DidChangeValue("isSessionToolOnly");
					OnPropertyChanged(nameof(IsSessionToolOnly));
				}
			}
		}

		[Export ("isVirtual")]
		public bool IsVirtual
		{
			get
			{
				if(groupConnection == null)
					return false;
				return groupConnection.IsVirtual;
			}
			set
			{
				if (groupConnection.IsVirtual != value)
				{
					WillChangeValue ("isVirtual");
					groupConnection.IsVirtual = value;
					DidChangeValue("isVirtual");
					OnPropertyChanged(nameof(IsVirtual));
				}
			}
		}

		[Export ("password")]
		public string Password
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.Password == null ? string.Empty : groupConnection.Password;
			}
			set
			{
				if (groupConnection.Password != value)
				{
					WillChangeValue ("password");
					groupConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged(nameof(Password));
				}
			}
		}

		[Export ("safeConnectionString")]
		public string SafeConnectionString
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.SafeConnectionString == null ? string.Empty : groupConnection.SafeConnectionString;
			}
			set
			{
				if (groupConnection.SafeConnectionString != value)
				{
					WillChangeValue ("safeConnectionString");
					groupConnection.SafeConnectionString = value;
					DidChangeValue("safeConnectionString");
					OnPropertyChanged(nameof(SafeConnectionString));
				}
			}
		}

		[Export ("safePassword")]
		public string SafePassword
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.SafePassword == null ? string.Empty : groupConnection.SafePassword;
			}
			set
			{
				if (groupConnection.SafePassword != value)
				{
					WillChangeValue ("safePassword");
					groupConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged(nameof(SafePassword));
				}
			}
		}

		[Export ("userName")]
		public string UserName
		{
			get
			{
				if (groupConnection == null)
					return null;
				return groupConnection.UserName == null ? string.Empty : groupConnection.UserName;
			}
			set
			{
				if (groupConnection.UserName != value)
				{
					WillChangeValue ("userName");
					groupConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged(nameof(UserName));
				}
			}
		}

		/// <summary>
		/// Cocoa asks the class, per key, whether to send notifications itself. For example, "host"
		/// returns false because its setter already notifies, while "isEmpty" or any unknown key
		/// falls through to true.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (CustomAutomaticallyNotifyObserversKeys != null)
			{
				if (CustomAutomaticallyNotifyObserversKeys.Contains(key))
				{
					return false;
				}
			}

			// Every key listed here has a setter that calls WillChangeValue/DidChangeValue itself;
			// a new exported setter that notifies manually must be added here to avoid duplicate
			// notifications.
			switch (key)
			{
				case "allowAddEntryInGroup":
				case "connectionString":
				case "connectionStringAdvancedParameters":
				case "connectionSubType":
				case "domain":
				case "host":
				case "iP":
				case "isCredendialOnly":
				case "isSessionToolOnly":
				case "isVirtual":
				case "password":
				case "safeConnectionString":
				case "safePassword":
				case "userName":
				case "dataProviderType":
				case "dataSourceType":
				case "scope":
					return false;
			}

			return true;
		}

		#endregion

		[Export("availableScopes")]
		public NSArray AvailableScopes
		{
			get
			{
				if (_availableScopes == null)
				{
					// UIHelper turns the GroupEntryScope values into the NSArray that bindings can
					// list.
					_availableScopes = UIHelper.GetEnumValues<GroupEntryScope> ();
				}

				return _availableScopes;
			}
		}

		[Export("dataProviderType")]
		public string DataProviderType
		{
			get
			{
				if (groupConnection == null)
					return null;
				// The numeric provider type is turned into the display name the UI binds to.
				return ConnectionStringService.GetDataProviderDisplayNameFromType (groupConnection.DataProviderType);
			}
			set
			{
				// Unlike the other setters, this one notifies even when the value is unchanged and
				// raises no PropertyChanged.
				this.WillChangeValue ("dataProviderType");

				// A blank or whitespace name resets the type to 0; any other name is looked up by
				// display name.
				if (string.IsNullOrWhiteSpace (value))
				{
					groupConnection.DataProviderType = 0;
				}
				else
				{
					groupConnection.DataProviderType = ConnectionStringService.GetDataProviderTypeFromDisplayName (value);
				}

				DidChangeValue("dataProviderType");
			}
		}

		[Export("dataSourceType")]
		public string DataSourceType
		{
			get
			{
				if (groupConnection == null)
					return null;
				// Same display-name mapping as the provider key, applied to the data source type.
				return ConnectionStringService.GetDataSourceDisplayNameFromType(groupConnection.DataSourceType);
			}
			set
			{
				this.WillChangeValue("dataSourceType");

				if (string.IsNullOrWhiteSpace(value))
				{
					groupConnection.DataSourceType = 0;
				}
				else
				{
					groupConnection.DataSourceType = ConnectionStringService.GetDataSourceTypeFromDisplayName(value);
				}

				DidChangeValue("dataSourceType");
			}
		}	

		/// <summary>
		/// Not exported, so bindings cannot see it and changes send no notifications.
		/// </summary>
		public GroupConnectionType GroupType
		{
			get { return groupConnection.GroupType; }
			set { groupConnection.GroupType = value; }
		}

		/// <summary>
		/// Write-only key: the chosen scope is stored only as the two flag properties, whose own
		/// setters also notify, nested inside this key's Will/Did pair.
		/// </summary>
		[Export ("scope")]
		public EnumValueModel ScopeValue
		{
			set
			{
				this.WillChangeValue ("scope");

				// A null model or a Value that GroupEntryScope does not define becomes 0, which
				// the Scope setter treats like any other scope and clears both flags.
				if (value == null || !Enum.IsDefined(typeof(GroupEntryScope), value.Value))
				{
					Scope = 0;
				}
				else
				{
					Scope = (GroupEntryScope)value.Value;
				}

				this.DidChangeValue ("scope");
			}
		}

		/// <summary>
		/// Derived from the two flags rather than stored; if both flags were true, the credential
		/// flag wins because it is checked first.
		/// </summary>
		private GroupEntryScope Scope
		{
			get
			{
				if (IsCredendialOnly)
				{
					return GroupEntryScope.IsCredentialOnly;
				}

				if (IsSessionToolOnly)
				{
					return GroupEntryScope.IsSessionToolOnly;
				}

				return GroupEntryScope.None;
			}
			set
			{
				// The setter keeps at most one flag true: IsCredentialOnly sets only
				// IsCredendialOnly, IsSessionToolOnly sets only IsSessionToolOnly, and anything
				// else clears both.
				if (value == GroupEntryScope.IsCredentialOnly)
				{
					IsCredendialOnly = true;
					IsSessionToolOnly = false;
				}
				else if (value == GroupEntryScope.IsSessionToolOnly)
				{
					IsCredendialOnly = false;
					IsSessionToolOnly = true;
				}
				else
				{
					IsCredendialOnly = false;
					IsSessionToolOnly = false;
				}
			}
		}

		/// <summary>
		/// Matches a list entry against the current scope by its integer value; with only
		/// IsSessionToolOnly set, the entry whose Value equals
		/// (int)GroupEntryScope.IsSessionToolOnly returns true.
		/// </summary>
		private bool IsScopeDefined(EnumValueModel e) {
			return e.Value == (int)Scope;
		}
	}
}
