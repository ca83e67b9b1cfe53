/*
 * Exposes the string fields of a wrapped connection object as key-value-coding properties that
 * Cocoa bindings can observe and edit. Each exported getter reads the wrapped object, and each
 * exported setter writes through to it. When a value changes, the setter sends the Cocoa
 * will/did-change notifications by hand and then raises the .NET PropertyChanged event. Automatic
 * notification is turned off for the exported keys, so observers are told only by those manual
 * calls.
 */
using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using System.ComponentModel;

using AppKit;
using CoreGraphics;
using Daldevel;

namespace Client.Scaffolds
{
	public class GoToAssistConnectionModel : NSObject
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The event carries the lower-case exported key, such as "companyId", not the C# property
		/// name, so handlers must match on those strings.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}


		/// <summary>
		/// This is null only if the second constructor is given null. In that case the exported
		/// getters return null and the setters do nothing.
		/// </summary>
		GoToAssistConnection _goToAssistConnection;

		/// <summary>
		/// Cocoa calls this constructor when it creates the object from native code. It starts with
		/// a fresh connection so bindings always have something to edit.
		/// </summary>
		public GoToAssistConnectionModel(IntPtr handle): base(handle)
		{
			this._goToAssistConnection = new GoToAssistConnection();
		}

		/// <summary>
		/// The caller's instance is wrapped as is, so every edit lands directly on it.
		/// </summary>
		public GoToAssistConnectionModel(GoToAssistConnection goToAssistConnection)
		{
			this._goToAssistConnection = goToAssistConnection;
		}


		[Export("companyId")]
		public string CompanyId
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				// A null field is shown as an empty string, so a null result means only that no
				// connection is wrapped.
				return _goToAssistConnection.CompanyId ?? string.Empty;
			}
			set
			{
				// Unchanged values are skipped. Because the getter maps null to "", setting "" on
				// a field that holds null still counts as a change: it stores "" and sends
				// notifications.
				if (_goToAssistConnection != null && _goToAssistConnection.CompanyId != value) {
					// This manual pair is required. Automatic notification is disabled for this
					// key below, so without it observers would never hear of the change.
					WillChangeValue("companyId");
					_goToAssistConnection.CompanyId = value;
					DidChangeValue("companyId");
					OnPropertyChanged("companyId");
				}
			}
		}

		[Export("companyName")]
		public string CompanyName
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				return _goToAssistConnection.CompanyName ?? string.Empty;
			}
			set
			{
				if (_goToAssistConnection != null && _goToAssistConnection.CompanyName != value) {
					WillChangeValue("companyName");
					_goToAssistConnection.CompanyName = value;
					DidChangeValue("companyName");
					OnPropertyChanged("companyName");
				}
			}
		}

		[Export("email")]
		public string Email
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				return _goToAssistConnection.Email ?? string.Empty;
			}
			set
			{
				if (_goToAssistConnection != null && _goToAssistConnection.Email != value) {
					WillChangeValue("email");
					_goToAssistConnection.Email = value;
					DidChangeValue("email");
					OnPropertyChanged("email");
				}
			}
		}

		[Export("machineName")]
		public string MachineName
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				return _goToAssistConnection.MachineName ?? string.Empty;
			}
			set
			{
				if (_goToAssistConnection != null && _goToAssistConnection.MachineName != value) {
					WillChangeValue("machineName");
					_goToAssistConnection.MachineName = value;
					DidChangeValue("machineName");
					OnPropertyChanged("machineName");
				}
			}
		}

		[Export("machineUuid")]
		public string MachineUuid
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				return _goToAssistConnection.MachineUuid ?? string.Empty;
			}
			set
			{
				if (_goToAssistConnection != null && _goToAssistConnection.MachineUuid != value) {
					WillChangeValue("machineUuid");
					_goToAssistConnection.MachineUuid = value;
					DidChangeValue("machineUuid");
					OnPropertyChanged("machineUuid");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				return _goToAssistConnection.Password ?? string.Empty;
			}
			set
			{
				if (_goToAssistConnection != null && _goToAssistConnection.Password != value) {
					WillChangeValue("password");
					_goToAssistConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("password");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if (_goToAssistConnection == null)
				{
					return null;
				}

				return _goToAssistConnection.SafePassword ?? string.Empty;
			}
			set
			{
				if (_goToAssistConnection != null && _goToAssistConnection.SafePassword != value) {
					WillChangeValue("safePassword");
					_goToAssistConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("safePassword");
				}
			}
		}

		/// <summary>
		/// Because this is null, the check below is skipped and only the switch decides.
		/// </summary>
		static readonly string[] _notAutomaticallyNotifyObserversKeys = null;

		/// <summary>
		/// Returning false for the seven exported keys stops Cocoa from adding its own notification
		/// on top of the setters' manual ones. Any other key keeps automatic notification.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static Boolean AutomaticallyNotifiesObserversForKey(string key)
		{
			if (_notAutomaticallyNotifyObserversKeys != null)
			{
				if (_notAutomaticallyNotifyObserversKeys.Contains(key))
				{
				return false;
				}
			}
			switch (key) {
	case "companyId":
	case "companyName":
	case "email":
	case "machineName":
	case "machineUuid":
	case "password":
	case "safePassword":
				return false;
			}
			return true;
		}

		[DefaultValue(default(Daldevel.RemoteDesktopManager.GoToAssistOpenSessionModes))]
		public GoToAssistOpenSessionModes OpenSessionMode
		{
			// Unlike the string properties, this one is not exported and raises no change
			// notifications. It reads and writes the wrapped connection directly.
			get { return _goToAssistConnection.OpenSessionMode; }
			set { _goToAssistConnection.OpenSessionMode = value; }
		}
	}
}
