/*
 * Lets AppKit bindings and key-value observing read and edit the settings of one connection object
 * by string key. Getters fall back to false, 0 or null when the model holds no connection, and
 * string getters turn a stored null into an empty string. Setters compare with the stored value
 * and, on a change, run WillChangeValue, the store, DidChangeValue and then OnPropertyChanged, in
 * that order. AutomaticallyNotifiesObserversForKey answers false for the keys it lists, so Cocoa
 * does not add its own notifications around those setters. The web browser setting breaks the
 * pattern: it is shown as an EnumValueModel chosen from a list built once by UIHelper and written
 * back as a WebBrowserApplication value, and the model's only state is the connection reference
 * fixed by whichever constructor ran, plus that cached list.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Business = Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value-coding wrapper that exposes a Business.CitrixConnection to AppKit bindings. Each
	/// exported property reads and writes straight through to the wrapped connection, and the model
	/// keeps no separate copy of the values. Every setter that detects a change notifies two
	/// audiences: manual KVO for Cocoa observers, and PropertyChanged for managed listeners.
	/// </summary>
	public class CitrixConnectionModel : NSObject
	{
		/// <summary>
		/// Getters accept null here and return defaults. Setters dereference it directly, so a
		/// model used for editing needs a non-null connection.
		/// </summary>
		private Business.CitrixConnection _citrixConnection;
		/// <summary>
		/// Cache for AvailableWebBrowsers; null until the first read.
		/// </summary>
		private NSArray _availableWebBrowsers;
		
		/// <summary>
		/// Used when the native side creates the managed peer. It attaches a new, empty
		/// CitrixConnection, so edits made through such a model are not tied to any connection
		/// supplied elsewhere.
		/// </summary>
		public CitrixConnectionModel(IntPtr handle) : base(handle) 
		{
			// _citrixConnection is private and is assigned only in the two constructors. A model
			// created through this path therefore holds a non-null connection for its whole life.
			// Its getters never take their null branches, and its setters never dereference a null
			// field.
			_citrixConnection = new Business.CitrixConnection();
		}
		
		/// <summary>
		/// Wraps the given connection; every setter writes straight into this instance. If null is
		/// passed, getters still return defaults, but any setter call dereferences the null field.
		/// </summary>
		public CitrixConnectionModel(Business.CitrixConnection citrixConnection)
		{
			// No null check runs here, and no member replaces the field later, so the model stays
			// bound to this argument for its lifetime. Showing a different connection means
			// creating a new model. Construction itself sends no KVO or PropertyChanged notice, so
			// bindings attached afterwards must read the current values themselves.
			_citrixConnection = citrixConnection;
		}

		/// <summary>
		/// The class does not declare INotifyPropertyChanged, so listeners subscribe to this event
		/// directly. Setters raise it only when a value actually changes.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called by the change-detecting setters with the C# property name. The string is passed
		/// on without any check that a property of that name exists, so a misspelled name reaches
		/// listeners unchanged. The method is protected and not virtual, so a subclass can raise
		/// the event for its own properties but cannot intercept the calls made here.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local first means a listener that unsubscribes between the
			// null test and the call cannot make the invocation throw.
			var handler = PropertyChanged;
			// A null delegate means nothing has subscribed. The change is then announced to KVO
			// observers only.
			if (handler != null)
			{
				// The sender is this model, not the wrapped connection, and the arguments carry
				// only the name, so a handler must read the property back to learn the new value.
				// Handlers run synchronously on the setter's thread. One that throws leaves the
				// setter with the new value already stored and the KVO observers already told.
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// The Export name is the key used by Cocoa bindings and KVO. It must match the strings
		/// passed to WillChangeValue and DidChangeValue and the case in
		/// AutomaticallyNotifiesObserversForKey.
		/// </summary>
		[Export ("alwaysLaunchOnProtocolRequest")]
		public bool AlwaysLaunchOnProtocolRequest 
		{
			get
			{
				// Bool getters report false, and numeric ones 0, when no connection is attached,
				// so bindings can read before a connection is set without throwing.
				if (_citrixConnection == null)
				{
                    // A missing connection and a stored false look the same to a caller, so this
                    // value alone cannot show whether a connection is attached.
                    return false;
                }
				return _citrixConnection.AlwaysLaunchOnProtocolRequest;
			}
			set 
			{
                // Setters skip all notifications when the value is unchanged. Rebinding or
                // re-entering the same value therefore raises neither KVO callbacks nor
                // PropertyChanged.
                if (_citrixConnection.AlwaysLaunchOnProtocolRequest != value)
				{
					// Will must come before the assignment and Did after it, with the same key.
					// This way, observers that ask for the old value get the previous setting, and
					// those that ask for the new value get the one just stored. This manual pair
					// is the only KVO notification for this key, because
					// automaticallyNotifiesObserversForKey: returns false for it.
					WillChangeValue("alwaysLaunchOnProtocolRequest");
                    _citrixConnection.AlwaysLaunchOnProtocolRequest = value;
					// If a managed observer throws while DidChangeValue runs, the setter ends here
					// after the store, and OnPropertyChanged for this change is skipped.
					DidChangeValue("alwaysLaunchOnProtocolRequest");
					// PropertyChanged is raised after the KVO observers have run. It uses the C#
					// property name rather than the camel-case Export key, so code listening to
					// both must map between the two spellings.
					OnPropertyChanged("AlwaysLaunchOnProtocolRequest");
                }
			}
		}

		/// <summary>
		/// Example: with "tool" stored, writing "tool" changes nothing and notifies no one. Writing
		/// null stores null and notifies once. The next read then returns "" rather than null,
		/// because the getter substitutes an empty string.
		/// </summary>
		[Export ("applicationName")]
		public string ApplicationName 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                // String getters have two empty cases. With no connection attached the binding
                // receives null. With a connection whose field is null it receives an empty
                // string. The setter compares against the raw stored field, not against this
                // getter. So if ApplicationName is stored as null and the text field writes back
                // "", the test null != "" holds, "" is stored, and a change notification fires
                // even though the displayed text did not change. The same holds for every string
                // property in this model.
                return _citrixConnection.ApplicationName ?? string.Empty;
			}
			set 
			{
                // The string != operator compares ordinally and case-sensitively. Writing "Tool"
                // over "tool" therefore counts as a change: it is stored and runs the full round
                // of KVO and PropertyChanged notices.
                if (_citrixConnection.ApplicationName != value)
				{
					WillChangeValue("applicationName");
                    _citrixConnection.ApplicationName = value;
					DidChangeValue("applicationName");
					OnPropertyChanged("ApplicationName");
                }
			}
		}

		/// <summary>
		/// The setter does no trimming or normalising, so a path typed with a trailing space is
		/// stored with the space. That space also takes part in the comparison on the next write,
		/// so removing it later counts as a change.
		/// </summary>
		[Export ("applicationPath")]
		public string ApplicationPath 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.ApplicationPath ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ApplicationPath != value)
				{
					WillChangeValue("applicationPath");
                    _citrixConnection.ApplicationPath = value;
					DidChangeValue("applicationPath");
					OnPropertyChanged("ApplicationPath");
                }
			}
		}

		/// <summary>
		/// Stored apart from applicationPath and applicationName. Changing one of these keys never
		/// announces the others, so a view that shows several of them must observe each key it
		/// needs.
		/// </summary>
		[Export ("applicationWorkingFolder")]
		public string ApplicationWorkingFolder 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.ApplicationWorkingFolder ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ApplicationWorkingFolder != value)
				{
					WillChangeValue("applicationWorkingFolder");
                    _citrixConnection.ApplicationWorkingFolder = value;
					DidChangeValue("applicationWorkingFolder");
					OnPropertyChanged("ApplicationWorkingFolder");
                }
			}
		}

		/// <summary>
		/// Example: with 0 stored, a binding writes 250. Will and Did fire for "autoFillDelay", 250
		/// is stored between them, and PropertyChanged then carries "AutoFillDelay". Writing 250
		/// again fails the inequality test and does nothing.
		/// </summary>
		[Export ("autoFillDelay")]
		public int AutoFillDelay 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.AutoFillDelay;
			}
			set 
			{
                // Integer setters store any int as given, with no range enforced here. A value of
                // 0 or a negative delay, time, timeout or zoom factor reaches the connection
                // unchanged.
                if (_citrixConnection.AutoFillDelay != value)
				{
					WillChangeValue("autoFillDelay");
                    _citrixConnection.AutoFillDelay = value;
					DidChangeValue("autoFillDelay");
					OnPropertyChanged("AutoFillDelay");
                }
			}
		}

		/// <summary>
		/// A checkbox bound to "autoFillLogin" that is turned off and then on again produces two
		/// complete notification rounds, one for each real change. The keys "enableAutoFillDelay"
		/// and "autoFillDelay" are separate and announce only themselves.
		/// </summary>
		[Export ("autoFillLogin")]
		public bool AutoFillLogin 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.AutoFillLogin;
			}
			set 
			{
                if (_citrixConnection.AutoFillLogin != value)
				{
					WillChangeValue("autoFillLogin");
                    _citrixConnection.AutoFillLogin = value;
					DidChangeValue("autoFillLogin");
					OnPropertyChanged("AutoFillLogin");
                }
			}
		}

		/// <summary>
		/// automaticRefresh and automaticRefreshTime are independent keys, and no property here
		/// declares a dependency on another. A control that should be enabled only while refresh is
		/// on must observe "automaticRefresh" itself; changing the time will not tell it anything.
		/// </summary>
		[Export ("automaticRefresh")]
		public bool AutomaticRefresh 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.AutomaticRefresh;
			}
			set 
			{
                if (_citrixConnection.AutomaticRefresh != value)
				{
					WillChangeValue("automaticRefresh");
                    _citrixConnection.AutomaticRefresh = value;
					DidChangeValue("automaticRefresh");
					OnPropertyChanged("AutomaticRefresh");
                }
			}
		}

		/// <summary>
		/// Example: with 60 stored, writing 120 fires the "automaticRefreshTime" pair and then
		/// PropertyChanged "AutomaticRefreshTime", and a read returns 120 straight away. The flag
		/// automaticRefresh keeps whatever value it had.
		/// </summary>
		[Export ("automaticRefreshTime")]
		public int AutomaticRefreshTime 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.AutomaticRefreshTime;
			}
			set 
			{
                if (_citrixConnection.AutomaticRefreshTime != value)
				{
					WillChangeValue("automaticRefreshTime");
                    _citrixConnection.AutomaticRefreshTime = value;
					DidChangeValue("automaticRefreshTime");
					OnPropertyChanged("AutomaticRefreshTime");
                }
			}
		}

		[Export ("autoSubmit")]
		public bool AutoSubmit 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.AutoSubmit;
			}
			set 
			{
                if (_citrixConnection.AutoSubmit != value)
				{
					WillChangeValue("autoSubmit");
                    _citrixConnection.AutoSubmit = value;
					DidChangeValue("autoSubmit");
					OnPropertyChanged("AutoSubmit");
                }
			}
		}

		[Export ("bitmapCaching")]
		public bool BitmapCaching 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return false;
                }
                return _citrixConnection.BitmapCaching;
			}
			set 
			{
                if (_citrixConnection.BitmapCaching != value)
				{
					WillChangeValue("bitmapCaching");
                    _citrixConnection.BitmapCaching = value;
					DidChangeValue("bitmapCaching");
					OnPropertyChanged("BitmapCaching");
                }
			}
		}

		/// <summary>
		/// Read-only, with no setter. Nothing in this model signals when the underlying value
		/// changes, so observers only see it when they read it again.
		/// </summary>
		[Export ("canAutoFill")]
		public bool CanAutoFill 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.CanAutoFill;
			}
		}

		[Export ("clearCache")]
		public bool ClearCache 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ClearCache;
			}
			set 
			{
                if (_citrixConnection.ClearCache != value)
				{
					WillChangeValue("clearCache");
                    _citrixConnection.ClearCache = value;
					DidChangeValue("clearCache");
					OnPropertyChanged("ClearCache");
                }
			}
		}

		/// <summary>
		/// Text is stored verbatim, including any line breaks, and this model neither parses nor
		/// checks it. The webBrowser setter is the only one in this class that examines its input
		/// before storing it.
		/// </summary>
		[Export ("clientIni")]
		public string ClientIni 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.ClientIni ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ClientIni != value)
				{
					WillChangeValue("clientIni");
                    _citrixConnection.ClientIni = value;
					DidChangeValue("clientIni");
					OnPropertyChanged("ClientIni");
                }
			}
		}

		/// <summary>
		/// After null is written, the getter hands bindings "" while the connection itself still
		/// holds null. Code that reads the connection directly therefore sees a different value
		/// from the one the bound control shows.
		/// </summary>
		[Export ("configFileName")]
		public string ConfigFileName 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.ConfigFileName ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ConfigFileName != value)
				{
					WillChangeValue("configFileName");
                    _citrixConnection.ConfigFileName = value;
					DidChangeValue("configFileName");
					OnPropertyChanged("ConfigFileName");
                }
			}
		}

		/// <summary>
		/// The script text passes unchanged from the bound field to the connection. No escaping,
		/// length limit or syntax check applies in this model, and an edit of a single character
		/// replaces the whole stored string and raises one notification round.
		/// </summary>
		[Export ("customJavaScript")]
		public string CustomJavaScript 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.CustomJavaScript ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.CustomJavaScript != value)
				{
					WillChangeValue("customJavaScript");
                    _citrixConnection.CustomJavaScript = value;
					DidChangeValue("customJavaScript");
					OnPropertyChanged("CustomJavaScript");
                }
			}
		}

		[Export ("customUserNameControlId")]
		public string CustomUserNameControlId 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.CustomUserNameControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.CustomUserNameControlId != value)
				{
					WillChangeValue("customUserNameControlId");
                    _citrixConnection.CustomUserNameControlId = value;
					DidChangeValue("customUserNameControlId");
					OnPropertyChanged("CustomUserNameControlId");
                }
			}
		}

		/// <summary>
		/// Kept apart from overrideDefaultDownloadPath. A path can be stored while that flag is
		/// false, and neither setter reads or announces the other's value, so observers of the flag
		/// learn nothing when the path changes.
		/// </summary>
		[Export ("defaultDownloadPath")]
		public string DefaultDownloadPath 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.DefaultDownloadPath ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.DefaultDownloadPath != value)
				{
					WillChangeValue("defaultDownloadPath");
                    _citrixConnection.DefaultDownloadPath = value;
					DidChangeValue("defaultDownloadPath");
					OnPropertyChanged("DefaultDownloadPath");
                }
			}
		}

		/// <summary>
		/// Example: with 10 stored, writing 10 does nothing. Writing 0 runs the
		/// "delayedRefreshTime" pair and the "DelayedRefreshTime" event, and a read then returns 0,
		/// the same number the getter reports when no connection is attached.
		/// </summary>
		[Export ("delayedRefreshTime")]
		public int DelayedRefreshTime 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.DelayedRefreshTime;
			}
			set 
			{
                if (_citrixConnection.DelayedRefreshTime != value)
				{
					WillChangeValue("delayedRefreshTime");
                    _citrixConnection.DelayedRefreshTime = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.DisableAutoFillOnNewTab;
			}
			set 
			{
                if (_citrixConnection.DisableAutoFillOnNewTab != value)
				{
					WillChangeValue("disableAutoFillOnNewTab");
                    _citrixConnection.DisableAutoFillOnNewTab = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.DisableAutoSubmit;
			}
			set 
			{
                if (_citrixConnection.DisableAutoSubmit != value)
				{
					WillChangeValue("disableAutoSubmit");
                    _citrixConnection.DisableAutoSubmit = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.DisableLoadingMessages;
			}
			set 
			{
                if (_citrixConnection.DisableLoadingMessages != value)
				{
					WillChangeValue("disableLoadingMessages");
                    _citrixConnection.DisableLoadingMessages = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.DisableSameOriginPolicy;
			}
			set 
			{
                if (_citrixConnection.DisableSameOriginPolicy != value)
				{
					WillChangeValue("disableSameOriginPolicy");
                    _citrixConnection.DisableSameOriginPolicy = value;
					DidChangeValue("disableSameOriginPolicy");
					OnPropertyChanged("DisableSameOriginPolicy");
                }
			}
		}

		/// <summary>
		/// Stored apart from proxyDomain. The two keys are announced independently, so editing one
		/// never refreshes a control bound to the other.
		/// </summary>
		[Export ("domain")]
		public string Domain 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.Domain ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.Domain != value)
				{
					WillChangeValue("domain");
                    _citrixConnection.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
                }
			}
		}

		/// <summary>
		/// Each desktop control id and its mobile counterpart, such as formId and mobileFormId or
		/// domainControlId and mobileDomainControlId, is a separate stored value. Writing one never
		/// updates or announces the other.
		/// </summary>
		[Export ("domainControlId")]
		public string DomainControlId 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.DomainControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.DomainControlId != value)
				{
					WillChangeValue("domainControlId");
                    _citrixConnection.DomainControlId = value;
					DidChangeValue("domainControlId");
					OnPropertyChanged("DomainControlId");
                }
			}
		}

		[Export ("embeddedConfiguration")]
		public string EmbeddedConfiguration 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.EmbeddedConfiguration ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.EmbeddedConfiguration != value)
				{
					WillChangeValue("embeddedConfiguration");
                    _citrixConnection.EmbeddedConfiguration = value;
					DidChangeValue("embeddedConfiguration");
					OnPropertyChanged("EmbeddedConfiguration");
                }
			}
		}

		[Export ("enableAudioMapping")]
		public bool EnableAudioMapping 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return false;
                }
                return _citrixConnection.EnableAudioMapping;
			}
			set 
			{
                if (_citrixConnection.EnableAudioMapping != value)
				{
					WillChangeValue("enableAudioMapping");
                    _citrixConnection.EnableAudioMapping = value;
					DidChangeValue("enableAudioMapping");
					OnPropertyChanged("EnableAudioMapping");
                }
			}
		}

		[Export ("enableAutoFillDelay")]
		public bool EnableAutoFillDelay 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.EnableAutoFillDelay;
			}
			set 
			{
                if (_citrixConnection.EnableAutoFillDelay != value)
				{
					WillChangeValue("enableAutoFillDelay");
                    _citrixConnection.EnableAutoFillDelay = value;
					DidChangeValue("enableAutoFillDelay");
					OnPropertyChanged("EnableAutoFillDelay");
                }
			}
		}

		[Export ("enableCompression")]
		public bool EnableCompression 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return false;
                }
                return _citrixConnection.EnableCompression;
			}
			set 
			{
                if (_citrixConnection.EnableCompression != value)
				{
					WillChangeValue("enableCompression");
                    _citrixConnection.EnableCompression = value;
					DidChangeValue("enableCompression");
					OnPropertyChanged("EnableCompression");
                }
			}
		}

		[Export ("enableKeyboardShortcuts")]
		public bool EnableKeyboardShortcuts 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.EnableKeyboardShortcuts;
			}
			set 
			{
                if (_citrixConnection.EnableKeyboardShortcuts != value)
				{
					WillChangeValue("enableKeyboardShortcuts");
                    _citrixConnection.EnableKeyboardShortcuts = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.EnableWebBrowserExtension;
			}
			set 
			{
                if (_citrixConnection.EnableWebBrowserExtension != value)
				{
					WillChangeValue("enableWebBrowserExtension");
                    _citrixConnection.EnableWebBrowserExtension = value;
					DidChangeValue("enableWebBrowserExtension");
					OnPropertyChanged("EnableWebBrowserExtension");
                }
			}
		}

		/// <summary>
		/// The key keeps the capitals of "URLs". A binding or observer that uses "equivalentUrls"
		/// would match neither this Export name nor its case in
		/// AutomaticallyNotifiesObserversForKey.
		/// </summary>
		[Export ("equivalentURLs")]
		public string EquivalentURLs 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.EquivalentURLs ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.EquivalentURLs != value)
				{
					WillChangeValue("equivalentURLs");
                    _citrixConnection.EquivalentURLs = value;
					DidChangeValue("equivalentURLs");
					OnPropertyChanged("EquivalentURLs");
                }
			}
		}

		[Export ("fileName")]
		public string FileName 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.FileName ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.FileName != value)
				{
					WillChangeValue("fileName");
                    _citrixConnection.FileName = value;
					DidChangeValue("fileName");
					OnPropertyChanged("FileName");
                }
			}
		}

		/// <summary>
		/// The key contains digits, "force32Bit". The Will/Did calls and the switch case use the
		/// same spelling, and a key path must match it exactly.
		/// </summary>
		[Export ("force32Bit")]
		public bool Force32Bit 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.Force32Bit;
			}
			set 
			{
                if (_citrixConnection.Force32Bit != value)
				{
					WillChangeValue("force32Bit");
                    _citrixConnection.Force32Bit = value;
					DidChangeValue("force32Bit");
					OnPropertyChanged("Force32Bit");
                }
			}
		}

		[Export ("forceExternalApplication")]
		public bool ForceExternalApplication 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return false;
                }
                return _citrixConnection.ForceExternalApplication;
			}
			set 
			{
                if (_citrixConnection.ForceExternalApplication != value)
				{
					WillChangeValue("forceExternalApplication");
                    _citrixConnection.ForceExternalApplication = value;
					DidChangeValue("forceExternalApplication");
					OnPropertyChanged("ForceExternalApplication");
                }
			}
		}

		[Export ("forceHttps")]
		public bool ForceHttps 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ForceHttps;
			}
			set 
			{
                if (_citrixConnection.ForceHttps != value)
				{
					WillChangeValue("forceHttps");
                    _citrixConnection.ForceHttps = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.FormId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.FormId != value)
				{
					WillChangeValue("formId");
                    _citrixConnection.FormId = value;
					DidChangeValue("formId");
					OnPropertyChanged("FormId");
                }
			}
		}

		/// <summary>
		/// Host and port are separate keys, so updating both produces two independent notification
		/// rounds. An observer of "host" can therefore run while the old port is still stored.
		/// </summary>
		[Export ("host")]
		public string Host 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.Host ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.Host != value)
				{
					WillChangeValue("host");
                    _citrixConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
                }
			}
		}

		[Export ("ignoreCertificateAuthentication")]
		public bool IgnoreCertificateAuthentication 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.IgnoreCertificateAuthentication;
			}
			set 
			{
                if (_citrixConnection.IgnoreCertificateAuthentication != value)
				{
					WillChangeValue("ignoreCertificateAuthentication");
                    _citrixConnection.IgnoreCertificateAuthentication = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.IgnoreCertificateErrors;
			}
			set 
			{
                if (_citrixConnection.IgnoreCertificateErrors != value)
				{
					WillChangeValue("ignoreCertificateErrors");
                    _citrixConnection.IgnoreCertificateErrors = value;
					DidChangeValue("ignoreCertificateErrors");
					OnPropertyChanged("IgnoreCertificateErrors");
                }
			}
		}

		/// <summary>
		/// isCompressed and enableCompression are distinct stored flags. Neither setter reads or
		/// announces the other, so a view showing both must observe both keys.
		/// </summary>
		[Export ("isCompressed")]
		public bool IsCompressed 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return false;
                }
                return _citrixConnection.IsCompressed;
			}
			set 
			{
                if (_citrixConnection.IsCompressed != value)
				{
					WillChangeValue("isCompressed");
                    _citrixConnection.IsCompressed = value;
					DidChangeValue("isCompressed");
					OnPropertyChanged("IsCompressed");
                }
			}
		}

		/// <summary>
		/// Any string is accepted, including "". No check against a list of language codes happens
		/// in this model; the value goes to the connection as given.
		/// </summary>
		[Export ("languageCode")]
		public string LanguageCode 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.LanguageCode ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.LanguageCode != value)
				{
					WillChangeValue("languageCode");
                    _citrixConnection.LanguageCode = value;
					DidChangeValue("languageCode");
					OnPropertyChanged("LanguageCode");
                }
			}
		}

		[Export ("mobileDomainControlId")]
		public string MobileDomainControlId 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.MobileDomainControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.MobileDomainControlId != value)
				{
					WillChangeValue("mobileDomainControlId");
                    _citrixConnection.MobileDomainControlId = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.MobileFormId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.MobileFormId != value)
				{
					WillChangeValue("mobileFormId");
                    _citrixConnection.MobileFormId = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.MobileOTPControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.MobileOTPControlId != value)
				{
					WillChangeValue("mobileOTPControlId");
                    _citrixConnection.MobileOTPControlId = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.MobilePasswordControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.MobilePasswordControlId != value)
				{
					WillChangeValue("mobilePasswordControlId");
                    _citrixConnection.MobilePasswordControlId = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.MobileSubmitControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.MobileSubmitControlId != value)
				{
					WillChangeValue("mobileSubmitControlId");
                    _citrixConnection.MobileSubmitControlId = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.MobileUserNameControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.MobileUserNameControlId != value)
				{
					WillChangeValue("mobileUserNameControlId");
                    _citrixConnection.MobileUserNameControlId = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.NoMerge;
			}
			set 
			{
                if (_citrixConnection.NoMerge != value)
				{
					WillChangeValue("noMerge");
                    _citrixConnection.NoMerge = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.OnlySendPasswordInPasswordField;
			}
			set 
			{
                if (_citrixConnection.OnlySendPasswordInPasswordField != value)
				{
					WillChangeValue("onlySendPasswordInPasswordField");
                    _citrixConnection.OnlySendPasswordInPasswordField = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.OpenInNewWindow;
			}
			set 
			{
                if (_citrixConnection.OpenInNewWindow != value)
				{
					WillChangeValue("openInNewWindow");
                    _citrixConnection.OpenInNewWindow = value;
					DidChangeValue("openInNewWindow");
					OnPropertyChanged("OpenInNewWindow");
                }
			}
		}

		/// <summary>
		/// Export names lower-case only the first letter, so "OTPAccount" becomes "oTPAccount", not
		/// "otpAccount", while PropertyChanged keeps "OTPAccount". Code that maps between the two
		/// spellings must apply the same single-letter rule to every OTP key.
		/// </summary>
		[Export ("oTPAccount")]
		public string OTPAccount 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.OTPAccount ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.OTPAccount != value)
				{
					WillChangeValue("oTPAccount");
                    _citrixConnection.OTPAccount = value;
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
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.OTPApplication ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.OTPApplication != value)
				{
					WillChangeValue("oTPApplication");
                    _citrixConnection.OTPApplication = value;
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
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.OTPControlId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.OTPControlId != value)
				{
					WillChangeValue("oTPControlId");
                    _citrixConnection.OTPControlId = value;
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
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.OTPCredentialId ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.OTPCredentialId != value)
				{
					WillChangeValue("oTPCredentialId");
                    _citrixConnection.OTPCredentialId = value;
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
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.OTPKey ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.OTPKey != value)
				{
					WillChangeValue("oTPKey");
                    _citrixConnection.OTPKey = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.OTPPrivateVaultSearchString ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.OTPPrivateVaultSearchString != value)
				{
					WillChangeValue("oTPPrivateVaultSearchString");
                    _citrixConnection.OTPPrivateVaultSearchString = value;
					DidChangeValue("oTPPrivateVaultSearchString");
					OnPropertyChanged("OTPPrivateVaultSearchString");
                }
			}
		}

		/// <summary>
		/// Example: with 30 stored, writing 60 fires the "oTPTimeStep" pair and then
		/// PropertyChanged "OTPTimeStep", and the getter returns 60 at once. Writing 60 a second
		/// time does nothing.
		/// </summary>
		[Export ("oTPTimeStep")]
		public int OTPTimeStep 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.OTPTimeStep;
			}
			set 
			{
                if (_citrixConnection.OTPTimeStep != value)
				{
					WillChangeValue("oTPTimeStep");
                    _citrixConnection.OTPTimeStep = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.OverrideDefaultDownloadPath;
			}
			set 
			{
                if (_citrixConnection.OverrideDefaultDownloadPath != value)
				{
					WillChangeValue("overrideDefaultDownloadPath");
                    _citrixConnection.OverrideDefaultDownloadPath = value;
					DidChangeValue("overrideDefaultDownloadPath");
					OnPropertyChanged("OverrideDefaultDownloadPath");
                }
			}
		}

		/// <summary>
		/// Notifications carry only the key or the property name. The password text itself is
		/// reached only through this getter and setter, and listeners must read it back to see it.
		/// </summary>
		[Export ("password")]
		public string Password 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.Password ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.Password != value)
				{
					WillChangeValue("password");
                    _citrixConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
                }
			}
		}

		/// <summary>
		/// Read-only, like SubmitControlId and UserNameControlId, even though the mobile and custom
		/// control-id keys are writable.
		/// </summary>
		[Export ("passwordControlId")]
		public string PasswordControlId 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.PasswordControlId ?? string.Empty;
			}
		}

		/// <summary>
		/// With no connection attached the getter reports 0, the same as a stored 0, so a port
		/// field bound here shows 0 until a connection with a port is in place.
		/// </summary>
		[Export ("port")]
		public int Port 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.Port;
			}
			set 
			{
                // Any int is stored, including values outside the 1–65535 range of TCP ports.
                // ProxyPort behaves the same way.
                if (_citrixConnection.Port != value)
				{
					WillChangeValue("port");
                    _citrixConnection.Port = value;
					DidChangeValue("port");
					OnPropertyChanged("Port");
                }
			}
		}

		[Export ("privateSession")]
		public bool PrivateSession 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.PrivateSession;
			}
			set 
			{
                if (_citrixConnection.PrivateSession != value)
				{
					WillChangeValue("privateSession");
                    _citrixConnection.PrivateSession = value;
					DidChangeValue("privateSession");
					OnPropertyChanged("PrivateSession");
                }
			}
		}

		/// <summary>
		/// Turning this flag on or off leaves UserName, Password and Domain as stored. The setter
		/// touches only its own field and announces only "promptForCredentials", and
		/// proxyPromptForCredentials is a separate flag.
		/// </summary>
		[Export ("promptForCredentials")]
		public bool PromptForCredentials 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.PromptForCredentials;
			}
			set 
			{
                if (_citrixConnection.PromptForCredentials != value)
				{
					WillChangeValue("promptForCredentials");
                    _citrixConnection.PromptForCredentials = value;
					DidChangeValue("promptForCredentials");
					OnPropertyChanged("PromptForCredentials");
                }
			}
		}

		/// <summary>
		/// The four proxyCredential keys are stored and announced one at a time. A caller that
		/// fills all four triggers four separate rounds, and observers may see a mix of old and new
		/// values between them.
		/// </summary>
		[Export ("proxyCredentialConnectionGroup")]
		public string ProxyCredentialConnectionGroup 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyCredentialConnectionGroup ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyCredentialConnectionGroup != value)
				{
					WillChangeValue("proxyCredentialConnectionGroup");
                    _citrixConnection.ProxyCredentialConnectionGroup = value;
					DidChangeValue("proxyCredentialConnectionGroup");
					OnPropertyChanged("ProxyCredentialConnectionGroup");
                }
			}
		}

		/// <summary>
		/// Spelled with an upper-case "ID", unlike the "...ControlId" keys. The Export name, the
		/// Will/Did calls and the switch case all use exactly this spelling.
		/// </summary>
		[Export ("proxyCredentialConnectionID")]
		public string ProxyCredentialConnectionID 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyCredentialConnectionID ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyCredentialConnectionID != value)
				{
					WillChangeValue("proxyCredentialConnectionID");
                    _citrixConnection.ProxyCredentialConnectionID = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyCredentialDynamicDescription ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyCredentialDynamicDescription != value)
				{
					WillChangeValue("proxyCredentialDynamicDescription");
                    _citrixConnection.ProxyCredentialDynamicDescription = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyCredentialDynamicValue ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyCredentialDynamicValue != value)
				{
					WillChangeValue("proxyCredentialDynamicValue");
                    _citrixConnection.ProxyCredentialDynamicValue = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyDomain ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyDomain != value)
				{
					WillChangeValue("proxyDomain");
                    _citrixConnection.ProxyDomain = value;
					DidChangeValue("proxyDomain");
					OnPropertyChanged("ProxyDomain");
                }
			}
		}

		/// <summary>
		/// Turning the proxy flag off leaves proxyUrl, proxyPort and the proxy credentials as they
		/// were stored. This setter changes and announces only "proxyEnabled", so those values
		/// return unchanged when the flag is turned on again.
		/// </summary>
		[Export ("proxyEnabled")]
		public bool ProxyEnabled 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ProxyEnabled;
			}
			set 
			{
                if (_citrixConnection.ProxyEnabled != value)
				{
					WillChangeValue("proxyEnabled");
                    _citrixConnection.ProxyEnabled = value;
					DidChangeValue("proxyEnabled");
					OnPropertyChanged("ProxyEnabled");
                }
			}
		}

		/// <summary>
		/// The whole list is held as one string. This model does not split it or check its entries,
		/// so changing one entry replaces the full text and raises a single notification round.
		/// </summary>
		[Export ("proxyExcludedList")]
		public string ProxyExcludedList 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyExcludedList ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyExcludedList != value)
				{
					WillChangeValue("proxyExcludedList");
                    _citrixConnection.ProxyExcludedList = value;
					DidChangeValue("proxyExcludedList");
					OnPropertyChanged("ProxyExcludedList");
                }
			}
		}

		[Export ("proxyPassword")]
		public string ProxyPassword 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyPassword ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyPassword != value)
				{
					WillChangeValue("proxyPassword");
                    _citrixConnection.ProxyPassword = value;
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
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.ProxyPort;
			}
			set 
			{
                if (_citrixConnection.ProxyPort != value)
				{
					WillChangeValue("proxyPort");
                    _citrixConnection.ProxyPort = value;
					DidChangeValue("proxyPort");
					OnPropertyChanged("ProxyPort");
                }
			}
		}

		[Export ("proxyPromptForCredentials")]
		public bool ProxyPromptForCredentials 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ProxyPromptForCredentials;
			}
			set 
			{
                if (_citrixConnection.ProxyPromptForCredentials != value)
				{
					WillChangeValue("proxyPromptForCredentials");
                    _citrixConnection.ProxyPromptForCredentials = value;
					DidChangeValue("proxyPromptForCredentials");
					OnPropertyChanged("ProxyPromptForCredentials");
                }
			}
		}

		/// <summary>
		/// Stored apart from proxyEnabled, so a URL can be kept while the proxy is off. Like every
		/// string here, it is compared ordinally, and a change in case alone counts as an edit.
		/// </summary>
		[Export ("proxyUrl")]
		public string ProxyUrl 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyUrl ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyUrl != value)
				{
					WillChangeValue("proxyUrl");
                    _citrixConnection.ProxyUrl = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.ProxyUsername ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ProxyUsername != value)
				{
					WillChangeValue("proxyUsername");
                    _citrixConnection.ProxyUsername = value;
					DidChangeValue("proxyUsername");
					OnPropertyChanged("ProxyUsername");
                }
			}
		}

		/// <summary>
		/// The pattern is stored as text. It is not compiled or checked here, so a pattern that
		/// would fail to parse is accepted and saved. useRegularExpression is a separate flag with
		/// its own key.
		/// </summary>
		[Export ("regularExpression")]
		public string RegularExpression 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.RegularExpression ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.RegularExpression != value)
				{
					WillChangeValue("regularExpression");
                    _citrixConnection.RegularExpression = value;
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
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.ResubmitTimeout;
			}
			set 
			{
                if (_citrixConnection.ResubmitTimeout != value)
				{
					WillChangeValue("resubmitTimeout");
                    _citrixConnection.ResubmitTimeout = value;
					DidChangeValue("resubmitTimeout");
					OnPropertyChanged("ResubmitTimeout");
                }
			}
		}

		/// <summary>
		/// Writing this key announces only "safeOTPKey" and "SafeOTPKey", and the same holds for
		/// safePassword and safeProxyPassword with their own names. Observers of "oTPKey",
		/// "password" or "proxyPassword" hear nothing from these setters, whatever the connection
		/// does with the value.
		/// </summary>
		[Export ("safeOTPKey")]
		public string SafeOTPKey 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.SafeOTPKey ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.SafeOTPKey != value)
				{
					WillChangeValue("safeOTPKey");
                    _citrixConnection.SafeOTPKey = value;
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
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.SafePassword ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
                    _citrixConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
                }
			}
		}

		[Export ("safeProxyPassword")]
		public string SafeProxyPassword 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.SafeProxyPassword ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.SafeProxyPassword != value)
				{
					WillChangeValue("safeProxyPassword");
                    _citrixConnection.SafeProxyPassword = value;
					DidChangeValue("safeProxyPassword");
					OnPropertyChanged("SafeProxyPassword");
                }
			}
		}

		/// <summary>
		/// Read-only, like ScreenWidth. Both report 0 when no connection is attached.
		/// </summary>
		[Export ("screenHeight")]
		public int ScreenHeight 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.ScreenHeight;
			}
		}

		[Export ("screenWidth")]
		public int ScreenWidth 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.ScreenWidth;
			}
		}

		[Export ("scriptErrorsSuppressed")]
		public bool ScriptErrorsSuppressed 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ScriptErrorsSuppressed;
			}
			set 
			{
                if (_citrixConnection.ScriptErrorsSuppressed != value)
				{
					WillChangeValue("scriptErrorsSuppressed");
                    _citrixConnection.ScriptErrorsSuppressed = value;
					DidChangeValue("scriptErrorsSuppressed");
					OnPropertyChanged("ScriptErrorsSuppressed");
                }
			}
		}

		[Export ("serverIni")]
		public string ServerIni 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.ServerIni ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.ServerIni != value)
				{
					WillChangeValue("serverIni");
                    _citrixConnection.ServerIni = value;
					DidChangeValue("serverIni");
					OnPropertyChanged("ServerIni");
                }
			}
		}

		/// <summary>
		/// showDesktopToolbar, showToolbar, showUrl and showFavicon are four independent flags.
		/// Each setter announces only its own key, so a layout that depends on several of them must
		/// observe each one.
		/// </summary>
		[Export ("showDesktopToolbar")]
		public bool ShowDesktopToolbar 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return false;
                }
                return _citrixConnection.ShowDesktopToolbar;
			}
			set 
			{
                if (_citrixConnection.ShowDesktopToolbar != value)
				{
					WillChangeValue("showDesktopToolbar");
                    _citrixConnection.ShowDesktopToolbar = value;
					DidChangeValue("showDesktopToolbar");
					OnPropertyChanged("ShowDesktopToolbar");
                }
			}
		}

		[Export ("showFavicon")]
		public bool ShowFavicon 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ShowFavicon;
			}
			set 
			{
                if (_citrixConnection.ShowFavicon != value)
				{
					WillChangeValue("showFavicon");
                    _citrixConnection.ShowFavicon = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ShowToolbar;
			}
			set 
			{
                if (_citrixConnection.ShowToolbar != value)
				{
					WillChangeValue("showToolbar");
                    _citrixConnection.ShowToolbar = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.ShowUrl;
			}
			set 
			{
                if (_citrixConnection.ShowUrl != value)
				{
					WillChangeValue("showUrl");
                    _citrixConnection.ShowUrl = value;
					DidChangeValue("showUrl");
					OnPropertyChanged("ShowUrl");
                }
			}
		}

		/// <summary>
		/// This flag, useBasicAuthentication and urlEncodeBasicAuthentication are stored
		/// separately. Switching basic authentication off does not reset the other two, and no
		/// setter here announces more than its own key.
		/// </summary>
		[Export ("skipCredentialConfirmationBasicAuth")]
		public bool SkipCredentialConfirmationBasicAuth 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.SkipCredentialConfirmationBasicAuth;
			}
			set 
			{
                if (_citrixConnection.SkipCredentialConfirmationBasicAuth != value)
				{
					WillChangeValue("skipCredentialConfirmationBasicAuth");
                    _citrixConnection.SkipCredentialConfirmationBasicAuth = value;
					DidChangeValue("skipCredentialConfirmationBasicAuth");
					OnPropertyChanged("SkipCredentialConfirmationBasicAuth");
                }
			}
		}

		/// <summary>
		/// Read-only; returns "" for a stored null and null when no connection is attached.
		/// </summary>
		[Export ("submitControlId")]
		public string SubmitControlId 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.SubmitControlId ?? string.Empty;
			}
		}

		[Export ("submitWithoutUserName")]
		public bool SubmitWithoutUserName 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.SubmitWithoutUserName;
			}
			set 
			{
                if (_citrixConnection.SubmitWithoutUserName != value)
				{
					WillChangeValue("submitWithoutUserName");
                    _citrixConnection.SubmitWithoutUserName = value;
					DidChangeValue("submitWithoutUserName");
					OnPropertyChanged("SubmitWithoutUserName");
                }
			}
		}

		/// <summary>
		/// Stored exactly as entered. forceHttps is a separate flag, and this setter does not
		/// rewrite the scheme or otherwise alter the text before storing it.
		/// </summary>
		[Export ("url")]
		public string Url 
		{
			get
			{
			    if (_citrixConnection == null)
                {
                    return null;
                }
                return _citrixConnection.Url ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.Url != value)
				{
					WillChangeValue("url");
                    _citrixConnection.Url = value;
					DidChangeValue("url");
					OnPropertyChanged("Url");
                }
			}
		}

		[Export ("urlEncodeBasicAuthentication")]
		public bool UrlEncodeBasicAuthentication 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.UrlEncodeBasicAuthentication;
			}
			set 
			{
                if (_citrixConnection.UrlEncodeBasicAuthentication != value)
				{
					WillChangeValue("urlEncodeBasicAuthentication");
                    _citrixConnection.UrlEncodeBasicAuthentication = value;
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
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.UseBasicAuthentication;
			}
			set 
			{
                if (_citrixConnection.UseBasicAuthentication != value)
				{
					WillChangeValue("useBasicAuthentication");
                    _citrixConnection.UseBasicAuthentication = value;
					DidChangeValue("useBasicAuthentication");
					OnPropertyChanged("UseBasicAuthentication");
                }
			}
		}

		[Export ("usePasscode")]
		public bool UsePasscode 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.UsePasscode;
			}
			set 
			{
                if (_citrixConnection.UsePasscode != value)
				{
					WillChangeValue("usePasscode");
                    _citrixConnection.UsePasscode = value;
					DidChangeValue("usePasscode");
					OnPropertyChanged("UsePasscode");
                }
			}
		}

		[Export ("useRegularExpression")]
		public bool UseRegularExpression 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return false;
                }
				return _citrixConnection.UseRegularExpression;
			}
			set 
			{
                if (_citrixConnection.UseRegularExpression != value)
				{
					WillChangeValue("useRegularExpression");
                    _citrixConnection.UseRegularExpression = value;
					DidChangeValue("useRegularExpression");
					OnPropertyChanged("UseRegularExpression");
                }
			}
		}

		/// <summary>
		/// Example: with "" stored, writing null passes the inequality test, stores null and sends
		/// a full notification round, even though the getter returns "" both before and after the
		/// write.
		/// </summary>
		[Export ("userName")]
		public string UserName 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.UserName ?? string.Empty;
			}
			set 
			{
                if (_citrixConnection.UserName != value)
				{
					WillChangeValue("userName");
                    _citrixConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("UserName");
                }
			}
		}

		/// <summary>
		/// Read-only; returns "" for a stored null and null when no connection is attached.
		/// </summary>
		[Export ("userNameControlId")]
		public string UserNameControlId 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return null;
                }
				return _citrixConnection.UserNameControlId ?? string.Empty;
			}
		}

		/// <summary>
		/// Exposes the connection's WebBrowserApplication as an EnumValueModel, so it can be bound
		/// to a selection from AvailableWebBrowsers.
		/// </summary>
		[Export ("webBrowser")]
		public EnumValueModel WebBrowser
		{
			// The match compares each choice's int Value with the stored enum cast to int. When no
			// choice matches, FirstOrDefault yields null and the bound control shows no selection.
			// Reading this key also builds and caches AvailableWebBrowsers if that has not
			// happened yet.
			get 
			{
				// The choice of AvailableWebBrowsers that holds the connection's current browser.
				return AvailableWebBrowsers.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)_citrixConnection.WebBrowserApplication);
			}
			set 
			{
				// Unlike the other setters, this one has no equality check, so observers are
				// notified even when the same browser is chosen again. Only KVO observers are
				// told; PropertyChanged is not raised for this property.
				WillChangeValue("webBrowser");
				// A null model and an int that is not a declared WebBrowserApplication member both
				// store None instead of throwing. A stale or unknown selection from the bound
				// control therefore resets the browser choice rather than leaving an undeclared
				// enum value in the connection.
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.WebBrowserApplication), value.Value))
				{
					// After None is stored, a later read of webBrowser returns the choice whose
					// Value equals (int)None if the list contains one, and null otherwise.
					_citrixConnection.WebBrowserApplication = Daldevel.RemoteDesktopManager.WebBrowserApplication.None;
				}
				else
				{
					_citrixConnection.WebBrowserApplication = (Daldevel.RemoteDesktopManager.WebBrowserApplication)value.Value;
				}
				// DidChangeValue follows both branches, so the Will/Did pair stays balanced
				// whichever value was stored.
				DidChangeValue("webBrowser");
			}
		}

		/// <summary>
		/// The list of choices offered for the webBrowser binding.
		/// </summary>
		[Export ("availableWebBrowsers")]
		public NSArray AvailableWebBrowsers
		{
			// Filling the cache sends no KVO notice, and no member clears or reassigns
			// _availableWebBrowsers afterwards. The list built on the first read therefore stays
			// for the model's lifetime, and webBrowser's getter searches that same array, so the
			// selection is drawn from the choices the control lists.
			get 
			{
				// Built on the first read and cached on this instance. Later reads return the same
				// NSArray, so the bound list is not rebuilt on every access.
				return _availableWebBrowsers ?? (_availableWebBrowsers = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.WebBrowserApplication>());
			}
		}

		/// <summary>
		/// Example: with 100 stored, writing 150 runs the "zoomFactor" pair and then the
		/// "ZoomFactor" event. Writing 150 again runs nothing.
		/// </summary>
		[Export ("zoomFactor")]
		public int ZoomFactor 
		{
			get
			{
				if (_citrixConnection == null)
				{
                    return 0;
                }
				return _citrixConnection.ZoomFactor;
			}
			set 
			{
                if (_citrixConnection.ZoomFactor != value)
				{
					WillChangeValue("zoomFactor");
                    _citrixConnection.ZoomFactor = value;
					DidChangeValue("zoomFactor");
					OnPropertyChanged("ZoomFactor");
                }
			}
		}

        /// <summary>
        /// Cocoa asks this class method, once per key, whether to wrap the exported setter with
        /// automatic will/did notifications. Every settable property in this model already calls
        /// WillChangeValue and DidChangeValue itself, so its key must answer false here. Answering
        /// true as well would give each observer two notifications for a single change.
        /// </summary>
        [Export ("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey (string key) {

            // The list is empty, so the check below never returns false and the switch alone
            // decides each key.
            string[] noNotifyKeys = new string[] { };

            // Enumerable.Contains on the array uses the default string comparer, which is ordinal
            // and case-sensitive, the same rule that the switch below applies.
            if (noNotifyKeys != null && noNotifyKeys.Contains (key))
				return false;

            // Each case string must match its Export name exactly, including the lower-case
            // leading "o" in keys such as "oTPKey". A key spelled any other way falls through to
            // the default and keeps automatic notification. A new settable property needs both its
            // manual Will/Did calls and an entry in this list.
            switch (key) {
                // Case order has no effect on the result. The labels follow the same order as the
                // properties above, so a missing key can be found by reading both lists side by
                // side.
                case "alwaysLaunchOnProtocolRequest":
                case "applicationName":
                case "applicationPath":
                case "applicationWorkingFolder":
                case "autoFillDelay":
                case "autoFillLogin":
                case "automaticRefresh":
                case "automaticRefreshTime":
                case "autoSubmit":
                case "bitmapCaching":
                case "clearCache":
                case "clientIni":
                case "configFileName":
                case "customJavaScript":
                case "customUserNameControlId":
                case "defaultDownloadPath":
                case "delayedRefreshTime":
                case "disableAutoFillOnNewTab":
                case "disableAutoSubmit":
                case "disableLoadingMessages":
                case "disableSameOriginPolicy":
                case "domain":
                case "domainControlId":
                case "embeddedConfiguration":
                case "enableAudioMapping":
                case "enableAutoFillDelay":
                case "enableCompression":
                case "enableKeyboardShortcuts":
                case "enableWebBrowserExtension":
                case "equivalentURLs":
                case "fileName":
                case "force32Bit":
                case "forceExternalApplication":
                case "forceHttps":
                case "formId":
                case "host":
                case "ignoreCertificateAuthentication":
                case "ignoreCertificateErrors":
                case "isCompressed":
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
                // The oTP keys keep the lower-case "o" and the upper-case "TP" of their Export
                // names. A spelling such as "otpKey" would match no label here.
                case "oTPAccount":
                case "oTPApplication":
                case "oTPControlId":
                case "oTPCredentialId":
                case "oTPKey":
                case "oTPPrivateVaultSearchString":
                case "oTPTimeStep":
                case "overrideDefaultDownloadPath":
                case "password":
                case "port":
                case "privateSession":
                case "promptForCredentials":
                case "proxyCredentialConnectionGroup":
                // Upper-case "ID" here, matching the Export name. The similar "ControlId" keys in
                // this list end in "Id".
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
                case "serverIni":
                case "showDesktopToolbar":
                case "showFavicon":
                case "showToolbar":
                case "showUrl":
                case "skipCredentialConfirmationBasicAuth":
                case "submitWithoutUserName":
                case "url":
                case "urlEncodeBasicAuthentication":
                case "useBasicAuthentication":
                case "usePasscode":
                case "useRegularExpression":
                case "userName":
                case "zoomFactor":
                    // Example: the key "zoomFactor" matches the last label and leaves here with
                    // false. Every other listed key shares this single return.
                    return false;
                // Keys not listed keep Cocoa's default of automatic notification, for example the
                // read-only keys and "availableWebBrowsers".
                default:
                    // break leaves the switch only; control then continues to the return below.
                    break;
			}

			// Example: "canAutoFill" and "screenWidth" reach this line and get true. So does the
			// C# spelling "ZoomFactor", which matches none of the lower-case labels.
			return true;
        }
	}
}
