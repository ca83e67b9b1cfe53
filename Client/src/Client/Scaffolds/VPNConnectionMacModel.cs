/*
 * Adapts a VPNConnectionMac business object for Cocoa key-value coding and binding. Each property
 * is exported to Objective-C, reads through to the wrapped object, and on a real change writes
 * through and raises notifications. A change runs WillChangeValue, then the write, then
 * DidChangeValue, then the managed PropertyChanged event, all with the same "Info."-prefixed key
 * path listed in FieldNameCollection. Getters return a type default when no object is wrapped, and
 * string getters turn a stored null into an empty string. Setters compare first, so assigning the
 * value already stored raises no notification.
 */
using System;
using System.ComponentModel;
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.AddOn;

namespace Client.Scaffolds
{
	public partial class VPNConnectionMacModel: NSObject
	{
		/// <summary>
		/// Raised last for each changed property, with the "Info."-prefixed key as the property
		/// name, so managed listeners and Cocoa observers receive the same key.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local first means a subscriber removed on another thread
			// between the null check and the call cannot leave a null delegate to be invoked.
			var Handler = PropertyChanged;
			if (Handler != null)
				Handler(this, new PropertyChangedEventArgs(name));
		}


		/// <summary>
		/// Each entry is the exact key path that one of the setters below passes to
		/// WillChangeValue, DidChangeValue and OnPropertyChanged, so this list names what observers
		/// are told about.
		/// </summary>
		private static readonly string[] FieldNameCollection =
		{
			"Info.adapterAfterIPDelayMilliseconds",
			"Info.adapterIPWaitTime",
			"Info.adapterName",
			"Info.afterVPNConnectionCommandLine",
			"Info.afterVPNConnectionPromptMessage",
			"Info.afterVPNConnectionScriptFileName",
			"Info.afterVPNDisconnectionCommandLine",
			"Info.afterVPNDisconnectionPromptMessage",
			"Info.afterVPNDisconnectionScriptFileName",
			"Info.appleVPNName",
			"Info.applicationSubType",
			"Info.autoClose",
			"Info.autofillCredentials",
			"Info.autofillDelay",
			"Info.autofillPassphrase",
			"Info.beforeVPNConnectionCommandLine",
			"Info.beforeVPNConnectionPromptMessage",
			"Info.beforeVPNConnectionScriptFileName",

		};

		/// <summary>
		/// The wrapped business object that every exported property reads and writes, and the only
		/// state the properties share. It is null when the second constructor is given null.
		/// </summary>
		private VPNConnectionMac _vPNConnectionMac;
		/// <summary>
		/// Used when the Objective-C runtime creates the managed peer for a native handle. It
		/// starts with a new VPNConnectionMac so both getters and setters have an object to act on.
		/// </summary>
		public VPNConnectionMacModel(IntPtr handle) : base(handle)
		{
			_vPNConnectionMac = new VPNConnectionMac();
		}

		/// <summary>
		/// Stores the given instance as the wrapped object and uses the parameterless NSObject
		/// base. A null argument is accepted, and getters then return defaults.
		/// </summary>
		public VPNConnectionMacModel(VPNConnectionMac vPNConnectionMac)
		{
			_vPNConnectionMac = vPNConnectionMac;
		}

		/// <summary>
		/// The getter below does not read this constant; it falls back to 0 only when no object is
		/// wrapped.
		/// </summary>
		private const int AdapterAfterIPDelayMillisecondsDefaultValue = 4320;

		/// <summary>
		/// Exported to Objective-C under the bare key, but change notifications name
		/// Info.adapterAfterIPDelayMilliseconds, so only observers registered for the prefixed path
		/// receive the notifications raised here.
		/// </summary>
		[Export("adapterAfterIPDelayMilliseconds")]
		public int AdapterAfterIPDelayMilliseconds
		{
			get
			{
				// With no wrapped object the getter answers 0 instead of throwing, so a binding
				// can read before a connection object exists.
				if (_vPNConnectionMac == null)return 0;
				return _vPNConnectionMac.AdapterAfterIPDelayMilliseconds;
			}
			set
			{
				// Unlike the getter, the setter reads the wrapped object without a null check, so
				// it needs one to be present. Equal values skip everything: assigning 500 when 500
				// is stored raises nothing.
				if (_vPNConnectionMac.AdapterAfterIPDelayMilliseconds != value)
				{
					// WillChangeValue comes before the write and DidChangeValue after it so KVO
					// observers can capture the old and new values; the two calls must stay paired
					// around the assignment.
					WillChangeValue("Info.adapterAfterIPDelayMilliseconds");
					_vPNConnectionMac.AdapterAfterIPDelayMilliseconds = value;
					DidChangeValue("Info.adapterAfterIPDelayMilliseconds");
					// The managed event is raised only after Cocoa observers have been told the
					// change is complete.
					OnPropertyChanged("Info.adapterAfterIPDelayMilliseconds");
				}
			}
		}

