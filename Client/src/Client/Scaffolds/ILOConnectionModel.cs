/*
 * Presents one ILOConnection to Cocoa bindings and KVO as an NSObject. A read of an exported key
 * goes to a getter, which forwards to the wrapped connection and returns a default when none is
 * wrapped. A write goes to a setter, which skips equal values, brackets the store with
 * WillChangeValue and DidChangeValue, then raises PropertyChanged.
 * AutomaticallyNotifiesObserversForKey turns off the runtime's own notification for those keys, so
 * each change is announced once. Two cached NSArray lists supply enum choices, and the write-only
 * Version and WebBrowser setters turn a chosen EnumValueModel back into an enum value on the
 * connection.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes an ILOConnection to Cocoa bindings. Each property is exported under a key and
	/// forwards to the wrapped connection, which holds all the settings; this object itself stores
	/// only the two cached choice lists. Change notifications are sent by hand in two forms: KVO
	/// through WillChangeValue and DidChangeValue, and the .NET PropertyChanged event.
	/// </summary>
	public class ILOConnectionModel : NSObject
	{
		/// <summary>
		/// Backing delegate for the PropertyChanged event; it is null while nobody is subscribed.
		/// </summary>
		PropertyChangedEventHandler PropertyChangedEventHandler;
		/// <summary>
		/// The object behind every exported value. Only the constructors assign it, so a model
		/// stays tied to one connection for its whole life. Code that changes the connection
		/// directly, not through this model, raises no KVO or PropertyChanged notification, and
		/// observers are not told of that change.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.ILOConnection ILOConnection;

		/// <summary>
		/// Used when the Objective-C runtime creates the managed object for a native instance. It
		/// starts with a newly constructed ILOConnection so the getters and setters have an object
		/// to work on.
		/// </summary>
		public ILOConnectionModel(IntPtr handle) : base(handle)
		{
			// The field is private and no member returns it. Values written through a model built
			// this way therefore live only in this new connection and can be read back only
			// through this model's getters.
			ILOConnection = new Daldevel.RemoteDesktopManager.Business.ILOConnection();
		}

		/// <summary>
		/// Keeps the connection passed in, so every setter writes straight into that object. If
		/// null is passed, the getters return their defaults and any setter throws a
		/// NullReferenceException.
		/// </summary>
		public ILOConnectionModel(Daldevel.RemoteDesktopManager.Business.ILOConnection iLOConnection)
		{
			// The reference is stored as is, with no copy. This model and the caller share one
			// object, so a setter's write is visible at once to anything else holding the same
			// connection.
			ILOConnection = iLOConnection;
		}

		/// <summary>
		/// Subscribers are combined into one multicast delegate. Adding the same handler twice
		/// makes it run twice per change, and each remove takes off one of those copies.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { PropertyChangedEventHandler += value; }
			remove { PropertyChangedEventHandler -= value; }
		}

		/// <summary>
		/// The null check is needed because the delegate is null when there are no subscribers. The
		/// name passed here is the C# property name, not the KVO key.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// Only the settable properties' setters call this, and only after their store.
			// Getters, the Version setter and the WebBrowser setter never raise PropertyChanged.
			if (PropertyChangedEventHandler != null)
			{
				// Handlers run synchronously on the thread that called the setter, after
				// DidChangeValue has been sent, so a handler that reads the property back sees the
				// new value.
				PropertyChangedEventHandler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Bindings and observers see this string, not the C# name. Renaming the property alone
		/// leaves bindings working, but changing the export means the WillChangeValue and
		/// DidChangeValue keys and the matching case in AutomaticallyNotifiesObserversForKey must
		/// change with it.
		/// </summary>
		[Export("alwaysLaunchOnProtocolRequest")]
		public bool AlwaysLaunchOnProtocolRequest
		{
			get
			{
				// This is the rule for every bool and int getter: with no wrapped connection, a
				// bool reads false and an int reads 0. A missing connection therefore looks the
				// same as a stored false or 0.
				if(ILOConnection == null)
					return false;

				return ILOConnection.AlwaysLaunchOnProtocolRequest;
			}
			set
			{
				// This is the rule for every setter below: nothing happens when the value is
				// unchanged, so assigning the same value again raises no KVO or PropertyChanged
				// notification. Unlike the getters, the setters do not check ILOConnection for
				// null. The model must wrap a connection before any setter runs.
				if (ILOConnection.AlwaysLaunchOnProtocolRequest != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, both
					// with the same key as the Export attribute, so observers can read the old and
					// new values. A key that differs from the export reaches no observer of this
					// property. These calls are only correct because
					// AutomaticallyNotifiesObserversForKey returns false for this key.
					WillChangeValue("alwaysLaunchOnProtocolRequest");
					ILOConnection.AlwaysLaunchOnProtocolRequest = value;
					DidChangeValue("alwaysLaunchOnProtocolRequest");
					// The .NET event carries the C# property name, while KVO uses the exported
					// key. Each export is the property name with only its first letter lowered.
					// For example, OTPAccount becomes "oTPAccount" and ProxyCredentialConnectionID
					// becomes "proxyCredentialConnectionID".
					OnPropertyChanged("AlwaysLaunchOnProtocolRequest");
				}
			}
		}

		/// <summary>
		/// The setter does no range check, so 0 or a negative delay reaches the connection
		/// unchanged. It is notified on its own key only: observers of enableAutoFillDelay hear
		/// nothing when this value changes, and the reverse holds too.
		/// </summary>
		[Export("autoFillDelay")]
		public int AutoFillDelay
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.AutoFillDelay;
			}
			set
			{
				// For an int the test is plain numeric equality. Moving from 5 to 5 does nothing;
				// moving from 5 to 6 sends one will/did pair and one PropertyChanged event.
				if (ILOConnection.AutoFillDelay != value)
				{
					WillChangeValue("autoFillDelay");
					ILOConnection.AutoFillDelay = value;
					DidChangeValue("autoFillDelay");
					OnPropertyChanged("AutoFillDelay");
				}
			}
		}

		[Export("autoFillLogin")]
		public bool AutoFillLogin
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.AutoFillLogin;
			}
			set
			{
				if (ILOConnection.AutoFillLogin != value)
				{
					WillChangeValue("autoFillLogin");
					ILOConnection.AutoFillLogin = value;
					DidChangeValue("autoFillLogin");
					OnPropertyChanged("AutoFillLogin");
				}
			}
		}

		[Export("automaticRefresh")]
		public bool AutomaticRefresh
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.AutomaticRefresh;
			}
			set
			{
				if (ILOConnection.AutomaticRefresh != value)
				{
					WillChangeValue("automaticRefresh");
					ILOConnection.AutomaticRefresh = value;
					DidChangeValue("automaticRefresh");
					OnPropertyChanged("AutomaticRefresh");
				}
			}
		}

		/// <summary>
		/// Independent of AutomaticRefresh in this model. A time written while that flag is false
		/// is still stored and notified like any other change.
		/// </summary>
		[Export("automaticRefreshTime")]
		public int AutomaticRefreshTime
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.AutomaticRefreshTime;
			}
			set
			{
				if (ILOConnection.AutomaticRefreshTime != value)
				{
					WillChangeValue("automaticRefreshTime");
					ILOConnection.AutomaticRefreshTime = value;
					DidChangeValue("automaticRefreshTime");
					OnPropertyChanged("AutomaticRefreshTime");
				}
			}
		}

		[Export("autoSubmit")]
		public bool AutoSubmit
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.AutoSubmit;
			}
			set
			{
				if (ILOConnection.AutoSubmit != value)
				{
					WillChangeValue("autoSubmit");
					ILOConnection.AutoSubmit = value;
					DidChangeValue("autoSubmit");
					OnPropertyChanged("AutoSubmit");
				}
			}
		}

		/// <summary>
		/// Read-only. The value comes from the wrapped connection, and this class raises no
		/// notification when it changes.
		/// </summary>
		[Export("canAutoFill")]
		public bool CanAutoFill
		{
			// Its key is not in the switch of AutomaticallyNotifiesObserversForKey, so it keeps
			// automatic notification, but that only fires through a setter and there is none. If
			// the connection computes this value from other settings, a binding on canAutoFill
			// does not refresh when those settings change through this model.
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.CanAutoFill;
			}
		}

		[Export("clearCache")]
		public bool ClearCache
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ClearCache;
			}
			set
			{
				if (ILOConnection.ClearCache != value)
				{
					WillChangeValue("clearCache");
					ILOConnection.ClearCache = value;
					DidChangeValue("clearCache");
					OnPropertyChanged("ClearCache");
				}
			}
		}

		[Export("customJavaScript")]
		public string CustomJavaScript
		{
			get
			{
				if(ILOConnection == null)
					return null;

				// This is the rule for every string getter: a stored null is reported as "". With
				// no wrapped connection at all, the getter returns null instead, so a binding sees
				// null only when this model wraps nothing.
				return ILOConnection.CustomJavaScript == null ? string.Empty : ILOConnection.CustomJavaScript;
			}
			set
			{
				// This compares against the raw stored value, not the "" the getter reports. For
				// example, say the stored value is null, so the getter shows "", and a binding
				// writes "" back. Because "" != null is true, null is replaced by "" and observers
				// are told of a change, although the shown value stays "". Writing null over a
				// stored "" behaves the same way in reverse.
				if (ILOConnection.CustomJavaScript != value)
				{
					WillChangeValue("customJavaScript");
					ILOConnection.CustomJavaScript = value;
					DidChangeValue("customJavaScript");
					OnPropertyChanged("CustomJavaScript");
				}
			}
		}

		[Export("defaultDownloadPath")]
		public string DefaultDownloadPath
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.DefaultDownloadPath == null ? string.Empty : ILOConnection.DefaultDownloadPath;
			}
			set
			{
				// Separate from OverrideDefaultDownloadPath: a path is stored and notified even
				// while that flag is false. The text is not checked for existence or format here.
				if (ILOConnection.DefaultDownloadPath != value)
				{
					WillChangeValue("defaultDownloadPath");
					ILOConnection.DefaultDownloadPath = value;
					DidChangeValue("defaultDownloadPath");
					OnPropertyChanged("DefaultDownloadPath");
				}
			}
		}

		[Export("delayedRefreshTime")]
		public int DelayedRefreshTime
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.DelayedRefreshTime;
			}
			set
			{
				if (ILOConnection.DelayedRefreshTime != value)
				{
					WillChangeValue("delayedRefreshTime");
					ILOConnection.DelayedRefreshTime = value;
					DidChangeValue("delayedRefreshTime");
					OnPropertyChanged("DelayedRefreshTime");
				}
			}
		}

		[Export("disableAutoFillOnNewTab")]
		public bool DisableAutoFillOnNewTab
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.DisableAutoFillOnNewTab;
			}
			set
			{
				if (ILOConnection.DisableAutoFillOnNewTab != value)
				{
					WillChangeValue("disableAutoFillOnNewTab");
					ILOConnection.DisableAutoFillOnNewTab = value;
					DidChangeValue("disableAutoFillOnNewTab");
					OnPropertyChanged("DisableAutoFillOnNewTab");
				}
			}
		}

		[Export("disableAutoSubmit")]
		public bool DisableAutoSubmit
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.DisableAutoSubmit;
			}
			set
			{
				if (ILOConnection.DisableAutoSubmit != value)
				{
					WillChangeValue("disableAutoSubmit");
					ILOConnection.DisableAutoSubmit = value;
					DidChangeValue("disableAutoSubmit");
					OnPropertyChanged("DisableAutoSubmit");
				}
			}
		}

		[Export("disableLoadingMessages")]
		public bool DisableLoadingMessages
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.DisableLoadingMessages;
			}
			set
			{
				if (ILOConnection.DisableLoadingMessages != value)
				{
					WillChangeValue("disableLoadingMessages");
					ILOConnection.DisableLoadingMessages = value;
					DidChangeValue("disableLoadingMessages");
					OnPropertyChanged("DisableLoadingMessages");
				}
			}
		}

		/// <summary>
		/// Each of the Disable flags is stored and notified on its own key; setting one never
		/// changes another.
		/// </summary>
		[Export("disableSameOriginPolicy")]
		public bool DisableSameOriginPolicy
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.DisableSameOriginPolicy;
			}
			set
			{
				if (ILOConnection.DisableSameOriginPolicy != value)
				{
					WillChangeValue("disableSameOriginPolicy");
					ILOConnection.DisableSameOriginPolicy = value;
					DidChangeValue("disableSameOriginPolicy");
					OnPropertyChanged("DisableSameOriginPolicy");
				}
			}
		}

		[Export("domain")]
		public string Domain
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.Domain == null ? string.Empty : ILOConnection.Domain;
			}
			set
			{
				// String != is an ordinal, case-sensitive comparison. Changing "corp" to "CORP"
				// counts as a change and notifies, while writing the same "corp" again does
				// nothing.
				if (ILOConnection.Domain != value)
				{
					WillChangeValue("domain");
					ILOConnection.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}

		[Export("domainControlId")]
		public string DomainControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.DomainControlId == null ? string.Empty : ILOConnection.DomainControlId;
			}
			set
			{
				if (ILOConnection.DomainControlId != value)
				{
					WillChangeValue("domainControlId");
					ILOConnection.DomainControlId = value;
					DidChangeValue("domainControlId");
					OnPropertyChanged("DomainControlId");
				}
			}
		}

		[Export("enableAutoFillDelay")]
		public bool EnableAutoFillDelay
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.EnableAutoFillDelay;
			}
			set
			{
				if (ILOConnection.EnableAutoFillDelay != value)
				{
					WillChangeValue("enableAutoFillDelay");
					ILOConnection.EnableAutoFillDelay = value;
					DidChangeValue("enableAutoFillDelay");
					OnPropertyChanged("EnableAutoFillDelay");
				}
			}
		}

		[Export("enableKeyboardShortcuts")]
		public bool EnableKeyboardShortcuts
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.EnableKeyboardShortcuts;
			}
			set
			{
				if (ILOConnection.EnableKeyboardShortcuts != value)
				{
					WillChangeValue("enableKeyboardShortcuts");
					ILOConnection.EnableKeyboardShortcuts = value;
					DidChangeValue("enableKeyboardShortcuts");
					OnPropertyChanged("EnableKeyboardShortcuts");
				}
			}
		}

		[Export("enableWebBrowserExtension")]
		public bool EnableWebBrowserExtension
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.EnableWebBrowserExtension;
			}
			set
			{
				if (ILOConnection.EnableWebBrowserExtension != value)
				{
					WillChangeValue("enableWebBrowserExtension");
					ILOConnection.EnableWebBrowserExtension = value;
					DidChangeValue("enableWebBrowserExtension");
					OnPropertyChanged("EnableWebBrowserExtension");
				}
			}
		}

		/// <summary>
		/// Held as a single string in whatever list format the connection expects. This model
		/// neither splits nor validates it.
		/// </summary>
		[Export("equivalentURLs")]
		public string EquivalentURLs
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.EquivalentURLs == null ? string.Empty : ILOConnection.EquivalentURLs;
			}
			set
			{
				if (ILOConnection.EquivalentURLs != value)
				{
					WillChangeValue("equivalentURLs");
					ILOConnection.EquivalentURLs = value;
					DidChangeValue("equivalentURLs");
					OnPropertyChanged("EquivalentURLs");
				}
			}
		}

		[Export("force32Bit")]
		public bool Force32Bit
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.Force32Bit;
			}
			set
			{
				if (ILOConnection.Force32Bit != value)
				{
					WillChangeValue("force32Bit");
					ILOConnection.Force32Bit = value;
					DidChangeValue("force32Bit");
					OnPropertyChanged("Force32Bit");
				}
			}
		}

		[Export("forceHttps")]
		public bool ForceHttps
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ForceHttps;
			}
			set
			{
				if (ILOConnection.ForceHttps != value)
				{
					WillChangeValue("forceHttps");
					ILOConnection.ForceHttps = value;
					DidChangeValue("forceHttps");
					OnPropertyChanged("ForceHttps");
				}
			}
		}

		/// <summary>
		/// Read-only here, while OverrideFormId and MobileFormId have setters. Like the other
		/// string getters, it reports a stored null as "".
		/// </summary>
		[Export("formId")]
		public string FormId
		{
			// With no setter, a write to formId finds no exported setter to call. Editable form
			// ids go through overrideFormId or mobileFormId.
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.FormId == null ? string.Empty : ILOConnection.FormId;
			}
		}

		/// <summary>
		/// IgnoreCertificateAuthentication and IgnoreCertificateErrors are distinct keys. Setting
		/// one leaves the other as it was and notifies only its own observers.
		/// </summary>
		[Export("ignoreCertificateAuthentication")]
		public bool IgnoreCertificateAuthentication
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.IgnoreCertificateAuthentication;
			}
			set
			{
				if (ILOConnection.IgnoreCertificateAuthentication != value)
				{
					WillChangeValue("ignoreCertificateAuthentication");
					ILOConnection.IgnoreCertificateAuthentication = value;
					DidChangeValue("ignoreCertificateAuthentication");
					OnPropertyChanged("IgnoreCertificateAuthentication");
				}
			}
		}

		[Export("ignoreCertificateErrors")]
		public bool IgnoreCertificateErrors
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.IgnoreCertificateErrors;
			}
			set
			{
				if (ILOConnection.IgnoreCertificateErrors != value)
				{
					WillChangeValue("ignoreCertificateErrors");
					ILOConnection.IgnoreCertificateErrors = value;
					DidChangeValue("ignoreCertificateErrors");
					OnPropertyChanged("IgnoreCertificateErrors");
				}
			}
		}

		/// <summary>
		/// Any text is accepted, including a code that matches no language. Only a change by
		/// ordinal string comparison triggers notification.
		/// </summary>
		[Export("languageCode")]
		public string LanguageCode
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.LanguageCode == null ? string.Empty : ILOConnection.LanguageCode;
			}
			set
			{
				if (ILOConnection.LanguageCode != value)
				{
					WillChangeValue("languageCode");
					ILOConnection.LanguageCode = value;
					DidChangeValue("languageCode");
					OnPropertyChanged("LanguageCode");
				}
			}
		}
		/// <summary>
		/// The mobile control ids are kept apart from DomainControlId and the override ids. This
		/// model never copies one into another.
		/// </summary>
		[Export("mobileDomainControlId")]
		public string MobileDomainControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.MobileDomainControlId == null ? string.Empty : ILOConnection.MobileDomainControlId;
			}
			set
			{
				if (ILOConnection.MobileDomainControlId != value)
				{
					WillChangeValue("mobileDomainControlId");
					ILOConnection.MobileDomainControlId = value;
					DidChangeValue("mobileDomainControlId");
					OnPropertyChanged("MobileDomainControlId");
				}
			}
		}

		[Export("mobileFormId")]
		public string MobileFormId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.MobileFormId == null ? string.Empty : ILOConnection.MobileFormId;
			}
			set
			{
				if (ILOConnection.MobileFormId != value)
				{
					WillChangeValue("mobileFormId");
					ILOConnection.MobileFormId = value;
					DidChangeValue("mobileFormId");
					OnPropertyChanged("MobileFormId");
				}
			}
		}

		[Export("mobileOTPControlId")]
		public string MobileOTPControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.MobileOTPControlId == null ? string.Empty : ILOConnection.MobileOTPControlId;
			}
			set
			{
				if (ILOConnection.MobileOTPControlId != value)
				{
					WillChangeValue("mobileOTPControlId");
					ILOConnection.MobileOTPControlId = value;
					DidChangeValue("mobileOTPControlId");
					OnPropertyChanged("MobileOTPControlId");
				}
			}
		}
		[Export("mobilePasswordControlId")]
		public string MobilePasswordControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.MobilePasswordControlId == null ? string.Empty : ILOConnection.MobilePasswordControlId;
			}
			set
			{
				if (ILOConnection.MobilePasswordControlId != value)
				{
					WillChangeValue("mobilePasswordControlId");
					ILOConnection.MobilePasswordControlId = value;
					DidChangeValue("mobilePasswordControlId");
					OnPropertyChanged("MobilePasswordControlId");
				}
			}
		}

		[Export("mobileSubmitControlId")]
		public string MobileSubmitControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.MobileSubmitControlId == null ? string.Empty : ILOConnection.MobileSubmitControlId;
			}
			set
			{
				if (ILOConnection.MobileSubmitControlId != value)
				{
					WillChangeValue("mobileSubmitControlId");
					ILOConnection.MobileSubmitControlId = value;
					DidChangeValue("mobileSubmitControlId");
					OnPropertyChanged("MobileSubmitControlId");
				}
			}
		}

		[Export("mobileUserNameControlId")]
		public string MobileUserNameControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.MobileUserNameControlId == null ? string.Empty : ILOConnection.MobileUserNameControlId;
			}
			set
			{
				if (ILOConnection.MobileUserNameControlId != value)
				{
					WillChangeValue("mobileUserNameControlId");
					ILOConnection.MobileUserNameControlId = value;
					DidChangeValue("mobileUserNameControlId");
					OnPropertyChanged("MobileUserNameControlId");
				}
			}
		}

		[Export("noMerge")]
		public bool NoMerge
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.NoMerge;
			}
			set
			{
				if (ILOConnection.NoMerge != value)
				{
					WillChangeValue("noMerge");
					ILOConnection.NoMerge = value;
					DidChangeValue("noMerge");
					OnPropertyChanged("NoMerge");
				}
			}
		}

		[Export("onlySendPasswordInPasswordField")]
		public bool OnlySendPasswordInPasswordField
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.OnlySendPasswordInPasswordField;
			}
			set
			{
				if (ILOConnection.OnlySendPasswordInPasswordField != value)
				{
					WillChangeValue("onlySendPasswordInPasswordField");
					ILOConnection.OnlySendPasswordInPasswordField = value;
					DidChangeValue("onlySendPasswordInPasswordField");
					OnPropertyChanged("OnlySendPasswordInPasswordField");
				}
			}
		}

		[Export("openInNewWindow")]
		public bool OpenInNewWindow
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.OpenInNewWindow;
			}
			set
			{
				if (ILOConnection.OpenInNewWindow != value)
				{
					WillChangeValue("openInNewWindow");
					ILOConnection.OpenInNewWindow = value;
					DidChangeValue("openInNewWindow");
					OnPropertyChanged("OpenInNewWindow");
				}
			}
		}

		[Export("oTPAccount")]
		public string OTPAccount
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OTPAccount == null ? string.Empty : ILOConnection.OTPAccount;
			}
			set
			{
				if (ILOConnection.OTPAccount != value)
				{
					WillChangeValue("oTPAccount");
					ILOConnection.OTPAccount = value;
					DidChangeValue("oTPAccount");
					OnPropertyChanged("OTPAccount");
				}
			}
		}

		[Export("oTPApplication")]
		public string OTPApplication
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OTPApplication == null ? string.Empty : ILOConnection.OTPApplication;
			}
			set
			{
				if (ILOConnection.OTPApplication != value)
				{
					WillChangeValue("oTPApplication");
					ILOConnection.OTPApplication = value;
					DidChangeValue("oTPApplication");
					OnPropertyChanged("OTPApplication");
				}
			}
		}

		[Export("oTPControlId")]
		public string OTPControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OTPControlId == null ? string.Empty : ILOConnection.OTPControlId;
			}
			set
			{
				if (ILOConnection.OTPControlId != value)
				{
					WillChangeValue("oTPControlId");
					ILOConnection.OTPControlId = value;
					DidChangeValue("oTPControlId");
					OnPropertyChanged("OTPControlId");
				}
			}
		}

		[Export("oTPCredentialId")]
		public string OTPCredentialId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OTPCredentialId == null ? string.Empty : ILOConnection.OTPCredentialId;
			}
			set
			{
				if (ILOConnection.OTPCredentialId != value)
				{
					WillChangeValue("oTPCredentialId");
					ILOConnection.OTPCredentialId = value;
					DidChangeValue("oTPCredentialId");
					OnPropertyChanged("OTPCredentialId");
				}
			}
		}
		/// <summary>
		/// OTPKey and SafeOTPKey are separate keys with separate notifications. Setting one does
		/// not tell observers of the other, even if the connection keeps the two in step.
		/// </summary>
		[Export("oTPKey")]
		public string OTPKey
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OTPKey == null ? string.Empty : ILOConnection.OTPKey;
			}
			set
			{
				if (ILOConnection.OTPKey != value)
				{
					WillChangeValue("oTPKey");
					ILOConnection.OTPKey = value;
					DidChangeValue("oTPKey");
					OnPropertyChanged("OTPKey");
				}
			}
		}

		[Export("oTPPrivateVaultSearchString")]
		public string OTPPrivateVaultSearchString
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OTPPrivateVaultSearchString == null ? string.Empty : ILOConnection.OTPPrivateVaultSearchString;
			}
			set
			{
				if (ILOConnection.OTPPrivateVaultSearchString != value)
				{
					WillChangeValue("oTPPrivateVaultSearchString");
					ILOConnection.OTPPrivateVaultSearchString = value;
					DidChangeValue("oTPPrivateVaultSearchString");
					OnPropertyChanged("OTPPrivateVaultSearchString");
				}
			}
		}

		/// <summary>
		/// Stored without validation, so 0 or a negative time step reaches the connection as is.
		/// </summary>
		[Export("oTPTimeStep")]
		public int OTPTimeStep
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.OTPTimeStep;
			}
			set
			{
				// With OTPTimeStep at 30, writing 30 again does nothing, while writing 60 sends
				// one will/did pair for oTPTimeStep and one PropertyChanged event.
				if (ILOConnection.OTPTimeStep != value)
				{
					WillChangeValue("oTPTimeStep");
					ILOConnection.OTPTimeStep = value;
					DidChangeValue("oTPTimeStep");
					OnPropertyChanged("OTPTimeStep");
				}
			}
		}

		[Export("overrideDefaultDownloadPath")]
		public bool OverrideDefaultDownloadPath
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.OverrideDefaultDownloadPath;
			}
			set
			{
				if (ILOConnection.OverrideDefaultDownloadPath != value)
				{
					WillChangeValue("overrideDefaultDownloadPath");
					ILOConnection.OverrideDefaultDownloadPath = value;
					DidChangeValue("overrideDefaultDownloadPath");
					OnPropertyChanged("OverrideDefaultDownloadPath");
				}
			}
		}

		/// <summary>
		/// Changing an override raises no notification for formId. If the connection derives FormId
		/// from this value, a binding on formId keeps showing its old value.
		/// </summary>
		[Export("overrideFormId")]
		public string OverrideFormId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OverrideFormId == null ? string.Empty : ILOConnection.OverrideFormId;
			}
			set
			{
				if (ILOConnection.OverrideFormId != value)
				{
					WillChangeValue("overrideFormId");
					ILOConnection.OverrideFormId = value;
					DidChangeValue("overrideFormId");
					OnPropertyChanged("OverrideFormId");
				}
			}
		}

		[Export("overridePasswordControlId")]
		public string OverridePasswordControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OverridePasswordControlId == null ? string.Empty : ILOConnection.OverridePasswordControlId;
			}
			set
			{
				if (ILOConnection.OverridePasswordControlId != value)
				{
					WillChangeValue("overridePasswordControlId");
					ILOConnection.OverridePasswordControlId = value;
					DidChangeValue("overridePasswordControlId");
					OnPropertyChanged("OverridePasswordControlId");
				}
			}
		}

		[Export("overrideSubmitControlId")]
		public string OverrideSubmitControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OverrideSubmitControlId == null ? string.Empty : ILOConnection.OverrideSubmitControlId;
			}
			set
			{
				if (ILOConnection.OverrideSubmitControlId != value)
				{
					WillChangeValue("overrideSubmitControlId");
					ILOConnection.OverrideSubmitControlId = value;
					DidChangeValue("overrideSubmitControlId");
					OnPropertyChanged("OverrideSubmitControlId");
				}
			}
		}

		/// <summary>
		/// The key spells Username with a lower-case n, unlike userNameControlId and
		/// mobileUserNameControlId. KVC keys are case-sensitive, so a binding must use this exact
		/// spelling.
		/// </summary>
		[Export("overrideUsernameControlId")]
		public string OverrideUsernameControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.OverrideUsernameControlId == null ? string.Empty : ILOConnection.OverrideUsernameControlId;
			}
			set
			{
				if (ILOConnection.OverrideUsernameControlId != value)
				{
					WillChangeValue("overrideUsernameControlId");
					ILOConnection.OverrideUsernameControlId = value;
					DidChangeValue("overrideUsernameControlId");
					OnPropertyChanged("OverrideUsernameControlId");
				}
			}
		}

		/// <summary>
		/// The getter hands the stored text, as is, to any binding that reads password. Writing it
		/// notifies only the password key; observers of safePassword hear nothing from this setter.
		/// </summary>
		[Export("password")]
		public string Password
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.Password == null ? string.Empty : ILOConnection.Password;
			}
			set
			{
				if (ILOConnection.Password != value)
				{
					WillChangeValue("password");
					ILOConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		/// <summary>
		/// Read-only. OverridePasswordControlId and MobilePasswordControlId are the settable
		/// counterparts.
		/// </summary>
		[Export("passwordControlId")]
		public string PasswordControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.PasswordControlId == null ? string.Empty : ILOConnection.PasswordControlId;
			}
		}

		[Export("privateSession")]
		public bool PrivateSession
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.PrivateSession;
			}
			set
			{
				if (ILOConnection.PrivateSession != value)
				{
					WillChangeValue("privateSession");
					ILOConnection.PrivateSession = value;
					DidChangeValue("privateSession");
					OnPropertyChanged("PrivateSession");
				}
			}
		}

		[Export("promptForCredentials")]
		public bool PromptForCredentials
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.PromptForCredentials;
			}
			set
			{
				if (ILOConnection.PromptForCredentials != value)
				{
					WillChangeValue("promptForCredentials");
					ILOConnection.PromptForCredentials = value;
					DidChangeValue("promptForCredentials");
					OnPropertyChanged("PromptForCredentials");
				}
			}
		}

		/// <summary>
		/// The four proxyCredential keys are independent here. Changing ProxyCredentialConnectionID
		/// does not clear or update the group, description or value, so a caller that wants them
		/// consistent must set each one.
		/// </summary>
		[Export("proxyCredentialConnectionGroup")]
		public string ProxyCredentialConnectionGroup
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyCredentialConnectionGroup == null ? string.Empty : ILOConnection.ProxyCredentialConnectionGroup;
			}
			set
			{
				if (ILOConnection.ProxyCredentialConnectionGroup != value)
				{
					WillChangeValue("proxyCredentialConnectionGroup");
					ILOConnection.ProxyCredentialConnectionGroup = value;
					DidChangeValue("proxyCredentialConnectionGroup");
					OnPropertyChanged("ProxyCredentialConnectionGroup");
				}
			}
		}

		/// <summary>
		/// This key ends in upper-case ID, while the control id keys end in Id. Because keys are
		/// case-sensitive, a binding must match each spelling exactly.
		/// </summary>
		[Export("proxyCredentialConnectionID")]
		public string ProxyCredentialConnectionID
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyCredentialConnectionID == null ? string.Empty : ILOConnection.ProxyCredentialConnectionID;
			}
			set
			{
				if (ILOConnection.ProxyCredentialConnectionID != value)
				{
					WillChangeValue("proxyCredentialConnectionID");
					ILOConnection.ProxyCredentialConnectionID = value;
					DidChangeValue("proxyCredentialConnectionID");
					OnPropertyChanged("ProxyCredentialConnectionID");
				}
			}
		}

		[Export("proxyCredentialDynamicDescription")]
		public string ProxyCredentialDynamicDescription
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyCredentialDynamicDescription == null ? string.Empty : ILOConnection.ProxyCredentialDynamicDescription;
			}
			set
			{
				if (ILOConnection.ProxyCredentialDynamicDescription != value)
				{
					WillChangeValue("proxyCredentialDynamicDescription");
					ILOConnection.ProxyCredentialDynamicDescription = value;
					DidChangeValue("proxyCredentialDynamicDescription");
					OnPropertyChanged("ProxyCredentialDynamicDescription");
				}
			}
		}

		[Export("proxyCredentialDynamicValue")]
		public string ProxyCredentialDynamicValue
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyCredentialDynamicValue == null ? string.Empty : ILOConnection.ProxyCredentialDynamicValue;
			}
			set
			{
				if (ILOConnection.ProxyCredentialDynamicValue != value)
				{
					WillChangeValue("proxyCredentialDynamicValue");
					ILOConnection.ProxyCredentialDynamicValue = value;
					DidChangeValue("proxyCredentialDynamicValue");
					OnPropertyChanged("ProxyCredentialDynamicValue");
				}
			}
		}

		[Export("proxyDomain")]
		public string ProxyDomain
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyDomain == null ? string.Empty : ILOConnection.ProxyDomain;
			}
			set
			{
				if (ILOConnection.ProxyDomain != value)
				{
					WillChangeValue("proxyDomain");
					ILOConnection.ProxyDomain = value;
					DidChangeValue("proxyDomain");
					OnPropertyChanged("ProxyDomain");
				}
			}
		}

		/// <summary>
		/// Turning the proxy off leaves ProxyUrl, ProxyPort, ProxyUsername and ProxyPassword as
		/// they were. Only the flag changes.
		/// </summary>
		[Export("proxyEnabled")]
		public bool ProxyEnabled
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ProxyEnabled;
			}
			set
			{
				if (ILOConnection.ProxyEnabled != value)
				{
					WillChangeValue("proxyEnabled");
					ILOConnection.ProxyEnabled = value;
					DidChangeValue("proxyEnabled");
					OnPropertyChanged("ProxyEnabled");
				}
			}
		}

		/// <summary>
		/// Kept as one string. No splitting, trimming or deduplication is done here, so any list
		/// format must already be present in the text.
		/// </summary>
		[Export("proxyExcludedList")]
		public string ProxyExcludedList
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyExcludedList == null ? string.Empty : ILOConnection.ProxyExcludedList;
			}
			set
			{
				if (ILOConnection.ProxyExcludedList != value)
				{
					WillChangeValue("proxyExcludedList");
					ILOConnection.ProxyExcludedList = value;
					DidChangeValue("proxyExcludedList");
					OnPropertyChanged("ProxyExcludedList");
				}
			}
		}

		/// <summary>
		/// ProxyPassword and SafeProxyPassword are notified separately. Writing one raises nothing
		/// for the other's observers.
		/// </summary>
		[Export("proxyPassword")]
		public string ProxyPassword
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyPassword == null ? string.Empty : ILOConnection.ProxyPassword;
			}
			set
			{
				if (ILOConnection.ProxyPassword != value)
				{
					WillChangeValue("proxyPassword");
					ILOConnection.ProxyPassword = value;
					DidChangeValue("proxyPassword");
					OnPropertyChanged("ProxyPassword");
				}
			}
		}

		/// <summary>
		/// The setter does no range check. Writing 70000 or -1 stores that number and notifies,
		/// just as a value such as 8080 would.
		/// </summary>
		[Export("proxyPort")]
		public int ProxyPort
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.ProxyPort;
			}
			set
			{
				if (ILOConnection.ProxyPort != value)
				{
					WillChangeValue("proxyPort");
					ILOConnection.ProxyPort = value;
					DidChangeValue("proxyPort");
					OnPropertyChanged("ProxyPort");
				}
			}
		}

		[Export("proxyPromptForCredentials")]
		public bool ProxyPromptForCredentials
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ProxyPromptForCredentials;
			}
			set
			{
				if (ILOConnection.ProxyPromptForCredentials != value)
				{
					WillChangeValue("proxyPromptForCredentials");
					ILOConnection.ProxyPromptForCredentials = value;
					DidChangeValue("proxyPromptForCredentials");
					OnPropertyChanged("ProxyPromptForCredentials");
				}
			}
		}

		[Export("proxyUrl")]
		public string ProxyUrl
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyUrl == null ? string.Empty : ILOConnection.ProxyUrl;
			}
			set
			{
				if (ILOConnection.ProxyUrl != value)
				{
					WillChangeValue("proxyUrl");
					ILOConnection.ProxyUrl = value;
					DidChangeValue("proxyUrl");
					OnPropertyChanged("ProxyUrl");
				}
			}
		}

		[Export("proxyUsername")]
		public string ProxyUsername
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.ProxyUsername == null ? string.Empty : ILOConnection.ProxyUsername;
			}
			set
			{
				if (ILOConnection.ProxyUsername != value)
				{
					WillChangeValue("proxyUsername");
					ILOConnection.ProxyUsername = value;
					DidChangeValue("proxyUsername");
					OnPropertyChanged("ProxyUsername");
				}
			}
		}

		/// <summary>
		/// Stored as plain text. The pattern is not compiled or checked here, so an invalid
		/// expression is accepted without error. UseRegularExpression is set on its own and does
		/// not depend on this value.
		/// </summary>
		[Export("regularExpression")]
		public string RegularExpression
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.RegularExpression == null ? string.Empty : ILOConnection.RegularExpression;
			}
			set
			{
				if (ILOConnection.RegularExpression != value)
				{
					WillChangeValue("regularExpression");
					ILOConnection.RegularExpression = value;
					DidChangeValue("regularExpression");
					OnPropertyChanged("RegularExpression");
				}
			}
		}

		/// <summary>
		/// No bounds are applied, so 0 and negative timeouts are stored as written.
		/// </summary>
		[Export("resubmitTimeout")]
		public int ResubmitTimeout
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.ResubmitTimeout;
			}
			set
			{
				if (ILOConnection.ResubmitTimeout != value)
				{
					WillChangeValue("resubmitTimeout");
					ILOConnection.ResubmitTimeout = value;
					DidChangeValue("resubmitTimeout");
					OnPropertyChanged("ResubmitTimeout");
				}
			}
		}

		/// <summary>
		/// SafeOTPKey, SafePassword and SafeProxyPassword have setters like the other strings, so a
		/// binding can write them directly, and each is notified only on its own key.
		/// </summary>
		[Export("safeOTPKey")]
		public string SafeOTPKey
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.SafeOTPKey == null ? string.Empty : ILOConnection.SafeOTPKey;
			}
			set
			{
				if (ILOConnection.SafeOTPKey != value)
				{
					WillChangeValue("safeOTPKey");
					ILOConnection.SafeOTPKey = value;
					DidChangeValue("safeOTPKey");
					OnPropertyChanged("SafeOTPKey");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.SafePassword == null ? string.Empty : ILOConnection.SafePassword;
			}
			set
			{
				if (ILOConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					ILOConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("safeProxyPassword")]
		public string SafeProxyPassword
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.SafeProxyPassword == null ? string.Empty : ILOConnection.SafeProxyPassword;
			}
			set
			{
				if (ILOConnection.SafeProxyPassword != value)
				{
					WillChangeValue("safeProxyPassword");
					ILOConnection.SafeProxyPassword = value;
					DidChangeValue("safeProxyPassword");
					OnPropertyChanged("SafeProxyPassword");
				}
			}
		}

		[Export("scriptErrorsSuppressed")]
		public bool ScriptErrorsSuppressed
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ScriptErrorsSuppressed;
			}
			set
			{
				if (ILOConnection.ScriptErrorsSuppressed != value)
				{
					WillChangeValue("scriptErrorsSuppressed");
					ILOConnection.ScriptErrorsSuppressed = value;
					DidChangeValue("scriptErrorsSuppressed");
					OnPropertyChanged("ScriptErrorsSuppressed");
				}
			}
		}

		[Export("showFavicon")]
		public bool ShowFavicon
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ShowFavicon;
			}
			set
			{
				if (ILOConnection.ShowFavicon != value)
				{
					WillChangeValue("showFavicon");
					ILOConnection.ShowFavicon = value;
					DidChangeValue("showFavicon");
					OnPropertyChanged("ShowFavicon");
				}
			}
		}

		/// <summary>
		/// ShowToolbar, ShowUrl and ShowFavicon are independent flags here. Turning one off leaves
		/// the others unchanged.
		/// </summary>
		[Export("showToolbar")]
		public bool ShowToolbar
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ShowToolbar;
			}
			set
			{
				if (ILOConnection.ShowToolbar != value)
				{
					WillChangeValue("showToolbar");
					ILOConnection.ShowToolbar = value;
					DidChangeValue("showToolbar");
					OnPropertyChanged("ShowToolbar");
				}
			}
		}

		[Export("showUrl")]
		public bool ShowUrl
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.ShowUrl;
			}
			set
			{
				if (ILOConnection.ShowUrl != value)
				{
					WillChangeValue("showUrl");
					ILOConnection.ShowUrl = value;
					DidChangeValue("showUrl");
					OnPropertyChanged("ShowUrl");
				}
			}
		}

		[Export("skipCredentialConfirmationBasicAuth")]
		public bool SkipCredentialConfirmationBasicAuth
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.SkipCredentialConfirmationBasicAuth;
			}
			set
			{
				if (ILOConnection.SkipCredentialConfirmationBasicAuth != value)
				{
					WillChangeValue("skipCredentialConfirmationBasicAuth");
					ILOConnection.SkipCredentialConfirmationBasicAuth = value;
					DidChangeValue("skipCredentialConfirmationBasicAuth");
					OnPropertyChanged("SkipCredentialConfirmationBasicAuth");
				}
			}
		}

		/// <summary>
		/// Read-only. OverrideSubmitControlId and MobileSubmitControlId are the settable
		/// counterparts.
		/// </summary>
		[Export("submitControlId")]
		public string SubmitControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.SubmitControlId == null ? string.Empty : ILOConnection.SubmitControlId;
			}
		}

		[Export("submitWithoutUserName")]
		public bool SubmitWithoutUserName
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.SubmitWithoutUserName;
			}
			set
			{
				if (ILOConnection.SubmitWithoutUserName != value)
				{
					WillChangeValue("submitWithoutUserName");
					ILOConnection.SubmitWithoutUserName = value;
					DidChangeValue("submitWithoutUserName");
					OnPropertyChanged("SubmitWithoutUserName");
				}
			}
		}

		/// <summary>
		/// The text is stored as typed, with no parsing, trimming or added scheme. A value with a
		/// trailing space and the same value without it are different strings, so switching between
		/// them notifies.
		/// </summary>
		[Export("url")]
		public string Url
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.Url == null ? string.Empty : ILOConnection.Url;
			}
			set
			{
				if (ILOConnection.Url != value)
				{
					WillChangeValue("url");
					ILOConnection.Url = value;
					DidChangeValue("url");
					OnPropertyChanged("Url");
				}
			}
		}
		/// <summary>
		/// Independent of UseBasicAuthentication in this model. Each flag is stored and notified on
		/// its own.
		/// </summary>
		[Export("urlEncodeBasicAuthentication")]
		public bool UrlEncodeBasicAuthentication
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.UrlEncodeBasicAuthentication;
			}
			set
			{
				if (ILOConnection.UrlEncodeBasicAuthentication != value)
				{
					WillChangeValue("urlEncodeBasicAuthentication");
					ILOConnection.UrlEncodeBasicAuthentication = value;
					DidChangeValue("urlEncodeBasicAuthentication");
					OnPropertyChanged("UrlEncodeBasicAuthentication");
				}
			}
		}

		[Export("useBasicAuthentication")]
		public bool UseBasicAuthentication
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.UseBasicAuthentication;
			}
			set
			{
				if (ILOConnection.UseBasicAuthentication != value)
				{
					WillChangeValue("useBasicAuthentication");
					ILOConnection.UseBasicAuthentication = value;
					DidChangeValue("useBasicAuthentication");
					OnPropertyChanged("UseBasicAuthentication");
				}
			}
		}

		[Export("useRegularExpression")]
		public bool UseRegularExpression
		{
			get
			{
				if(ILOConnection == null)
					return false;

				return ILOConnection.UseRegularExpression;
			}
			set
			{
				if (ILOConnection.UseRegularExpression != value)
				{
					WillChangeValue("useRegularExpression");
					ILOConnection.UseRegularExpression = value;
					DidChangeValue("useRegularExpression");
					OnPropertyChanged("UseRegularExpression");
				}
			}
		}

		/// <summary>
		/// Compared ordinally like every string. "Admin" and "admin" are different values, so
		/// changing the case alone notifies.
		/// </summary>
		[Export("userName")]
		public string UserName
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.UserName == null ? string.Empty : ILOConnection.UserName;
			}
			set
			{
				if (ILOConnection.UserName != value)
				{
					WillChangeValue("userName");
					ILOConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}
			}
		}

		/// <summary>
		/// Read-only. OverrideUsernameControlId and MobileUserNameControlId are the settable
		/// counterparts.
		/// </summary>
		[Export("userNameControlId")]
		public string UserNameControlId
		{
			get
			{
				if(ILOConnection == null)
					return null;

				return ILOConnection.UserNameControlId == null ? string.Empty : ILOConnection.UserNameControlId;
			}
		}

		/// <summary>
		/// An int with no bounds. Zero, negative and very large factors are stored and notified
		/// without any clamping.
		/// </summary>
		[Export("zoomFactor")]
		public int ZoomFactor
		{
			get
			{
				if(ILOConnection == null)
					return 0;

				return ILOConnection.ZoomFactor;
			}
			set
			{
				if (ILOConnection.ZoomFactor != value)
				{
					WillChangeValue("zoomFactor");
					ILOConnection.ZoomFactor = value;
					DidChangeValue("zoomFactor");
					OnPropertyChanged("ZoomFactor");
				}
			}
		}

		/// <summary>
		/// Called by the Objective-C runtime for each observed key to decide whether KVO wraps the
		/// exported setter with its own change notifications. Returning false leaves that job to
		/// the setter, and these setters call WillChangeValue and DidChangeValue themselves.
		/// Returning true for such a key would give every observer two notifications per change.
		/// Any new exported property whose setter sends its own notifications must have its key
		/// added to the switch below or to ExcludedKeys.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// This is an ordinal, case-sensitive match. Only the exact keys "version" and
			// "webBrowser" are caught here; "Version" would fall through to the switch and then to
			// true.
			if (ExcludedKeys != null && ExcludedKeys.Contains(key))
				return false;

			// Each case string must equal its Export key exactly, including the lowered first
			// letter. A key that is misspelled here falls through to the final return true, and
			// observers of that property then receive each change twice.
			switch (key)
			{
				case "alwaysLaunchOnProtocolRequest":
				case "autoFillDelay":
				case "autoFillLogin":
				case "automaticRefresh":
				case "automaticRefreshTime":
				case "autoSubmit":
				case "clearCache":
				case "customJavaScript":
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
				case "overrideFormId":
				case "overridePasswordControlId":
				case "overrideSubmitControlId":
				case "overrideUsernameControlId":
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
				case "safeOTPKey":
				case "safePassword":
				case "safeProxyPassword":
				case "scriptErrorsSuppressed":
				case "showFavicon":
				case "showToolbar":
				case "showUrl":
				case "skipCredentialConfirmationBasicAuth":
				case "submitWithoutUserName":
				case "url":
				case "urlEncodeBasicAuthentication":
				case "useBasicAuthentication":
				case "useRegularExpression":
				case "userName":
				case "zoomFactor":
					// Returning false makes the setters' own WillChangeValue and DidChangeValue
					// the only notification for these keys.
					return false;
			}

			// Keys not listed keep automatic notification. That includes the read-only keys
			// canAutoFill, formId, passwordControlId, submitControlId and userNameControlId. None
			// of them has a setter, so nothing in this class raises a notification when their
			// value changes in the wrapped connection.
			return true;
		}

		/// <summary>
		/// These keys are kept out of the switch, but their setters still send their own
		/// notifications. Both belong to the write-only EnumValueModel properties below.
		/// </summary>
		private static readonly string[] ExcludedKeys = new[] {"version","webBrowser",};

		/// <summary>
		/// Null until AvailableVersions is first read. No member clears it afterwards.
		/// </summary>
		NSArray _availableVersions;
		/// <summary>
		/// Read-only and not in the switch, so it keeps automatic notification. With no setter and
		/// a cached value, nothing ever triggers that notification.
		/// </summary>
		[Export("availableVersions")]
		public NSArray AvailableVersions
		{
			get
			{
				// The list is built on first read and cached for the life of this model. Later
				// reads return the same NSArray instance rather than a rebuilt one.
				if (_availableVersions == null)
				{
					// If GetEnumValues returns null, the field stays null and the next read calls
					// it again. The cache only holds once a non-null array comes back.
					_availableVersions = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ILOVersion>(null);
				}
				return _availableVersions;
			}
		}

		/// <summary>
		/// Null until AvailableWebBrowsers is first read, and never reset once filled.
		/// </summary>
		NSArray _availableWebBrowsers;
		[Export("availableWebBrowsers")]
		public NSArray AvailableWebBrowsers
		{
			get
			{
				// Built once and cached in the same way as AvailableVersions.
				if (_availableWebBrowsers == null)
				{
					// Retries on null in the same way as AvailableVersions. A non-null array is
					// then kept for the life of the model.
					_availableWebBrowsers = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.WebBrowserApplication>(null);
				}
				return _availableWebBrowsers;
			}
		}
	
		/// <summary>
		/// There is no getter, so neither C# code nor a binding can read the current version back
		/// through this key. The stored value lives only in ILOConnection.Version, which
		/// ComparerVersion reads to match a list entry.
		/// </summary>
		[Export("version")]
		public EnumValueModel Version
		{
			set
			{
				// Unlike the other setters, there is no equality check here. Observers of
				// "version" are notified on every assignment, even one that stores the same
				// version again. No PropertyChanged event is raised for this property.
				WillChangeValue("version");

				// A null model, or a number that is not a declared ILOVersion member, falls back
				// to default(ILOVersion). That default is the value 0 whether or not 0 is a
				// declared member. For example, a model whose Value is 99, when 99 is not
				// declared, stores 0.
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ILOVersion), value.Value))
				{
					ILOConnection.Version = default(Daldevel.RemoteDesktopManager.ILOVersion);
				}
				else
				{
					// The cast keeps the number unchanged. A model with Value 2 stores the
					// ILOVersion member whose value is 2, which IsDefined has just confirmed is
					// declared.
					ILOConnection.Version = (Daldevel.RemoteDesktopManager.ILOVersion)value.Value;
				}

			    DidChangeValue("version");
			}
		}

		/// <summary>
		/// Write-only like Version. The current browser can be read only from
		/// ILOConnection.WebBrowserApplication, which ComparerWebBrowser uses to match a list
		/// entry.
		/// </summary>
		[Export("webBrowser")]
		public EnumValueModel WebBrowser
		{
			set
			{
				// No equality check and no PropertyChanged event here, as in Version. Every
				// assignment notifies observers of "webBrowser".
				WillChangeValue("webBrowser");

				// Same fallback as Version: a null model or an undeclared number stores
				// default(WebBrowserApplication), the value 0.
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.WebBrowserApplication), value.Value))
				{
					ILOConnection.WebBrowserApplication = default(Daldevel.RemoteDesktopManager.WebBrowserApplication);
				}
				else
				{
					// The same direct cast: the checked number becomes the WebBrowserApplication
					// member with that value.
					ILOConnection.WebBrowserApplication = (Daldevel.RemoteDesktopManager.WebBrowserApplication)value.Value;
				}

			    DidChangeValue("webBrowser");
			}
		}

		/// <summary>
		/// Returns true when the entry's Value equals the stored version cast to Int32. For
		/// example, an entry with Value 2 matches when (Int32)ILOConnection.Version is 2. The match
		/// is by number alone.
		/// </summary>
		bool ComparerVersion(EnumValueModel a) { return a.Value == (Int32)ILOConnection.Version; }
		/// <summary>
		/// Same rule for the browser: the entry's Value is compared with
		/// ILOConnection.WebBrowserApplication cast to Int32.
		/// </summary>
		bool ComparerWebBrowser(EnumValueModel a) { return a.Value == (Int32)ILOConnection.WebBrowserApplication; }
	}
}
