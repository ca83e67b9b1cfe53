/*
 * Wraps a TerminalSession business object in an NSObject so that Cocoa key-value coding and
 * bindings can read and edit its fields through exported keys. Each setter compares the new value
 * with the wrapped one. Only on a change does it bracket the write with WillChangeValue and
 * DidChangeValue and then raise the .NET PropertyChanged event. The static
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for every key whose setter
 * posts its own, so observers get one notification per change. Getters tolerate a null wrapped
 * session and turn null strings into empty ones.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class TerminalSessionModel : NSObject
    {
		/// <summary>
		/// Raised after the key-value notifications, with the C# property name (for example
		/// "SessionID") rather than the exported key ("sessionID").
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void OnPropertyChanged(string name)
		{
			// With no subscribers the event is skipped, so setters work whether or not any .NET
			// listener is attached.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}		
		}
		
		/// <summary>
		/// The wrapped session; every exported property reads from it and writes straight through
		/// to it.
		/// </summary>
		TerminalSession _terminalSession;
		
		/// <summary>
		/// Called by the Objective-C runtime when the native side creates the object; it starts
		/// with a fresh TerminalSession so the setters have something to write to.
		/// </summary>
		public TerminalSessionModel(IntPtr handle) : base (handle)
		{
			_terminalSession = new TerminalSession();
		}
		
		/// <summary>
		/// Wraps the given session as it is; the getters below also accept null here and then
		/// return default values.
		/// </summary>
		public TerminalSessionModel(TerminalSession terminalSession)
		{
			_terminalSession = terminalSession;
		}
		
		[Export("addressFamily")]
		public int AddressFamily
		{
			get
			{
				// A null session reads as 0 instead of throwing, just as the other getters return
				// null or false in the same case.
				if (_terminalSession == null)
					return 0;
				return _terminalSession.AddressFamily;
			}
			set
			{
				// Writes only on a real change: setting 3 when the value is already 3 posts no
				// notification and raises no event.
				if (_terminalSession.AddressFamily != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// KVO observers can capture the old and the new value around the change.
					WillChangeValue("addressFamily");
					_terminalSession.AddressFamily = value;
					DidChangeValue("addressFamily");
					OnPropertyChanged("AddressFamily");
				}
			}
		}
		
		[Export("clientName")]
		public string ClientName
		{
			get
			{
				if (_terminalSession == null)
					return null;
				// A session with no client name reads as an empty string, so only a missing
				// wrapped session yields null.
				if (_terminalSession.ClientName == null)
					return string.Empty;
				return _terminalSession.ClientName;
			}
			set
			{
				if (_terminalSession.ClientName != value)
				{
					WillChangeValue("clientName");
					_terminalSession.ClientName = value;
					DidChangeValue("clientName");
					OnPropertyChanged("ClientName");
				}
			}
		}
		
		[Export("domainName")]
		public string DomainName
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.DomainName == null)
					return string.Empty;
				return _terminalSession.DomainName;
			}
			set
			{
				if (_terminalSession.DomainName != value)
				{
					WillChangeValue("domainName");
					_terminalSession.DomainName = value;
					DidChangeValue("domainName");
					OnPropertyChanged("DomainName");
				}
			}
		}
		
		/// <summary>
		/// Read-only: it has no setter and posts no change notification, and it is absent from the
		/// manual-notification list below.
		/// </summary>
		[Export("fullUserName")]
		public string FullUserName
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.FullUserName == null)
					return string.Empty;
				return _terminalSession.FullUserName;
			}
		}
		
		[Export("idleTime")]
		public string IdleTime
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.IdleTime == null)
					return string.Empty;
				return _terminalSession.IdleTime;
			}
			set
			{
				if (_terminalSession.IdleTime != value)
				{
					WillChangeValue("idleTime");
					_terminalSession.IdleTime = value;
					DidChangeValue("idleTime");
					OnPropertyChanged("IdleTime");
				}
			}
		}
		
		[Export("serverName")]
		public string ServerName
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.ServerName == null)
					return string.Empty;
				return _terminalSession.ServerName;
			}
			set
			{
				if (_terminalSession.ServerName != value)
				{
					WillChangeValue("serverName");
					_terminalSession.ServerName = value;
					DidChangeValue("serverName");
					OnPropertyChanged("ServerName");
				}
			}
		}
		
		[Export("serverOpened")]
		public bool ServerOpened
		{
			get
			{
				if (_terminalSession == null)
					return false;
				return _terminalSession.ServerOpened;
			}
			set
			{
				if (_terminalSession.ServerOpened != value)
				{
					WillChangeValue("serverOpened");
					_terminalSession.ServerOpened = value;
					DidChangeValue("serverOpened");
					OnPropertyChanged("ServerOpened");
				}
			}
		}
		
		[Export("sessionID")]
		public int SessionID
		{
			get
			{
				if (_terminalSession == null)
					return 0;
				return _terminalSession.SessionID;
			}
			set
			{
				if (_terminalSession.SessionID != value)
				{
					WillChangeValue("sessionID");
					_terminalSession.SessionID = value;
					DidChangeValue("sessionID");
					OnPropertyChanged("SessionID");
				}
			}
		}
		
		[Export("state")]
		public string State
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.State == null)
					return string.Empty;
				return _terminalSession.State;
			}
			set
			{
				if (_terminalSession.State != value)
				{
					WillChangeValue("state");
					_terminalSession.State = value;
					DidChangeValue("state");
					OnPropertyChanged("State");
				}
			}
		}
		
		[Export("stateDisplayText")]
		public string StateDisplayText
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.StateDisplayText == null)
					return string.Empty;
				return _terminalSession.StateDisplayText;
			}
			set
			{
				if (_terminalSession.StateDisplayText != value)
				{
					WillChangeValue("stateDisplayText");
					_terminalSession.StateDisplayText = value;
					DidChangeValue("stateDisplayText");
					OnPropertyChanged("StateDisplayText");
				}
			}
		}
		
		[Export("status")]
		public bool Status
		{
			get
			{
				if (_terminalSession == null)
					return false;
				return _terminalSession.Status;
			}
			set
			{
				if (_terminalSession.Status != value)
				{
					WillChangeValue("status");
					_terminalSession.Status = value;
					DidChangeValue("status");
					OnPropertyChanged("Status");
				}
			}
		}
		
		[Export("userName")]
		public string UserName
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.UserName == null)
					return string.Empty;
				return _terminalSession.UserName;
			}
			set
			{
				if (_terminalSession.UserName != value)
				{
					WillChangeValue("userName");
					_terminalSession.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}
			}
		}
		
		[Export("winStationName")]
		public string WinStationName
		{
			get
			{
				if (_terminalSession == null)
					return null;
				if (_terminalSession.WinStationName == null)
					return string.Empty;
				return _terminalSession.WinStationName;
			}
			set
			{
				if (_terminalSession.WinStationName != value)
				{
					WillChangeValue("winStationName");
					_terminalSession.WinStationName = value;
					DidChangeValue("winStationName");
					OnPropertyChanged("WinStationName");
				}
			}
		}
		/// <summary>
		/// Tells KVO which keys to notify about automatically. Answering false for keys whose
		/// setters already call WillChangeValue and DidChangeValue keeps each change from being
		/// reported twice.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var automatic = false;
			var keys = new String[]{};
			
			if (keys != null && keys.Contains(key))
				return automatic;
			
            if (key == "addressFamily" ||
                key == "clientName" ||
                key == "domainName" ||
                key == "idleTime" ||
                key == "serverName" ||
                key == "serverOpened" ||
                key == "sessionID" ||
                key == "state" ||
                key == "stateDisplayText" ||
                key == "status" ||
                key == "userName" ||
                key == "winStationName")
			{
				return false;
			}
			// Every other key, such as "fullUserName", keeps the default automatic notification.
			return true;
		}

		/// <summary>
		/// Exposes the wrapped session itself; changes made directly on it bypass the setters here
		/// and notify neither KVO observers nor PropertyChanged listeners.
		/// </summary>
		public TerminalSession TerminalSession
		{
			get
			{
				return _terminalSession;
			}
		}
    }
}