		private const int AdapterIPWaitTimeDefaultValue = 0;

		[Export("adapterIPWaitTime")]
		public int AdapterIPWaitTime
		{
			get
			{
				if (_vPNConnectionMac == null)return 0;
				return _vPNConnectionMac.AdapterIPWaitTime;
			}
			set
			{
				if (_vPNConnectionMac.AdapterIPWaitTime != value)
				{
					WillChangeValue("Info.adapterIPWaitTime");
					_vPNConnectionMac.AdapterIPWaitTime = value;
					DidChangeValue("Info.adapterIPWaitTime");
					OnPropertyChanged("Info.adapterIPWaitTime");
				}
			}
		}

		/// <summary>
		/// For a stored null the getter returns an empty string rather than this constant.
		/// </summary>
		private const string AdapterNameDefaultValue = "Unknown Application";

		[Export("adapterName")]
		public string AdapterName
		{
			get
			{
				// There are two empty results. The getter returns null when no object is wrapped,
				// and an empty string when the object holds null, so bound text normally shows
				// blank rather than receiving nil.
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AdapterName == null) return string.Empty;
				return _vPNConnectionMac.AdapterName;
			}
			set
			{
				// String != compares contents, so assigning an equal string raises nothing.
				// Assigning an empty string over a stored null counts as a change: it stores the
				// empty string and notifies, even though the getter returned an empty string both
				// before and after.
				if (_vPNConnectionMac.AdapterName != value)
				{
					WillChangeValue("Info.adapterName");
					_vPNConnectionMac.AdapterName = value;
					DidChangeValue("Info.adapterName");
					OnPropertyChanged("Info.adapterName");
				}
			}
		}

		/// <summary>
		/// The global:: prefix resolves RemoteDesktopManager.AddOn from the root namespace, so this
		/// type is looked up outside the imported Daldevel.RemoteDesktopManager.AddOn namespace.
		/// </summary>
		private global::RemoteDesktopManager.AddOn.AddOnInfo[] _addOnInfoCollection = null;

		[Export("afterVPNConnectionCommandLine")]
		public string AfterVPNConnectionCommandLine
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AfterVPNConnectionCommandLine == null) return string.Empty;
				return _vPNConnectionMac.AfterVPNConnectionCommandLine;
			}
			set
			{
				if (_vPNConnectionMac.AfterVPNConnectionCommandLine != value)
				{
					WillChangeValue("Info.afterVPNConnectionCommandLine");
					_vPNConnectionMac.AfterVPNConnectionCommandLine = value;
					DidChangeValue("Info.afterVPNConnectionCommandLine");
					OnPropertyChanged("Info.afterVPNConnectionCommandLine");
				}
			}
		}

		[Export("afterVPNConnectionPromptMessage")]
		public string AfterVPNConnectionPromptMessage
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AfterVPNConnectionPromptMessage == null) return string.Empty;
				return _vPNConnectionMac.AfterVPNConnectionPromptMessage;
			}
			set
			{
				if (_vPNConnectionMac.AfterVPNConnectionPromptMessage != value)
				{
					WillChangeValue("Info.afterVPNConnectionPromptMessage");
					_vPNConnectionMac.AfterVPNConnectionPromptMessage = value;
					DidChangeValue("Info.afterVPNConnectionPromptMessage");
					OnPropertyChanged("Info.afterVPNConnectionPromptMessage");
				}
			}
		}

		[Export("afterVPNConnectionScriptFileName")]
		public string AfterVPNConnectionScriptFileName
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AfterVPNConnectionScriptFileName == null) return string.Empty;
				return _vPNConnectionMac.AfterVPNConnectionScriptFileName;
			}
			set
			{
				if (_vPNConnectionMac.AfterVPNConnectionScriptFileName != value)
				{
					WillChangeValue("Info.afterVPNConnectionScriptFileName");
					_vPNConnectionMac.AfterVPNConnectionScriptFileName = value;
					DidChangeValue("Info.afterVPNConnectionScriptFileName");
					OnPropertyChanged("Info.afterVPNConnectionScriptFileName");
				}
			}
		}

		[Export("afterVPNDisconnectionCommandLine")]
		public string AfterVPNDisconnectionCommandLine
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AfterVPNDisconnectionCommandLine == null) return string.Empty;
				return _vPNConnectionMac.AfterVPNDisconnectionCommandLine;
			}
			set
			{
				if (_vPNConnectionMac.AfterVPNDisconnectionCommandLine != value)
				{
					WillChangeValue("Info.afterVPNDisconnectionCommandLine");
					_vPNConnectionMac.AfterVPNDisconnectionCommandLine = value;
					DidChangeValue("Info.afterVPNDisconnectionCommandLine");
					OnPropertyChanged("Info.afterVPNDisconnectionCommandLine");
				}
			}
		}

		[Export("afterVPNDisconnectionPromptMessage")]
		public string AfterVPNDisconnectionPromptMessage
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AfterVPNDisconnectionPromptMessage == null) return string.Empty;
				return _vPNConnectionMac.AfterVPNDisconnectionPromptMessage;
			}
			set
			{
				if (_vPNConnectionMac.AfterVPNDisconnectionPromptMessage != value)
				{
					WillChangeValue("Info.afterVPNDisconnectionPromptMessage");
					_vPNConnectionMac.AfterVPNDisconnectionPromptMessage = value;
					DidChangeValue("Info.afterVPNDisconnectionPromptMessage");
					OnPropertyChanged("Info.afterVPNDisconnectionPromptMessage");
				}
			}
		}

		[Export("afterVPNDisconnectionScriptFileName")]
		public string AfterVPNDisconnectionScriptFileName
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AfterVPNDisconnectionScriptFileName == null) return string.Empty;
				return _vPNConnectionMac.AfterVPNDisconnectionScriptFileName;
			}
			set
			{
				if (_vPNConnectionMac.AfterVPNDisconnectionScriptFileName != value)
				{
					WillChangeValue("Info.afterVPNDisconnectionScriptFileName");
					_vPNConnectionMac.AfterVPNDisconnectionScriptFileName = value;
					DidChangeValue("Info.afterVPNDisconnectionScriptFileName");
					OnPropertyChanged("Info.afterVPNDisconnectionScriptFileName");
				}
			}
		}

		/// <summary>
		/// Follows the same string pattern: null with no wrapped object, an empty string for a
		/// stored null, and notification only when the new value differs.
		/// </summary>
		[Export("appleVPNName")]
		public string AppleVPNName
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.AppleVPNName == null) return string.Empty;
				return _vPNConnectionMac.AppleVPNName;
			}
			set
			{
				if (_vPNConnectionMac.AppleVPNName != value)
				{
					WillChangeValue("Info.appleVPNName");
					_vPNConnectionMac.AppleVPNName = value;
					DidChangeValue("Info.appleVPNName");
					OnPropertyChanged("Info.appleVPNName");
				}
			}
		}

		[Export("applicationSubType")]
		public string ApplicationSubType
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.ApplicationSubType == null) return string.Empty;
				return _vPNConnectionMac.ApplicationSubType;
			}
			set
			{
				if (_vPNConnectionMac.ApplicationSubType != value)
				{
					WillChangeValue("Info.applicationSubType");
					_vPNConnectionMac.ApplicationSubType = value;
					DidChangeValue("Info.applicationSubType");
					OnPropertyChanged("Info.applicationSubType");
				}
			}
		}

		/// <summary>
		/// Boolean properties follow the same pattern, answering false when no object is wrapped
		/// and notifying only on an actual flip.
		/// </summary>
		[Export("autoClose")]
		public bool AutoClose
		{
			get
			{
				if (_vPNConnectionMac == null)return false;
				return _vPNConnectionMac.AutoClose;
			}
			set
			{
				if (_vPNConnectionMac.AutoClose != value)
				{
					WillChangeValue("Info.autoClose");
					_vPNConnectionMac.AutoClose = value;
					DidChangeValue("Info.autoClose");
					OnPropertyChanged("Info.autoClose");
				}
			}
		}

		[Export("autofillCredentials")]
		public bool AutofillCredentials
		{
			get
			{
				if (_vPNConnectionMac == null)return false;
				return _vPNConnectionMac.AutofillCredentials;
			}
			set
			{
				if (_vPNConnectionMac.AutofillCredentials != value)
				{
					WillChangeValue("Info.autofillCredentials");
					_vPNConnectionMac.AutofillCredentials = value;
					DidChangeValue("Info.autofillCredentials");
					OnPropertyChanged("Info.autofillCredentials");
				}
			}
		}

		/// <summary>
		/// The getter reports 0 with no wrapped object, not this constant.
		/// </summary>
		private const int AutofillDelayDefaultValue = 1000;

		[Export("autofillDelay")]
		public int AutofillDelay
		{
			get
			{
				if (_vPNConnectionMac == null)return 0;
				return _vPNConnectionMac.AutofillDelay;
			}
			set
			{
				if (_vPNConnectionMac.AutofillDelay != value)
				{
					WillChangeValue("Info.autofillDelay");
					_vPNConnectionMac.AutofillDelay = value;
					DidChangeValue("Info.autofillDelay");
					OnPropertyChanged("Info.autofillDelay");
				}
			}
		}

		/// <summary>
		/// An int constant, while the matching AutofillPassphrase property is a bool; the getter
		/// returns false with no wrapped object.
		/// </summary>
		private const int AutofillPassphraseDefaultValue = 0;

		[Export("autofillPassphrase")]
		public bool AutofillPassphrase
		{
			get
			{
				if (_vPNConnectionMac == null)return false;
				return _vPNConnectionMac.AutofillPassphrase;
			}
			set
			{
				if (_vPNConnectionMac.AutofillPassphrase != value)
				{
					WillChangeValue("Info.autofillPassphrase");
					_vPNConnectionMac.AutofillPassphrase = value;
					DidChangeValue("Info.autofillPassphrase");
					OnPropertyChanged("Info.autofillPassphrase");
				}
			}
		}

		private const int AutoHideWaitTimeDefaultValue = 180;

		private const int AutoResizeDefaultValue = -1;

		/// <summary>
		/// Its notifications use Info.beforeVPNConnectionCommandLine, the same key path that
		/// appears in FieldNameCollection.
		/// </summary>
		[Export("beforeVPNConnectionCommandLine")]
		public string BeforeVPNConnectionCommandLine
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.BeforeVPNConnectionCommandLine == null) return string.Empty;
				return _vPNConnectionMac.BeforeVPNConnectionCommandLine;
			}
			set
			{
				if (_vPNConnectionMac.BeforeVPNConnectionCommandLine != value)
				{
					WillChangeValue("Info.beforeVPNConnectionCommandLine");
					_vPNConnectionMac.BeforeVPNConnectionCommandLine = value;
					DidChangeValue("Info.beforeVPNConnectionCommandLine");
					OnPropertyChanged("Info.beforeVPNConnectionCommandLine");
				}
			}
		}

		[Export("beforeVPNConnectionPromptMessage")]
		public string BeforeVPNConnectionPromptMessage
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.BeforeVPNConnectionPromptMessage == null) return string.Empty;
				return _vPNConnectionMac.BeforeVPNConnectionPromptMessage;
			}
			set
			{
				if (_vPNConnectionMac.BeforeVPNConnectionPromptMessage != value)
				{
					WillChangeValue("Info.beforeVPNConnectionPromptMessage");
					_vPNConnectionMac.BeforeVPNConnectionPromptMessage = value;
					DidChangeValue("Info.beforeVPNConnectionPromptMessage");
					OnPropertyChanged("Info.beforeVPNConnectionPromptMessage");
				}
			}
		}

		/// <summary>
		/// Held as instance state next to the wrapped object, and null after either constructor.
		/// </summary>
		private NSArray _adapterNameValueList = null;

		private NSArray _applicationSubTypeValueList = null;

		private NSArray _autoCloseValueList = null;

		private NSArray _autofillCredentialsValueList = null;

		private NSArray _autofillPassphraseValueList = null;

		private NSArray _autoHideValueList = null;

		private NSArray _autoResizeValueList = null;

		/// <summary>
		/// Holds a single EnumValueModel rather than an NSArray list like the neighbouring fields.
		/// </summary>
		private EnumValueModel _displayModeValue = null;

		private NSArray _displayModeValueList = null;

		/// <summary>
		/// Error flags start false for every newly constructed model.
		/// </summary>
		private bool _hasAdapterNameError = false;

		private bool _hasApplicationSubTypeError = false;

		private bool _hasAutoCloseError = false;

		private bool _hasDisplayModeError = false;

		/// <summary>
		/// The last key in FieldNameCollection; the setter raises the same three notifications in
		/// the same order as the others.
		/// </summary>
		[Export("beforeVPNConnectionScriptFileName")]
		public string BeforeVPNConnectionScriptFileName
		{
			get
			{
				if (_vPNConnectionMac == null)return null;
				if (_vPNConnectionMac.BeforeVPNConnectionScriptFileName == null) return string.Empty;
				return _vPNConnectionMac.BeforeVPNConnectionScriptFileName;
			}
			set
			{
				if (_vPNConnectionMac.BeforeVPNConnectionScriptFileName != value)
				{
					WillChangeValue("Info.beforeVPNConnectionScriptFileName");
					_vPNConnectionMac.BeforeVPNConnectionScriptFileName = value;
					DidChangeValue("Info.beforeVPNConnectionScriptFileName");
					OnPropertyChanged("Info.beforeVPNConnectionScriptFileName");
				}
			}
		}

		/// <summary>
		/// Like the earlier NSArray fields, these are null when a model is built by either
		/// constructor.
		/// </summary>
		private NSArray _openModeValueList = null;

		private NSArray _screenSizeValueList = null;

		private NSArray _sessionTypeValueList = null;

		private NSArray _vpnTypeValueList = null;

	}
}
