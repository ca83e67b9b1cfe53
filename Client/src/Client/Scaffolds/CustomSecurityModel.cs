/*
 * Wraps a CustomSecurity object in an NSObject so Cocoa bindings can read and edit its settings
 * through exported key-value-coding keys. Each setter writes straight through to the wrapped
 * object, but only when the value differs; it brackets the write with WillChangeValue and
 * DidChangeValue, then raises the .NET PropertyChanged event under the C# property name. The keys
 * these setters announce by hand are excluded from automatic observer notification by
 * AutomaticallyNotifiesObserversForKey. The Available* lists are built on first read and cached,
 * and ToXml serializes whatever state the setters have left in the wrapped object.
 */
using System;

using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;

namespace Client.Scaffolds
{
	public class CustomSecurityModel : NSObject
	{
		/// <summary>
		/// The wrapped settings object. It is shared by reference with whoever passed it to the
		/// constructor, so every setter here changes that caller's object too.
		/// </summary>
		CustomSecurity _customSecurity;
		public CustomSecurity CustomSecurity { get { return _customSecurity; } }


		/// <summary>
		/// Keys whose setters call WillChangeValue and DidChangeValue themselves. Listing a key
		/// here keeps the runtime from sending a second, automatic notification for the same
		/// change.
		/// </summary>
		static readonly string[] _keysNotifyingValuesDirectly = new [] {
			"allowDragAndDrop",
			"allowOfflineCaching",
			"allowOfflineEdit",
			"allowOfflineMode",
			"allowPersonalConnection",
			"azureADFederation",
			"canExport",
			"canImport",
			"canMove",
			"canSaveRecordings",
			"canViewDetails",
			"canViewGlobalLogs",
			"canViewInformations",
			"containedDatabaseUser",
			"denyAddInRoot",
			"disableSqlUserManagement",
			"integratedSecurity",
			"offlineMode",
			"selectedDayOfWeek",
			"selectedUserAccessDays",
			"selectedUserAccessHours",
			"subDataSource",
			"timeBasedUsageEndTime",
			"timeBasedUsageStartTime",
			"userSettingsValue",
		};

