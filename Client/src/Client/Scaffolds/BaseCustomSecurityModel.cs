/*
 * Exposes a custom security record to Cocoa bindings through key-value coding. Each exported
 * property reads through to the record and returns false or null when no record is attached. Each
 * setter skips equal values, writes between WillChangeValue and DidChangeValue, then raises
 * PropertyChanged with the C# property name. Automatic KVO notification is disabled for all twelve
 * settable keys, so those manual calls are the only KVO notifications observers get.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;

namespace Client.Scaffolds
{
	public class BaseCustomSecurityModel : NSObject
	{
		/// <summary>
		/// Raised by every setter after the KVO notification, with the PascalCase property name.
		/// </summary>
		public event PropertyChangedEventHandler? PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// The local copy keeps the null check and the call on one delegate.
			var handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(name));
		}
		/// <summary>
		/// A wrapper created by the Objective-C runtime from a native handle gets a new default
		/// record, so its setters have something to write to.
		/// </summary>
		public BaseCustomSecurityModel(NativeHandle handle) : base(handle)
		{
			baseCustomSecurity = new BaseCustomSecurity();
		}

		/// <summary>
		/// Null only after the protected parameterless constructor. The getters then return false
		/// or null, while the setters need a record.
		/// </summary>
		protected BaseCustomSecurity baseCustomSecurity { get; set; }

		/// <summary>
		/// Assigned by the public constructor; the native-handle constructor leaves it null.
		/// </summary>
		private readonly ConnectionEngine engine;

		/// <summary>
		/// Chains to NSObject's parameterless constructor, which creates a new native object for
		/// this wrapper.
		/// </summary>
		public BaseCustomSecurityModel(ConnectionEngine engine, BaseCustomSecurity baseCustomSecurity) {
			this.baseCustomSecurity = baseCustomSecurity;
			this.engine = engine;
		}

		/// <summary>
		/// For subclasses, which must assign the record before any setter runs.
		/// </summary>
		protected BaseCustomSecurityModel() {
		}

		[Export("allowDragAndDrop")]
		public bool AllowDragAndDrop
		{
			get
			{
				// A missing record reads as false rather than throwing, so bindings can query
				// before a record is attached.
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.AllowDragAndDrop;
			}
			set
			{
				// Equal values return early, so a binding that writes back the current value sends
				// no notification.
				if (baseCustomSecurity.AllowDragAndDrop == value)
					return;

				// The write must stay between these calls: observers read the old value on Will
				// and the new value on Did.
				WillChangeValue("allowDragAndDrop");
				baseCustomSecurity.AllowDragAndDrop = value;
				DidChangeValue("allowDragAndDrop");

				OnPropertyChanged("AllowDragAndDrop");
			}
		}

		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.AllowOfflineCaching;
			}
			set
			{
				if (baseCustomSecurity.AllowOfflineCaching == value)
					return;

				WillChangeValue("allowOfflineCaching");
				baseCustomSecurity.AllowOfflineCaching = value;
				DidChangeValue("allowOfflineCaching");

				OnPropertyChanged("AllowOfflineCaching");
			}
		}

		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.AllowOfflineEdit;
			}
			set
			{
				if (baseCustomSecurity.AllowOfflineEdit == value)
					return;

				WillChangeValue("allowOfflineEdit");
				baseCustomSecurity.AllowOfflineEdit = value;
				DidChangeValue("allowOfflineEdit");

				OnPropertyChanged("AllowOfflineEdit");
			}
		}

		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.AllowOfflineMode;
			}
			set
			{
				if (baseCustomSecurity.AllowOfflineMode == value)
					return;

				WillChangeValue("allowOfflineMode");
				baseCustomSecurity.AllowOfflineMode = value;
				DidChangeValue("allowOfflineMode");

				OnPropertyChanged("AllowOfflineMode");
			}
		}

		[Export("allowWorkspaceOfflineMode")]
		public bool AllowWorkspaceOfflineMode
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.AllowWorkspaceOfflineMode;
			}
			set
			{
				if (baseCustomSecurity.AllowWorkspaceOfflineMode == value)
					return;

				WillChangeValue("allowWorkspaceOfflineMode");
				baseCustomSecurity.AllowWorkspaceOfflineMode = value;
				DidChangeValue("allowWorkspaceOfflineMode");

				OnPropertyChanged("AllowWorkspaceOfflineMode");
			}
		}

		[Export("canMove")]
		public bool CanMove
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.CanMove;
			}
			set
			{
				if (baseCustomSecurity.CanMove == value)
					return;

				WillChangeValue("canMove");
				baseCustomSecurity.CanMove = value;
				DidChangeValue("canMove");

				OnPropertyChanged("CanMove");
			}
		}

		[Export("canSaveRecordings")]
		public bool CanSaveRecordings
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.CanSaveRecordings;
			}
			set
			{
				if (baseCustomSecurity.CanSaveRecordings == value)
					return;

				WillChangeValue("canSaveRecordings");
				baseCustomSecurity.CanSaveRecordings = value;
				DidChangeValue("canSaveRecordings");

				OnPropertyChanged("CanSaveRecordings");
			}
		}

		[Export("canUseEmergencyLogin")]
		public bool CanUseEmergencyLogin
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.CanUseEmergencyLogin;
			}
			set
			{
				if (baseCustomSecurity.CanUseEmergencyLogin == value)
					return;

				WillChangeValue("canUseEmergencyLogin");
				baseCustomSecurity.CanUseEmergencyLogin = value;
				DidChangeValue("canUseEmergencyLogin");

				OnPropertyChanged("CanUseEmergencyLogin");
			}
		}

		[Export("integratedSecurity")]
		public bool IntegratedSecurity
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.IntegratedSecurity;
			}
			set
			{
				if (baseCustomSecurity.IntegratedSecurity == value)
					return;

				WillChangeValue("integratedSecurity");
				baseCustomSecurity.IntegratedSecurity = value;
				DidChangeValue("integratedSecurity");

				OnPropertyChanged("IntegratedSecurity");
			}
		}

		[Export("ipRestricted")]
		public bool IpRestricted
		{
			get
			{
				if (baseCustomSecurity == null)
					return default(bool);
				return baseCustomSecurity.IpRestricted;
			}
			set
			{
				if (baseCustomSecurity.IpRestricted == value)
					return;

				WillChangeValue("ipRestricted");
				baseCustomSecurity.IpRestricted = value;
				DidChangeValue("ipRestricted");

				OnPropertyChanged("IpRestricted");
			}
		}

		[Export("subDataSource")]
		public string SubDataSource
		{
			get
			{
				if (baseCustomSecurity == null)
					return null;
				// A record with a null value reads as an empty string, while a missing record
				// reads as null, so bindings see nil only in the second case.
				if (baseCustomSecurity.SubDataSource == null)
					return string.Empty;
				return baseCustomSecurity.SubDataSource;
			}
			set
			{
				// Setting null stores null even though the getter reports it back as an empty
				// string. Because null and "" are not equal, a later write of "" is not skipped
				// and does notify.
				if (baseCustomSecurity.SubDataSource == value)
					return;

				WillChangeValue("subDataSource");
				baseCustomSecurity.SubDataSource = value;
				DidChangeValue("subDataSource");

				OnPropertyChanged("SubDataSource");
			}
		}

		[Export("userSettingsValue")]
		public string UserSettingsValue
		{
			get
			{
				if (baseCustomSecurity == null)
					return null;
				if (baseCustomSecurity.UserSettingsValue == null)
					return string.Empty;
				return baseCustomSecurity.UserSettingsValue;
			}
			set
			{
				if (baseCustomSecurity.UserSettingsValue == value)
					return;

				WillChangeValue("userSettingsValue");
				baseCustomSecurity.UserSettingsValue = value;
				DidChangeValue("userSettingsValue");

				OnPropertyChanged("UserSettingsValue");
			}
		}

		// NOTE: auto disable notifications for some properties to prevent extra calls to NotifyProperty changes,
		// it is a problem that happens with large databases with many objects as the process can become very slow
		// Warning, if the property in not in the list, it means it will notify changes,
		// you should add and investigate the performance afterwards.
		static readonly string[] KeysIgnoringAutoNotification = {
			nameof(AllowDragAndDrop),
			nameof(AllowOfflineCaching),
			nameof(AllowOfflineEdit),
			nameof(AllowOfflineMode),
			nameof(AllowWorkspaceOfflineMode),
			nameof(CanMove),
			nameof(CanSaveRecordings),
			nameof(CanUseEmergencyLogin),
			nameof(IntegratedSecurity),
			nameof(IpRestricted),
			nameof(SubDataSource),
			nameof(UserSettingsValue),
		};

		/// <summary>
		/// Class-level KVO hook returning false for each exported settable key and true for any
		/// other key.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// nameof yields PascalCase names such as "CanMove", compared case-sensitively, so the
			// exported key "canMove" misses this check and is caught by the switch instead.
			if (KeysIgnoringAutoNotification != null &&
				Array.Exists(KeysIgnoringAutoNotification, (obj) => string.Equals(obj, key)))
			{
				return false;
			}

			switch (key)
			{
				case "allowDragAndDrop":
				case "allowOfflineCaching":
				case "allowOfflineEdit":
				case "allowOfflineMode":
				case "allowWorkspaceOfflineMode":
				case "canMove":
				case "canSaveRecordings":
				case "canUseEmergencyLogin":
				case "integratedSecurity":
				case "ipRestricted":
				case "subDataSource":
				case "userSettingsValue":
					return false;
				// Any other key keeps automatic notification.
				default:
					return true;
			}
		}
	}
}
