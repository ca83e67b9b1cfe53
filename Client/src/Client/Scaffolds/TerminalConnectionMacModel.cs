/*
 * Wraps a TerminalConnectionMac settings object so Cocoa key-value observing and .NET
 * PropertyChanged listeners can bind to its values. Each exported property reads straight through
 * to the wrapped object, which is the only store of the values. A setter does nothing when the new
 * value equals the current one. Otherwise it calls WillChangeValue, writes the value, calls
 * DidChangeValue, and then raises PropertyChanged. Getters fall back to false, 0 or null when no
 * object is wrapped, and string getters turn a stored null into an empty string. Setters
 * dereference the wrapped object directly, so it must be non-null before any write.
 */
using System;
using System.Runtime;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using System.ComponentModel;
using System.Security.Cryptography;

namespace Client.Scaffolds
{
	public partial class TerminalConnectionMacModel : NSObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalConnectionMacModel"/> class.
		/// </summary>
		public TerminalConnectionMacModel (IntPtr handle) : base (handle)
		{ 
			// The Objective-C runtime calls the IntPtr handle constructor when it creates the
			// managed peer of an existing native object. The model then gets its own new
			// TerminalConnectionMac, so getters return that object's defaults rather than the
			// fallback values.
			this.terminalConnectionMac = new TerminalConnectionMac ();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalConnectionMacModel"/> class.
		/// </summary>
		public TerminalConnectionMacModel (TerminalConnectionMac terminalConnectionMac)
		{
			// Only the reference is stored, so edits through the model change the caller's object,
			// and direct edits to that object raise no notifications here. A null argument is
			// accepted: getters then return their fallbacks, but any setter throws a
			// NullReferenceException.
			this.terminalConnectionMac = terminalConnectionMac;
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised after the KVO notifications, with the PascalCase C# property name rather than the
		/// camelCase exported key.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged (string name)
		{
			// The event field is null while nobody is subscribed, so this check avoids invoking a
			// null delegate.
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (name));
			}
		}
		#endregion
		#region Property

