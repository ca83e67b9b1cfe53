/*
 * Exposes a TerminalSessionProcess to Cocoa key-value coding and bindings through exported keys
 * such as "processName", following the same scheme as the session model. Setters write only on a
 * change. They bracket the write with WillChangeValue and DidChangeValue before raising
 * PropertyChanged with the C# property name. AutomaticallyNotifiesObserversForKey returns false
 * for the five keys whose setters post their own notifications, so each change reaches observers
 * once. Getters return defaults when no process is wrapped and map null strings to empty ones.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class TerminalSessionProcessModel : NSObject
    {
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}		
		}
		
		TerminalSessionProcess _terminalSessionProcess;
		
		/// <summary>
		/// Used when the native side instantiates the object; it starts from a fresh
		/// TerminalSessionProcess.
		/// </summary>
		public TerminalSessionProcessModel(IntPtr handle) : base (handle)
		{
			_terminalSessionProcess = new TerminalSessionProcess();
		}
		
		public TerminalSessionProcessModel(TerminalSessionProcess terminalSessionProcess)
		{
			_terminalSessionProcess = terminalSessionProcess;
		}
		
		[Export("processID")]
		public int ProcessID
		{
			get
			{
				if (_terminalSessionProcess == null)
					return 0;
				return _terminalSessionProcess.ProcessID;
			}
			set
			{
				// Skips the notifications when the value is unchanged, for example when ProcessID
				// is set to 42 while it is already 42.
				if (_terminalSessionProcess.ProcessID != value)
				{
					WillChangeValue("processID");
					_terminalSessionProcess.ProcessID = value;
					DidChangeValue("processID");
					OnPropertyChanged("ProcessID");
				}
			}
		}
		
		[Export("processName")]
		public string ProcessName
		{
			get
			{
				if (_terminalSessionProcess == null)
					return null;
				// Null names are shown as empty strings; only a missing wrapped process yields
				// null.
				if (_terminalSessionProcess.ProcessName == null)
					return string.Empty;
				return _terminalSessionProcess.ProcessName;
			}
			set
			{
				if (_terminalSessionProcess.ProcessName != value)
				{
					WillChangeValue("processName");
					_terminalSessionProcess.ProcessName = value;
					DidChangeValue("processName");
					OnPropertyChanged("ProcessName");
				}
			}
		}
		
		[Export("sessionID")]
		public int SessionID
		{
			get
			{
				if (_terminalSessionProcess == null)
					return 0;
				return _terminalSessionProcess.SessionID;
			}
			set
			{
				if (_terminalSessionProcess.SessionID != value)
				{
					WillChangeValue("sessionID");
					_terminalSessionProcess.SessionID = value;
					DidChangeValue("sessionID");
					OnPropertyChanged("SessionID");
				}
			}
		}
		
		[Export("user")]
		public string User
		{
			get
			{
				if (_terminalSessionProcess == null)
					return null;
				if (_terminalSessionProcess.User == null)
					return string.Empty;
				return _terminalSessionProcess.User;
			}
			set
			{
				if (_terminalSessionProcess.User != value)
				{
					WillChangeValue("user");
					_terminalSessionProcess.User = value;
					DidChangeValue("user");
					OnPropertyChanged("User");
				}
			}
		}
		
		[Export("userType")]
		public string UserType
		{
			get
			{
				if (_terminalSessionProcess == null)
					return null;
				if (_terminalSessionProcess.UserType == null)
					return string.Empty;
				return _terminalSessionProcess.UserType;
			}
			set
			{
				if (_terminalSessionProcess.UserType != value)
				{
					WillChangeValue("userType");
					_terminalSessionProcess.UserType = value;
					DidChangeValue("userType");
					OnPropertyChanged("UserType");
				}
			}
		}
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var automatic = false;
			var keys = new String[]{};
			
			if (keys != null && keys.Contains(key))
				return automatic;
				
            // These are all five exported keys; any other key falls through to true and keeps
            // automatic notification.
            if (key == "processID" ||
                key == "processName" ||
                key == "sessionID" ||
                key == "user" ||
                key == "userType")
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the wrapped object; edits made on it directly raise no notifications from this
		/// model.
		/// </summary>
		public TerminalSessionProcess TerminalSessionProcess
		{
			get
			{
				return _terminalSessionProcess;
			}
		}
    }
}