		/// <summary>
		/// Consulted by the Objective-C runtime for each observed key. Keys found in
		/// _keysNotifyingValuesDirectly, or named in the switch below, return false and rely on the
		/// manual notifications in their setters. Any other key returns true: "canExport" gives
		/// false, while "isSimplifiedSecurity" gives true.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (_keysNotifyingValuesDirectly != null)
			{
				if (_keysNotifyingValuesDirectly.Contains(key))
					return false;
			}
			switch (key)
			{
				case "allowDragAndDrop":
				case "allowOfflineCaching":
				case "allowOfflineEdit":
				case "allowOfflineMode":
				case "allowPersonalConnection":
				case "azureADFederation":
				case "canExport":
				case "canImport":
				case "canMove":
				case "canSaveRecordings":
				case "canViewDetails":
				case "canViewGlobalLogs":
				case "canViewInformations":
				case "containedDatabaseUser":
				case "denyAddInRoot":
				case "disableSqlUserManagement":
				case "integratedSecurity":
				case "selectedDayOfWeek":
				case "subDataSource":
				case "timeBasedUsageEndTime":
				case "timeBasedUsageStartTime":
				case "userSettingsValue":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Used when the native side creates the instance from a handle. A fresh CustomSecurity is
		/// created so that setters, which dereference CustomSecurity without a null check, have an
		/// object to write to.
		/// </summary>
		public CustomSecurityModel(IntPtr handle) : base(handle)
		{
			_customSecurity = new CustomSecurity();
		}

		/// <summary>
		/// Wraps an existing settings object without copying it. If null is passed, the getters
		/// fall back to defaults, but most setters will throw on their first write.
		/// </summary>
		public CustomSecurityModel(CustomSecurity customSecurity)
		{
			_customSecurity = customSecurity;
		}


		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The handler is copied to a local first, so a subscriber removed between the null check
		/// and the call cannot cause a null invocation.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		[Export("allowDragAndDrop")]
		public bool AllowDragAndDrop
		{
			// With no wrapped object the boolean getters report false rather than throwing. The
			// other boolean keys follow this same pattern.
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.AllowDragAndDrop;
			}
			set
			{
				// Writing the value the key already holds is a no-op: observers get no KVO
				// notification and no PropertyChanged event.
				if (this.CustomSecurity.AllowDragAndDrop != value)
				{
					// The KVO key is camelCase and matches the Export name, while the
					// PropertyChanged name on the next lines is the PascalCase C# name. Each
					// setter keeps both in step by hand.
					WillChangeValue("allowDragAndDrop");
					this.CustomSecurity.AllowDragAndDrop = value;
					DidChangeValue("allowDragAndDrop");
					this.OnPropertyChanged("AllowDragAndDrop");
				}
			}
		}

		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.AllowOfflineCaching;
			}
			set
			{
				if (this.CustomSecurity.AllowOfflineCaching != value)
				{
					WillChangeValue("allowOfflineCaching");
					this.CustomSecurity.AllowOfflineCaching = value;
					DidChangeValue("allowOfflineCaching");
					this.OnPropertyChanged("AllowOfflineCaching");
				}
			}
		}

		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.AllowOfflineEdit;
			}
			set
			{
				if (this.CustomSecurity.AllowOfflineEdit != value)
				{
					WillChangeValue("allowOfflineEdit");
					this.CustomSecurity.AllowOfflineEdit = value;
					DidChangeValue("allowOfflineEdit");
					this.OnPropertyChanged("AllowOfflineEdit");
				}
			}
		}

		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.AllowOfflineMode;
			}
			set
			{
				if (this.CustomSecurity.AllowOfflineMode != value)
				{
					WillChangeValue("allowOfflineMode");
					this.CustomSecurity.AllowOfflineMode = value;
					DidChangeValue("allowOfflineMode");
					this.OnPropertyChanged("AllowOfflineMode");
				}
			}
		}

		[Export("allowPersonalConnection")]
		public bool AllowPersonalConnection
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.AllowPersonalConnection;
			}
			set
			{
				if (this.CustomSecurity.AllowPersonalConnection != value)
				{
					WillChangeValue("allowPersonalConnection");
					this.CustomSecurity.AllowPersonalConnection = value;
					DidChangeValue("allowPersonalConnection");
					this.OnPropertyChanged("AllowPersonalConnection");
				}
			}
		}

		[Export("availableOfflineModes")]
		public NSArray AvailableOfflineModes
		{
			// The list is built once from the two listed OfflineMode members and then cached.
			// Later reads return the same NSArray instance, so bound controls see a stable list.
			get
			{
				if (_availableOfflineModes == null)
				{
					_availableOfflineModes = UIHelper.GetEnumValues(new[] { OfflineMode.ReadOnly, OfflineMode.AllowUserToChange });
				}
				return _availableOfflineModes;
			}
		}
		NSArray _availableOfflineModes;

		[Export("availableTimeBasedAccessDays")]
		public NSArray AvailableTimeBasedAccessDays
		{
			get
			{
				// Uses the same lazy caching as AvailableOfflineModes, written with ??= style
				// assignment inside the null-coalescing expression.
				return _availableTimeBasedAccessDays ?? (_availableTimeBasedAccessDays = UIHelper.GetEnumValues(new[] { TimeBasedConnectionUsageDays.DaysOfWeekOnly, TimeBasedConnectionUsageDays.Everyday, TimeBasedConnectionUsageDays.WeekendsOnly }));
			}
		}
		NSArray _availableTimeBasedAccessDays;

		[Export("availableTimeBasedAccessHours")]
		public NSArray AvailableTimeBasedAccessHours
		{
			get
			{
				return _availableTimeBasedAccessHours ?? (_availableTimeBasedAccessHours = UIHelper.GetEnumValues(new[] {TimeBasedConnectionUsageHours.BusinessHoursOnly, TimeBasedConnectionUsageHours.EveryHour, TimeBasedConnectionUsageHours.NonBusinessHoursOnly}));
			}
		}
		NSArray _availableTimeBasedAccessHours;

		[Export("azureADFederation")]
		public string AzureADFederation
		{
			get
			{
				if (_customSecurity == null)
					return null;
				// A missing wrapped object yields null, but a wrapped object with no value yields
				// string.Empty. Bound text fields can therefore tell "no settings loaded" from
				// "empty setting".
				return _customSecurity.AzureADFederation ?? string.Empty;
			}
			set
			{
				// String comparison here is by value, so assigning an equal string with different
				// identity does not notify.
				if (this.CustomSecurity.AzureADFederation != value)
				{
					WillChangeValue("azureADFederation");
					this.CustomSecurity.AzureADFederation = value;
					DidChangeValue("azureADFederation");
					this.OnPropertyChanged("AzureADFederation");
				}
			}
		}

		[Export("canExport")]
		public bool CanExport
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanExport;
			}
			set
			{
				if (this.CustomSecurity.CanExport != value)
				{
					WillChangeValue("canExport");
					this.CustomSecurity.CanExport = value;
					DidChangeValue("canExport");
					this.OnPropertyChanged("CanExport");
				}
			}
		}

		[Export("canImport")]
		public bool CanImport
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanImport;
			}
			set
			{
				if (this.CustomSecurity.CanImport != value)
				{
					WillChangeValue("canImport");
					this.CustomSecurity.CanImport = value;
					DidChangeValue("canImport");
					this.OnPropertyChanged("CanImport");
				}
			}
		}

		[Export("canMove")]
		public bool CanMove
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanMove;
			}
			set
			{
				if (this.CustomSecurity.CanMove != value)
				{
					WillChangeValue("canMove");
					this.CustomSecurity.CanMove = value;
					DidChangeValue("canMove");
					this.OnPropertyChanged("CanMove");
				}
			}
		}

		[Export("canSaveRecordings")]
		public bool CanSaveRecordings
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanSaveRecordings;
			}
			set
			{
				if (this.CustomSecurity.CanSaveRecordings != value)
				{
					WillChangeValue("canSaveRecordings");
					this.CustomSecurity.CanSaveRecordings = value;
					DidChangeValue("canSaveRecordings");
					this.OnPropertyChanged("CanSaveRecordings");
				}
			}
		}

		[Export("canViewDetails")]
		public bool CanViewDetails
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanViewDetails;
			}
			set
			{
				if (this.CustomSecurity.CanViewDetails != value)
				{
					WillChangeValue("canViewDetails");
					this.CustomSecurity.CanViewDetails = value;
					DidChangeValue("canViewDetails");
					this.OnPropertyChanged("CanViewDetails");
				}
			}
		}

		[Export("canViewGlobalLogs")]
		public bool CanViewGlobalLogs
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanViewGlobalLogs;
			}
			set
			{
				if (this.CustomSecurity.CanViewGlobalLogs != value)
				{
					WillChangeValue("canViewGlobalLogs");
					this.CustomSecurity.CanViewGlobalLogs = value;
					DidChangeValue("canViewGlobalLogs");
					this.OnPropertyChanged("CanViewGlobalLogs");
				}
			}
		}

		[Export("canViewInformations")]
		public bool CanViewInformations
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.CanViewInformations;
			}
			set
			{
				if (this.CustomSecurity.CanViewInformations != value)
				{
					WillChangeValue("canViewInformations");
					this.CustomSecurity.CanViewInformations = value;
					DidChangeValue("canViewInformations");
					this.OnPropertyChanged("CanViewInformations");
				}
			}
		}

		[Export("containedDatabaseUser")]
		public bool ContainedDatabaseUser
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.ContainedDatabaseUser;
			}
			set
			{
				if (this.CustomSecurity.ContainedDatabaseUser != value)
				{
					WillChangeValue("containedDatabaseUser");
					this.CustomSecurity.ContainedDatabaseUser = value;
					DidChangeValue("containedDatabaseUser");
					this.OnPropertyChanged("ContainedDatabaseUser");
				}
			}
		}

		/// <summary>
		/// Not exported, so it is reachable only from managed code. It has no null guard and no
		/// equality check: reading or writing with no wrapped object throws, and every assignment
		/// sends a KVO notification.
		/// </summary>
		public string[] CustomRoles
		{
			get
			{
				return _customSecurity.CustomRoles;
			}
			set
			{
				WillChangeValue("customRoles");
				_customSecurity.CustomRoles = value;
				DidChangeValue("customRoles");
			}
		}

		[Export("denyAddInRoot")]
		public bool DenyAddInRoot
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.DenyAddInRoot;
			}
			set
			{
				if (this.CustomSecurity.DenyAddInRoot != value)
				{
					WillChangeValue("denyAddInRoot");
					this.CustomSecurity.DenyAddInRoot = value;
					DidChangeValue("denyAddInRoot");
					this.OnPropertyChanged("DenyAddInRoot");
				}
			}
		}

		/// <summary>
		/// With no wrapped object the getter returns a new empty array. The setter's != compares
		/// array references, so assigning a new array with identical contents still notifies and
		/// raises PropertyChanged.
		/// </summary>
		public string[] DenyAdd
		{
			get
			{
				if (_customSecurity == null)
					return new string[0];
				return _customSecurity.DenyAdd;
			}
			set
			{
				if (this.CustomSecurity.DenyAdd != value)
				{
					WillChangeValue("denyAdd");
					this.CustomSecurity.DenyAdd = value;
					DidChangeValue("denyAdd");
					this.OnPropertyChanged("DenyAdd");
				}
			}
		}

		/// <summary>
		/// Behaves like DenyAdd, including the reference comparison of arrays in the setter.
		/// </summary>
		public string[] DenyDelete
		{
			get
			{
				if (_customSecurity == null)
					return new string[0];
				return _customSecurity.DenyDelete;
			}
			set
			{
				if (this.CustomSecurity.DenyDelete != value)
				{
					WillChangeValue("denyDelete");
					this.CustomSecurity.DenyDelete = value;
					DidChangeValue("denyDelete");
					this.OnPropertyChanged("DenyDelete");
				}
			}
		}

		/// <summary>
		/// Behaves like DenyAdd, including the reference comparison of arrays in the setter.
		/// </summary>
		public string[] DenyEdit
		{
			get
			{
				if (_customSecurity == null)
					return new string[0];
				return _customSecurity.DenyEdit;
			}
			set
			{
				if (this.CustomSecurity.DenyEdit != value)
				{
					WillChangeValue("denyEdit");
					this.CustomSecurity.DenyEdit = value;
					DidChangeValue("denyEdit");
					this.OnPropertyChanged("DenyEdit");
				}
			}
		}

		[Export("disableSqlUserManagement")]
		public bool DisableSqlUserManagement
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.DisableSqlUserManagement;
			}
			set
			{
				if (this.CustomSecurity.DisableSqlUserManagement != value)
				{
					WillChangeValue("disableSqlUserManagement");
					this.CustomSecurity.DisableSqlUserManagement = value;
					DidChangeValue("disableSqlUserManagement");
					this.OnPropertyChanged("DisableSqlUserManagement");
				}
			}
		}
	
		[Export("integratedSecurity")]
		public bool IntegratedSecurity
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.IntegratedSecurity;
			}
			set
			{
				if (this.CustomSecurity.IntegratedSecurity != value)
				{
					WillChangeValue("integratedSecurity");
					this.CustomSecurity.IntegratedSecurity = value;
					DidChangeValue("integratedSecurity");
					this.OnPropertyChanged("IntegratedSecurity");
				}
			}
		}

		/// <summary>
		/// Read-only, with no setter and no notification of its own.
		/// </summary>
		[Export("isSimplifiedSecurity")]
		public bool IsSimplifiedSecurity
		{
			get
			{
				if (_customSecurity == null)
					return false;
				return _customSecurity.IsSimplifiedSecurity;
			}
		}

		/// <summary>
		/// Write-only: bindings push the selected EnumValueModel in and nothing reads it back
		/// through this key. Notifications are sent even when the mode does not change, and
		/// PropertyChanged is never raised.
		/// </summary>
		[Export("offlineMode")]
		public EnumValueModel OfflineModeValue
		{
			set
			{
				WillChangeValue("offlineMode");
				// A null selection, or one whose Value is not a defined OfflineMode member, stores
				// OfflineMode.Disabled. Any out-of-range number therefore falls back to Disabled
				// instead of being cast through.
				if (value == null || !Enum.IsDefined(typeof(OfflineMode), value.Value))
				{
					_customSecurity.OfflineMode = OfflineMode.Disabled;
				}
				else
				{
					_customSecurity.OfflineMode = (OfflineMode)value.Value;
				}
				DidChangeValue("offlineMode");
			}
		}

		[Export("selectedDayOfWeek")]
		public int SelectedDayOfWeek
		{
			get
			{
				// With no wrapped object the getter reports 0.
				if (_customSecurity == null)
					return 0;
				return _customSecurity.SelectedDayOfWeek;
			}
			set
			{
				if (this.CustomSecurity.SelectedDayOfWeek != value)
				{
					WillChangeValue("selectedDayOfWeek");
					this.CustomSecurity.SelectedDayOfWeek = value;
					DidChangeValue("selectedDayOfWeek");
					this.OnPropertyChanged("SelectedDayOfWeek");
				}
			}
		}

		/// <summary>
		/// Write-only. The selection is validated like OfflineModeValue and stored in
		/// TimeBasedUsageDays, which is a different name from this exported key.
		/// </summary>
		[Export("selectedUserAccessDays")]
		public EnumValueModel SelectedUserAccessDays
		{
			set
			{
				WillChangeValue("selectedUserAccessDays");
				// A null or undefined selection stores TimeBasedConnectionUsageDays.Never.
				if (value == null || !Enum.IsDefined(typeof(TimeBasedConnectionUsageDays), value.Value))
				{
					this.CustomSecurity.TimeBasedUsageDays = TimeBasedConnectionUsageDays.Never;
				}
				else
				{
					this.CustomSecurity.TimeBasedUsageDays = (TimeBasedConnectionUsageDays)value.Value;
				}
				DidChangeValue("selectedUserAccessDays");
			}
		}

		/// <summary>
		/// Write-only. It mirrors SelectedUserAccessDays but stores into TimeBasedUsageHours.
		/// </summary>
		[Export("selectedUserAccessHours")]
		public EnumValueModel SelectedUserAccessHours
		{
			set
			{
				WillChangeValue("selectedUserAccessHours");
				// A null or undefined selection stores TimeBasedConnectionUsageHours.Never.
				if (value == null || !Enum.IsDefined(typeof(TimeBasedConnectionUsageHours), value.Value))
				{
					this.CustomSecurity.TimeBasedUsageHours = TimeBasedConnectionUsageHours.Never;
				}
				else
				{
					this.CustomSecurity.TimeBasedUsageHours = (TimeBasedConnectionUsageHours)value.Value;
				}
				DidChangeValue("selectedUserAccessHours");
			}
		}

		[Export("subDataSource")]
		public string SubDataSource
		{
			get
			{
				// Follows the same null-versus-empty rule as AzureADFederation.
				if (_customSecurity == null)
					return null;
				return _customSecurity.SubDataSource ?? string.Empty;
			}
			set
			{
				if (this.CustomSecurity.SubDataSource != value)
				{
					WillChangeValue("subDataSource");
					this.CustomSecurity.SubDataSource = value;
					DidChangeValue("subDataSource");
					this.OnPropertyChanged("SubDataSource");
				}
			}
		}

		[Export("timeBasedUsageEndTime")]
		public string TimeBasedUsageEndTime
		{
			get
			{
				// The time is held as a string; no parsing or range check happens at this layer.
				if (_customSecurity == null)
					return null;
				return _customSecurity.TimeBasedUsageEndTime ?? string.Empty;
			}
			set
			{
				if (this.CustomSecurity.TimeBasedUsageEndTime != value)
				{
					WillChangeValue("timeBasedUsageEndTime");
					this.CustomSecurity.TimeBasedUsageEndTime = value;
					DidChangeValue("timeBasedUsageEndTime");
					this.OnPropertyChanged("TimeBasedUsageEndTime");
				}
			}
		}

		[Export("timeBasedUsageStartTime")]
		public string TimeBasedUsageStartTime
		{
			// Stored as an unparsed string, the same as TimeBasedUsageEndTime.
			get
			{
				if (_customSecurity == null)
					return null;
				return _customSecurity.TimeBasedUsageStartTime ?? string.Empty;
			}
			set
			{
				if (this.CustomSecurity.TimeBasedUsageStartTime != value)
				{
					WillChangeValue("timeBasedUsageStartTime");
					this.CustomSecurity.TimeBasedUsageStartTime = value;
					DidChangeValue("timeBasedUsageStartTime");
					this.OnPropertyChanged("TimeBasedUsageStartTime");
				}
			}
		}

		[Export("userSettingsValue")]
		public string UserSettingsValue
		{
			get
			{
				if (_customSecurity == null)
					return null;
				return _customSecurity.UserSettingsValue ?? string.Empty;
			}
			set
			{
				// Reads and writes the backing field directly rather than through the
				// CustomSecurity property, which has the same effect because that property just
				// returns the field.
				if (_customSecurity.UserSettingsValue != value)
				{
					WillChangeValue("userSettingsValue");
					_customSecurity.UserSettingsValue = value;
					DidChangeValue("userSettingsValue");
					this.OnPropertyChanged("UserSettingsValue");
				}
			}
		}

		/// <summary>
		/// Serializes the wrapped object in its current state, so every change made through the
		/// setters above is included in the returned string.
		/// </summary>
		public string ToXml()
		{
			return SerializationManager.SaveObjectToString(_customSecurity);
		}
	}
}
