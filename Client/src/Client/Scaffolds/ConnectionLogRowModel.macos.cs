/*
 * Exposes one ConnectionLogRow to macOS Cocoa bindings and key-value observing under camelCase
 * exported keys, and also raises the .NET PropertyChanged event. Every getter reads straight from
 * the wrapped row; every setter writes straight back to it, so the model holds no copy of the
 * data. A setter compares the new value with the row and, only when it differs, brackets the write
 * with WillChangeValue/DidChangeValue and then raises PropertyChanged. Because those setters
 * notify by hand, AutomaticallyNotifiesObserversForKey switches off Cocoa's automatic notification
 * for exactly their keys. Nullable numbers, dates and enum codes are turned into display strings,
 * with dates going through FormatDate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	public class ConnectionLogRowModel : NSObject
	{
		/// <summary>
		/// The wrapped row. Getters treat null as "no row" and return null, 0 or false, but setters
		/// dereference it without a check, so it must be non-null before any property is assigned.
		/// </summary>
		private ConnectionLogRow original_object;
		/// <summary>
		/// When non-null, any key listed here makes AutomaticallyNotifiesObserversForKey return
		/// false before the switch is consulted; when null that check is skipped entirely.
		/// </summary>
		private static readonly string[] excludedObserversKeys;

		/// <summary>
		/// Used when the native side creates the object from a handle; it starts with a fresh empty
		/// row so that setters have something to write into.
		/// </summary>
		public ConnectionLogRowModel (IntPtr handle) : base (handle)
		{
			original_object = new ConnectionLogRow();
		}
		
		/// <summary>
		/// Keeps the caller's row reference rather than a copy, so edits made through the setters
		/// change that same row object; passing null leaves every getter returning null, 0 or
		/// false.
		/// </summary>
		public ConnectionLogRowModel(ConnectionLogRow connectionLogRow)
		{
			original_object = connectionLogRow;
		}

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised with the PascalCase .NET property name (for example "Application"), whereas the
		/// KVO calls in each setter use the camelCase export key ("application"); the two names are
		/// kept separately and both must be updated if a property is renamed.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
		#endregion

		[Export("activeTimeText")]
		public string ActiveTimeText
		{
			// Read-only and therefore absent from the manual-notification switch. A null row
			// yields null, while a row whose ActiveTimeText is null yields "" so that bound text
			// fields never receive null.
			get { return original_object == null ? null : original_object.ActiveTimeText ?? string.Empty; }
		}

		[Export("application")]
		public string Application
		{
			get { return original_object == null ? null : original_object.Application ?? string.Empty; }
			set
			{
				// String != compares by value, so assigning text equal to the current value raises
				// no notifications at all; only real changes reach observers.
				if (original_object.Application != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// KVO observers can capture the old value first; swapping the order or
					// dropping either call breaks change tracking for this key.
					WillChangeValue("application");
					original_object.Application = value;
					DidChangeValue("application");
					// Raised after the Cocoa notifications, so .NET listeners see the row already
					// updated.
					OnPropertyChanged("Application");
				}
			}
		}

		[Export("closePrompt")]
		public string ClosePrompt
		{
			get { return original_object == null ? null : original_object.ClosePrompt ?? string.Empty; }
			set
			{
				if (original_object.ClosePrompt != value)
				{
					WillChangeValue("closePrompt");
					original_object.ClosePrompt = value;
					DidChangeValue("closePrompt");
					OnPropertyChanged("ClosePrompt");
				}
			}
		}

		[Export("comment")]
		public string Comment
		{
			get { return original_object == null ? null : original_object.Comment ?? string.Empty; }
			set
			{
				if (original_object.Comment != value)
				{
					WillChangeValue("comment");
					original_object.Comment = value;
					DidChangeValue("comment");
					OnPropertyChanged("Comment");
				}
			}
		}

		[Export("connectionName")]
		public string ConnectionName
		{
			get { return original_object == null ? null : original_object.ConnectionName ?? string.Empty; }
			set
			{
				if (original_object.ConnectionName != value)
				{
					WillChangeValue("connectionName");
					original_object.ConnectionName = value;
					DidChangeValue("connectionName");
					OnPropertyChanged("ConnectionName");
				}
			}
		}

		[Export("connectionTypeName")]
		public string ConnectionTypeName
		{
			get { return original_object == null ? null : original_object.ConnectionTypeName ?? string.Empty; }
			set
			{
				if (original_object.ConnectionTypeName != value)
				{
					WillChangeValue("connectionTypeName");
					original_object.ConnectionTypeName = value;
					DidChangeValue("connectionTypeName");
					OnPropertyChanged("ConnectionTypeName");
				}
			}
		}

		[Export("connectionUsername")]
		public string ConnectionUsername
		{
			get { return original_object == null ? null : original_object.ConnectionUsername ?? string.Empty; }
			set
			{
				if (original_object.ConnectionUsername != value)
				{
					WillChangeValue("connectionUsername");
					original_object.ConnectionUsername = value;
					DidChangeValue("connectionUsername");
					OnPropertyChanged("ConnectionUsername");
				}
			}
		}

		[Export("customField1")]
		public string CustomField1
		{
			get { return original_object == null ? null : original_object.CustomField1 ?? string.Empty; }
			set
			{
				if (original_object.CustomField1 != value)
				{
					WillChangeValue("customField1");
					original_object.CustomField1 = value;
					DidChangeValue("customField1");
					OnPropertyChanged("CustomField1");
				}
			}
		}

		[Export("customField2")]
		public string CustomField2
		{
			get { return original_object == null ? null : original_object.CustomField2 ?? string.Empty; }
			set
			{
				if (original_object.CustomField2 != value)
				{
					WillChangeValue("customField2");
					original_object.CustomField2 = value;
					DidChangeValue("customField2");
					OnPropertyChanged("CustomField2");
				}
			}
		}

		[Export("customField3")]
		public string CustomField3
		{
			get { return original_object == null ? null : original_object.CustomField3 ?? string.Empty; }
			set
			{
				if (original_object.CustomField3 != value)
				{
					WillChangeValue("customField3");
					original_object.CustomField3 = value;
					DidChangeValue("customField3");
					OnPropertyChanged("CustomField3");
				}
			}
		}

		[Export("data")]
		public string Data
		{
			get { return original_object == null ? null : original_object.Data ?? string.Empty; }
			set
			{
				if (original_object.Data != value)
				{
					WillChangeValue("data");
					original_object.Data = value;
					DidChangeValue("data");
					OnPropertyChanged("Data");
				}
			}
		}

		[Export("dataRowID")]
		public string DataRowID
		{
			// Reads DataRowID through the row viewed as a DataRowWrapper rather than through a
			// ConnectionLogRow member; a null result becomes "".
			get { return original_object == null ? null : ((DataRowWrapper)original_object).DataRowID ?? string.Empty; }
		}

		[Export("details")]
		public string Details
		{
			get { return original_object == null ? null : original_object.Details ?? string.Empty; }
			set
			{
				if (original_object.Details != value)
				{
					WillChangeValue("details");
					original_object.Details = value;
					DidChangeValue("details");
					OnPropertyChanged("Details");
				}
			}
		}

		[Export("duration")]
		public int Duration
		{
			// Null row gives 0 through the null-conditional access and ?? fallback.
			get { return original_object?.Duration ?? 0; }
		}

		[Export("durationText")]
		public string DurationText
		{
			get { return original_object == null ? null : original_object.DurationText ?? string.Empty; }
		}

		[Export("groupName")]
		public string GroupName
		{
			get { return original_object == null ? null : original_object.GroupName ?? string.Empty; }
			set
			{
				if (original_object.GroupName != value)
				{
					WillChangeValue("groupName");
					original_object.GroupName = value;
					DidChangeValue("groupName");
					OnPropertyChanged("GroupName");
				}
			}
		}

		[Export("hostName")]
		public string HostName
		{
			get { return original_object == null ? null : original_object.HostName ?? string.Empty; }
			set
			{
				if (original_object.HostName != value)
				{
					WillChangeValue("hostName");
					original_object.HostName = value;
					DidChangeValue("hostName");
					OnPropertyChanged("HostName");
				}
			}
		}

		[Export("isPrivate")]
		public bool IsPrivate
		{
			// Null row gives false; the setter below still needs a non-null row.
			get { return original_object?.IsPrivate ?? false; }
			set
			{
				// Plain bool comparison, so assigning the current value neither writes nor
				// notifies.
				if (original_object.IsPrivate != value)
				{
					WillChangeValue("isPrivate");
					original_object.IsPrivate = value;
					DidChangeValue("isPrivate");
					OnPropertyChanged("IsPrivate");
				}
			}
		}

		[Export("loggedUserName")]
		public string LoggedUserName
		{
			get { return original_object == null ? null : original_object.LoggedUserName ?? string.Empty; }
			set
			{
				if (original_object.LoggedUserName != value)
				{
					WillChangeValue("loggedUserName");
					original_object.LoggedUserName = value;
					DidChangeValue("loggedUserName");
					OnPropertyChanged("LoggedUserName");
				}
			}
		}

		[Export("machineName")]
		public string MachineName
		{
			get { return original_object == null ? null : original_object.MachineName ?? string.Empty; }
			set
			{
				if (original_object.MachineName != value)
				{
					WillChangeValue("machineName");
					original_object.MachineName = value;
					DidChangeValue("machineName");
					OnPropertyChanged("MachineName");
				}
			}
		}

		[Export("manualClosedBy")]
		public string ManualClosedBy
		{
			get { return original_object == null ? null : original_object.ManualClosedBy ?? string.Empty; }
			set
			{
				if (original_object.ManualClosedBy != value)
				{
					WillChangeValue("manualClosedBy");
					original_object.ManualClosedBy = value;
					DidChangeValue("manualClosedBy");
					OnPropertyChanged("ManualClosedBy");
				}
			}
		}

		[Export("message")]
		public string Message
		{
			get { return original_object == null ? null : original_object.Message ?? string.Empty; }
			set
			{
				if (original_object.Message != value)
				{
					WillChangeValue("message");
					original_object.Message = value;
					DidChangeValue("message");
					OnPropertyChanged("Message");
				}
			}
		}

		[Export("messageDataString")]
		public string MessageDataString
		{
			get { return original_object == null ? null : original_object.MessageDataString ?? string.Empty; }
			set
			{
				if (original_object.MessageDataString != value)
				{
					WillChangeValue("messageDataString");
					original_object.MessageDataString = value;
					DidChangeValue("messageDataString");
					OnPropertyChanged("MessageDataString");
				}
			}
		}

		[Export("originalCulture")]
		public string OriginalCulture
		{
			get { return original_object == null ? null : original_object.OriginalCulture ?? string.Empty; }
			set
			{
				if (original_object.OriginalCulture != value)
				{
					WillChangeValue("originalCulture");
					original_object.OriginalCulture = value;
					DidChangeValue("originalCulture");
					OnPropertyChanged("OriginalCulture");
				}
			}
		}

		[Export("prompt")]
		public string Prompt
		{
			get { return original_object == null ? null : original_object.Prompt ?? string.Empty; }
			set
			{
				if (original_object.Prompt != value)
				{
					WillChangeValue("prompt");
					original_object.Prompt = value;
					DidChangeValue("prompt");
					OnPropertyChanged("Prompt");
				}
			}
		}

		[Export("status")]
		public string Status
		{
			get { return original_object == null ? null : original_object.Status ?? string.Empty; }
			set
			{
				if (original_object.Status != value)
				{
					WillChangeValue("status");
					original_object.Status = value;
					DidChangeValue("status");
					OnPropertyChanged("Status");
				}
			}
		}
		
		[Export("tableName")]
		public string TableName
		{
			// Like DataRowID, TableName is read through the DataRowWrapper view of the row.
			get { return original_object == null ? null : ((DataRowWrapper)original_object).TableName ?? string.Empty; }
		}

		[Export("ticketNumber")]
		public string TicketNumber
		{
			get { return original_object == null ? null : original_object.TicketNumber ?? string.Empty; }
			set
			{
				if (original_object.TicketNumber != value)
				{
					WillChangeValue("ticketNumber");
					original_object.TicketNumber = value;
					DidChangeValue("ticketNumber");
					OnPropertyChanged("TicketNumber");
				}
			}
		}

		[Export("username")]
		public string Username
		{
			get { return original_object == null ? null : original_object.Username ?? string.Empty; }
			set
			{
				if (original_object.Username != value)
				{
					WillChangeValue("username");
					original_object.Username = value;
					DidChangeValue("username");
					OnPropertyChanged("Username");
				}
			}
		}

		[Export("version")]
		public string Version
		{
			get { return original_object == null ? null : original_object.Version ?? string.Empty; }
			set
			{
				if (original_object.Version != value)
				{
					WillChangeValue("version");
					original_object.Version = value;
					DidChangeValue("version");
					OnPropertyChanged("Version");
				}
			}
		}

		/// <summary>
		/// Cocoa asks this for each key before it wraps setters with automatic KVO notifications.
		/// Returning false for a key leaves all notification for it to the manual calls in its
		/// setter.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
			// The exclusion list wins over the switch and can disable automatic notification for
			// any key, including read-only ones.
			if (excludedObserversKeys != null)
				if (excludedObserversKeys.Contains(key))
					return false;
			// These are exactly the keys whose setters call WillChangeValue/DidChangeValue
			// themselves. A new settable property needs its key added here too; otherwise
			// automatic and manual notifications would both fire and observers would hear each
			// change twice.
			switch (key)
			{
                case "application":
                case "closePrompt":
                case "comment":
                case "connectionName":
                case "connectionTypeName":
                case "connectionUsername":
                case "customField1":
                case "customField2":
                case "customField3":
                case "data":
                case "details":
                case "groupName":
                case "hostName":
                case "isPrivate":
                case "loggedUserName":
                case "machineName":
                case "manualClosedBy":
                case "message":
                case "messageDataString":
                case "originalCulture":
                case "prompt":
                case "status":
                case "ticketNumber":
                case "username":
                case "version":
					return false;
			}

			// All other keys, such as "activeTimeText", "dataRowID", "duration" and the date keys,
			// keep Cocoa's default automatic handling.
			return true;
		}

		[Export("activeTime")]
		public string ActiveTime
		{
			// A null ActiveTime becomes "", otherwise its own ToString output; a null row still
			// gives null, which distinguishes "no row" from "no value".
			get { return original_object == null ? null : original_object.ActiveTime == null ? string.Empty : original_object.ActiveTime.ToString(); }
		}

		[Export("activityDuration")]
		public string ActivityDuration
		{
			get { return original_object == null ? null : original_object.ActivityDuration == null ? string.Empty : original_object.ActivityDuration.ToString(); }
		}

		[Export("closeMode")]
		public string CloseMode
		{
			// A null CloseMode, or a code that is not a defined LogConnectionClosedMode member,
			// gives ""; a defined code is cast and shown by its enum member name rather than its
			// number.
			get { return original_object == null ? null : original_object.CloseMode == null || !Enum.IsDefined(typeof(LogConnectionClosedMode), original_object.CloseMode) ? string.Empty : ((LogConnectionClosedMode)original_object.CloseMode.Value).ToString(); }
		}

		[Export("connectionID")]
		public string ConnectionID
		{
			get { return original_object == null ? null : original_object.ConnectionID == null ? string.Empty : original_object.ConnectionID.ToString(); }
		}

		[Export("cost")]
		public string Cost
		{
			get { return original_object == null ? null : original_object.Cost == null ? string.Empty : original_object.Cost.ToString(); }
		}

		[Export("creationDate")]
		public string CreationDate
		{
			// Unlike the other dates, no null test is needed here because FormatDate itself
			// returns "" when the value is absent.
			get { return original_object == null ? null : FormatDate(original_object.CreationDate); }
		}

		[Export("dataSourceID")]
		public string DataSourceID
		{
			// Null row gives null through ?.; otherwise the ID's ToString text, with no
			// empty-string fallback.
			get { return original_object?.DataSourceID.ToString(); }
		}

		[Export("endDateTime")]
		public string EndDateTime
		{
			// Null end time gives ""; otherwise the same display format as every other date in
			// this class.
			get { return original_object == null ? null : original_object.EndDateTime == null ? string.Empty : FormatDate(original_object.EndDateTime); }
		}

		[Export("endDateTimeUTC")]
		public string EndDateTimeUTC
		{
			get { return original_object == null ? null : original_object.EndDateTimeUTC == null ? string.Empty : FormatDate(original_object.EndDateTimeUTC); }
		}

		[Export("id")]
		public string ID
		{
			// Same pattern as DataSourceID: null only when there is no row.
			get { return original_object?.ID.ToString(); }
		}

		[Export("isEmbedded")]
		public bool IsEmbedded
		{
			// Both a null row and a null IsEmbedded value collapse to false, so bindings always
			// receive a real bool.
			get { return original_object?.IsEmbedded != null ? (bool)original_object.IsEmbedded : false; }
		}

		[Export("manualEndDateTime")]
		public string ManualEndDateTime
		{
			get { return original_object == null ? null : original_object.ManualEndDateTime == null ? string.Empty : FormatDate(original_object.ManualEndDateTime); }
		}

		[Export("messageType")]
		public string MessageType
		{
			// Same rule as CloseMode: only codes defined in ConnectionLogMessage are shown, by
			// name; anything else becomes "".
			get { return original_object == null ? null : original_object.MessageType == null || !Enum.IsDefined(typeof(ConnectionLogMessage), original_object.MessageType) ? string.Empty : ((ConnectionLogMessage)original_object.MessageType.Value).ToString(); }
		}

		[Export("openMode")]
		public string OpenMode
		{
			// Same rule again, checked against OpenConnectionMode.
			get { return original_object == null ? null : original_object.OpenMode == null || !Enum.IsDefined(typeof(OpenConnectionMode), original_object.OpenMode) ? string.Empty : ((OpenConnectionMode)original_object.OpenMode.Value).ToString(); }
		}

		[Export("securityGroup")]
		public string SecurityGroup
		{
			get { return original_object == null ? null : original_object.SecurityGroup == null ? string.Empty : original_object.SecurityGroup.ToString(); }
		}

		[Export("startDateTime")]
		public string StartDateTime
		{
			get { return original_object == null ? null : original_object.StartDateTime == null ? string.Empty : FormatDate(original_object.StartDateTime); }
		}

		[Export("startDateTimeUTC")]
		public string StartDateTimeUTC
		{
			get { return original_object == null ? null : original_object.StartDateTimeUTC == null ? string.Empty : FormatDate(original_object.StartDateTimeUTC); }
		}

		[Export("supportClose")]
		public bool SupportClose
		{
			// Null row or null SupportClose both give false.
			get { return original_object?.SupportClose != null ? (bool)original_object.SupportClose : false; }
		}

		[Export("userInfoID")]
		public string UserInfoID
		{
			// Null UserInfoID gives ""; otherwise its ToString text.
			get { return original_object == null ? null : original_object.UserInfoID == null ? string.Empty : original_object.UserInfoID.ToString(); }
		}

		/// <summary>
		/// Shared by all the date getters. A missing value gives "", and a present one is formatted
		/// with the pattern returned by FormatManager.GetDateTimeFormat(false, false). Because
		/// DateTime.ToString(string) uses the current culture, month and day names follow the
		/// user's locale.
		/// </summary>
		private static string FormatDate(DateTime? date)
		{
			if (!date.HasValue)
				return string.Empty;
			return date.Value.ToString(FormatManager.GetDateTimeFormat(false, false));
		}
	}
}
