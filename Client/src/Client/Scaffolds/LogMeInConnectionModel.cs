/*
 * Exposes one remote connection's settings to Cocoa key-value coding and bindings, so controls
 * bound to the exported keys read and edit the wrapped connection directly. Most keys pass
 * straight through to the connection member of the same name. A few keys alias another member, and
 * a handful hold view-only state or cached lists inside the model itself. A connection-backed
 * setter runs in a fixed order: WillChangeValue, the assignment, DidChangeValue, then the .NET
 * PropertyChanged event. Because the setters post notifications by hand, the static notification
 * hook switches automatic notification off for those keys, and the key lists there must stay in
 * step with the exported names. The wrapped connection is set in a constructor and then shared by
 * every accessor; no member here reassigns it.
 */
using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using System.ComponentModel;
using Client.Scaffolds.MacViewController;
using Daldevel.RemoteDesktopManager;


namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value coding wrapper over one LogMeInConnection. Each exported key reads or writes the
	/// matching member on that connection. Each setter posts its own key-value change notification
	/// and then raises PropertyChanged with the C# property name.
	/// </summary>
	public class LogMeInConnectionModel : NSObject
	{
		/// <summary>
		/// The wrapped connection that every connection-backed key reads and writes. Only the
		/// constructors assign it. The getters test it for null, while the setters dereference it
		/// directly.
		/// </summary>
		LogMeInConnection LogMeInConnection;
		/// <summary>
		/// Cache for the availableCredentials list. It stays null until that key is first read.
		/// </summary>
		NSArray _availableCredentials;
		/// <summary>
		/// Backing value for canHideScriptErrors. It starts false and is never written to the
		/// connection.
		/// </summary>
		bool _canHideScriptErrors;
		/// <summary>
		/// Backing value for isPortalCustomCredentials. It is kept only in this model and starts
		/// false.
		/// </summary>
		bool _isPortalCustomCredentials;
		/// <summary>
		/// Backing value for isSafariBrowser. It is kept only in this model and starts false.
		/// </summary>
		bool _isSafariBrowser;
		/// <summary>
		/// Cache for the webBrowsers list, filled on first read. WebBrowserValue's getter also
		/// searches this cached list.
		/// </summary>
		NSArray _webBrowsers;

		
		/// <summary>
		/// An instance created from the native side gets a fresh, empty connection, so on this path
		/// the wrapped connection is never null.
		/// </summary>
		public LogMeInConnectionModel(IntPtr handle) : base(handle) 
		{
			// The new connection starts with whatever values its own constructor gives, so bound
			// controls first show those values.
			LogMeInConnection = new LogMeInConnection();
		}

		/// <summary>
		/// Every write through this model lands on the connection passed here. The getters fall
		/// back to defaults when it is null. The setters, IsDashboardHost and WebBrowserValue read
		/// it without a check, so it must be non-null before any of them is used.
		/// </summary>
		public LogMeInConnectionModel(LogMeInConnection logMeInConnection)
		{
			// The argument is stored without any check. A null shows up only later, when a getter
			// returns its fallback of false, 0 or null.
			LogMeInConnection = logMeInConnection;
		}
		
        /// <summary>
        /// Only the connection-backed setters raise this directly. The UI-only keys
        /// canHideScriptErrors, isPortalCustomCredentials and isSafariBrowser never raise it, and
        /// neither do dashboardCredentialConnection, isDashboardHost and webBrowserValue.
        /// isDashboardHost can still raise it indirectly, through the Url or DashboardHostUrl
        /// property it assigns.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after DidChangeValue. It carries the PascalCase property name, such as
        /// "AutoFillDelay", rather than the key, such as "autoFillDelay", so .NET listeners and
        /// Cocoa observers see different names for the same change.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // The delegate is read only once, so an unsubscribe on another thread cannot turn it
            // null between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            // With no subscribers, the null-conditional call does nothing. Handlers run
            // synchronously on the setter's thread, after DidChangeValue has already returned.
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

		/// <summary>
		/// This is the pattern most connection-backed keys below repeat: the getter falls back when
		/// there is no connection, and the setter guards on equality, brackets the assignment with
		/// Will/Did, then raises PropertyChanged with the PascalCase name.
		/// </summary>
		[Export ("alwaysLaunchOnProtocolRequest")] 
		public bool AlwaysLaunchOnProtocolRequest 
		{ 
			get 
			{ 
				// Bool keys read false when there is no connection.
				return LogMeInConnection == null ? false : LogMeInConnection.AlwaysLaunchOnProtocolRequest;
            }
			set
			{
				// Setting the current value posts nothing. WillChangeValue must come before the
				// assignment so that observers asking for the old value still get it;
				// DidChangeValue then publishes the new one.
				if (LogMeInConnection.AlwaysLaunchOnProtocolRequest != value)
				{
					WillChangeValue("alwaysLaunchOnProtocolRequest");
					LogMeInConnection.AlwaysLaunchOnProtocolRequest = value;
					DidChangeValue("alwaysLaunchOnProtocolRequest");
					// Raised only after DidChangeValue returns, so .NET listeners run after Cocoa
					// observers have already seen the new value.
					OnPropertyChanged("AlwaysLaunchOnProtocolRequest");
				}
			}
		}
 
		/// <summary>
		/// Int keys carry no range check here. Any int, including zero or a negative number, is
		/// written to the connection unchanged.
		/// </summary>
		[Export ("autoFillDelay")] 
		public int AutoFillDelay 
		{ 
			get 
			{ 
				// Int keys read 0 when there is no connection.
				return LogMeInConnection == null ? 0 : LogMeInConnection.AutoFillDelay;
            }
			set
			{
				// Example: with AutoFillDelay at 5, setting 5 does nothing. Setting 10 posts
				// autoFillDelay once and raises PropertyChanged("AutoFillDelay") once.
				if (LogMeInConnection.AutoFillDelay != value)
				{
					WillChangeValue("autoFillDelay");
					LogMeInConnection.AutoFillDelay = value;
					DidChangeValue("autoFillDelay");
					OnPropertyChanged("AutoFillDelay");
				}
			}
		}
 
		[Export ("autoFillLogin")] 
		public bool AutoFillLogin 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.AutoFillLogin;
            }
			set
			{
				if (LogMeInConnection.AutoFillLogin != value)
				{
					WillChangeValue("autoFillLogin");
					LogMeInConnection.AutoFillLogin = value;
					DidChangeValue("autoFillLogin");
					OnPropertyChanged("AutoFillLogin");
				}
			}
		}
 
		/// <summary>
		/// AutomaticRefresh and AutomaticRefreshTime are separate keys. Changing one posts nothing
		/// for the other, and turning the flag off leaves the stored time as it is.
		/// </summary>
		[Export ("automaticRefresh")] 
		public bool AutomaticRefresh 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.AutomaticRefresh;
            }
			set
			{
				if (LogMeInConnection.AutomaticRefresh != value)
				{
					WillChangeValue("automaticRefresh");
					LogMeInConnection.AutomaticRefresh = value;
					DidChangeValue("automaticRefresh");
					OnPropertyChanged("AutomaticRefresh");
				}
			}
		}
 
		[Export ("automaticRefreshTime")] 
		public int AutomaticRefreshTime 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? 0 : LogMeInConnection.AutomaticRefreshTime;
            }
			set
			{
				if (LogMeInConnection.AutomaticRefreshTime != value)
				{
					WillChangeValue("automaticRefreshTime");
					LogMeInConnection.AutomaticRefreshTime = value;
					DidChangeValue("automaticRefreshTime");
					OnPropertyChanged("AutomaticRefreshTime");
				}
			}
		}
 
		/// <summary>
		/// AutoSubmit and DisableAutoSubmit are stored and notified independently. Nothing in this
		/// class keeps the two flags consistent with each other.
		/// </summary>
		[Export ("autoSubmit")] 
		public bool AutoSubmit 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.AutoSubmit;
            }
			set
			{
				if (LogMeInConnection.AutoSubmit != value)
				{
					WillChangeValue("autoSubmit");
					LogMeInConnection.AutoSubmit = value;
					DidChangeValue("autoSubmit");
					OnPropertyChanged("AutoSubmit");
				}
			}
		}
 
		/// <summary>
		/// Read-only. Automatic notification is off for this key, and nothing in this class posts a
		/// change for it, so observers are not told when the connection's value changes.
		/// </summary>
		[Export ("canAutoFill")] 
		public bool CanAutoFill 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.CanAutoFill;
            }
		}
 
		[Export ("clearCache")] 
		public bool ClearCache 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ClearCache;
            }
			set
			{
				if (LogMeInConnection.ClearCache != value)
				{
					WillChangeValue("clearCache");
					LogMeInConnection.ClearCache = value;
					DidChangeValue("clearCache");
					OnPropertyChanged("ClearCache");
				}
			}
		}
 
		/// <summary>
		/// The script text is stored verbatim. Nothing here parses or checks it.
		/// </summary>
		[Export ("customJavaScript")] 
		public string CustomJavaScript 
		{ 
			get 
			{ 
				// A string key reads null only when there is no connection. A null field on an
				// existing connection reads as an empty string, so bound text fields do not
				// receive nil from it.
				return LogMeInConnection == null ? null : LogMeInConnection.CustomJavaScript ?? string.Empty;
            }
			set
			{
				// The comparison uses the raw field, not the getter's coalesced value. With the
				// field null, setting "" posts a change even though the getter returned "" both
				// before and after.
				if (LogMeInConnection.CustomJavaScript != value)
				{
					WillChangeValue("customJavaScript");
					LogMeInConnection.CustomJavaScript = value;
					DidChangeValue("customJavaScript");
					OnPropertyChanged("CustomJavaScript");
				}
			}
		}
 
		/// <summary>
		/// Besides its own setter, this field is written by the dashboardCredentialConnection
		/// setter. That setter goes through this property, so observers of this key are told as
		/// well.
		/// </summary>
		[Export ("dashboardCredentialConnectionID")] 
		public string DashboardCredentialConnectionID 
		{ 
			get 
			{ 
				// The ?? operator binds tighter than ?:, so this reads as "connection null ? null
				// : (field ?? "")". Example: a null field gives "", a field holding "x" gives "x",
				// and no connection gives null.
				return LogMeInConnection == null ? null : LogMeInConnection.DashboardCredentialConnectionID ?? string.Empty;
            }
			set
			{
				// String != compares contents with ordinal, case-sensitive equality. Replacing
				// "abc" with "Abc" counts as a change and notifies, while assigning an equal
				// string posts nothing.
				if (LogMeInConnection.DashboardCredentialConnectionID != value)
				{
					WillChangeValue("dashboardCredentialConnectionID");
					LogMeInConnection.DashboardCredentialConnectionID = value;
					DidChangeValue("dashboardCredentialConnectionID");
					OnPropertyChanged("DashboardCredentialConnectionID");
				}
			}
		}
 
		/// <summary>
		/// Stored verbatim with no format check. The only change this key applies is reading a null
		/// field back as "".
		/// </summary>
		[Export ("dashboardEmail")] 
		public string DashboardEmail 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.DashboardEmail ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.DashboardEmail != value)
				{
					WillChangeValue("dashboardEmail");
					LogMeInConnection.DashboardEmail = value;
					DidChangeValue("dashboardEmail");
					OnPropertyChanged("DashboardEmail");
				}
			}
		}
 
		/// <summary>
		/// This property is cleared to an empty string when isDashboardHost is set to false.
		/// </summary>
		[Export ("dashboardHostUrl")] 
		public string DashboardHostUrl 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.DashboardHostUrl ?? string.Empty;
            }
			set
			{
				// Assigning an address here does not change Mode. Only the isDashboardHost setter
				// switches between the two address modes.
				if (LogMeInConnection.DashboardHostUrl != value)
				{
					WillChangeValue("dashboardHostUrl");
					LogMeInConnection.DashboardHostUrl = value;
					DidChangeValue("dashboardHostUrl");
					OnPropertyChanged("DashboardHostUrl");
				}
			}
		}
 
		/// <summary>
		/// Shares its field with loginPassword. A set through this key posts dashboardPassword
		/// only, and a set through loginPassword posts loginPassword only, so an observer of one
		/// key does not hear about writes made through the other.
		/// </summary>
		[Export ("dashboardPassword")] 
		public string DashboardPassword 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.DashboardPassword ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.DashboardPassword != value)
				{
					WillChangeValue("dashboardPassword");
					LogMeInConnection.DashboardPassword = value;
					DidChangeValue("dashboardPassword");
					OnPropertyChanged("DashboardPassword");
				}
			}
		}
 
		/// <summary>
		/// An alias over the connection's DashboardPassword rather than a separate member. The read
		/// and the write both go to that field.
		/// </summary>
		[Export ("loginPassword")] 
		public string LoginPassword 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.DashboardPassword ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.DashboardPassword != value)
				{
					WillChangeValue("loginPassword");
					LogMeInConnection.DashboardPassword = value;
					DidChangeValue("loginPassword");
					// The .NET name raised here is DashboardPassword, not LoginPassword. .NET
					// listeners therefore see this write as a DashboardPassword change, while
					// Cocoa observers see loginPassword.
					OnPropertyChanged("DashboardPassword");
				}
			}
		}
 
		/// <summary>
		/// Stored regardless of OverrideDefaultDownloadPath. The two keys notify separately, and
		/// nothing here clears the path when the flag is turned off.
		/// </summary>
		[Export ("defaultDownloadPath")] 
		public string DefaultDownloadPath 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.DefaultDownloadPath ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.DefaultDownloadPath != value)
				{
					WillChangeValue("defaultDownloadPath");
					LogMeInConnection.DefaultDownloadPath = value;
					DidChangeValue("defaultDownloadPath");
					OnPropertyChanged("DefaultDownloadPath");
				}
			}
		}
 
		/// <summary>
		/// As with the other int keys, a missing connection reads 0. A 0 here therefore does not
		/// tell a real zero apart from an absent connection.
		/// </summary>
		[Export ("delayedRefreshTime")] 
		public int DelayedRefreshTime 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? 0 : LogMeInConnection.DelayedRefreshTime;
            }
			set
			{
				if (LogMeInConnection.DelayedRefreshTime != value)
				{
					WillChangeValue("delayedRefreshTime");
					LogMeInConnection.DelayedRefreshTime = value;
					DidChangeValue("delayedRefreshTime");
					OnPropertyChanged("DelayedRefreshTime");
				}
			}
		}
 
		[Export ("disableAutoFillOnNewTab")] 
		public bool DisableAutoFillOnNewTab 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.DisableAutoFillOnNewTab;
            }
			set
			{
				if (LogMeInConnection.DisableAutoFillOnNewTab != value)
				{
					WillChangeValue("disableAutoFillOnNewTab");
					LogMeInConnection.DisableAutoFillOnNewTab = value;
					DidChangeValue("disableAutoFillOnNewTab");
					OnPropertyChanged("DisableAutoFillOnNewTab");
				}
			}
		}
 
		[Export ("disableAutoSubmit")] 
		public bool DisableAutoSubmit 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.DisableAutoSubmit;
            }
			set
			{
				if (LogMeInConnection.DisableAutoSubmit != value)
				{
					WillChangeValue("disableAutoSubmit");
					LogMeInConnection.DisableAutoSubmit = value;
					DidChangeValue("disableAutoSubmit");
					OnPropertyChanged("DisableAutoSubmit");
				}
			}
		}
 
		[Export ("disableLoadingMessages")] 
		public bool DisableLoadingMessages 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.DisableLoadingMessages;
            }
			set
			{
				if (LogMeInConnection.DisableLoadingMessages != value)
				{
					WillChangeValue("disableLoadingMessages");
					LogMeInConnection.DisableLoadingMessages = value;
					DidChangeValue("disableLoadingMessages");
					OnPropertyChanged("DisableLoadingMessages");
				}
			}
		}
 
		[Export ("disableSameOriginPolicy")] 
		public bool DisableSameOriginPolicy 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.DisableSameOriginPolicy;
            }
			set
			{
				if (LogMeInConnection.DisableSameOriginPolicy != value)
				{
					WillChangeValue("disableSameOriginPolicy");
					LogMeInConnection.DisableSameOriginPolicy = value;
					DidChangeValue("disableSameOriginPolicy");
					OnPropertyChanged("DisableSameOriginPolicy");
				}
			}
		}
 
		[Export ("domain")] 
		public string Domain 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.Domain ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.Domain != value)
				{
					WillChangeValue("domain");
					LogMeInConnection.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}
 
		/// <summary>
		/// The desktop control ids (formId, domainControlId) and their mobile counterparts are
		/// independent connection members. Each has its own key and notifies only for itself.
		/// </summary>
		[Export ("domainControlId")] 
		public string DomainControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.DomainControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.DomainControlId != value)
				{
					WillChangeValue("domainControlId");
					LogMeInConnection.DomainControlId = value;
					DidChangeValue("domainControlId");
					OnPropertyChanged("DomainControlId");
				}
			}
		}
 
		/// <summary>
		/// EnableAutoFillDelay and AutoFillDelay are separate keys. Turning the flag off leaves the
		/// stored delay untouched.
		/// </summary>
		[Export ("enableAutoFillDelay")] 
		public bool EnableAutoFillDelay 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.EnableAutoFillDelay;
            }
			set
			{
				if (LogMeInConnection.EnableAutoFillDelay != value)
				{
					WillChangeValue("enableAutoFillDelay");
					LogMeInConnection.EnableAutoFillDelay = value;
					DidChangeValue("enableAutoFillDelay");
					OnPropertyChanged("EnableAutoFillDelay");
				}
			}
		}
 
		[Export ("enableKeyboardShortcuts")] 
		public bool EnableKeyboardShortcuts 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.EnableKeyboardShortcuts;
            }
			set
			{
				if (LogMeInConnection.EnableKeyboardShortcuts != value)
				{
					WillChangeValue("enableKeyboardShortcuts");
					LogMeInConnection.EnableKeyboardShortcuts = value;
					DidChangeValue("enableKeyboardShortcuts");
					OnPropertyChanged("EnableKeyboardShortcuts");
				}
			}
		}
 
		[Export ("enableWebBrowserExtension")] 
		public bool EnableWebBrowserExtension 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.EnableWebBrowserExtension;
            }
			set
			{
				if (LogMeInConnection.EnableWebBrowserExtension != value)
				{
					WillChangeValue("enableWebBrowserExtension");
					LogMeInConnection.EnableWebBrowserExtension = value;
					DidChangeValue("enableWebBrowserExtension");
					OnPropertyChanged("EnableWebBrowserExtension");
				}
			}
		}
 
		/// <summary>
		/// Held as one string. This model neither splits nor validates it.
		/// </summary>
		[Export ("equivalentURLs")] 
		public string EquivalentURLs 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.EquivalentURLs ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.EquivalentURLs != value)
				{
					WillChangeValue("equivalentURLs");
					LogMeInConnection.EquivalentURLs = value;
					DidChangeValue("equivalentURLs");
					OnPropertyChanged("EquivalentURLs");
				}
			}
		}
 
		[Export ("force32Bit")] 
		public bool Force32Bit 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.Force32Bit;
            }
			set
			{
				if (LogMeInConnection.Force32Bit != value)
				{
					WillChangeValue("force32Bit");
					LogMeInConnection.Force32Bit = value;
					DidChangeValue("force32Bit");
					OnPropertyChanged("Force32Bit");
				}
			}
		}
 
		[Export ("forceHttps")] 
		public bool ForceHttps 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ForceHttps;
            }
			set
			{
				if (LogMeInConnection.ForceHttps != value)
				{
					WillChangeValue("forceHttps");
					LogMeInConnection.ForceHttps = value;
					DidChangeValue("forceHttps");
					OnPropertyChanged("ForceHttps");
				}
			}
		}
 
		[Export ("formId")] 
		public string FormId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.FormId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.FormId != value)
				{
					WillChangeValue("formId");
					LogMeInConnection.FormId = value;
					DidChangeValue("formId");
					OnPropertyChanged("FormId");
				}
			}
		}
 
		/// <summary>
		/// The two certificate keys are separate connection members, and each notifies only for
		/// itself.
		/// </summary>
		[Export ("ignoreCertificateAuthentication")] 
		public bool IgnoreCertificateAuthentication 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.IgnoreCertificateAuthentication;
            }
			set
			{
				if (LogMeInConnection.IgnoreCertificateAuthentication != value)
				{
					WillChangeValue("ignoreCertificateAuthentication");
					LogMeInConnection.IgnoreCertificateAuthentication = value;
					DidChangeValue("ignoreCertificateAuthentication");
					OnPropertyChanged("IgnoreCertificateAuthentication");
				}
			}
		}
 
		[Export ("ignoreCertificateErrors")] 
		public bool IgnoreCertificateErrors 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.IgnoreCertificateErrors;
            }
			set
			{
				if (LogMeInConnection.IgnoreCertificateErrors != value)
				{
					WillChangeValue("ignoreCertificateErrors");
					LogMeInConnection.IgnoreCertificateErrors = value;
					DidChangeValue("ignoreCertificateErrors");
					OnPropertyChanged("IgnoreCertificateErrors");
				}
			}
		}
 
		[Export ("languageCode")] 
		public string LanguageCode 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.LanguageCode ?? string.Empty;
            }
			set
			{
				// Setting null stores null, which the getter then reads back as "". Because the
				// guard compares raw fields, a change between null and "" still posts.
				if (LogMeInConnection.LanguageCode != value)
				{
					WillChangeValue("languageCode");
					LogMeInConnection.LanguageCode = value;
					DidChangeValue("languageCode");
					OnPropertyChanged("LanguageCode");
				}
			}
		}
 
		/// <summary>
		/// All six mobile keys follow the plain string pattern and are unaffected by the desktop
		/// control id keys.
		/// </summary>
		[Export ("mobileDomainControlId")] 
		public string MobileDomainControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.MobileDomainControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.MobileDomainControlId != value)
				{
					WillChangeValue("mobileDomainControlId");
					LogMeInConnection.MobileDomainControlId = value;
					DidChangeValue("mobileDomainControlId");
					OnPropertyChanged("MobileDomainControlId");
				}
			}
		}
 
		[Export ("mobileFormId")] 
		public string MobileFormId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.MobileFormId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.MobileFormId != value)
				{
					WillChangeValue("mobileFormId");
					LogMeInConnection.MobileFormId = value;
					DidChangeValue("mobileFormId");
					OnPropertyChanged("MobileFormId");
				}
			}
		}
 
		[Export ("mobileOTPControlId")] 
		public string MobileOTPControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.MobileOTPControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.MobileOTPControlId != value)
				{
					WillChangeValue("mobileOTPControlId");
					LogMeInConnection.MobileOTPControlId = value;
					DidChangeValue("mobileOTPControlId");
					OnPropertyChanged("MobileOTPControlId");
				}
			}
		}
 
		[Export ("mobilePasswordControlId")] 
		public string MobilePasswordControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.MobilePasswordControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.MobilePasswordControlId != value)
				{
					WillChangeValue("mobilePasswordControlId");
					LogMeInConnection.MobilePasswordControlId = value;
					DidChangeValue("mobilePasswordControlId");
					OnPropertyChanged("MobilePasswordControlId");
				}
			}
		}
 
		[Export ("mobileSubmitControlId")] 
		public string MobileSubmitControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.MobileSubmitControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.MobileSubmitControlId != value)
				{
					WillChangeValue("mobileSubmitControlId");
					LogMeInConnection.MobileSubmitControlId = value;
					DidChangeValue("mobileSubmitControlId");
					OnPropertyChanged("MobileSubmitControlId");
				}
			}
		}
 
		[Export ("mobileUserNameControlId")] 
		public string MobileUserNameControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.MobileUserNameControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.MobileUserNameControlId != value)
				{
					WillChangeValue("mobileUserNameControlId");
					LogMeInConnection.MobileUserNameControlId = value;
					DidChangeValue("mobileUserNameControlId");
					OnPropertyChanged("MobileUserNameControlId");
				}
			}
		}
 
		[Export ("noMerge")] 
		public bool NoMerge 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.NoMerge;
            }
			set
			{
				if (LogMeInConnection.NoMerge != value)
				{
					WillChangeValue("noMerge");
					LogMeInConnection.NoMerge = value;
					DidChangeValue("noMerge");
					OnPropertyChanged("NoMerge");
				}
			}
		}
 
		[Export ("onlySendPasswordInPasswordField")] 
		public bool OnlySendPasswordInPasswordField 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.OnlySendPasswordInPasswordField;
            }
			set
			{
				if (LogMeInConnection.OnlySendPasswordInPasswordField != value)
				{
					WillChangeValue("onlySendPasswordInPasswordField");
					LogMeInConnection.OnlySendPasswordInPasswordField = value;
					DidChangeValue("onlySendPasswordInPasswordField");
					OnPropertyChanged("OnlySendPasswordInPasswordField");
				}
			}
		}
 
		[Export ("openInNewWindow")] 
		public bool OpenInNewWindow 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.OpenInNewWindow;
            }
			set
			{
				if (LogMeInConnection.OpenInNewWindow != value)
				{
					WillChangeValue("openInNewWindow");
					LogMeInConnection.OpenInNewWindow = value;
					DidChangeValue("openInNewWindow");
					OnPropertyChanged("OpenInNewWindow");
				}
			}
		}
 
		/// <summary>
		/// The exported key starts with a lower-case o followed by upper-case TP, as in oTPAccount.
		/// Bindings and both notification key lists must use that exact spelling.
		/// </summary>
		[Export ("oTPAccount")] 
		public string OTPAccount 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.OTPAccount ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.OTPAccount != value)
				{
					WillChangeValue("oTPAccount");
					LogMeInConnection.OTPAccount = value;
					DidChangeValue("oTPAccount");
					OnPropertyChanged("OTPAccount");
				}
			}
		}
 
		[Export ("oTPApplication")] 
		public string OTPApplication 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.OTPApplication ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.OTPApplication != value)
				{
					WillChangeValue("oTPApplication");
					LogMeInConnection.OTPApplication = value;
					DidChangeValue("oTPApplication");
					OnPropertyChanged("OTPApplication");
				}
			}
		}
 
		[Export ("oTPControlId")] 
		public string OTPControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.OTPControlId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.OTPControlId != value)
				{
					WillChangeValue("oTPControlId");
					LogMeInConnection.OTPControlId = value;
					DidChangeValue("oTPControlId");
					OnPropertyChanged("OTPControlId");
				}
			}
		}
 
		[Export ("oTPCredentialId")] 
		public string OTPCredentialId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.OTPCredentialId ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.OTPCredentialId != value)
				{
					WillChangeValue("oTPCredentialId");
					LogMeInConnection.OTPCredentialId = value;
					DidChangeValue("oTPCredentialId");
					OnPropertyChanged("OTPCredentialId");
				}
			}
		}
 
		[Export ("oTPKey")] 
		public string OTPKey 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.OTPKey ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.OTPKey != value)
				{
					WillChangeValue("oTPKey");
					LogMeInConnection.OTPKey = value;
					DidChangeValue("oTPKey");
					OnPropertyChanged("OTPKey");
				}
			}
		}
 
		[Export ("oTPPrivateVaultSearchString")] 
		public string OTPPrivateVaultSearchString 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.OTPPrivateVaultSearchString ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.OTPPrivateVaultSearchString != value)
				{
					WillChangeValue("oTPPrivateVaultSearchString");
					LogMeInConnection.OTPPrivateVaultSearchString = value;
					DidChangeValue("oTPPrivateVaultSearchString");
					OnPropertyChanged("OTPPrivateVaultSearchString");
				}
			}
		}
 
		/// <summary>
		/// Int key with the same 0 fallback. No lower bound is enforced here, so a zero or negative
		/// step is stored as given.
		/// </summary>
		[Export ("oTPTimeStep")] 
		public int OTPTimeStep 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? 0 : LogMeInConnection.OTPTimeStep;
            }
			set
			{
				if (LogMeInConnection.OTPTimeStep != value)
				{
					WillChangeValue("oTPTimeStep");
					LogMeInConnection.OTPTimeStep = value;
					DidChangeValue("oTPTimeStep");
					OnPropertyChanged("OTPTimeStep");
				}
			}
		}
 
		[Export ("overrideDefaultDownloadPath")] 
		public bool OverrideDefaultDownloadPath 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.OverrideDefaultDownloadPath;
            }
			set
			{
				if (LogMeInConnection.OverrideDefaultDownloadPath != value)
				{
					WillChangeValue("overrideDefaultDownloadPath");
					LogMeInConnection.OverrideDefaultDownloadPath = value;
					DidChangeValue("overrideDefaultDownloadPath");
					OnPropertyChanged("OverrideDefaultDownloadPath");
				}
			}
		}
 
		/// <summary>
		/// Another alias: hostLoginPassword and password both read and write the connection's
		/// Password member.
		/// </summary>
		[Export ("hostLoginPassword")] 
		public string HostLoginPassword 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.Password ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.Password != value)
				{
					WillChangeValue("hostLoginPassword");
					LogMeInConnection.Password = value;
					DidChangeValue("hostLoginPassword");
					// Raises PropertyChanged("Password"), the same name the password key raises,
					// so .NET listeners cannot tell which key was used. Cocoa observers of
					// password are not notified by this write.
					OnPropertyChanged("Password");
				}
			}
		}
 
		/// <summary>
		/// Writes through this key post password only. Observers of hostLoginPassword, which reads
		/// the same member, are not told.
		/// </summary>
		[Export ("password")] 
		public string Password 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.Password ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.Password != value)
				{
					WillChangeValue("password");
					LogMeInConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}
 
		/// <summary>
		/// Read-only, like canAutoFill. No change is ever posted for this key from this class.
		/// </summary>
		[Export ("passwordControlId")] 
		public string PasswordControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.PasswordControlId ?? string.Empty;
            }
		}
 
		[Export ("privateSession")] 
		public bool PrivateSession 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.PrivateSession;
            }
			set
			{
				if (LogMeInConnection.PrivateSession != value)
				{
					WillChangeValue("privateSession");
					LogMeInConnection.PrivateSession = value;
					DidChangeValue("privateSession");
					OnPropertyChanged("PrivateSession");
				}
			}
		}
 
		[Export ("promptForCredentials")] 
		public bool PromptForCredentials 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.PromptForCredentials;
            }
			set
			{
				if (LogMeInConnection.PromptForCredentials != value)
				{
					WillChangeValue("promptForCredentials");
					LogMeInConnection.PromptForCredentials = value;
					DidChangeValue("promptForCredentials");
					OnPropertyChanged("PromptForCredentials");
				}
			}
		}
 
		/// <summary>
		/// Each of the four proxyCredential string keys is an independent pass-through. None is
		/// derived from another here.
		/// </summary>
		[Export ("proxyCredentialConnectionGroup")] 
		public string ProxyCredentialConnectionGroup 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyCredentialConnectionGroup ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyCredentialConnectionGroup != value)
				{
					WillChangeValue("proxyCredentialConnectionGroup");
					LogMeInConnection.ProxyCredentialConnectionGroup = value;
					DidChangeValue("proxyCredentialConnectionGroup");
					OnPropertyChanged("ProxyCredentialConnectionGroup");
				}
			}
		}
 
		[Export ("proxyCredentialConnectionID")] 
		public string ProxyCredentialConnectionID 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyCredentialConnectionID ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyCredentialConnectionID != value)
				{
					WillChangeValue("proxyCredentialConnectionID");
					LogMeInConnection.ProxyCredentialConnectionID = value;
					DidChangeValue("proxyCredentialConnectionID");
					OnPropertyChanged("ProxyCredentialConnectionID");
				}
			}
		}
 
		[Export ("proxyCredentialDynamicDescription")] 
		public string ProxyCredentialDynamicDescription 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyCredentialDynamicDescription ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyCredentialDynamicDescription != value)
				{
					WillChangeValue("proxyCredentialDynamicDescription");
					LogMeInConnection.ProxyCredentialDynamicDescription = value;
					DidChangeValue("proxyCredentialDynamicDescription");
					OnPropertyChanged("ProxyCredentialDynamicDescription");
				}
			}
		}
 
		[Export ("proxyCredentialDynamicValue")] 
		public string ProxyCredentialDynamicValue 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyCredentialDynamicValue ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyCredentialDynamicValue != value)
				{
					WillChangeValue("proxyCredentialDynamicValue");
					LogMeInConnection.ProxyCredentialDynamicValue = value;
					DidChangeValue("proxyCredentialDynamicValue");
					OnPropertyChanged("ProxyCredentialDynamicValue");
				}
			}
		}
 
		[Export ("proxyDomain")] 
		public string ProxyDomain 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyDomain ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyDomain != value)
				{
					WillChangeValue("proxyDomain");
					LogMeInConnection.ProxyDomain = value;
					DidChangeValue("proxyDomain");
					OnPropertyChanged("ProxyDomain");
				}
			}
		}
 
		/// <summary>
		/// Only the flag is stored. Nothing in this class clears the proxy address, port or
		/// credentials when it is turned off.
		/// </summary>
		[Export ("proxyEnabled")] 
		public bool ProxyEnabled 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ProxyEnabled;
            }
			set
			{
				if (LogMeInConnection.ProxyEnabled != value)
				{
					WillChangeValue("proxyEnabled");
					LogMeInConnection.ProxyEnabled = value;
					DidChangeValue("proxyEnabled");
					OnPropertyChanged("ProxyEnabled");
				}
			}
		}
 
		[Export ("proxyExcludedList")] 
		public string ProxyExcludedList 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyExcludedList ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyExcludedList != value)
				{
					WillChangeValue("proxyExcludedList");
					LogMeInConnection.ProxyExcludedList = value;
					DidChangeValue("proxyExcludedList");
					OnPropertyChanged("ProxyExcludedList");
				}
			}
		}
 
		/// <summary>
		/// Separate from safeProxyPassword. Setting one leaves the other member and its key
		/// unchanged.
		/// </summary>
		[Export ("proxyPassword")] 
		public string ProxyPassword 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyPassword ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyPassword != value)
				{
					WillChangeValue("proxyPassword");
					LogMeInConnection.ProxyPassword = value;
					DidChangeValue("proxyPassword");
					OnPropertyChanged("ProxyPassword");
				}
			}
		}
 
		[Export ("proxyPort")] 
		public int ProxyPort 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? 0 : LogMeInConnection.ProxyPort;
            }
			set
			{
				// Example: setting 70000 stores 70000, because the int is not checked against the
				// port range here.
				if (LogMeInConnection.ProxyPort != value)
				{
					WillChangeValue("proxyPort");
					LogMeInConnection.ProxyPort = value;
					DidChangeValue("proxyPort");
					OnPropertyChanged("ProxyPort");
				}
			}
		}
 
		/// <summary>
		/// Separate from promptForCredentials. Each prompt flag is its own connection member and
		/// its own key.
		/// </summary>
		[Export ("proxyPromptForCredentials")] 
		public bool ProxyPromptForCredentials 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ProxyPromptForCredentials;
            }
			set
			{
				if (LogMeInConnection.ProxyPromptForCredentials != value)
				{
					WillChangeValue("proxyPromptForCredentials");
					LogMeInConnection.ProxyPromptForCredentials = value;
					DidChangeValue("proxyPromptForCredentials");
					OnPropertyChanged("ProxyPromptForCredentials");
				}
			}
		}
 
		[Export ("proxyUrl")] 
		public string ProxyUrl 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyUrl ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyUrl != value)
				{
					WillChangeValue("proxyUrl");
					LogMeInConnection.ProxyUrl = value;
					DidChangeValue("proxyUrl");
					OnPropertyChanged("ProxyUrl");
				}
			}
		}
 
		[Export ("proxyUsername")] 
		public string ProxyUsername 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.ProxyUsername ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.ProxyUsername != value)
				{
					WillChangeValue("proxyUsername");
					LogMeInConnection.ProxyUsername = value;
					DidChangeValue("proxyUsername");
					OnPropertyChanged("ProxyUsername");
				}
			}
		}
 
		/// <summary>
		/// Stored as plain text. Nothing here compiles or validates the pattern, and
		/// UseRegularExpression is a separate key.
		/// </summary>
		[Export ("regularExpression")] 
		public string RegularExpression 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.RegularExpression ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.RegularExpression != value)
				{
					WillChangeValue("regularExpression");
					LogMeInConnection.RegularExpression = value;
					DidChangeValue("regularExpression");
					OnPropertyChanged("RegularExpression");
				}
			}
		}
 
		[Export ("resubmitTimeout")] 
		public int ResubmitTimeout 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? 0 : LogMeInConnection.ResubmitTimeout;
            }
			set
			{
				if (LogMeInConnection.ResubmitTimeout != value)
				{
					WillChangeValue("resubmitTimeout");
					LogMeInConnection.ResubmitTimeout = value;
					DidChangeValue("resubmitTimeout");
					OnPropertyChanged("ResubmitTimeout");
				}
			}
		}
 
		[Export ("rssChannel")] 
		public string RssChannel 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.RssChannel ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.RssChannel != value)
				{
					WillChangeValue("rssChannel");
					LogMeInConnection.RssChannel = value;
					DidChangeValue("rssChannel");
					OnPropertyChanged("RssChannel");
				}
			}
		}
 
		[Export ("rssImportName")] 
		public string RssImportName 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.RssImportName ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.RssImportName != value)
				{
					WillChangeValue("rssImportName");
					LogMeInConnection.RssImportName = value;
					DidChangeValue("rssImportName");
					OnPropertyChanged("RssImportName");
				}
			}
		}
 
		[Export ("rssUrl")] 
		public string RssUrl 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.RssUrl ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.RssUrl != value)
				{
					WillChangeValue("rssUrl");
					LogMeInConnection.RssUrl = value;
					DidChangeValue("rssUrl");
					OnPropertyChanged("RssUrl");
				}
			}
		}
 
		/// <summary>
		/// The safe keys are separate connection members from their plain counterparts. For
		/// example, setting safePassword does not touch password, and neither key posts a change
		/// for the other.
		/// </summary>
		[Export ("safeOTPKey")] 
		public string SafeOTPKey 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.SafeOTPKey ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.SafeOTPKey != value)
				{
					WillChangeValue("safeOTPKey");
					LogMeInConnection.SafeOTPKey = value;
					DidChangeValue("safeOTPKey");
					OnPropertyChanged("SafeOTPKey");
				}
			}
		}
 
		[Export ("safePassword")] 
		public string SafePassword 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.SafePassword ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					LogMeInConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}
 
		[Export ("safePasswordDashboard")] 
		public string SafePasswordDashboard 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.SafePasswordDashboard ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.SafePasswordDashboard != value)
				{
					WillChangeValue("safePasswordDashboard");
					LogMeInConnection.SafePasswordDashboard = value;
					DidChangeValue("safePasswordDashboard");
					OnPropertyChanged("SafePasswordDashboard");
				}
			}
		}
 
		[Export ("safeProxyPassword")] 
		public string SafeProxyPassword 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.SafeProxyPassword ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.SafeProxyPassword != value)
				{
					WillChangeValue("safeProxyPassword");
					LogMeInConnection.SafeProxyPassword = value;
					DidChangeValue("safeProxyPassword");
					OnPropertyChanged("SafeProxyPassword");
				}
			}
		}
 
		[Export ("safeRssUrl")] 
		public string SafeRssUrl 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.SafeRssUrl ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.SafeRssUrl != value)
				{
					WillChangeValue("safeRssUrl");
					LogMeInConnection.SafeRssUrl = value;
					DidChangeValue("safeRssUrl");
					OnPropertyChanged("SafeRssUrl");
				}
			}
		}
 
		[Export ("sandboxProcess")] 
		public bool SandboxProcess 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.SandboxProcess;
            }
			set
			{
				if (LogMeInConnection.SandboxProcess != value)
				{
					WillChangeValue("sandboxProcess");
					LogMeInConnection.SandboxProcess = value;
					DidChangeValue("sandboxProcess");
					OnPropertyChanged("SandboxProcess");
				}
			}
		}
 
		/// <summary>
		/// This connection member is independent of canHideScriptErrors, which lives only in the
		/// model. Nothing here links the two.
		/// </summary>
		[Export ("scriptErrorsSuppressed")] 
		public bool ScriptErrorsSuppressed 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ScriptErrorsSuppressed;
            }
			set
			{
				if (LogMeInConnection.ScriptErrorsSuppressed != value)
				{
					WillChangeValue("scriptErrorsSuppressed");
					LogMeInConnection.ScriptErrorsSuppressed = value;
					DidChangeValue("scriptErrorsSuppressed");
					OnPropertyChanged("ScriptErrorsSuppressed");
				}
			}
		}
 
		[Export ("showFavicon")] 
		public bool ShowFavicon 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ShowFavicon;
            }
			set
			{
				if (LogMeInConnection.ShowFavicon != value)
				{
					WillChangeValue("showFavicon");
					LogMeInConnection.ShowFavicon = value;
					DidChangeValue("showFavicon");
					OnPropertyChanged("ShowFavicon");
				}
			}
		}
 
		[Export ("showToolbar")] 
		public bool ShowToolbar 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ShowToolbar;
            }
			set
			{
				if (LogMeInConnection.ShowToolbar != value)
				{
					WillChangeValue("showToolbar");
					LogMeInConnection.ShowToolbar = value;
					DidChangeValue("showToolbar");
					OnPropertyChanged("ShowToolbar");
				}
			}
		}
 
		[Export ("showUrl")] 
		public bool ShowUrl 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.ShowUrl;
            }
			set
			{
				if (LogMeInConnection.ShowUrl != value)
				{
					WillChangeValue("showUrl");
					LogMeInConnection.ShowUrl = value;
					DidChangeValue("showUrl");
					OnPropertyChanged("ShowUrl");
				}
			}
		}
 
		[Export ("skipCredentialConfirmationBasicAuth")] 
		public bool SkipCredentialConfirmationBasicAuth 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.SkipCredentialConfirmationBasicAuth;
            }
			set
			{
				if (LogMeInConnection.SkipCredentialConfirmationBasicAuth != value)
				{
					WillChangeValue("skipCredentialConfirmationBasicAuth");
					LogMeInConnection.SkipCredentialConfirmationBasicAuth = value;
					DidChangeValue("skipCredentialConfirmationBasicAuth");
					OnPropertyChanged("SkipCredentialConfirmationBasicAuth");
				}
			}
		}
 
		/// <summary>
		/// Read-only. This key is in the array but has no setter, so no change is posted for it.
		/// </summary>
		[Export ("submitControlId")] 
		public string SubmitControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.SubmitControlId ?? string.Empty;
            }
		}
 
		/// <summary>
		/// Read-only. No change is posted for this key from this class.
		/// </summary>
		[Export ("submitWithoutUserName")] 
		public bool SubmitWithoutUserName 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.SubmitWithoutUserName;
            }
		}
 
		/// <summary>
		/// This property is cleared to an empty string when isDashboardHost is set to true. That
		/// clear posts url only if the address was non-empty.
		/// </summary>
		[Export ("url")] 
		public string Url 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.Url ?? string.Empty;
            }
			set
			{
				// Setting an address here leaves Mode as it is. Only the isDashboardHost setter
				// switches modes.
				if (LogMeInConnection.Url != value)
				{
					WillChangeValue("url");
					LogMeInConnection.Url = value;
					DidChangeValue("url");
					OnPropertyChanged("Url");
				}
			}
		}
 
		/// <summary>
		/// Stored whether or not UseBasicAuthentication is on. The two keys notify separately.
		/// </summary>
		[Export ("urlEncodeBasicAuthentication")] 
		public bool UrlEncodeBasicAuthentication 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.UrlEncodeBasicAuthentication;
            }
			set
			{
				if (LogMeInConnection.UrlEncodeBasicAuthentication != value)
				{
					WillChangeValue("urlEncodeBasicAuthentication");
					LogMeInConnection.UrlEncodeBasicAuthentication = value;
					DidChangeValue("urlEncodeBasicAuthentication");
					OnPropertyChanged("UrlEncodeBasicAuthentication");
				}
			}
		}
 
		[Export ("useBasicAuthentication")] 
		public bool UseBasicAuthentication 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.UseBasicAuthentication;
            }
			set
			{
				if (LogMeInConnection.UseBasicAuthentication != value)
				{
					WillChangeValue("useBasicAuthentication");
					LogMeInConnection.UseBasicAuthentication = value;
					DidChangeValue("useBasicAuthentication");
					OnPropertyChanged("UseBasicAuthentication");
				}
			}
		}
 
		/// <summary>
		/// UseRegularExpression and RegularExpression notify separately. Turning the flag off keeps
		/// the stored pattern.
		/// </summary>
		[Export ("useRegularExpression")] 
		public bool UseRegularExpression 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? false : LogMeInConnection.UseRegularExpression;
            }
			set
			{
				if (LogMeInConnection.UseRegularExpression != value)
				{
					WillChangeValue("useRegularExpression");
					LogMeInConnection.UseRegularExpression = value;
					DidChangeValue("useRegularExpression");
					OnPropertyChanged("UseRegularExpression");
				}
			}
		}
 
		/// <summary>
		/// As with the other string keys, a missing connection reads null here, while a connection
		/// with no user name reads "".
		/// </summary>
		[Export ("userName")] 
		public string UserName 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.UserName ?? string.Empty;
            }
			set
			{
				if (LogMeInConnection.UserName != value)
				{
					WillChangeValue("userName");
					LogMeInConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}
			}
		}
 
		/// <summary>
		/// Read-only. No change is posted for this key from this class.
		/// </summary>
		[Export ("userNameControlId")] 
		public string UserNameControlId 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? null : LogMeInConnection.UserNameControlId ?? string.Empty;
            }
		}
 
		/// <summary>
		/// 0 is both the missing-connection fallback and a value that can be stored. No range check
		/// is made.
		/// </summary>
		[Export ("zoomFactor")] 
		public int ZoomFactor 
		{ 
			get 
			{ 
				return LogMeInConnection == null ? 0 : LogMeInConnection.ZoomFactor;
            }
			set
			{
				if (LogMeInConnection.ZoomFactor != value)
				{
					WillChangeValue("zoomFactor");
					LogMeInConnection.ZoomFactor = value;
					DidChangeValue("zoomFactor");
					OnPropertyChanged("ZoomFactor");
				}
			}
		}

		/// <summary>
		/// Unlike the connection-backed keys, this list does not depend on the wrapped connection,
		/// so it reads the same even when no connection is set.
		/// </summary>
		[Export ("availableCredentials")] 
		public NSArray AvailableCredentials 
		{ 
			get 
			{ 
				// Built on the first read and then kept for the life of this model. Credentials
				// added later are not listed until a new model is created, and no change is posted
				// for this key.
				return _availableCredentials ?? (_availableCredentials = UIHelper.GetAvailableCredentials());
			}
		}

		/// <summary>
		/// Returning false turns off Cocoa's automatic change notifications for a key. The setters
		/// in this class already call WillChangeValue and DidChangeValue themselves, so a key left
		/// on automatic would notify its observers twice for each set. Keys must match the exported
		/// names exactly, including case: "oTPAccount" matches, but "otpAccount" falls through and
		/// returns true.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
        public new static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The array is checked before the switch. It already holds every key listed in the
            // switch, plus the read-only keys and the extra UI keys. A new property that notifies
            // by hand must be added to the array, the switch, or both.
            if (_nonAutomaticNotificationKeysFor_LogMeInConnectionModel != null && _nonAutomaticNotificationKeysFor_LogMeInConnectionModel.Contains(key))
                return false;
            // Every key in this switch has a setter that posts its own notification. The read-only
            // keys and the UI-only keys appear only in the array.
            switch (key)
            {
                // Labels compare with ordinal, case-sensitive string equality, like the array
                // lookup. A key returns to automatic notification only if it is removed from both
                // the array and this switch.
                case "alwaysLaunchOnProtocolRequest":
                case "autoFillDelay":
                case "autoFillLogin":
                case "automaticRefresh":
                case "automaticRefreshTime":
                case "autoSubmit":
                case "clearCache":
                case "customJavaScript":
                case "dashboardCredentialConnectionID":
                case "dashboardEmail":
                case "dashboardHostUrl":
                case "dashboardPassword":
                case "defaultDownloadPath":
                case "delayedRefreshTime":
                case "disableAutoFillOnNewTab":
                case "disableAutoSubmit":
                case "disableLoadingMessages":
                case "disableSameOriginPolicy":
                case "domain":
                case "domainControlId":
                case "enableAutoFillDelay":
                case "enableKeyboardShortcuts":
                case "enableWebBrowserExtension":
                case "equivalentURLs":
                case "force32Bit":
                case "forceHttps":
                case "formId":
                case "ignoreCertificateAuthentication":
                case "ignoreCertificateErrors":
                case "languageCode":
                case "mobileDomainControlId":
                case "mobileFormId":
                case "mobileOTPControlId":
                case "mobilePasswordControlId":
                case "mobileSubmitControlId":
                case "mobileUserNameControlId":
                case "noMerge":
                case "onlySendPasswordInPasswordField":
                case "openInNewWindow":
                case "oTPAccount":
                case "oTPApplication":
                case "oTPControlId":
                case "oTPCredentialId":
                case "oTPKey":
                case "oTPPrivateVaultSearchString":
                case "oTPTimeStep":
                case "overrideDefaultDownloadPath":
                case "password":
                case "privateSession":
                case "promptForCredentials":
                case "proxyCredentialConnectionGroup":
                case "proxyCredentialConnectionID":
                case "proxyCredentialDynamicDescription":
                case "proxyCredentialDynamicValue":
                case "proxyDomain":
                case "proxyEnabled":
                case "proxyExcludedList":
                case "proxyPassword":
                case "proxyPort":
                case "proxyPromptForCredentials":
                case "proxyUrl":
                case "proxyUsername":
                case "regularExpression":
                case "resubmitTimeout":
                case "rssChannel":
                case "rssImportName":
                case "rssUrl":
                case "safeOTPKey":
                case "safePassword":
                case "safePasswordDashboard":
                case "safeProxyPassword":
                case "safeRssUrl":
                case "sandboxProcess":
                case "scriptErrorsSuppressed":
                case "showFavicon":
                case "showToolbar":
                case "showUrl":
                case "skipCredentialConfirmationBasicAuth":
                case "url":
                case "urlEncodeBasicAuthentication":
                case "useBasicAuthentication":
                case "useRegularExpression":
                case "userName":
                case "zoomFactor":
                // false means Cocoa sends no notifications of its own for the key. Only the
                // explicit Will/Did calls in the setter reach observers.
                return false;
            }
            // Any other key, including keys inherited from NSObject, keeps automatic notification.
            return true;
        }

        /// <summary>
        /// UI state held only in this model, not on the connection. The setter has no equality
        /// guard, so every assignment notifies even when the value is the same. It raises no
        /// PropertyChanged, so only Cocoa observers see the change.
        /// </summary>
        [Export("canHideScriptErrors")]
        public bool CanHideScriptErrors
        {
            get
            {
                return _canHideScriptErrors;
            }
            set
            {
                // Example: setting true twice in a row posts canHideScriptErrors twice, even
                // though the second set changes nothing.
                WillChangeValue("canHideScriptErrors");
                _canHideScriptErrors = value;
                DidChangeValue("canHideScriptErrors");
            }
        }

        /// <summary>
        /// Write-only bridge from a chosen connection entry to DashboardCredentialConnectionID. It
        /// has no getter, so the selection itself is not stored here.
        /// </summary>
        [Export ("dashboardCredentialConnection")] 
		public ConnectionModel DashboardCredentialConnection 
		{ 
			// Example: a selection whose ID is "42" stores "42". If the field already held "42",
			// the inner key posts nothing, but this key still posts.
			set
			{
				// Assigning DashboardCredentialConnectionID below posts that key's own
				// notification inside this key's Will/Did pair.
				WillChangeValue("dashboardCredentialConnection");
                // A null selection and the empty Guid's default string,
                // "00000000-0000-0000-0000-000000000000", both clear the ID to an empty string.
                // The match is an exact string compare, so another spelling of the empty Guid,
                // such as the braced form, is stored unchanged.
                if (value == null || value.ID == Guid.Empty.ToString())
					DashboardCredentialConnectionID = string.Empty;
				else
					DashboardCredentialConnectionID = value.ID;
				// Observers get only the fact of the change. The resulting value has to be read
				// from dashboardCredentialConnectionID.
				DidChangeValue("dashboardCredentialConnection");
			}
		}

		/// <summary>
		/// The two modes keep only one address at a time: choosing one mode clears the other mode's
		/// address. Unlike the other getters, this one reads the connection without a null check.
		/// </summary>
		[Export ("isDashboardHost")] 
		public bool IsDashboardHost 
		{ 
			// True only when Mode is LogMeInDashboard. Any other mode value reads false.
			get
			{
				return LogMeInConnection.Mode == LogMeInMode.LogMeInDashboard;
			}
			set
			{
				// There is no equality guard, so setting true while already in dashboard mode
				// still clears Url and posts this key again.
				WillChangeValue("isDashboardHost");
				if (value)
				{
					// Cleared through the property so that url observers are notified. If Url is
					// already empty, the property's own guard posts nothing. Example: with Url
					// "abc", setting true ends with Url "", the mode set to LogMeInDashboard, and
					// DashboardHostUrl unchanged.
					Url = string.Empty;
					// Mode is assigned directly, so no separate notification or PropertyChanged is
					// raised for it. Observers see only the isDashboardHost change.
					LogMeInConnection.Mode = LogMeInMode.LogMeInDashboard;
				}
				else
				{
					// Mirror of the dashboard branch. The dashboard host address is cleared
					// through its property, which posts dashboardHostUrl, before switching to the
					// custom address mode.
					DashboardHostUrl = string.Empty;
					// As in the other branch, Mode is set directly. PropertyChanged therefore
					// fires only for DashboardHostUrl, when it was non-empty, and never for the
					// mode.
					LogMeInConnection.Mode = LogMeInMode.CustomURL;
				}
				// Posted last, after the nested url or dashboardHostUrl notification, so observers
				// of isDashboardHost find the other address already cleared.
				DidChangeValue("isDashboardHost");
			}
		}

		/// <summary>
		/// Unlike the other two UI-only flags, this one has an equality guard, so setting the
		/// current value posts nothing. It does not touch the connection and raises no
		/// PropertyChanged.
		/// </summary>
		[Export ("isPortalCustomCredentials")] 
		public bool IsPortalCustomCredentials 
		{ 
			get 
			{ 
				return _isPortalCustomCredentials;
            }
			set
			{
				if (_isPortalCustomCredentials != value)
				{
					WillChangeValue("isPortalCustomCredentials");
					_isPortalCustomCredentials = value;
					DidChangeValue("isPortalCustomCredentials");
				}
			}
		}

		/// <summary>
		/// UI state kept only in this model, not on the connection. Every assignment notifies, with
		/// no equality guard and no PropertyChanged.
		/// </summary>
		[Export ("isSafariBrowser")] 
		public bool IsSafariBrowser 
		{ 
			get 
			{ 
				return _isSafariBrowser;
            }
			set
			{
				WillChangeValue("isSafariBrowser");
				_isSafariBrowser = value;
				DidChangeValue("isSafariBrowser");
			}
		}

		/// <summary>
		/// The value set must be non-null. Its integer Value is cast straight to
		/// WebBrowserApplication, and an enum cast does not check the number, so an integer with no
		/// matching member is stored unchanged.
		/// </summary>
		[Export ("webBrowserValue")] 
		public EnumValueModel WebBrowserValue 
		{ 
			// Searches the cached list through WebBrowserValueFunc. If no entry carries the
			// connection's integer value, FirstOrDefault returns the default for the type.
			get => WebBrowsers.ToManagedArray<EnumValueModel>().FirstOrDefault(WebBrowserValueFunc);
			set
			{
				// There is no equality guard, so reselecting the current browser still posts
				// webBrowserValue. No PropertyChanged is raised.
				WillChangeValue("webBrowserValue");
				// Example: an entry with Value 2 stores (WebBrowserApplication)2. The getter then
				// finds the list entry whose Value is 2.
				LogMeInConnection.WebBrowserApplication = (global::Daldevel.RemoteDesktopManager.WebBrowserApplication)value.Value;
				DidChangeValue("webBrowserValue");
			}
		}
		
		/// <summary>
		/// Matches the list entry for the connection's current browser by comparing integer values.
		/// </summary>
		bool WebBrowserValueFunc(EnumValueModel x)
		{
			// The enum is cast to int so it can be compared with each entry's integer Value.
			return x.Value == (int)LogMeInConnection.WebBrowserApplication;
		}

		/// <summary>
		/// This is the source list for webBrowserValue, so its entries are the only ones that key's
		/// getter can return.
		/// </summary>
		[Export ("webBrowsers")] 
		public NSArray WebBrowsers 
		{ 
			get 
			{ 
				// Built once per model from the enum's values and then cached. No change is posted
				// for this key.
				return _webBrowsers ?? (_webBrowsers = UIHelper.GetEnumValues<global::Daldevel.RemoteDesktopManager.WebBrowserApplication>());
			}
		}
		
        /// <summary>
        /// Entries must equal the Export names exactly. Their order does not matter, and Contains
        /// scans the whole array on each lookup.
        /// </summary>
        static readonly string[] _nonAutomaticNotificationKeysFor_LogMeInConnectionModel = new string[] { "alwaysLaunchOnProtocolRequest", "autoFillDelay", "autoFillLogin", "automaticRefresh", "automaticRefreshTime", "autoSubmit", "availableCredentials", "canAutoFill", "clearCache", "customJavaScript", "dashboardCredentialConnection", "dashboardCredentialConnectionID", "dashboardEmail", "dashboardHostUrl", "dashboardPassword", "loginPassword", "defaultDownloadPath", "delayedRefreshTime", "disableAutoFillOnNewTab", "disableAutoSubmit", "disableLoadingMessages", "disableSameOriginPolicy", "domain", "domainControlId", "enableAutoFillDelay", "enableKeyboardShortcuts", "enableWebBrowserExtension", "equivalentURLs", "force32Bit", "forceHttps", "formId", "ignoreCertificateAuthentication", "ignoreCertificateErrors", "isDashboardHost", "isPortalCustomCredentials", "isSafariBrowser", "languageCode", "mobileDomainControlId", "mobileFormId", "mobileOTPControlId", "mobilePasswordControlId", "mobileSubmitControlId", "mobileUserNameControlId", "noMerge", "onlySendPasswordInPasswordField", "openInNewWindow", "oTPAccount", "oTPApplication", "oTPControlId", "oTPCredentialId", "oTPKey", "oTPPrivateVaultSearchString", "oTPTimeStep", "overrideDefaultDownloadPath", "hostLoginPassword", "password", "passwordControlId", "privateSession", "promptForCredentials", "proxyCredentialConnectionGroup", "proxyCredentialConnectionID", "proxyCredentialDynamicDescription", "proxyCredentialDynamicValue", "proxyDomain", "proxyEnabled", "proxyExcludedList", "proxyPassword", "proxyPort", "proxyPromptForCredentials", "proxyUrl", "proxyUsername", "regularExpression", "resubmitTimeout", "rssChannel", "rssImportName", "rssUrl", "safeOTPKey", "safePassword", "safePasswordDashboard", "safeProxyPassword", "safeRssUrl", "sandboxProcess", "scriptErrorsSuppressed", "showFavicon", "showToolbar", "showUrl", "skipCredentialConfirmationBasicAuth", "submitControlId", "submitWithoutUserName", "url", "urlEncodeBasicAuthentication", "useBasicAuthentication", "useRegularExpression", "userName", "userNameControlId", "webBrowserValue", "webBrowsers", "zoomFactor", "canHideScriptErrors" };
	}
}
