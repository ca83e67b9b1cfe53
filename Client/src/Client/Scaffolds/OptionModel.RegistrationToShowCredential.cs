/*
 * Exposes option values held on the field c243c40e8506061110f9ed0179cedfe3e as properties that the
 * Objective-C runtime can see, so Cocoa key-value coding and bindings can read and write them by
 * the key string in each Export attribute. Every getter returns the type's default when that field
 * is null, and each string getter also turns a stored null into an empty string. Each setter
 * writes through only when the field is non-null and the new value differs from the stored one. It
 * brackets the write with WillChangeValue and DidChangeValue, then calls OnPropertyChanged with
 * the same name. ShowCommandLineParams has only a getter, so this model reads it but offers no way
 * to change it.
 */
namespace Client.Scaffolds
{
	public partial class OptionModel : Foundation.NSObject
	{
		/// <summary>
		/// The string in Export is the key that key-value coding and bindings use, and a binding
		/// must use this exact text as its key path; renaming the C# property alone does not change
		/// it.
		/// </summary>
		[Foundation.ExportAttribute("registrationName")]
		public string RegistrationName
		{
			// String getters have two fallbacks: with no backing object the result is null, while
			// a backing object whose RegistrationName is null yields "". A caller can tell the two
			// situations apart only by null versus empty.
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// For example, a stored null is read as "", and a stored "ABC" is read
					// unchanged as "ABC".
					if (c243c40e8506061110f9ed0179cedfe3e.RegistrationName == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.RegistrationName;
				}
			}
			// The setter does nothing at all in two cases: when the backing field is null, and
			// when the new value equals the stored one. In neither case does any notification go
			// out.
			set
			{
				// For strings, != compares contents, so assigning an equal string from another
				// instance is treated as no change. For example, with "" stored, assigning null
				// counts as a change, so null is stored and the observers are notified, and the
				// getter then reads "" again.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.RegistrationName != value)
				{
					// WillChangeValue must run before the assignment because key-value observers
					// that want the old value take it at this point. Called after the write, they
					// would see only the new value.
					this.WillChangeValue(nameof(RegistrationName));
					c243c40e8506061110f9ed0179cedfe3e.RegistrationName = value;
					// DidChangeValue closes the pair opened by WillChangeValue with the same key,
					// and observers get the new value here. Each Will call needs its matching Did
					// call.
					this.DidChangeValue(nameof(RegistrationName));
					// OnPropertyChanged runs last, after the key-value pair has finished, so both
					// kinds of listener see the value that is already stored.
					this.OnPropertyChanged(nameof(RegistrationName));
				}
			}
		}
		[Foundation.ExportAttribute("registrationSerial")]
		public string RegistrationSerial
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// Same null-to-empty rule as RegistrationName: with a backing object present,
					// an unset serial reads as "" and never as null.
					if (c243c40e8506061110f9ed0179cedfe3e.RegistrationSerial == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.RegistrationSerial;
				}
			}
			set
			{
				// While the backing field is null, an assigned serial is dropped silently, and a
				// later read still returns null.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.RegistrationSerial != value)
				{
					this.WillChangeValue(nameof(RegistrationSerial));
					c243c40e8506061110f9ed0179cedfe3e.RegistrationSerial = value;
					this.DidChangeValue(nameof(RegistrationSerial));
					this.OnPropertyChanged(nameof(RegistrationSerial));
				}
			}
		}
		[Foundation.ExportAttribute("remoteAssistanceInstallationPath")]
		public string RemoteAssistanceInstallationPath
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// An unset path reads as "" as long as a backing object exists, so code that
					// reads it needs to treat "" as "no path", not only null.
					if (c243c40e8506061110f9ed0179cedfe3e.RemoteAssistanceInstallationPath == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.RemoteAssistanceInstallationPath;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.RemoteAssistanceInstallationPath != value)
				{
					this.WillChangeValue(nameof(RemoteAssistanceInstallationPath));
					c243c40e8506061110f9ed0179cedfe3e.RemoteAssistanceInstallationPath = value;
					this.DidChangeValue(nameof(RemoteAssistanceInstallationPath));
					this.OnPropertyChanged(nameof(RemoteAssistanceInstallationPath));
				}
			}
		}
		/// <summary>
		/// This key starts with a capital R, unlike the other keys here, and key-value coding
		/// matches keys exactly, so a binding has to use "ReOpenLastDatasource" as written.
		/// </summary>
		[Foundation.ExportAttribute("ReOpenLastDatasource")]
		public bool ReOpenLastDatasource
		{
			get
			{
				// Bool getters have only one fallback: with no backing object they return false,
				// and otherwise they return the stored value as it is.
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ReOpenLastDatasource;
				}
			}
			set
			{
				// Bools compare by value, so setting true when true is already stored sends no
				// notifications.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ReOpenLastDatasource != value)
				{
					this.WillChangeValue(nameof(ReOpenLastDatasource));
					c243c40e8506061110f9ed0179cedfe3e.ReOpenLastDatasource = value;
					this.DidChangeValue(nameof(ReOpenLastDatasource));
					this.OnPropertyChanged(nameof(ReOpenLastDatasource));
				}
			}
		}
		[Foundation.ExportAttribute("resetFilterSettings")]
		public bool ResetFilterSettings
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// With no backing object this reads false, the same as a stored false, so the
					// two cannot be told apart through this property.
					return c243c40e8506061110f9ed0179cedfe3e.ResetFilterSettings;
				}
			}
			set
			{
				// Example: with false stored, setting true runs WillChangeValue, the write,
				// DidChangeValue and OnPropertyChanged in that order; setting true again does
				// nothing.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ResetFilterSettings != value)
				{
					this.WillChangeValue(nameof(ResetFilterSettings));
					c243c40e8506061110f9ed0179cedfe3e.ResetFilterSettings = value;
					this.DidChangeValue(nameof(ResetFilterSettings));
					this.OnPropertyChanged(nameof(ResetFilterSettings));
				}
			}
		}
		[Foundation.ExportAttribute("resetFormsPlacement")]
		public bool ResetFormsPlacement
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// Reads the flag straight from the backing object, with no caching, so each
					// read reflects whatever that object holds at that moment.
					return c243c40e8506061110f9ed0179cedfe3e.ResetFormsPlacement;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ResetFormsPlacement != value)
				{
					this.WillChangeValue(nameof(ResetFormsPlacement));
					c243c40e8506061110f9ed0179cedfe3e.ResetFormsPlacement = value;
					this.DidChangeValue(nameof(ResetFormsPlacement));
					this.OnPropertyChanged(nameof(ResetFormsPlacement));
				}
			}
		}
		[Foundation.ExportAttribute("resetNavigationPaneLayout")]
		public bool ResetNavigationPaneLayout
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// Same pattern as the other reset flags: false without a backing object,
					// otherwise the stored flag.
					return c243c40e8506061110f9ed0179cedfe3e.ResetNavigationPaneLayout;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ResetNavigationPaneLayout != value)
				{
					this.WillChangeValue(nameof(ResetNavigationPaneLayout));
					c243c40e8506061110f9ed0179cedfe3e.ResetNavigationPaneLayout = value;
					this.DidChangeValue(nameof(ResetNavigationPaneLayout));
					this.OnPropertyChanged(nameof(ResetNavigationPaneLayout));
				}
			}
		}
		[Foundation.ExportAttribute("resetQuickAccessToolBarLayout")]
		public bool ResetQuickAccessToolBarLayout
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ResetQuickAccessToolBarLayout;
				}
			}
			set
			{
				// Writes made while the backing field is null are lost and are not replayed once a
				// backing object appears.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ResetQuickAccessToolBarLayout != value)
				{
					this.WillChangeValue(nameof(ResetQuickAccessToolBarLayout));
					c243c40e8506061110f9ed0179cedfe3e.ResetQuickAccessToolBarLayout = value;
					this.DidChangeValue(nameof(ResetQuickAccessToolBarLayout));
					this.OnPropertyChanged(nameof(ResetQuickAccessToolBarLayout));
				}
			}
		}
		[Foundation.ExportAttribute("resetTreeColumns")]
		public bool ResetTreeColumns
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ResetTreeColumns;
				}
			}
			set
			{
				// The notification order matters here as in every setter: observers must get the
				// will-change before the value changes and the did-change after it.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ResetTreeColumns != value)
				{
					this.WillChangeValue(nameof(ResetTreeColumns));
					c243c40e8506061110f9ed0179cedfe3e.ResetTreeColumns = value;
					this.DidChangeValue(nameof(ResetTreeColumns));
					this.OnPropertyChanged(nameof(ResetTreeColumns));
				}
			}
		}
		[Foundation.ExportAttribute("resetWindowsLayout")]
		public bool ResetWindowsLayout
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// Returns false when there is no backing object, which is indistinguishable
					// from the flag being off.
					return c243c40e8506061110f9ed0179cedfe3e.ResetWindowsLayout;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ResetWindowsLayout != value)
				{
					this.WillChangeValue(nameof(ResetWindowsLayout));
					c243c40e8506061110f9ed0179cedfe3e.ResetWindowsLayout = value;
					this.DidChangeValue(nameof(ResetWindowsLayout));
					this.OnPropertyChanged(nameof(ResetWindowsLayout));
				}
			}
		}
		[Foundation.ExportAttribute("ribbonExpanded")]
		public bool RibbonExpanded
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.RibbonExpanded;
				}
			}
			set
			{
				// If the value is unchanged, nothing is written and no change events fire, so
				// observers never see repeated notifications for the same value.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.RibbonExpanded != value)
				{
					this.WillChangeValue(nameof(RibbonExpanded));
					c243c40e8506061110f9ed0179cedfe3e.RibbonExpanded = value;
					this.DidChangeValue(nameof(RibbonExpanded));
					this.OnPropertyChanged(nameof(RibbonExpanded));
				}
			}
		}
		/// <summary>
		/// The key "roboFormDevideId" and the property name share the same spelling, and a binding
		/// must use the key exactly as it appears here.
		/// </summary>
		[Foundation.ExportAttribute("roboFormDevideId")]
		public string RoboFormDevideId
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// A stored null reads as "" when a backing object exists; only a missing
					// backing object yields null.
					if (c243c40e8506061110f9ed0179cedfe3e.RoboFormDevideId == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.RoboFormDevideId;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.RoboFormDevideId != value)
				{
					this.WillChangeValue(nameof(RoboFormDevideId));
					c243c40e8506061110f9ed0179cedfe3e.RoboFormDevideId = value;
					this.DidChangeValue(nameof(RoboFormDevideId));
					this.OnPropertyChanged(nameof(RoboFormDevideId));
				}
			}
		}
		[Foundation.ExportAttribute("safariInstallationPath")]
		public string SafariInstallationPath
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// An unset path with a backing object present reads as "", not null.
					if (c243c40e8506061110f9ed0179cedfe3e.SafariInstallationPath == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.SafariInstallationPath;
				}
			}
			set
			{
				// Assigning "" when null is stored counts as a change and is written, yet the
				// getter returns "" both before and after that write.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SafariInstallationPath != value)
				{
					this.WillChangeValue(nameof(SafariInstallationPath));
					c243c40e8506061110f9ed0179cedfe3e.SafariInstallationPath = value;
					this.DidChangeValue(nameof(SafariInstallationPath));
					this.OnPropertyChanged(nameof(SafariInstallationPath));
				}
			}
		}
		[Foundation.ExportAttribute("safeDaldevelAccountApplicationPassword")]
		public string SafeDaldevelAccountApplicationPassword
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// Like the other string getters, this returns the stored text unchanged, or ""
					// when it is null, and null only when there is no backing object.
					if (c243c40e8506061110f9ed0179cedfe3e.SafeDaldevelAccountApplicationPassword == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.SafeDaldevelAccountApplicationPassword;
				}
			}
			set
			{
				// Any differing string is written without checks on its length or content, and
				// null is accepted as well.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SafeDaldevelAccountApplicationPassword != value)
				{
					this.WillChangeValue(nameof(SafeDaldevelAccountApplicationPassword));
					c243c40e8506061110f9ed0179cedfe3e.SafeDaldevelAccountApplicationPassword = value;
					this.DidChangeValue(nameof(SafeDaldevelAccountApplicationPassword));
					this.OnPropertyChanged(nameof(SafeDaldevelAccountApplicationPassword));
				}
			}
		}
		[Foundation.ExportAttribute("saveViewPasswordMaskPasswordState")]
		public bool SaveViewPasswordMaskPasswordState
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// A plain stored flag that reads false without a backing object.
					return c243c40e8506061110f9ed0179cedfe3e.SaveViewPasswordMaskPasswordState;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SaveViewPasswordMaskPasswordState != value)
				{
					this.WillChangeValue(nameof(SaveViewPasswordMaskPasswordState));
					c243c40e8506061110f9ed0179cedfe3e.SaveViewPasswordMaskPasswordState = value;
					this.DidChangeValue(nameof(SaveViewPasswordMaskPasswordState));
					this.OnPropertyChanged(nameof(SaveViewPasswordMaskPasswordState));
				}
			}
		}
		[Foundation.ExportAttribute("screenConnectCloseWithKillProcess")]
		public bool ScreenConnectCloseWithKillProcess
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ScreenConnectCloseWithKillProcess;
				}
			}
			set
			{
				// The inequality check stops a repeated assignment from raising a second round of
				// key-value and property-changed notifications.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ScreenConnectCloseWithKillProcess != value)
				{
					this.WillChangeValue(nameof(ScreenConnectCloseWithKillProcess));
					c243c40e8506061110f9ed0179cedfe3e.ScreenConnectCloseWithKillProcess = value;
					this.DidChangeValue(nameof(ScreenConnectCloseWithKillProcess));
					this.OnPropertyChanged(nameof(ScreenConnectCloseWithKillProcess));
				}
			}
		}
		[Foundation.ExportAttribute("screenshotJpegQuality")]
		public int ScreenshotJpegQuality
		{
			get
			{
				// Reads 0 when there is no backing object, and a stored 0 also reads as 0.
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(int);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ScreenshotJpegQuality;
				}
			}
			set
			{
				// No range check is made: any int differing from the stored one is written, so 150
				// or -1 is stored and reported as given.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ScreenshotJpegQuality != value)
				{
					this.WillChangeValue(nameof(ScreenshotJpegQuality));
					c243c40e8506061110f9ed0179cedfe3e.ScreenshotJpegQuality = value;
					this.DidChangeValue(nameof(ScreenshotJpegQuality));
					this.OnPropertyChanged(nameof(ScreenshotJpegQuality));
				}
			}
		}
		[Foundation.ExportAttribute("searchForSimilarCredentialsOnEmptyPrivateVaultSearchResult")]
		public bool SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// Reads false when there is no backing object, and otherwise the stored flag.
					return c243c40e8506061110f9ed0179cedfe3e.SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult != value)
				{
					this.WillChangeValue(nameof(SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult));
					c243c40e8506061110f9ed0179cedfe3e.SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult = value;
					this.DidChangeValue(nameof(SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult));
					this.OnPropertyChanged(nameof(SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult));
				}
			}
		}
		[Foundation.ExportAttribute("secureNoteRenderHtmlInPlaintext")]
		public bool SecureNoteRenderHtmlInPlaintext
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.SecureNoteRenderHtmlInPlaintext;
				}
			}
			set
			{
				// Each change notifies key-value observers first and then the OnPropertyChanged
				// listeners, always in that order.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SecureNoteRenderHtmlInPlaintext != value)
				{
					this.WillChangeValue(nameof(SecureNoteRenderHtmlInPlaintext));
					c243c40e8506061110f9ed0179cedfe3e.SecureNoteRenderHtmlInPlaintext = value;
					this.DidChangeValue(nameof(SecureNoteRenderHtmlInPlaintext));
					this.OnPropertyChanged(nameof(SecureNoteRenderHtmlInPlaintext));
				}
			}
		}
		[Foundation.ExportAttribute("selectedNewEntryItem")]
		public string SelectedNewEntryItem
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(string);
				else
				{
					// An unset selection reads as "" as long as a backing object exists.
					if (c243c40e8506061110f9ed0179cedfe3e.SelectedNewEntryItem == null)
						return string.Empty;
					else
						return c243c40e8506061110f9ed0179cedfe3e.SelectedNewEntryItem;
				}
			}
			set
			{
				// Setting the same text again raises no notifications, while a different text,
				// including null, is written.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SelectedNewEntryItem != value)
				{
					this.WillChangeValue(nameof(SelectedNewEntryItem));
					c243c40e8506061110f9ed0179cedfe3e.SelectedNewEntryItem = value;
					this.DidChangeValue(nameof(SelectedNewEntryItem));
					this.OnPropertyChanged(nameof(SelectedNewEntryItem));
				}
			}
		}
		[Foundation.ExportAttribute("serverRemoteManagementWebBrowserEmbedded")]
		public bool ServerRemoteManagementWebBrowserEmbedded
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// The flag is read straight from the backing object, with false as the only
					// fallback.
					return c243c40e8506061110f9ed0179cedfe3e.ServerRemoteManagementWebBrowserEmbedded;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ServerRemoteManagementWebBrowserEmbedded != value)
				{
					this.WillChangeValue(nameof(ServerRemoteManagementWebBrowserEmbedded));
					c243c40e8506061110f9ed0179cedfe3e.ServerRemoteManagementWebBrowserEmbedded = value;
					this.DidChangeValue(nameof(ServerRemoteManagementWebBrowserEmbedded));
					this.OnPropertyChanged(nameof(ServerRemoteManagementWebBrowserEmbedded));
				}
			}
		}
		[Foundation.ExportAttribute("servicesSearchTimeout")]
		public int ServicesSearchTimeout
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(int);
				else
				{
					// Returns 0 without a backing object; the unit of this value is not set here,
					// and the value passes through unchanged.
					return c243c40e8506061110f9ed0179cedfe3e.ServicesSearchTimeout;
				}
			}
			set
			{
				// No bounds are enforced, so zero or negative values are stored exactly as given.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ServicesSearchTimeout != value)
				{
					this.WillChangeValue(nameof(ServicesSearchTimeout));
					c243c40e8506061110f9ed0179cedfe3e.ServicesSearchTimeout = value;
					this.DidChangeValue(nameof(ServicesSearchTimeout));
					this.OnPropertyChanged(nameof(ServicesSearchTimeout));
				}
			}
		}
		[Foundation.ExportAttribute("sessionLoggingSSHVerboseLevel")]
		public int SessionLoggingSSHVerboseLevel
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(int);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.SessionLoggingSSHVerboseLevel;
				}
			}
			set
			{
				// Any integer level is accepted; the only condition is that it differs from the
				// stored one.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SessionLoggingSSHVerboseLevel != value)
				{
					this.WillChangeValue(nameof(SessionLoggingSSHVerboseLevel));
					c243c40e8506061110f9ed0179cedfe3e.SessionLoggingSSHVerboseLevel = value;
					this.DidChangeValue(nameof(SessionLoggingSSHVerboseLevel));
					this.OnPropertyChanged(nameof(SessionLoggingSSHVerboseLevel));
				}
			}
		}
		[Foundation.ExportAttribute("sessionPanelRightAligned")]
		public bool SessionPanelRightAligned
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// Reads false with no backing object, and otherwise the stored alignment flag.
					return c243c40e8506061110f9ed0179cedfe3e.SessionPanelRightAligned;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.SessionPanelRightAligned != value)
				{
					this.WillChangeValue(nameof(SessionPanelRightAligned));
					c243c40e8506061110f9ed0179cedfe3e.SessionPanelRightAligned = value;
					this.DidChangeValue(nameof(SessionPanelRightAligned));
					this.OnPropertyChanged(nameof(SessionPanelRightAligned));
				}
			}
		}

		[Foundation.ExportAttribute("shareUsageData")]
		public bool ShareUsageData
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ShareUsageData;
				}
			}
			set
			{
				// As with every setter here, a null backing field makes this a silent no-op.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ShareUsageData != value)
				{
					this.WillChangeValue(nameof(ShareUsageData));
					c243c40e8506061110f9ed0179cedfe3e.ShareUsageData = value;
					this.DidChangeValue(nameof(ShareUsageData));
					this.OnPropertyChanged(nameof(ShareUsageData));
				}
			}
		}
		[Foundation.ExportAttribute("showAdvancedPVMEntry")]
		public bool ShowAdvancedPVMEntry
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// The flag is passed through directly, with false as the fallback.
					return c243c40e8506061110f9ed0179cedfe3e.ShowAdvancedPVMEntry;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ShowAdvancedPVMEntry != value)
				{
					this.WillChangeValue(nameof(ShowAdvancedPVMEntry));
					c243c40e8506061110f9ed0179cedfe3e.ShowAdvancedPVMEntry = value;
					this.DidChangeValue(nameof(ShowAdvancedPVMEntry));
					this.OnPropertyChanged(nameof(ShowAdvancedPVMEntry));
				}
			}
		}
		/// <summary>
		/// Only a getter is defined, so this model has no write path for the key and sends no
		/// change notifications for it. Any change to the value must happen on the backing object
		/// itself.
		/// </summary>
		[Foundation.ExportAttribute("showCommandLineParams")]
		public bool ShowCommandLineParams
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ShowCommandLineParams;
				}
			}
		}
		[Foundation.ExportAttribute("showContactSubConnections")]
		public bool ShowContactSubConnections
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					// Reads false without a backing object, and otherwise the stored flag.
					return c243c40e8506061110f9ed0179cedfe3e.ShowContactSubConnections;
				}
			}
			set
			{
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ShowContactSubConnections != value)
				{
					this.WillChangeValue(nameof(ShowContactSubConnections));
					c243c40e8506061110f9ed0179cedfe3e.ShowContactSubConnections = value;
					this.DidChangeValue(nameof(ShowContactSubConnections));
					this.OnPropertyChanged(nameof(ShowContactSubConnections));
				}
			}
		}
		[Foundation.ExportAttribute("showCredentialInTrayIcon")]
		public bool ShowCredentialInTrayIcon
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ShowCredentialInTrayIcon;
				}
			}
			set
			{
				// Changes are written and announced only when the value actually flips.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ShowCredentialInTrayIcon != value)
				{
					this.WillChangeValue(nameof(ShowCredentialInTrayIcon));
					c243c40e8506061110f9ed0179cedfe3e.ShowCredentialInTrayIcon = value;
					this.DidChangeValue(nameof(ShowCredentialInTrayIcon));
					this.OnPropertyChanged(nameof(ShowCredentialInTrayIcon));
				}
			}
		}
		[Foundation.ExportAttribute("showCredentialSubConnections")]
		public bool ShowCredentialSubConnections
		{
			get
			{
				if (null == c243c40e8506061110f9ed0179cedfe3e)
					return default(bool);
				else
				{
					return c243c40e8506061110f9ed0179cedfe3e.ShowCredentialSubConnections;
				}
			}
			set
			{
				// Same guard and notification sequence as the other setters: a non-null backing
				// field, a differing value, then will-change, write, did-change and
				// OnPropertyChanged.
				if( null != c243c40e8506061110f9ed0179cedfe3e && c243c40e8506061110f9ed0179cedfe3e.ShowCredentialSubConnections != value)
				{
					this.WillChangeValue(nameof(ShowCredentialSubConnections));
					c243c40e8506061110f9ed0179cedfe3e.ShowCredentialSubConnections = value;
					this.DidChangeValue(nameof(ShowCredentialSubConnections));
					this.OnPropertyChanged(nameof(ShowCredentialSubConnections));
				}
			}
		}
	}
}
