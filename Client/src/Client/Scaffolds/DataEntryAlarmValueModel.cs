/*
 * Wraps a business alarm-value record in an NSObject so Cocoa bindings can read and edit it
 * through key-value coding. Each exported setter skips unchanged values; otherwise it brackets the
 * write with WillChangeValue/DidChangeValue and then raises the .NET PropertyChanged event.
 * Automatic KVO notification is turned off for those keys, so the manual calls are the only
 * notifications observers get. AlarmCode and SafeAlarmCode read and write the same underlying
 * field.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public class DataEntryAlarmValueModel : NSObject
	{
		/// <summary>
		/// Constructor used when the native side creates the instance from a handle; it starts with
		/// a new record so the getters have data to read.
		/// </summary>
		public DataEntryAlarmValueModel (IntPtr handle) : base (handle)
		{
			_data = new DataEntryAlarmValue();
		}
		/// <summary>
		/// Uses the passed record as backing data; a null argument makes the getters return null or
		/// false.
		/// </summary>
		public DataEntryAlarmValueModel (DataEntryAlarmValue dataEntryAlarmValue) : base()
		{
			_data = dataEntryAlarmValue;
		}
	#region Events

		public event PropertyChangedEventHandler PropertyChanged;
		
		// this method is called by the Set accessor of each property
		protected void OnPropertyChanged(string name)
		{
			// Copying to a local first means a subscriber that unsubscribes between the check and
			// the call cannot cause a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) 
			{
				handler (this, new PropertyChangedEventArgs (name));
			}
		}
	#endregion

		[Export("alarmCode")]
		public string AlarmCode {
			get {
				if (_data == null)
					return (null);

				// Null and empty both come back as string.Empty; null is returned only when there
				// is no backing record.
				return (string.IsNullOrEmpty(_data.AlarmCode) ? string.Empty : _data.AlarmCode);
			} 
			set {
				// Setting "A" over "A" does nothing, so observers hear only real changes.
				if (_data.AlarmCode != value) {
					// The change must be bracketed by both calls so observers get old and new
					// values; automatic notification is off for this key.
					WillChangeValue ("alarmCode");
					_data.AlarmCode = value;
					DidChangeValue ("alarmCode");
					OnPropertyChanged("AlarmCode");
				}
			}
		}

		[Export("employee")]
		public string Employee {
			get {
				if (_data == null)
					return (null);

				return (string.IsNullOrEmpty(_data.Employee) ? string.Empty : _data.Employee);
			} 
			set {
				if (_data.Employee != value) {
					WillChangeValue ("employee");
					_data.Employee = value;
					DidChangeValue ("employee");
					OnPropertyChanged("Employee");
				}
			}
		}

		[Export("employeeCode")]
		public string EmployeeCode {
			get {
				if (_data == null)
					return (null);

				return (string.IsNullOrEmpty(_data.EmployeeCode) ? string.Empty : _data.EmployeeCode);
			} 
			set {
				if (_data.EmployeeCode != value) {
					WillChangeValue ("employeeCode");
					_data.EmployeeCode = value;
					DidChangeValue ("employeeCode");
					OnPropertyChanged("EmployeeCode");
				}
			}
		}

		[Export("isProtected")]
		public bool IsProtected {
			get {
				if (_data == null)
					return (false);

				return (_data.IsProtected);
			} 
			set {
				if (_data.IsProtected != value) {
					WillChangeValue ("isProtected");
					_data.IsProtected = value;
					DidChangeValue ("isProtected");
					OnPropertyChanged("IsProtected");
				}
			}
		}

		[Export("note")]
		public string Note {
			get {
				if (_data == null)
					return (null);

				return (string.IsNullOrEmpty(_data.Note) ? string.Empty : _data.Note);
			} 
			set {
				if (_data.Note != value) {
					WillChangeValue ("note");
					_data.Note = value;
					DidChangeValue ("note");
					OnPropertyChanged("Note");
				}
			}
		}

		/// <summary>
		/// Exposes the AlarmCode field under a second key; this setter notifies only
		/// "safeAlarmCode" observers.
		/// </summary>
		[Export("safeAlarmCode")]
		public string SafeAlarmCode {
			get {
				if (_data == null)
					return (null);

				return (string.IsNullOrEmpty(_data.AlarmCode) ? string.Empty : _data.AlarmCode);
			} 
			set {
				if (_data.AlarmCode != value) {
					WillChangeValue ("safeAlarmCode");
					_data.AlarmCode = value;
					DidChangeValue ("safeAlarmCode");
					OnPropertyChanged("SafeAlarmCode");
				}
			}
		}

        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
			// This list is empty, so the first check never matches.
			string[] AutomaticKeyValueObserverNotification = { };
			if (AutomaticKeyValueObserverNotification != null) {
				if (AutomaticKeyValueObserverNotification.Contains (key))
					return (false);
			}

			// These keys post their notifications from their setters, so returning false keeps
			// Cocoa from sending a duplicate automatic pair.
			string[] ManualKeyValueObserverNotification = { "alarmCode", "employee", "employeeCode", "isProtected", "note", "safeAlarmCode" };
			if (ManualKeyValueObserverNotification != null) {
				if (ManualKeyValueObserverNotification.Contains (key))
					return (false);
			}

            return true; // defer to Apple implementation
        }

		/// <summary>
		/// Gives internal code the record that the setters have been editing.
		/// </summary>
		internal Daldevel.RemoteDesktopManager.Business.DataEntryAlarmValue DataEntryAlarmValue
		{
			get { return this._data; }
		}


		private DataEntryAlarmValue _data;
	}
}