		/// <summary>
		/// The exported key must match the strings passed to WillChangeValue and DidChangeValue in
		/// the setter, or KVO observers bound to this key are never told about changes.
		/// </summary>
		[Export("acceptResizeRequestsFromServer")]
		public bool AcceptResizeRequestsFromServer
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.AcceptResizeRequestsFromServer;
			}

			set
			{
				// A write of the current value raises nothing. For example, setting true while the
				// stored value is already true skips both KVO calls and PropertyChanged, so a
				// binding that writes back what it just read does not start another round of
				// notifications.
				if (this.terminalConnectionMac.AcceptResizeRequestsFromServer != value)
				{
					// WillChangeValue must come before the write so observers can still read the
					// old value. DidChangeValue must follow the write so they see the new one.
					WillChangeValue("acceptResizeRequestsFromServer");
					this.terminalConnectionMac.AcceptResizeRequestsFromServer = value;
					DidChangeValue("acceptResizeRequestsFromServer");
					OnPropertyChanged("AcceptResizeRequestsFromServer");
				}
			}
		}

		/// <summary>
		/// The value is passed through unchanged, with no range check. The getter's 0 fallback
		/// cannot be told apart from a stored 0.
		/// </summary>
		[Export("afterConnectMacroDelay")]
		public int AfterConnectMacroDelay
		{
			get
			{
				// Falls back to 0 when no object is wrapped, matching the false fallback used by
				// the bool properties.
				if (this.terminalConnectionMac == null) { return 0; }
				return this.terminalConnectionMac.AfterConnectMacroDelay;
			}

			set
			{
				if (this.terminalConnectionMac.AfterConnectMacroDelay != value)
				{
					WillChangeValue("afterConnectMacroDelay");
					this.terminalConnectionMac.AfterConnectMacroDelay = value;
					DidChangeValue("afterConnectMacroDelay");
					OnPropertyChanged("AfterConnectMacroDelay");
				}
			}
		}
		[Export("afterConnectMacroEnterAfterCommand")]
		public bool AfterConnectMacroEnterAfterCommand
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.AfterConnectMacroEnterAfterCommand;
			}

			set
			{
				if (this.terminalConnectionMac.AfterConnectMacroEnterAfterCommand != value)
				{
					WillChangeValue("afterConnectMacroEnterAfterCommand");
					this.terminalConnectionMac.AfterConnectMacroEnterAfterCommand = value;
					DidChangeValue("afterConnectMacroEnterAfterCommand");
					OnPropertyChanged("AfterConnectMacroEnterAfterCommand");
				}
			}
		}
		[Export("allowAgentForwarding")]
		public bool AllowAgentForwarding
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.AllowAgentForwarding;
			}

			set
			{
				if (this.terminalConnectionMac.AllowAgentForwarding != value)
				{
					WillChangeValue("allowAgentForwarding");
					this.terminalConnectionMac.AllowAgentForwarding = value;
					DidChangeValue("allowAgentForwarding");
					OnPropertyChanged("AllowAgentForwarding");
				}
			}
		}
		[Export("alwaysAcceptFingerprint")]
		public bool AlwaysAcceptFingerprint
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.AlwaysAcceptFingerprint;
			}

			set
			{
				if (this.terminalConnectionMac.AlwaysAcceptFingerprint != value)
				{
					WillChangeValue("alwaysAcceptFingerprint");
					this.terminalConnectionMac.AlwaysAcceptFingerprint = value;
					DidChangeValue("alwaysAcceptFingerprint");
					OnPropertyChanged("AlwaysAcceptFingerprint");
				}
			}
		}
		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.AlwaysAskForPassword;
			}

			set
			{
				if (this.terminalConnectionMac.AlwaysAskForPassword != value)
				{
					WillChangeValue("alwaysAskForPassword");
					this.terminalConnectionMac.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged("AlwaysAskForPassword");
				}
			}
		}

		/// <summary>
		/// String properties follow the same pattern as the others but have two getter fallbacks.
		/// </summary>
		[Export("answerback")]
		public string Answerback
		{
			get
			{
				// A missing wrapped object yields null. A wrapped object whose stored string is
				// null yields an empty string. Callers can tell the two cases apart only by
				// checking for null.
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.Answerback == null) { return string.Empty; }
				return this.terminalConnectionMac.Answerback;
			}

			set
			{
				// The string != operator compares content, so assigning equal text held in a
				// different string instance raises nothing. Null and empty differ, though. Setting
				// "" over a stored null notifies and stores "", even though the getter already
				// returned "".
				if (this.terminalConnectionMac.Answerback != value)
				{
					WillChangeValue("answerback");
					this.terminalConnectionMac.Answerback = value;
					DidChangeValue("answerback");
					OnPropertyChanged("Answerback");
				}
			}
		}
		[Export("beforeDisconnectMacroDelay")]
		public int BeforeDisconnectMacroDelay
		{
			get
			{
				if (this.terminalConnectionMac == null) { return 0; }
				return this.terminalConnectionMac.BeforeDisconnectMacroDelay;
			}

			set
			{
				if (this.terminalConnectionMac.BeforeDisconnectMacroDelay != value)
				{
					WillChangeValue("beforeDisconnectMacroDelay");
					this.terminalConnectionMac.BeforeDisconnectMacroDelay = value;
					DidChangeValue("beforeDisconnectMacroDelay");
					OnPropertyChanged("BeforeDisconnectMacroDelay");
				}
			}
		}
		[Export("beforeDisconnectMacroEnterAfterCommand")]
		public bool BeforeDisconnectMacroEnterAfterCommand
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.BeforeDisconnectMacroEnterAfterCommand;
			}

			set
			{
				if (this.terminalConnectionMac.BeforeDisconnectMacroEnterAfterCommand != value)
				{
					WillChangeValue("beforeDisconnectMacroEnterAfterCommand");
					this.terminalConnectionMac.BeforeDisconnectMacroEnterAfterCommand = value;
					DidChangeValue("beforeDisconnectMacroEnterAfterCommand");
					OnPropertyChanged("BeforeDisconnectMacroEnterAfterCommand");
				}
			}
		}
		[Export("closeOnDisconnect")]
		public bool CloseOnDisconnect
		{
			get
			{
				if (this.terminalConnectionMac == null) { return false; }
				return this.terminalConnectionMac.CloseOnDisconnect;
			}

			set
			{
				if (this.terminalConnectionMac.CloseOnDisconnect != value)
				{
					WillChangeValue("closeOnDisconnect");
					this.terminalConnectionMac.CloseOnDisconnect = value;
					DidChangeValue("closeOnDisconnect");
					OnPropertyChanged("CloseOnDisconnect");
				}
			}
		}
		/// <summary>
		/// The colour value is stored as an uninterpreted string; no parsing or validation happens
		/// here.
		/// </summary>
		[Export("colorANSIBlack")]
		public string ColorANSIBlack
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIBlack == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIBlack;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIBlack != value)
				{
					WillChangeValue("colorANSIBlack");
					this.terminalConnectionMac.ColorANSIBlack = value;
					DidChangeValue("colorANSIBlack");
					OnPropertyChanged("ColorANSIBlack");
				}
			}
		}
		/// <summary>
		/// The Bold variant has its own key and storage, so changing ColorANSIBlack does not notify
		/// observers of ColorANSIBlackBold, and the reverse is also true.
		/// </summary>
		[Export("colorANSIBlackBold")]
		public string ColorANSIBlackBold
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIBlackBold == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIBlackBold;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIBlackBold != value)
				{
					WillChangeValue("colorANSIBlackBold");
					this.terminalConnectionMac.ColorANSIBlackBold = value;
					DidChangeValue("colorANSIBlackBold");
					OnPropertyChanged("ColorANSIBlackBold");
				}
			}
		}
		/// <summary>
		/// Like the other colour properties, a null stored value reads back as an empty string.
		/// This lets a bound text field show a blank entry instead of receiving null.
		/// </summary>
		[Export("colorANSIBlue")]
		public string ColorANSIBlue
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIBlue == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIBlue;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIBlue != value)
				{
					WillChangeValue("colorANSIBlue");
					this.terminalConnectionMac.ColorANSIBlue = value;
					DidChangeValue("colorANSIBlue");
					OnPropertyChanged("ColorANSIBlue");
				}
			}
		}
		[Export("colorANSIBlueBold")]
		public string ColorANSIBlueBold
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIBlueBold == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIBlueBold;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIBlueBold != value)
				{
					WillChangeValue("colorANSIBlueBold");
					this.terminalConnectionMac.ColorANSIBlueBold = value;
					DidChangeValue("colorANSIBlueBold");
					OnPropertyChanged("ColorANSIBlueBold");
				}
			}
		}
		[Export("colorANSICyan")]
		public string ColorANSICyan
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSICyan == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSICyan;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSICyan != value)
				{
					WillChangeValue("colorANSICyan");
					this.terminalConnectionMac.ColorANSICyan = value;
					DidChangeValue("colorANSICyan");
					OnPropertyChanged("ColorANSICyan");
				}
			}
		}
		[Export("colorANSICyanBold")]
		public string ColorANSICyanBold
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSICyanBold == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSICyanBold;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSICyanBold != value)
				{
					WillChangeValue("colorANSICyanBold");
					this.terminalConnectionMac.ColorANSICyanBold = value;
					DidChangeValue("colorANSICyanBold");
					OnPropertyChanged("ColorANSICyanBold");
				}
			}
		}
		[Export("colorANSIGreen")]
		public string ColorANSIGreen
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIGreen == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIGreen;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIGreen != value)
				{
					WillChangeValue("colorANSIGreen");
					this.terminalConnectionMac.ColorANSIGreen = value;
					DidChangeValue("colorANSIGreen");
					OnPropertyChanged("ColorANSIGreen");
				}
			}
		}
		[Export("colorANSIGreenBold")]
		public string ColorANSIGreenBold
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIGreenBold == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIGreenBold;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIGreenBold != value)
				{
					WillChangeValue("colorANSIGreenBold");
					this.terminalConnectionMac.ColorANSIGreenBold = value;
					DidChangeValue("colorANSIGreenBold");
					OnPropertyChanged("ColorANSIGreenBold");
				}
			}
		}
		[Export("colorANSIMagenta")]
		public string ColorANSIMagenta
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIMagenta == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIMagenta;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIMagenta != value)
				{
					WillChangeValue("colorANSIMagenta");
					this.terminalConnectionMac.ColorANSIMagenta = value;
					DidChangeValue("colorANSIMagenta");
					OnPropertyChanged("ColorANSIMagenta");
				}
			}
		}
		[Export("colorANSIMagentaBold")]
		public string ColorANSIMagentaBold
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIMagentaBold == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIMagentaBold;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIMagentaBold != value)
				{
					WillChangeValue("colorANSIMagentaBold");
					this.terminalConnectionMac.ColorANSIMagentaBold = value;
					DidChangeValue("colorANSIMagentaBold");
					OnPropertyChanged("ColorANSIMagentaBold");
				}
			}
		}
		/// <summary>
		/// The last colour property uses the same key-matching rule: "colorANSIRed" appears in
		/// Export, WillChangeValue and DidChangeValue, and "ColorANSIRed" in OnPropertyChanged.
		/// </summary>
		[Export("colorANSIRed")]
		public string ColorANSIRed
		{
			get
			{
				if (this.terminalConnectionMac == null) { return null; }
				if (this.terminalConnectionMac.ColorANSIRed == null) { return string.Empty; }
				return this.terminalConnectionMac.ColorANSIRed;
			}

			set
			{
				if (this.terminalConnectionMac.ColorANSIRed != value)
				{
					WillChangeValue("colorANSIRed");
					this.terminalConnectionMac.ColorANSIRed = value;
					DidChangeValue("colorANSIRed");
					OnPropertyChanged("ColorANSIRed");
				}
			}
		}
		#endregion

		#region Variables
		/// <summary>
		/// This is the single backing store for every exported property. It is shared with whoever
		/// passed it to the constructor and is never replaced after construction.
		/// </summary>
		TerminalConnectionMac terminalConnectionMac;

		static readonly string[] DefaultMacroExecutionsKeys;

		private CommandString[] terminalMacros;

		private NSArray terminalMacrosNames;
		private NSArray macroModeNames;

		private NSArray terminalColor16Names;

		private NSArray colorANSINames;

		private NSArray colorCommandNames;

		private bool isMultipleSelection = false;
		#endregion
	}
}
