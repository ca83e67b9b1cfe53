/*
 * Exposes the fields of one business Option object to Cocoa bindings and to .NET listeners through
 * a layer of forwarding properties. Each property reads from and writes to the wrapped option
 * field, and its getter falls back to false, 0 or null when no option is wrapped. A setter acts
 * only when the new value differs from the stored one. It then brackets the write with
 * WillChangeValue and DidChangeValue on the exported key, and finally raises PropertyChanged with
 * the C# property name. Edits land directly in the wrapped object, so whoever holds that Option
 * sees them without any save or copy step.
 */
namespace Client.Scaffolds
{
	using System;
	using System.ComponentModel;

	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Options;

	using Foundation;
	using CoreGraphics;
	using AppKit;

	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// This is the second notification channel next to key-value observing. .NET code
		/// subscribes here, while Cocoa bindings observe the exported keys, and every setter below
		/// feeds both.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged with the given name and does nothing when there are no
		/// subscribers. Callers pass the PascalCase C# property name, not the camelCase export key.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged (this, new PropertyChangedEventArgs (name));
		}

		/// <summary>
		/// The single backing store for every property below. It stays null only after the
		/// parameterless constructor, which is why each getter checks it before reading.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.Options.Option option = null;

		/// <summary>
		/// Used when the Objective-C runtime creates the managed peer from a native handle. Such an
		/// instance starts from a freshly created Option rather than one supplied by a caller.
		/// </summary>
		public OptionModel(IntPtr handle) : base(handle) { option = new Option (); }
		/// <summary>
		/// Wraps the caller's Option (as the option service hands it out, an IOption) without copying it.
		/// Every setter writes straight into that instance, so the caller sees every edit at once.
		/// </summary>
		public OptionModel (IOption option) { this.option = (Daldevel.RemoteDesktopManager.Business.Options.Option)option; }
		/// <summary>
		/// Leaves option null, so every getter returns its fallback: false for the bools, 0 for the
		/// integer and null for the strings.
		/// </summary>
		public OptionModel () { }

		static readonly string[] DONT_CLEAR = new string[] { "Option" };

		private NSArray logSeverityEnumArray;
		private NSArray userInformationTypeEnumArray;
		private NSArray languageOptionEnumArray;
		private NSArray applicationModeEnumArray;
		private NSArray rpwBehaviorModeEnumArray;
		private NSArray colorThemeEnumArray;
		private NSArray richTextBoxStyleComboEnumNSArray;
		private NSArray timeoutValuesArray;
		private NSArray timeoutValuesForExtraArray;
		private NSArray networkTimeoutForRegularArray;
		private NSArray networkTimeoutForExtraArray;
		private NSArray autoRetryValuesArray;
		private NSArray autoRetryIntervalValuesForRegularArray;
		private NSArray autoRetryIntervalValuesForExtraArray;
		private NSArray refreshIntervalValuesArray;
		private NSArray idleTimeoutValuesArray;
		private NSArray keyProtect7ZipEncryptionEnumNSArray;
		private NSArray doubleClickActionEnumArray;
		private NSArray defaultDashboardActionEnumArray;
		private NSArray tabPositionEnumArray;
		private NSArray treeViewSortEnumArray;
		private NSArray searchModeEnumArray;
		private NSArray entryNameDisplayEnumArray;
		private NSArray lockApplicationValuesArray;
		private NSArray autoLockTimeoutValuesArray;
		private NSArray clipboardClearValuesArray;
		private NSArray passwordGeneratorModeEnumArray;
		private NSArray offlineModeEnumArray;
		private NSArray offlineCacheModeEnumArray;
		private NSArray proxyTypeEnumArray;
		private NSArray terminalFontEnumArray;
		private NSArray terminalEncodingEnumArray;
		private NSArray keyboardShortcutEnumArray;
		private NSArray dateFormatEnumArray;
		private NSArray screenResolutionEnumArray;
		private NSArray colorDepthEnumArray;
		private NSArray soundModeEnumArray;
		private NSArray keyboardModeEnumArray;
		private NSArray connectionTypeEnumArray;
		private NSArray updateCheckEnumArray;
		private NSArray updateChannelEnumArray;
		private NSArray recentListSizeValuesArray;
		private NSArray maxEntriesValuesArray;
		private NSArray sessionRecordingEnumArray;
		private NSArray twoFactorTypeEnumArray;
		private NSArray clearHistoryValuesArray;

		private DataSourceWrapper _defaultDataSource;

		private ProxySettingsModel _proxyModel;

		private TerminalOptionModel _terminalOptionsModel;

		public const int DEFAULT_PORT_RDM = 19443;
		public const int DEFAULT_PORT_PVM = 19444;


		#region scaffolds option

		/// <summary>
		/// Each property follows this pattern. The Export string is the key-value coding key that
		/// Cocoa bindings use, and it must match the string passed to WillChangeValue and
		/// DidChangeValue, or bound views will not refresh. The inequality guard stops a binding
		/// that writes back the same value from firing notifications again.
		/// </summary>
		[Export ("addAttachmentWithPrompt")]
		public bool AddAttachmentWithPrompt
		{
			get => option == null ? false : option.AddAttachmentWithPrompt;
			set
			{
				// Because the value is compared before it is written, setting true twice in a row
				// fires notifications only on the first call.
				if (option.AddAttachmentWithPrompt != value)
				{
					// The order matters. WillChangeValue runs before the write and DidChangeValue
					// after it, so observers are told a change is coming and then that it has
					// finished. Dropping or swapping either call leaves the pair unbalanced.
					WillChangeValue ("addAttachmentWithPrompt");
					option.AddAttachmentWithPrompt = value;
					DidChangeValue ("addAttachmentWithPrompt");
					// This is raised after DidChangeValue, so .NET listeners read the already
					// updated value when they query the property.
					OnPropertyChanged ("AddAttachmentWithPrompt");
				}
			}
		}

		[Export ("advancedUIMode")]
		public bool AdvancedUIMode
		{
			get => option == null ? false : option.AdvancedUIMode;
			set
			{
				if (option.AdvancedUIMode != value)
				{
					WillChangeValue ("advancedUIMode");
					option.AdvancedUIMode = value;
					DidChangeValue ("advancedUIMode");
					OnPropertyChanged ("AdvancedUIMode");
				}
			}
		}

		[Export ("agentConnectionTimeOut")]
		public Int32 AgentConnectionTimeOut
		{
			// The integer passes through unchecked, so negative or zero values are stored as
			// given. The 0 fallback for a missing option looks the same as a stored 0.
			get => option == null ? 0 : option.AgentConnectionTimeOut;
			set
			{
				if (option.AgentConnectionTimeOut != value)
				{
					WillChangeValue ("agentConnectionTimeOut");
					option.AgentConnectionTimeOut = value;
					DidChangeValue ("agentConnectionTimeOut");
					OnPropertyChanged ("AgentConnectionTimeOut");
				}
			}
		}

		[Export ("allowEmptyRDPPassword")]
		public bool AllowEmptyRDPPassword
		{
			get => option == null ? false : option.AllowEmptyRDPPassword;
			set
			{
				if (option.AllowEmptyRDPPassword != value)
				{
					WillChangeValue ("allowEmptyRDPPassword");
					option.AllowEmptyRDPPassword = value;
					DidChangeValue ("allowEmptyRDPPassword");
					OnPropertyChanged ("AllowEmptyRDPPassword");
				}
			}
		}

		[Export ("allowMultiInstance")]
		public bool AllowMultiInstance
		{
			get => option == null ? false : option.AllowMultiInstance;
			set
			{
				if (option.AllowMultiInstance != value)
				{
					WillChangeValue ("allowMultiInstance");
					option.AllowMultiInstance = value;
					DidChangeValue ("allowMultiInstance");
					OnPropertyChanged ("AllowMultiInstance");
				}
			}
		}

		[Export ("allowMultipleConnectionPerSession")]
		public bool AllowMultipleConnectionPerSession
		{
			get => option == null ? false : option.AllowMultipleConnectionPerSession;
			set
			{
				if (option.AllowMultipleConnectionPerSession != value)
				{
					WillChangeValue ("allowMultipleConnectionPerSession");
					option.AllowMultipleConnectionPerSession = value;
					DidChangeValue ("allowMultipleConnectionPerSession");
					OnPropertyChanged ("AllowMultipleConnectionPerSession");
				}
			}
		}

		[Export ("allowNonUpgradedDataSource")]
		public bool AllowNonUpgradedDataSource
		{
			get => option == null ? false : option.AllowNonUpgradedDataSource;
			set
			{
				if (option.AllowNonUpgradedDataSource != value)
				{
					WillChangeValue ("allowNonUpgradedDataSource");
					option.AllowNonUpgradedDataSource = value;
					DidChangeValue ("allowNonUpgradedDataSource");
					OnPropertyChanged ("AllowNonUpgradedDataSource");
				}
			}
		}

		[Export ("allowSpecialOpenInDashboard")]
		public bool AllowSpecialOpenInDashboard
		{
			get => option == null ? false : option.AllowSpecialOpenInDashboard;
			set
			{
				if (option.AllowSpecialOpenInDashboard != value)
				{
					WillChangeValue ("allowSpecialOpenInDashboard");
					option.AllowSpecialOpenInDashboard = value;
					DidChangeValue ("allowSpecialOpenInDashboard");
					OnPropertyChanged ("AllowSpecialOpenInDashboard");
				}
			}
		}

		[Export ("allowSwitchDisplayOpenInDashboard")]
		public bool AllowSwitchDisplayOpenInDashboard
		{
			get => option == null ? false : option.AllowSwitchDisplayOpenInDashboard;
			set
			{
				if (option.AllowSwitchDisplayOpenInDashboard != value)
				{
					WillChangeValue ("allowSwitchDisplayOpenInDashboard");
					option.AllowSwitchDisplayOpenInDashboard = value;
					DidChangeValue ("allowSwitchDisplayOpenInDashboard");
					OnPropertyChanged ("AllowSwitchDisplayOpenInDashboard");
				}
			}
		}

		[Export ("allowTabArrangement")]
		public bool AllowTabArrangement
		{
			get => option == null ? false : option.AllowTabArrangement;
			set
			{
				if (option.AllowTabArrangement != value)
				{
					WillChangeValue ("allowTabArrangement");
					option.AllowTabArrangement = value;
					DidChangeValue ("allowTabArrangement");
					OnPropertyChanged ("AllowTabArrangement");
				}
			}
		}

		[Export ("allowTabUndocking")]
		public bool AllowTabUndocking
		{
			get => option == null ? false : option.AllowTabUndocking;
			set
			{
				if (option.AllowTabUndocking != value)
				{
					WillChangeValue ("allowTabUndocking");
					option.AllowTabUndocking = value;
					DidChangeValue ("allowTabUndocking");
					OnPropertyChanged ("AllowTabUndocking");
				}
			}
		}

		/// <summary>
		/// The key keeps the lowercase c in Viewcolumn, and bindings must use exactly this spelling
		/// to observe it.
		/// </summary>
		[Export ("allowTreeViewcolumnSorting")]
		public bool AllowTreeViewcolumnSorting
		{
			get => option == null ? false : option.AllowTreeViewcolumnSorting;
			set
			{
				if (option.AllowTreeViewcolumnSorting != value)
				{
					WillChangeValue ("allowTreeViewcolumnSorting");
					option.AllowTreeViewcolumnSorting = value;
					DidChangeValue ("allowTreeViewcolumnSorting");
					OnPropertyChanged ("AllowTreeViewcolumnSorting");
				}
			}
		}

		[Export ("alwaysOnTop")]
		public bool AlwaysOnTop
		{
			get => option == null ? false : option.AlwaysOnTop;
			set
			{
				if (option.AlwaysOnTop != value)
				{
					WillChangeValue ("alwaysOnTop");
					option.AlwaysOnTop = value;
					DidChangeValue ("alwaysOnTop");
					OnPropertyChanged ("AlwaysOnTop");
				}
			}
		}

		[Export ("alwaysRestoreWhenOpeningExternal")]
		public bool AlwaysRestoreWhenOpeningExternal
		{
			get => option == null ? false : option.AlwaysRestoreWhenOpeningExternal;
			set
			{
				if (option.AlwaysRestoreWhenOpeningExternal != value)
				{
					WillChangeValue ("alwaysRestoreWhenOpeningExternal");
					option.AlwaysRestoreWhenOpeningExternal = value;
					DidChangeValue ("alwaysRestoreWhenOpeningExternal");
					OnPropertyChanged ("AlwaysRestoreWhenOpeningExternal");
				}
			}
		}

		[Export ("alwaysRetrieveNewRegistration")]
		public bool AlwaysRetrieveNewRegistration
		{
			get => option == null ? false : option.AlwaysRetrieveNewRegistration;
			set
			{
				if (option.AlwaysRetrieveNewRegistration != value)
				{
					WillChangeValue ("alwaysRetrieveNewRegistration");
					option.AlwaysRetrieveNewRegistration = value;
					DidChangeValue ("alwaysRetrieveNewRegistration");
					OnPropertyChanged ("AlwaysRetrieveNewRegistration");
				}
			}
		}

		[Export ("alwaysShowGoOfflineButton")]
		public bool AlwaysShowGoOfflineButton
		{
			get => option == null ? false : option.AlwaysShowGoOfflineButton;
			set
			{
				if (option.AlwaysShowGoOfflineButton != value)
				{
					WillChangeValue ("alwaysShowGoOfflineButton");
					option.AlwaysShowGoOfflineButton = value;
					DidChangeValue ("alwaysShowGoOfflineButton");
					OnPropertyChanged ("AlwaysShowGoOfflineButton");
				}
			}
		}

		[Export ("appActivateAutoFocus")]
		public bool AppActivateAutoFocus
		{
			get => option == null ? false : option.AppActivateAutoFocus;
			set
			{
				if (option.AppActivateAutoFocus != value)
				{
					WillChangeValue ("appActivateAutoFocus");
					option.AppActivateAutoFocus = value;
					DidChangeValue ("appActivateAutoFocus");
					OnPropertyChanged ("AppActivateAutoFocus");
				}
			}
		}

		[Export ("applicationLogPath")]
		public string ApplicationLogPath
		{
			// There are two different empty results. The getter returns null when no option is
			// wrapped, and an empty string when the option holds null, so a bound text field gets
			// an empty string whenever an Option exists.
			get => option == null ? null : option.ApplicationLogPath ?? string.Empty;

			set
			{
				// This compares against the raw stored value, not the getter's coalesced one.
				// Example: the stored value is null and the view sends "". Since null != "" is
				// true, "" is written and notifications fire, although the getter showed "" before
				// and after.
				if (option.ApplicationLogPath != value)
				{
					WillChangeValue ("applicationLogPath");
					option.ApplicationLogPath = value;
					DidChangeValue ("applicationLogPath");
					OnPropertyChanged ("ApplicationLogPath");
				}
			}
		}

		[Export ("applicationNameOverride")]
		public string ApplicationNameOverride
		{
			// This uses the same coalescing as ApplicationLogPath: null without an option,
			// otherwise the stored string or an empty string in place of null.
			get => option == null ? null : option.ApplicationNameOverride ?? string.Empty;

			set
			{
				// As with ApplicationLogPath, a stored null and an incoming empty string count as
				// different, so the first edit from an empty text field replaces null with "".
				if (option.ApplicationNameOverride != value)
				{
					WillChangeValue ("applicationNameOverride");
					option.ApplicationNameOverride = value;
					DidChangeValue ("applicationNameOverride");
					OnPropertyChanged ("ApplicationNameOverride");
				}
			}
		}

		[Export ("applicationPasswordEncrypt")]
		public bool ApplicationPasswordEncrypt
		{
			get => option == null ? false : option.ApplicationPasswordEncrypt;
			set
			{
				// The setter only changes the stored flag. Nothing in this class acts on it beyond
				// notifying observers.
				if (option.ApplicationPasswordEncrypt != value)
				{
					WillChangeValue ("applicationPasswordEncrypt");
					option.ApplicationPasswordEncrypt = value;
					DidChangeValue ("applicationPasswordEncrypt");
					OnPropertyChanged ("ApplicationPasswordEncrypt");
				}
			}
		}

		[Export ("autoCloseTabOnDisconnect")]
		public bool AutoCloseTabOnDisconnect
		{
			get => option == null ? false : option.AutoCloseTabOnDisconnect;
			set
			{
				if (option.AutoCloseTabOnDisconnect != value)
				{
					WillChangeValue ("autoCloseTabOnDisconnect");
					option.AutoCloseTabOnDisconnect = value;
					DidChangeValue ("autoCloseTabOnDisconnect");
					OnPropertyChanged ("AutoCloseTabOnDisconnect");
				}
			}
		}

		/// <summary>
		/// As with every bool here, the fallback without an option is false, so a view bound before
		/// an Option is wrapped shows this as off.
		/// </summary>
		[Export ("autoFocusDashboard")]
		public bool AutoFocusDashboard
		{
			get => option == null ? false : option.AutoFocusDashboard;
			set
			{
				if (option.AutoFocusDashboard != value)
				{
					WillChangeValue ("autoFocusDashboard");
					option.AutoFocusDashboard = value;
					DidChangeValue ("autoFocusDashboard");
					OnPropertyChanged ("AutoFocusDashboard");
				}
			}
		}

		/// <summary>
		/// Notification names are case-sensitive. The export key starts lowercase and the
		/// PropertyChanged name uppercase, so renaming means updating the Export attribute, both
		/// key-value calls and the OnPropertyChanged argument together.
		/// </summary>
		[Export ("autoFocusItemOnTabSelect")]
		public bool AutoFocusItemOnTabSelect
		{
			get => option == null ? false : option.AutoFocusItemOnTabSelect;
			set
			{
				if (option.AutoFocusItemOnTabSelect != value)
				{
					WillChangeValue ("autoFocusItemOnTabSelect");
					option.AutoFocusItemOnTabSelect = value;
					DidChangeValue ("autoFocusItemOnTabSelect");
					OnPropertyChanged ("AutoFocusItemOnTabSelect");
				}
			}
		}

		#endregion
	}
}
