/*
 * Exposes a BeyondTrustPasswordSafeConsoleConnection to Cocoa key-value coding and bindings on
 * macOS. Most exported properties read and write the wrapped connection, many of them through a
 * cast to WebConnection. Getters turn a missing connection into null, false or 0, and turn a null
 * stored string into an empty string. Most setters ignore an unchanged value; otherwise they wrap
 * the write in WillChangeValue and DidChangeValue on the property's key and then raise the .NET
 * PropertyChanged event. AutomaticallyNotifiesObserversForKey switches off Cocoa's own
 * notification for those keys, so the manual calls are the ones observers get. Account links the
 * Accounts list to the AccountID and SystemID fields by matching on both.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.ProtocolOptions;

namespace Client.Scaffolds
{
	/// <summary>
	/// Subclasses NSObject so instances exist in the Objective-C runtime and can be reached by key
	/// path. Its state is the wrapped connection, two cached enum arrays and the account list;
	/// every value-backed property reads and writes the connection rather than a field of its own.
	/// </summary>
	public class BeyondTrustPasswordSafeConsoleConnectionModel : NSObject
	{
		/// <summary>
		/// Every forwarding property reads and writes this object. With the second constructor it
		/// is the caller's own instance, so a write made through the model changes that object
		/// directly and no copy-back step is needed.
		/// </summary>
		private BeyondTrustPasswordSafeConsoleConnection _dataConnection;
		/// <summary>
		/// Any key in this array makes AutomaticallyNotifiesObserversForKey return false before its
		/// switch is reached. A null array skips that check entirely, and the switch alone decides.
		/// </summary>
		private static readonly string[] _uiGridAutomaticNotifyProperties;
		/// <summary>
		/// Backing store for Accounts. While it is null, the Account getter returns null because of
		/// the null-conditional call.
		/// </summary>
		private BeyondTrustPasswordSafeConsoleAccountModel[] _accounts;
		/// <summary>
		/// Holds the NSArray built on the first read of AvailableConnectionModes, so later reads
		/// return the same instance without rebuilding it.
		/// </summary>
		private NSArray _availableConnectionModes;
		/// <summary>
		/// Holds the NSArray built on the first read of AvailableSessionTypes, in the same way as
		/// the connection-mode cache.
		/// </summary>
		private NSArray _availableSessionTypes;

		/// <summary>
		/// Used when the Objective-C runtime supplies a native handle for a managed peer. A fresh
		/// connection is created here, so on this path the null-connection branches in the getters
		/// are never taken.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleConnectionModel(IntPtr handle) : base(handle)
		{
			this._dataConnection = new BeyondTrustPasswordSafeConsoleConnection();
		}
		
		/// <summary>
		/// Wraps an existing connection and keeps the reference it is given, with no copy. If null
		/// is passed, every getter falls back to null, false or 0.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleConnectionModel(BeyondTrustPasswordSafeConsoleConnection beyondTrustPasswordSafeConsoleConnection)
		{
			this._dataConnection = beyondTrustPasswordSafeConsoleConnection;
		}

        /// <summary>
        /// Raised only by the setters that compare before writing, and always after DidChangeValue.
        /// It carries the C# property name, for example AccountID, rather than the KVO key
        /// accountID.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means that if another thread removes the last
            // handler between the null test and the call, the call still uses the list that was
            // tested and does not hit a null delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

		/// <summary>
		/// The KVO key for AccountID. The same constant is matched in
		/// AutomaticallyNotifiesObserversForKey, so renaming it changes both the binding key path
		/// and the opt-out together.
		/// </summary>
		const string CCAccountIDConst = @"accountID";
		[Export(CCAccountIDConst)]
		public string AccountID
		{
			get
			{
				// With no connection the result is null. With a connection whose AccountID is null
				// the result is an empty string. A caller can therefore tell a missing model from
				// an unset value.
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					// Bound text controls get a string rather than nil here. The stored value
					// stays null until a setter writes something else.
					if (this._dataConnection.AccountID == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.AccountID;
					}
				}
			}
			set
			{
				// Strings compare by value, so assigning "42" over a stored "42" skips both KVO
				// calls and the event, and observers see nothing.
				if (this._dataConnection.AccountID != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it.
					// Observers asking for the old value during the will-change phase still get
					// it, and the new value is in place once the did-change phase runs.
					this.WillChangeValue(CCAccountIDConst);
					this._dataConnection.AccountID = value;
					this.DidChangeValue(CCAccountIDConst);
					// PropertyChanged follows the Cocoa notifications, so a .NET handler that
					// reads the property back already sees the new value.
					OnPropertyChanged("AccountID");
				}
			}
			
		}

		/// <summary>
		/// AccountName is also written by the Account setter, which copies it from the chosen
		/// item's Account member rather than from a member of the same name.
		/// </summary>
		const string CCAccountNameConst = @"accountName";
		[Export(CCAccountNameConst)]
		public string AccountName
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.AccountName == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.AccountName;
					}
				}
			}
			set
			{
				if (this._dataConnection.AccountName != value)
				{
					this.WillChangeValue(CCAccountNameConst);
					this._dataConnection.AccountName = value;
					this.DidChangeValue(CCAccountNameConst);
					OnPropertyChanged("AccountName");
				}
			}
			
		}

		/// <summary>
		/// The first of many properties reached by casting the connection to WebConnection. If the
		/// runtime object were not a WebConnection, the explicit cast would throw
		/// InvalidCastException on both read and write.
		/// </summary>
		const string CCAlwaysLaunchOnProtocolRequestConst = @"alwaysLaunchOnProtocolRequest";
		[Export(CCAlwaysLaunchOnProtocolRequestConst)]
		public bool AlwaysLaunchOnProtocolRequest
		{
			get
			{
				if (this._dataConnection == null)
				{
					// Boolean getters return false when there is no connection, so anything bound
					// to this key reads off rather than nil.
					return false;
				}
				else
				{
					
					// The cast is evaluated again on every access; no typed reference to the
					// WebConnection view is kept anywhere in the class.
					return ((WebConnection)this._dataConnection).AlwaysLaunchOnProtocolRequest;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).AlwaysLaunchOnProtocolRequest != value)
				{
					this.WillChangeValue(CCAlwaysLaunchOnProtocolRequestConst);
					((WebConnection)this._dataConnection).AlwaysLaunchOnProtocolRequest = value;
					this.DidChangeValue(CCAlwaysLaunchOnProtocolRequestConst);
					OnPropertyChanged("AlwaysLaunchOnProtocolRequest");
				}
			}
			
		}

		/// <summary>
		/// Stored directly on the connection without the WebConnection cast. APIKey below reads and
		/// writes the same member.
		/// </summary>
		const string CCApplicationAPIKeyConst = @"applicationAPIKey";
		[Export(CCApplicationAPIKeyConst)]
		public string ApplicationAPIKey
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.ApplicationAPIKey == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.ApplicationAPIKey;
					}
				}
			}
			set
			{
				// A null value passed in is compared like any other string. Setting null over a
				// stored empty string counts as a change and notifies, after which the getter
				// still returns an empty string.
				if (this._dataConnection.ApplicationAPIKey != value)
				{
					this.WillChangeValue(CCApplicationAPIKeyConst);
					this._dataConnection.ApplicationAPIKey = value;
					this.DidChangeValue(CCApplicationAPIKeyConst);
					OnPropertyChanged("ApplicationAPIKey");
				}
			}
			
		}

		/// <summary>
		/// A second KVO key over the stored ApplicationAPIKey value. The key keeps its capitals,
		/// APIKey, unlike the lower-camel keys elsewhere. Writing through either property changes
		/// what the other returns.
		/// </summary>
		const string CCAPIKeyConst = @"APIKey";
		[Export(CCAPIKeyConst)]
		public string APIKey
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					// This reads ApplicationAPIKey; APIKey has no separate storage.
					if (this._dataConnection.ApplicationAPIKey == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.ApplicationAPIKey;
					}
				}
			}
			set
			{
				if (this._dataConnection.ApplicationAPIKey != value)
				{
					// Only the APIKey key is bracketed here; the applicationAPIKey key gets no
					// will/did call from this setter.
					this.WillChangeValue(CCAPIKeyConst);
					this._dataConnection.ApplicationAPIKey = value;
					this.DidChangeValue(CCAPIKeyConst);
					// The .NET event carries the name ApplicationAPIKey here, the same name its
					// sibling setter raises.
					OnPropertyChanged("ApplicationAPIKey");
				}
			}
			
		}

		/// <summary>
		/// A read-only list for binding. It is built on the first read and then served from
		/// _availableConnectionModes. The key is not in the opt-out switch, so Cocoa's automatic
		/// notification stays on for it.
		/// </summary>
		[Export("availableConnectionModes")]
		public NSArray AvailableConnectionModes
		{
			get
			{
								
				// The cache is only built while it is null. If UIHelper.GetEnumValues returned
				// null, the build would run again on the next read.
				if (this._availableConnectionModes == null)
				{
					// A one-element array holding the enum's default value is passed to
					// UIHelper.GetEnumValues, and the NSArray it returns becomes the cached list.
					this._availableConnectionModes = UIHelper.GetEnumValues(new BeyondTrustPasswordSafeConsoleConnectionMode[] { default(BeyondTrustPasswordSafeConsoleConnectionMode) });
				}
				
				return this._availableConnectionModes;
			}
		}
		
		/// <summary>
		/// Built in the same lazy way as AvailableConnectionModes, using the session-type enum and
		/// its own cache field.
		/// </summary>
		[Export("availableSessionTypes")]
		public NSArray AvailableSessionTypes
		{
			get
			{
								
				if (this._availableSessionTypes == null)
				{
					// The helper receives a one-element array of the session-type enum's default
					// value; its result is stored and reused on every later read.
					this._availableSessionTypes = UIHelper.GetEnumValues(new BeyondTrustPasswordSafeConsoleSessionType[] { default(BeyondTrustPasswordSafeConsoleSessionType) });
				}
				
				return this._availableSessionTypes;
			}
		}

		/// <summary>
		/// Integer getters return 0 without a connection. The value is passed through in both
		/// directions with no range check, so negative numbers are stored as given.
		/// </summary>
		const string CCAutoFillDelayConst = @"autoFillDelay";
		[Export(CCAutoFillDelayConst)]
		public int AutoFillDelay
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).AutoFillDelay;
				}
			}
			set
			{
				// Integers compare by value: writing 3 over 3 does nothing, while writing 5 over 3
				// sends will/did for autoFillDelay and then PropertyChanged("AutoFillDelay").
				if (((WebConnection)this._dataConnection).AutoFillDelay != value)
				{
					this.WillChangeValue(CCAutoFillDelayConst);
					((WebConnection)this._dataConnection).AutoFillDelay = value;
					this.DidChangeValue(CCAutoFillDelayConst);
					OnPropertyChanged("AutoFillDelay");
				}
			}
		}

		/// <summary>
		/// A boolean forwarded through the WebConnection cast. Flipping it from false to true
		/// produces one will/did pair on autoFillLogin, followed by the event.
		/// </summary>
		const string CCAutoFillLoginConst = @"autoFillLogin";
		[Export(CCAutoFillLoginConst)]
		public bool AutoFillLogin
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).AutoFillLogin;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).AutoFillLogin != value)
				{
					this.WillChangeValue(CCAutoFillLoginConst);
					((WebConnection)this._dataConnection).AutoFillLogin = value;
					this.DidChangeValue(CCAutoFillLoginConst);
					OnPropertyChanged("AutoFillLogin");
				}
			}
			
		}

		/// <summary>
		/// Stored independently of AutomaticRefreshTime; nothing in this class changes one when the
		/// other is set.
		/// </summary>
		const string CCAutomaticRefreshConst = @"automaticRefresh";
		[Export(CCAutomaticRefreshConst)]
		public bool AutomaticRefresh
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).AutomaticRefresh;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).AutomaticRefresh != value)
				{
					this.WillChangeValue(CCAutomaticRefreshConst);
					((WebConnection)this._dataConnection).AutomaticRefresh = value;
					this.DidChangeValue(CCAutomaticRefreshConst);
					OnPropertyChanged("AutomaticRefresh");
				}
			}
			
		}

		/// <summary>
		/// An integer reached through the WebConnection cast. It does not depend on
		/// AutomaticRefresh, and 0 is what a model without a connection reports.
		/// </summary>
		const string CCAutomaticRefreshTimeConst = @"automaticRefreshTime";
		[Export(CCAutomaticRefreshTimeConst)]
		public int AutomaticRefreshTime
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).AutomaticRefreshTime;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).AutomaticRefreshTime != value)
				{
					this.WillChangeValue(CCAutomaticRefreshTimeConst);
					((WebConnection)this._dataConnection).AutomaticRefreshTime = value;
					this.DidChangeValue(CCAutomaticRefreshTimeConst);
					OnPropertyChanged("AutomaticRefreshTime");
				}
			}
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. Its counterpart DisableAutoSubmit is a
		/// separate stored flag, and this class does not keep the two opposite.
		/// </summary>
		const string CCAutoSubmitConst = @"autoSubmit";
		[Export(CCAutoSubmitConst)]
		public bool AutoSubmit
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).AutoSubmit;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).AutoSubmit != value)
				{
					this.WillChangeValue(CCAutoSubmitConst);
					((WebConnection)this._dataConnection).AutoSubmit = value;
					this.DidChangeValue(CCAutoSubmitConst);
					OnPropertyChanged("AutoSubmit");
				}
			}
			
		}

		/// <summary>
		/// Derived rather than stored: the selected item is found by matching the current AccountID
		/// and SystemID against Accounts, and assigning an item writes its identifiers and names
		/// back into the connection.
		/// </summary>
		[Export("account")]
		public BeyondTrustPasswordSafeConsoleAccountModel Account
		{
			get
			{
				// Takes the first item whose AccountID and SystemID both equal the model's. For
				// example, with AccountID "7" and SystemID "2", an item with "7"/"2" matches,
				// while "7"/"3" does not. If Accounts is null or nothing matches, the result is
				// null.
				return this.Accounts?.FirstOrDefault(c => c.AccountID == this.AccountID && c.SystemID == this.SystemID);
			}
			set
			{
				// The "account" will/did pair encloses four property setters, and each of those
				// sends its own will/did pair for any value that actually changes. Observers
				// therefore see nested notifications.
				this.WillChangeValue("account");
				
				// Clearing the selection writes empty strings, not nulls, into the four connection
				// fields. The getters then report those empty strings.
				if (value == null)
				{
					this.AccountID = string.Empty;
					this.AccountName = string.Empty;
					this.SystemID = string.Empty;
					this.SystemName = string.Empty;
				}
				else
				{
					this.AccountID = value.AccountID;
					// The item's Account member supplies AccountName and its System member
					// supplies SystemName, while the two ID members map by name.
					this.AccountName = value.Account;
					this.SystemID = value.SystemID;
					this.SystemName = value.System;
				}
				
				this.DidChangeValue("account");
			}
		}
		
		[Export("accounts")]
		public BeyondTrustPasswordSafeConsoleAccountModel[] Accounts
		{
			// Returns the array reference as stored; callers that change its elements change what
			// Account can find.
			get { return this._accounts; }
			set
			{
				// This setter does no equality check and always notifies the "accounts" key.
				// Account reads this array, but setting it sends no "account" notification.
				this.WillChangeValue("accounts");
				this._accounts = value;
				this.DidChangeValue("accounts");
			}
		}

		/// <summary>
		/// Read-only and forwarded through WebConnection. No setter here changes it, so none of the
		/// code in this class announces a change to its key.
		/// </summary>
		const string CCCanAutoFillConst = @"canAutoFill";
		[Export(CCCanAutoFillConst)]
		public bool CanAutoFill
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).CanAutoFill;
				}
			}
		}

		/// <summary>
		/// Read and written directly on the connection, without the WebConnection cast, like the
		/// other members this class does not route through WebConnection.
		/// </summary>
		const string CCCheckInRequestOnCloseConst = @"checkInRequestOnClose";
		[Export(CCCheckInRequestOnCloseConst)]
		public bool CheckInRequestOnClose
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return this._dataConnection.CheckInRequestOnClose;
				}
			}
			set
			{
				if (this._dataConnection.CheckInRequestOnClose != value)
				{
					this.WillChangeValue(CCCheckInRequestOnCloseConst);
					this._dataConnection.CheckInRequestOnClose = value;
					this.DidChangeValue(CCCheckInRequestOnCloseConst);
					OnPropertyChanged("CheckInRequestOnClose");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; an unchanged value is ignored by the setter.
		/// </summary>
		const string CCClearCacheConst = @"clearCache";
		[Export(CCClearCacheConst)]
		public bool ClearCache
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ClearCache;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ClearCache != value)
				{
					this.WillChangeValue(CCClearCacheConst);
					((WebConnection)this._dataConnection).ClearCache = value;
					this.DidChangeValue(CCClearCacheConst);
					OnPropertyChanged("ClearCache");
				}
			}
			
		}

		/// <summary>
		/// A write-only export: there is no getter, so reading the "connectionMode" key is not
		/// served by this property. It always brackets the write with notifications, even when the
		/// mode does not change.
		/// </summary>
		[Export("connectionMode")]
		public EnumValueModel ConnectionModeValue
		{
			set
			{
				this.WillChangeValue("connectionMode");
				
				// A null model or a value that matches no member of the connection-mode enum falls
				// back to UseRDMSettings instead of throwing, so the stored mode is always a
				// defined member.
				if (value == null || !Enum.IsDefined(typeof(BeyondTrustPasswordSafeConsoleConnectionMode), value.Value))
				{
					this._dataConnection.ConnectionMode = BeyondTrustPasswordSafeConsoleConnectionMode.UseRDMSettings;
				}
				else
				{
					// The EnumValueModel's Value is cast straight to the enum once Enum.IsDefined
					// has accepted it.
					this._dataConnection.ConnectionMode = (BeyondTrustPasswordSafeConsoleConnectionMode)value.Value;
				}
				
				this.DidChangeValue("connectionMode");
			}
		}

		/// <summary>
		/// A string forwarded through WebConnection, held as written; a null stored value reads
		/// back as "".
		/// </summary>
		const string CCCustomJavaScriptConst = @"customJavaScript";
		[Export(CCCustomJavaScriptConst)]
		public string CustomJavaScript
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).CustomJavaScript == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).CustomJavaScript;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).CustomJavaScript != value)
				{
					this.WillChangeValue(CCCustomJavaScriptConst);
					((WebConnection)this._dataConnection).CustomJavaScript = value;
					this.DidChangeValue(CCCustomJavaScriptConst);
					OnPropertyChanged("CustomJavaScript");
				}
			}
			
		}

		/// <summary>
		/// A string path forwarded through WebConnection. It is stored separately from
		/// OverrideDefaultDownloadPath, and this class applies no rule between the two.
		/// </summary>
		const string CCDefaultDownloadPathConst = @"defaultDownloadPath";
		[Export(CCDefaultDownloadPathConst)]
		public string DefaultDownloadPath
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).DefaultDownloadPath == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).DefaultDownloadPath;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DefaultDownloadPath != value)
				{
					this.WillChangeValue(CCDefaultDownloadPathConst);
					((WebConnection)this._dataConnection).DefaultDownloadPath = value;
					this.DidChangeValue(CCDefaultDownloadPathConst);
					OnPropertyChanged("DefaultDownloadPath");
				}
			}
			
		}

		/// <summary>
		/// An integer forwarded through WebConnection, with no range check. Without a connection it
		/// reads 0.
		/// </summary>
		const string CCDelayedRefreshTimeConst = @"delayedRefreshTime";
		[Export(CCDelayedRefreshTimeConst)]
		public int DelayedRefreshTime
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).DelayedRefreshTime;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DelayedRefreshTime != value)
				{
					this.WillChangeValue(CCDelayedRefreshTimeConst);
					((WebConnection)this._dataConnection).DelayedRefreshTime = value;
					this.DidChangeValue(CCDelayedRefreshTimeConst);
					OnPropertyChanged("DelayedRefreshTime");
				}
			}
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, stored independently of AutoFillLogin and the
		/// other auto-fill flags.
		/// </summary>
		const string CCDisableAutoFillOnNewTabConst = @"disableAutoFillOnNewTab";
		[Export(CCDisableAutoFillOnNewTabConst)]
		public bool DisableAutoFillOnNewTab
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).DisableAutoFillOnNewTab;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DisableAutoFillOnNewTab != value)
				{
					this.WillChangeValue(CCDisableAutoFillOnNewTabConst);
					((WebConnection)this._dataConnection).DisableAutoFillOnNewTab = value;
					this.DidChangeValue(CCDisableAutoFillOnNewTabConst);
					OnPropertyChanged("DisableAutoFillOnNewTab");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. AutoSubmit is stored separately, so both can
		/// be true at once as far as this class is concerned.
		/// </summary>
		const string CCDisableAutoSubmitConst = @"disableAutoSubmit";
		[Export(CCDisableAutoSubmitConst)]
		public bool DisableAutoSubmit
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).DisableAutoSubmit;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DisableAutoSubmit != value)
				{
					this.WillChangeValue(CCDisableAutoSubmitConst);
					((WebConnection)this._dataConnection).DisableAutoSubmit = value;
					this.DidChangeValue(CCDisableAutoSubmitConst);
					OnPropertyChanged("DisableAutoSubmit");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; it notifies only on an actual change, for
		/// example false to true.
		/// </summary>
		const string CCDisableLoadingMessagesConst = @"disableLoadingMessages";
		[Export(CCDisableLoadingMessagesConst)]
		public bool DisableLoadingMessages
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).DisableLoadingMessages;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DisableLoadingMessages != value)
				{
					this.WillChangeValue(CCDisableLoadingMessagesConst);
					((WebConnection)this._dataConnection).DisableLoadingMessages = value;
					this.DidChangeValue(CCDisableLoadingMessagesConst);
					OnPropertyChanged("DisableLoadingMessages");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; the key string is disableSameOriginPolicy,
		/// which matches the case label in the opt-out switch.
		/// </summary>
		const string CCDisableSameOriginPolicyConst = @"disableSameOriginPolicy";
		[Export(CCDisableSameOriginPolicyConst)]
		public bool DisableSameOriginPolicy
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).DisableSameOriginPolicy;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DisableSameOriginPolicy != value)
				{
					this.WillChangeValue(CCDisableSameOriginPolicyConst);
					((WebConnection)this._dataConnection).DisableSameOriginPolicy = value;
					this.DidChangeValue(CCDisableSameOriginPolicyConst);
					OnPropertyChanged("DisableSameOriginPolicy");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection. It is separate from ProxyDomain further down,
		/// which has its own key and storage.
		/// </summary>
		const string CCDomainConst = @"domain";
		[Export(CCDomainConst)]
		public string Domain
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).Domain == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).Domain;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).Domain != value)
				{
					this.WillChangeValue(CCDomainConst);
					((WebConnection)this._dataConnection).Domain = value;
					this.DidChangeValue(CCDomainConst);
					OnPropertyChanged("Domain");
				}
			}
			
		}

		/// <summary>
		/// A control-id string forwarded through WebConnection. MobileDomainControlId is a separate
		/// value with its own key.
		/// </summary>
		const string CCDomainControlIdConst = @"domainControlId";
		[Export(CCDomainControlIdConst)]
		public string DomainControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).DomainControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).DomainControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).DomainControlId != value)
				{
					this.WillChangeValue(CCDomainControlIdConst);
					((WebConnection)this._dataConnection).DomainControlId = value;
					this.DidChangeValue(CCDomainControlIdConst);
					OnPropertyChanged("DomainControlId");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. It sits beside the integer AutoFillDelay, and
		/// this class applies no rule linking them.
		/// </summary>
		const string CCEnableAutoFillDelayConst = @"enableAutoFillDelay";
		[Export(CCEnableAutoFillDelayConst)]
		public bool EnableAutoFillDelay
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).EnableAutoFillDelay;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).EnableAutoFillDelay != value)
				{
					this.WillChangeValue(CCEnableAutoFillDelayConst);
					((WebConnection)this._dataConnection).EnableAutoFillDelay = value;
					this.DidChangeValue(CCEnableAutoFillDelayConst);
					OnPropertyChanged("EnableAutoFillDelay");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; without a connection it reads false.
		/// </summary>
		const string CCEnableKeyboardShortcutsConst = @"enableKeyboardShortcuts";
		[Export(CCEnableKeyboardShortcutsConst)]
		public bool EnableKeyboardShortcuts
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).EnableKeyboardShortcuts;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).EnableKeyboardShortcuts != value)
				{
					this.WillChangeValue(CCEnableKeyboardShortcutsConst);
					((WebConnection)this._dataConnection).EnableKeyboardShortcuts = value;
					this.DidChangeValue(CCEnableKeyboardShortcutsConst);
					OnPropertyChanged("EnableKeyboardShortcuts");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, notified manually like the other flags in the
		/// opt-out switch.
		/// </summary>
		const string CCEnableWebBrowserExtensionConst = @"enableWebBrowserExtension";
		[Export(CCEnableWebBrowserExtensionConst)]
		public bool EnableWebBrowserExtension
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).EnableWebBrowserExtension;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).EnableWebBrowserExtension != value)
				{
					this.WillChangeValue(CCEnableWebBrowserExtensionConst);
					((WebConnection)this._dataConnection).EnableWebBrowserExtension = value;
					this.DidChangeValue(CCEnableWebBrowserExtensionConst);
					OnPropertyChanged("EnableWebBrowserExtension");
				}
			}
			
		}

		/// <summary>
		/// A single string forwarded through WebConnection. Any list structure inside it is left to
		/// the connection; this class neither splits nor validates it.
		/// </summary>
		const string CCEquivalentURLsConst = @"equivalentURLs";
		[Export(CCEquivalentURLsConst)]
		public string EquivalentURLs
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).EquivalentURLs == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).EquivalentURLs;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).EquivalentURLs != value)
				{
					this.WillChangeValue(CCEquivalentURLsConst);
					((WebConnection)this._dataConnection).EquivalentURLs = value;
					this.DidChangeValue(CCEquivalentURLsConst);
					OnPropertyChanged("EquivalentURLs");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. The key is force32Bit, with digits kept as
		/// written.
		/// </summary>
		const string CCForce32BitConst = @"force32Bit";
		[Export(CCForce32BitConst)]
		public bool Force32Bit
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).Force32Bit;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).Force32Bit != value)
				{
					this.WillChangeValue(CCForce32BitConst);
					((WebConnection)this._dataConnection).Force32Bit = value;
					this.DidChangeValue(CCForce32BitConst);
					OnPropertyChanged("Force32Bit");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; setting true over true sends nothing.
		/// </summary>
		const string CCForceHttpsConst = @"forceHttps";
		[Export(CCForceHttpsConst)]
		public bool ForceHttps
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ForceHttps;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ForceHttps != value)
				{
					this.WillChangeValue(CCForceHttpsConst);
					((WebConnection)this._dataConnection).ForceHttps = value;
					this.DidChangeValue(CCForceHttpsConst);
					OnPropertyChanged("ForceHttps");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; MobileFormId is the separately stored
		/// counterpart.
		/// </summary>
		const string CCFormIdConst = @"formId";
		[Export(CCFormIdConst)]
		public string FormId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).FormId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).FormId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).FormId != value)
				{
					this.WillChangeValue(CCFormIdConst);
					((WebConnection)this._dataConnection).FormId = value;
					this.DidChangeValue(CCFormIdConst);
					OnPropertyChanged("FormId");
				}
			}
			
		}

		/// <summary>
		/// Stored directly on the connection, not through WebConnection. An unset Host reads as "".
		/// </summary>
		const string CCHostConst = @"host";
		[Export(CCHostConst)]
		public string Host
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.Host == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.Host;
					}
				}
			}
			set
			{
				if (this._dataConnection.Host != value)
				{
					this.WillChangeValue(CCHostConst);
					this._dataConnection.Host = value;
					this.DidChangeValue(CCHostConst);
					OnPropertyChanged("Host");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, stored separately from
		/// IgnoreCertificateErrors.
		/// </summary>
		const string CCIgnoreCertificateAuthenticationConst = @"ignoreCertificateAuthentication";
		[Export(CCIgnoreCertificateAuthenticationConst)]
		public bool IgnoreCertificateAuthentication
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).IgnoreCertificateAuthentication;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).IgnoreCertificateAuthentication != value)
				{
					this.WillChangeValue(CCIgnoreCertificateAuthenticationConst);
					((WebConnection)this._dataConnection).IgnoreCertificateAuthentication = value;
					this.DidChangeValue(CCIgnoreCertificateAuthenticationConst);
					OnPropertyChanged("IgnoreCertificateAuthentication");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, with its own key and storage distinct from
		/// IgnoreCertificateAuthentication.
		/// </summary>
		const string CCIgnoreCertificateErrorsConst = @"ignoreCertificateErrors";
		[Export(CCIgnoreCertificateErrorsConst)]
		public bool IgnoreCertificateErrors
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).IgnoreCertificateErrors;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).IgnoreCertificateErrors != value)
				{
					this.WillChangeValue(CCIgnoreCertificateErrorsConst);
					((WebConnection)this._dataConnection).IgnoreCertificateErrors = value;
					this.DidChangeValue(CCIgnoreCertificateErrorsConst);
					OnPropertyChanged("IgnoreCertificateErrors");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection and accepted as given; no format check happens
		/// here.
		/// </summary>
		const string CCLanguageCodeConst = @"languageCode";
		[Export(CCLanguageCodeConst)]
		public string LanguageCode
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).LanguageCode == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).LanguageCode;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).LanguageCode != value)
				{
					this.WillChangeValue(CCLanguageCodeConst);
					((WebConnection)this._dataConnection).LanguageCode = value;
					this.DidChangeValue(CCLanguageCodeConst);
					OnPropertyChanged("LanguageCode");
				}
			}
			
		}

		/// <summary>
		/// The first of six Mobile… control-id strings. Each forwards through WebConnection and has
		/// its own key, so changing one never notifies another.
		/// </summary>
		const string CCMobileDomainControlIdConst = @"mobileDomainControlId";
		[Export(CCMobileDomainControlIdConst)]
		public string MobileDomainControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).MobileDomainControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).MobileDomainControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).MobileDomainControlId != value)
				{
					this.WillChangeValue(CCMobileDomainControlIdConst);
					((WebConnection)this._dataConnection).MobileDomainControlId = value;
					this.DidChangeValue(CCMobileDomainControlIdConst);
					OnPropertyChanged("MobileDomainControlId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of FormId.
		/// </summary>
		const string CCMobileFormIdConst = @"mobileFormId";
		[Export(CCMobileFormIdConst)]
		public string MobileFormId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).MobileFormId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).MobileFormId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).MobileFormId != value)
				{
					this.WillChangeValue(CCMobileFormIdConst);
					((WebConnection)this._dataConnection).MobileFormId = value;
					this.DidChangeValue(CCMobileFormIdConst);
					OnPropertyChanged("MobileFormId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of OTPControlId.
		/// </summary>
		const string CCMobileOTPControlIdConst = @"mobileOTPControlId";
		[Export(CCMobileOTPControlIdConst)]
		public string MobileOTPControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).MobileOTPControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).MobileOTPControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).MobileOTPControlId != value)
				{
					this.WillChangeValue(CCMobileOTPControlIdConst);
					((WebConnection)this._dataConnection).MobileOTPControlId = value;
					this.DidChangeValue(CCMobileOTPControlIdConst);
					OnPropertyChanged("MobileOTPControlId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of PasswordControlId.
		/// </summary>
		const string CCMobilePasswordControlIdConst = @"mobilePasswordControlId";
		[Export(CCMobilePasswordControlIdConst)]
		public string MobilePasswordControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).MobilePasswordControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).MobilePasswordControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).MobilePasswordControlId != value)
				{
					this.WillChangeValue(CCMobilePasswordControlIdConst);
					((WebConnection)this._dataConnection).MobilePasswordControlId = value;
					this.DidChangeValue(CCMobilePasswordControlIdConst);
					OnPropertyChanged("MobilePasswordControlId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of SubmitControlId.
		/// </summary>
		const string CCMobileSubmitControlIdConst = @"mobileSubmitControlId";
		[Export(CCMobileSubmitControlIdConst)]
		public string MobileSubmitControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).MobileSubmitControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).MobileSubmitControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).MobileSubmitControlId != value)
				{
					this.WillChangeValue(CCMobileSubmitControlIdConst);
					((WebConnection)this._dataConnection).MobileSubmitControlId = value;
					this.DidChangeValue(CCMobileSubmitControlIdConst);
					OnPropertyChanged("MobileSubmitControlId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of UserNameControlId.
		/// </summary>
		const string CCMobileUserNameControlIdConst = @"mobileUserNameControlId";
		[Export(CCMobileUserNameControlIdConst)]
		public string MobileUserNameControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).MobileUserNameControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).MobileUserNameControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).MobileUserNameControlId != value)
				{
					this.WillChangeValue(CCMobileUserNameControlIdConst);
					((WebConnection)this._dataConnection).MobileUserNameControlId = value;
					this.DidChangeValue(CCMobileUserNameControlIdConst);
					OnPropertyChanged("MobileUserNameControlId");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; without a connection it reads false.
		/// </summary>
		const string CCNoMergeConst = @"noMerge";
		[Export(CCNoMergeConst)]
		public bool NoMerge
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).NoMerge;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).NoMerge != value)
				{
					this.WillChangeValue(CCNoMergeConst);
					((WebConnection)this._dataConnection).NoMerge = value;
					this.DidChangeValue(CCNoMergeConst);
					OnPropertyChanged("NoMerge");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, held without any check against Password or
		/// the control-id fields.
		/// </summary>
		const string CCOnlySendPasswordInPasswordFieldConst = @"onlySendPasswordInPasswordField";
		[Export(CCOnlySendPasswordInPasswordFieldConst)]
		public bool OnlySendPasswordInPasswordField
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).OnlySendPasswordInPasswordField;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OnlySendPasswordInPasswordField != value)
				{
					this.WillChangeValue(CCOnlySendPasswordInPasswordFieldConst);
					((WebConnection)this._dataConnection).OnlySendPasswordInPasswordField = value;
					this.DidChangeValue(CCOnlySendPasswordInPasswordFieldConst);
					OnPropertyChanged("OnlySendPasswordInPasswordField");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; the setter notifies only on a real flip.
		/// </summary>
		const string CCOpenInNewWindowConst = @"openInNewWindow";
		[Export(CCOpenInNewWindowConst)]
		public bool OpenInNewWindow
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).OpenInNewWindow;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OpenInNewWindow != value)
				{
					this.WillChangeValue(CCOpenInNewWindowConst);
					((WebConnection)this._dataConnection).OpenInNewWindow = value;
					this.DidChangeValue(CCOpenInNewWindowConst);
					OnPropertyChanged("OpenInNewWindow");
				}
			}
			
		}

		/// <summary>
		/// Keys come from the property name with only the first letter lowered, so OTPAccount
		/// becomes "oTPAccount". A binding must use exactly that spelling; "otpAccount" names no
		/// key here.
		/// </summary>
		const string CCOTPAccountConst = @"oTPAccount";
		[Export(CCOTPAccountConst)]
		public string OTPAccount
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).OTPAccount == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).OTPAccount;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPAccount != value)
				{
					this.WillChangeValue(CCOTPAccountConst);
					((WebConnection)this._dataConnection).OTPAccount = value;
					this.DidChangeValue(CCOTPAccountConst);
					OnPropertyChanged("OTPAccount");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection under the key "oTPApplication".
		/// </summary>
		const string CCOTPApplicationConst = @"oTPApplication";
		[Export(CCOTPApplicationConst)]
		public string OTPApplication
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).OTPApplication == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).OTPApplication;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPApplication != value)
				{
					this.WillChangeValue(CCOTPApplicationConst);
					((WebConnection)this._dataConnection).OTPApplication = value;
					this.DidChangeValue(CCOTPApplicationConst);
					OnPropertyChanged("OTPApplication");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection under the key "oTPControlId".
		/// </summary>
		const string CCOTPControlIdConst = @"oTPControlId";
		[Export(CCOTPControlIdConst)]
		public string OTPControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).OTPControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).OTPControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPControlId != value)
				{
					this.WillChangeValue(CCOTPControlIdConst);
					((WebConnection)this._dataConnection).OTPControlId = value;
					this.DidChangeValue(CCOTPControlIdConst);
					OnPropertyChanged("OTPControlId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection under the key "oTPCredentialId".
		/// </summary>
		const string CCOTPCredentialIdConst = @"oTPCredentialId";
		[Export(CCOTPCredentialIdConst)]
		public string OTPCredentialId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).OTPCredentialId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).OTPCredentialId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPCredentialId != value)
				{
					this.WillChangeValue(CCOTPCredentialIdConst);
					((WebConnection)this._dataConnection).OTPCredentialId = value;
					this.DidChangeValue(CCOTPCredentialIdConst);
					OnPropertyChanged("OTPCredentialId");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection under "oTPKey". SafeOTPKey is a separate stored
		/// value with its own key, and the two are not synchronised here.
		/// </summary>
		const string CCOTPKeyConst = @"oTPKey";
		[Export(CCOTPKeyConst)]
		public string OTPKey
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).OTPKey == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).OTPKey;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPKey != value)
				{
					this.WillChangeValue(CCOTPKeyConst);
					((WebConnection)this._dataConnection).OTPKey = value;
					this.DidChangeValue(CCOTPKeyConst);
					OnPropertyChanged("OTPKey");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection under "oTPPrivateVaultSearchString", stored as
		/// typed.
		/// </summary>
		const string CCOTPPrivateVaultSearchStringConst = @"oTPPrivateVaultSearchString";
		[Export(CCOTPPrivateVaultSearchStringConst)]
		public string OTPPrivateVaultSearchString
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).OTPPrivateVaultSearchString == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).OTPPrivateVaultSearchString;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPPrivateVaultSearchString != value)
				{
					this.WillChangeValue(CCOTPPrivateVaultSearchStringConst);
					((WebConnection)this._dataConnection).OTPPrivateVaultSearchString = value;
					this.DidChangeValue(CCOTPPrivateVaultSearchStringConst);
					OnPropertyChanged("OTPPrivateVaultSearchString");
				}
			}
			
		}

		/// <summary>
		/// An integer forwarded through WebConnection under "oTPTimeStep". No range check is
		/// applied, so 0 or a negative value is stored as given.
		/// </summary>
		const string CCOTPTimeStepConst = @"oTPTimeStep";
		[Export(CCOTPTimeStepConst)]
		public int OTPTimeStep
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).OTPTimeStep;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OTPTimeStep != value)
				{
					this.WillChangeValue(CCOTPTimeStepConst);
					((WebConnection)this._dataConnection).OTPTimeStep = value;
					this.DidChangeValue(CCOTPTimeStepConst);
					OnPropertyChanged("OTPTimeStep");
				}
			}
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. It does not change DefaultDownloadPath when
		/// toggled.
		/// </summary>
		const string CCOverrideDefaultDownloadPathConst = @"overrideDefaultDownloadPath";
		[Export(CCOverrideDefaultDownloadPathConst)]
		public bool OverrideDefaultDownloadPath
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).OverrideDefaultDownloadPath;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).OverrideDefaultDownloadPath != value)
				{
					this.WillChangeValue(CCOverrideDefaultDownloadPathConst);
					((WebConnection)this._dataConnection).OverrideDefaultDownloadPath = value;
					this.DidChangeValue(CCOverrideDefaultDownloadPathConst);
					OnPropertyChanged("OverrideDefaultDownloadPath");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection and returned as stored. SafePassword is a
		/// distinct member with its own key.
		/// </summary>
		const string CCPasswordConst = @"password";
		[Export(CCPasswordConst)]
		public string Password
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).Password == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).Password;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).Password != value)
				{
					this.WillChangeValue(CCPasswordConst);
					((WebConnection)this._dataConnection).Password = value;
					this.DidChangeValue(CCPasswordConst);
					OnPropertyChanged("Password");
				}
			}
			
		}

		/// <summary>
		/// A control-id string forwarded through WebConnection; without a connection it reads null.
		/// </summary>
		const string CCPasswordControlIdConst = @"passwordControlId";
		[Export(CCPasswordControlIdConst)]
		public string PasswordControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).PasswordControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).PasswordControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).PasswordControlId != value)
				{
					this.WillChangeValue(CCPasswordControlIdConst);
					((WebConnection)this._dataConnection).PasswordControlId = value;
					this.DidChangeValue(CCPasswordControlIdConst);
					OnPropertyChanged("PasswordControlId");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; an unchanged value is ignored by the setter.
		/// </summary>
		const string CCPrivateSessionConst = @"privateSession";
		[Export(CCPrivateSessionConst)]
		public bool PrivateSession
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).PrivateSession;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).PrivateSession != value)
				{
					this.WillChangeValue(CCPrivateSessionConst);
					((WebConnection)this._dataConnection).PrivateSession = value;
					this.DidChangeValue(CCPrivateSessionConst);
					OnPropertyChanged("PrivateSession");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, stored independently of
		/// ProxyPromptForCredentials.
		/// </summary>
		const string CCPromptForCredentialsConst = @"promptForCredentials";
		[Export(CCPromptForCredentialsConst)]
		public bool PromptForCredentials
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).PromptForCredentials;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).PromptForCredentials != value)
				{
					this.WillChangeValue(CCPromptForCredentialsConst);
					((WebConnection)this._dataConnection).PromptForCredentials = value;
					this.DidChangeValue(CCPromptForCredentialsConst);
					OnPropertyChanged("PromptForCredentials");
				}
			}
			
		}

		/// <summary>
		/// The first of four ProxyCredential… strings. Each is forwarded through WebConnection with
		/// its own key, and none of them updates another.
		/// </summary>
		const string CCProxyCredentialConnectionGroupConst = @"proxyCredentialConnectionGroup";
		[Export(CCProxyCredentialConnectionGroupConst)]
		public string ProxyCredentialConnectionGroup
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyCredentialConnectionGroup == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyCredentialConnectionGroup;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyCredentialConnectionGroup != value)
				{
					this.WillChangeValue(CCProxyCredentialConnectionGroupConst);
					((WebConnection)this._dataConnection).ProxyCredentialConnectionGroup = value;
					this.DidChangeValue(CCProxyCredentialConnectionGroupConst);
					OnPropertyChanged("ProxyCredentialConnectionGroup");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; an unset value reads as "".
		/// </summary>
		const string CCProxyCredentialConnectionIDConst = @"proxyCredentialConnectionID";
		[Export(CCProxyCredentialConnectionIDConst)]
		public string ProxyCredentialConnectionID
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyCredentialConnectionID == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyCredentialConnectionID;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyCredentialConnectionID != value)
				{
					this.WillChangeValue(CCProxyCredentialConnectionIDConst);
					((WebConnection)this._dataConnection).ProxyCredentialConnectionID = value;
					this.DidChangeValue(CCProxyCredentialConnectionIDConst);
					OnPropertyChanged("ProxyCredentialConnectionID");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection, independent of ProxyCredentialDynamicValue.
		/// </summary>
		const string CCProxyCredentialDynamicDescriptionConst = @"proxyCredentialDynamicDescription";
		[Export(CCProxyCredentialDynamicDescriptionConst)]
		public string ProxyCredentialDynamicDescription
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyCredentialDynamicDescription == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyCredentialDynamicDescription;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyCredentialDynamicDescription != value)
				{
					this.WillChangeValue(CCProxyCredentialDynamicDescriptionConst);
					((WebConnection)this._dataConnection).ProxyCredentialDynamicDescription = value;
					this.DidChangeValue(CCProxyCredentialDynamicDescriptionConst);
					OnPropertyChanged("ProxyCredentialDynamicDescription");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection, independent of
		/// ProxyCredentialDynamicDescription.
		/// </summary>
		const string CCProxyCredentialDynamicValueConst = @"proxyCredentialDynamicValue";
		[Export(CCProxyCredentialDynamicValueConst)]
		public string ProxyCredentialDynamicValue
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyCredentialDynamicValue == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyCredentialDynamicValue;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyCredentialDynamicValue != value)
				{
					this.WillChangeValue(CCProxyCredentialDynamicValueConst);
					((WebConnection)this._dataConnection).ProxyCredentialDynamicValue = value;
					this.DidChangeValue(CCProxyCredentialDynamicValueConst);
					OnPropertyChanged("ProxyCredentialDynamicValue");
				}
			}
			
		}

		/// <summary>
		/// The first of the Proxy… settings. Each is forwarded through WebConnection and notified
		/// on its own key.
		/// </summary>
		const string CCProxyDomainConst = @"proxyDomain";
		[Export(CCProxyDomainConst)]
		public string ProxyDomain
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyDomain == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyDomain;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyDomain != value)
				{
					this.WillChangeValue(CCProxyDomainConst);
					((WebConnection)this._dataConnection).ProxyDomain = value;
					this.DidChangeValue(CCProxyDomainConst);
					OnPropertyChanged("ProxyDomain");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. Switching it off leaves the other proxy
		/// values stored as they were.
		/// </summary>
		const string CCProxyEnabledConst = @"proxyEnabled";
		[Export(CCProxyEnabledConst)]
		public bool ProxyEnabled
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ProxyEnabled;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyEnabled != value)
				{
					this.WillChangeValue(CCProxyEnabledConst);
					((WebConnection)this._dataConnection).ProxyEnabled = value;
					this.DidChangeValue(CCProxyEnabledConst);
					OnPropertyChanged("ProxyEnabled");
				}
			}
			
		}

		/// <summary>
		/// A single string forwarded through WebConnection. Any separators inside it are not
		/// interpreted here.
		/// </summary>
		const string CCProxyExcludedListConst = @"proxyExcludedList";
		[Export(CCProxyExcludedListConst)]
		public string ProxyExcludedList
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyExcludedList == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyExcludedList;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyExcludedList != value)
				{
					this.WillChangeValue(CCProxyExcludedListConst);
					((WebConnection)this._dataConnection).ProxyExcludedList = value;
					this.DidChangeValue(CCProxyExcludedListConst);
					OnPropertyChanged("ProxyExcludedList");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection and distinct from SafeProxyPassword; setting
		/// one does not touch the other.
		/// </summary>
		const string CCProxyPasswordConst = @"proxyPassword";
		[Export(CCProxyPasswordConst)]
		public string ProxyPassword
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyPassword == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyPassword;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyPassword != value)
				{
					this.WillChangeValue(CCProxyPasswordConst);
					((WebConnection)this._dataConnection).ProxyPassword = value;
					this.DidChangeValue(CCProxyPasswordConst);
					OnPropertyChanged("ProxyPassword");
				}
			}
			
		}

		/// <summary>
		/// An integer forwarded through WebConnection with no range check. A model without a
		/// connection reads 0; writing 8080 over 0 notifies proxyPort and then raises
		/// PropertyChanged("ProxyPort").
		/// </summary>
		const string CCProxyPortConst = @"proxyPort";
		[Export(CCProxyPortConst)]
		public int ProxyPort
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).ProxyPort;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyPort != value)
				{
					this.WillChangeValue(CCProxyPortConst);
					((WebConnection)this._dataConnection).ProxyPort = value;
					this.DidChangeValue(CCProxyPortConst);
					OnPropertyChanged("ProxyPort");
				}
			}
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, separate from PromptForCredentials.
		/// </summary>
		const string CCProxyPromptForCredentialsConst = @"proxyPromptForCredentials";
		[Export(CCProxyPromptForCredentialsConst)]
		public bool ProxyPromptForCredentials
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ProxyPromptForCredentials;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyPromptForCredentials != value)
				{
					this.WillChangeValue(CCProxyPromptForCredentialsConst);
					((WebConnection)this._dataConnection).ProxyPromptForCredentials = value;
					this.DidChangeValue(CCProxyPromptForCredentialsConst);
					OnPropertyChanged("ProxyPromptForCredentials");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection and stored without parsing.
		/// </summary>
		const string CCProxyUrlConst = @"proxyUrl";
		[Export(CCProxyUrlConst)]
		public string ProxyUrl
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyUrl == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyUrl;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyUrl != value)
				{
					this.WillChangeValue(CCProxyUrlConst);
					((WebConnection)this._dataConnection).ProxyUrl = value;
					this.DidChangeValue(CCProxyUrlConst);
					OnPropertyChanged("ProxyUrl");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of UserName.
		/// </summary>
		const string CCProxyUsernameConst = @"proxyUsername";
		[Export(CCProxyUsernameConst)]
		public string ProxyUsername
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).ProxyUsername == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).ProxyUsername;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ProxyUsername != value)
				{
					this.WillChangeValue(CCProxyUsernameConst);
					((WebConnection)this._dataConnection).ProxyUsername = value;
					this.DidChangeValue(CCProxyUsernameConst);
					OnPropertyChanged("ProxyUsername");
				}
			}
			
		}

		/// <summary>
		/// A pattern string forwarded through WebConnection. It is not compiled or checked here, so
		/// an invalid pattern is stored as typed.
		/// </summary>
		const string CCRegularExpressionConst = @"regularExpression";
		[Export(CCRegularExpressionConst)]
		public string RegularExpression
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).RegularExpression == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).RegularExpression;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).RegularExpression != value)
				{
					this.WillChangeValue(CCRegularExpressionConst);
					((WebConnection)this._dataConnection).RegularExpression = value;
					this.DidChangeValue(CCRegularExpressionConst);
					OnPropertyChanged("RegularExpression");
				}
			}
			
		}

		/// <summary>
		/// An integer forwarded through WebConnection; without a connection it reads 0.
		/// </summary>
		const string CCResubmitTimeoutConst = @"resubmitTimeout";
		[Export(CCResubmitTimeoutConst)]
		public int ResubmitTimeout
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).ResubmitTimeout;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ResubmitTimeout != value)
				{
					this.WillChangeValue(CCResubmitTimeoutConst);
					((WebConnection)this._dataConnection).ResubmitTimeout = value;
					this.DidChangeValue(CCResubmitTimeoutConst);
					OnPropertyChanged("ResubmitTimeout");
				}
			}
		}

		/// <summary>
		/// Stored directly on the connection, like ApplicationAPIKey, but as a separate member with
		/// its own key.
		/// </summary>
		const string CCSafeApplicationAPIKeyConst = @"safeApplicationAPIKey";
		[Export(CCSafeApplicationAPIKeyConst)]
		public string SafeApplicationAPIKey
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.SafeApplicationAPIKey == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.SafeApplicationAPIKey;
					}
				}
			}
			set
			{
				if (this._dataConnection.SafeApplicationAPIKey != value)
				{
					this.WillChangeValue(CCSafeApplicationAPIKeyConst);
					this._dataConnection.SafeApplicationAPIKey = value;
					this.DidChangeValue(CCSafeApplicationAPIKeyConst);
					OnPropertyChanged("SafeApplicationAPIKey");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection, kept apart from OTPKey.
		/// </summary>
		const string CCSafeOTPKeyConst = @"safeOTPKey";
		[Export(CCSafeOTPKeyConst)]
		public string SafeOTPKey
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).SafeOTPKey == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).SafeOTPKey;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).SafeOTPKey != value)
				{
					this.WillChangeValue(CCSafeOTPKeyConst);
					((WebConnection)this._dataConnection).SafeOTPKey = value;
					this.DidChangeValue(CCSafeOTPKeyConst);
					OnPropertyChanged("SafeOTPKey");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection, kept apart from Password.
		/// </summary>
		const string CCSafePasswordConst = @"safePassword";
		[Export(CCSafePasswordConst)]
		public string SafePassword
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).SafePassword == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).SafePassword;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).SafePassword != value)
				{
					this.WillChangeValue(CCSafePasswordConst);
					((WebConnection)this._dataConnection).SafePassword = value;
					this.DidChangeValue(CCSafePasswordConst);
					OnPropertyChanged("SafePassword");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection, kept apart from ProxyPassword.
		/// </summary>
		const string CCSafeProxyPasswordConst = @"safeProxyPassword";
		[Export(CCSafeProxyPasswordConst)]
		public string SafeProxyPassword
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).SafeProxyPassword == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).SafeProxyPassword;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).SafeProxyPassword != value)
				{
					this.WillChangeValue(CCSafeProxyPasswordConst);
					((WebConnection)this._dataConnection).SafeProxyPassword = value;
					this.DidChangeValue(CCSafeProxyPasswordConst);
					OnPropertyChanged("SafeProxyPassword");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; without a connection it reads false.
		/// </summary>
		const string CCScriptErrorsSuppressedConst = @"scriptErrorsSuppressed";
		[Export(CCScriptErrorsSuppressedConst)]
		public bool ScriptErrorsSuppressed
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ScriptErrorsSuppressed;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ScriptErrorsSuppressed != value)
				{
					this.WillChangeValue(CCScriptErrorsSuppressedConst);
					((WebConnection)this._dataConnection).ScriptErrorsSuppressed = value;
					this.DidChangeValue(CCScriptErrorsSuppressedConst);
					OnPropertyChanged("ScriptErrorsSuppressed");
				}
			}
			
		}

		/// <summary>
		/// Write-only like ConnectionModeValue. Its notifications come from SetSessionType rather
		/// than from this setter, and the key is in the opt-out switch.
		/// </summary>
		const string CCSessionTypeConst = @"sessionType";
		[Export(CCSessionTypeConst)]
		public EnumValueModel SessionTypeValue
		{
			set
			{
				
				// A null model or a value that matches no session-type member falls back to
				// SSHShellViaPuTTY, so the stored type is always a defined member.
				if (value == null || !Enum.IsDefined(typeof(BeyondTrustPasswordSafeConsoleSessionType), value.Value))
				{
					this.SetSessionType(BeyondTrustPasswordSafeConsoleSessionType.SSHShellViaPuTTY);
				}
				else
				{
					this.SetSessionType((BeyondTrustPasswordSafeConsoleSessionType)value.Value);
				}
			}
		}
		
		/// <summary>
		/// A public entry point that sets the session type from code without an EnumValueModel. It
		/// notifies "sessionType" on every call, even when the type is unchanged, and raises no
		/// PropertyChanged.
		/// </summary>
		public void SetSessionType(BeyondTrustPasswordSafeConsoleSessionType sessionType)
		{
			this.WillChangeValue("sessionType");
			
			// Written directly on the connection, not through WebConnection.
			this._dataConnection.SessionType = sessionType;
			
			this.DidChangeValue("sessionType");
		}
		
		/// <summary>
		/// A boolean forwarded through WebConnection; the setter notifies only on a real change.
		/// </summary>
		const string CCShowFaviconConst = @"showFavicon";
		[Export(CCShowFaviconConst)]
		public bool ShowFavicon
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ShowFavicon;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ShowFavicon != value)
				{
					this.WillChangeValue(CCShowFaviconConst);
					((WebConnection)this._dataConnection).ShowFavicon = value;
					this.DidChangeValue(CCShowFaviconConst);
					OnPropertyChanged("ShowFavicon");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, independent of ShowUrl and ShowFavicon.
		/// </summary>
		const string CCShowToolbarConst = @"showToolbar";
		[Export(CCShowToolbarConst)]
		public bool ShowToolbar
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ShowToolbar;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ShowToolbar != value)
				{
					this.WillChangeValue(CCShowToolbarConst);
					((WebConnection)this._dataConnection).ShowToolbar = value;
					this.DidChangeValue(CCShowToolbarConst);
					OnPropertyChanged("ShowToolbar");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, independent of ShowToolbar.
		/// </summary>
		const string CCShowUrlConst = @"showUrl";
		[Export(CCShowUrlConst)]
		public bool ShowUrl
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).ShowUrl;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ShowUrl != value)
				{
					this.WillChangeValue(CCShowUrlConst);
					((WebConnection)this._dataConnection).ShowUrl = value;
					this.DidChangeValue(CCShowUrlConst);
					OnPropertyChanged("ShowUrl");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, stored independently of
		/// UseBasicAuthentication.
		/// </summary>
		const string CCSkipCredentialConfirmationBasicAuthConst = @"skipCredentialConfirmationBasicAuth";
		[Export(CCSkipCredentialConfirmationBasicAuthConst)]
		public bool SkipCredentialConfirmationBasicAuth
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).SkipCredentialConfirmationBasicAuth;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).SkipCredentialConfirmationBasicAuth != value)
				{
					this.WillChangeValue(CCSkipCredentialConfirmationBasicAuthConst);
					((WebConnection)this._dataConnection).SkipCredentialConfirmationBasicAuth = value;
					this.DidChangeValue(CCSkipCredentialConfirmationBasicAuthConst);
					OnPropertyChanged("SkipCredentialConfirmationBasicAuth");
				}
			}
			
		}

		/// <summary>
		/// A control-id string forwarded through WebConnection; MobileSubmitControlId is the
		/// separate counterpart.
		/// </summary>
		const string CCSubmitControlIdConst = @"submitControlId";
		[Export(CCSubmitControlIdConst)]
		public string SubmitControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).SubmitControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).SubmitControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).SubmitControlId != value)
				{
					this.WillChangeValue(CCSubmitControlIdConst);
					((WebConnection)this._dataConnection).SubmitControlId = value;
					this.DidChangeValue(CCSubmitControlIdConst);
					OnPropertyChanged("SubmitControlId");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection; it is not checked against UserName.
		/// </summary>
		const string CCSubmitWithoutUserNameConst = @"submitWithoutUserName";
		[Export(CCSubmitWithoutUserNameConst)]
		public bool SubmitWithoutUserName
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).SubmitWithoutUserName;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).SubmitWithoutUserName != value)
				{
					this.WillChangeValue(CCSubmitWithoutUserNameConst);
					((WebConnection)this._dataConnection).SubmitWithoutUserName = value;
					this.DidChangeValue(CCSubmitWithoutUserNameConst);
					OnPropertyChanged("SubmitWithoutUserName");
				}
			}
			
		}

		/// <summary>
		/// Stored directly on the connection. Together with AccountID it is the pair the Account
		/// getter matches on, so changing it can change which item Account returns, or make it
		/// null.
		/// </summary>
		const string CCSystemIDConst = @"systemID";
		[Export(CCSystemIDConst)]
		public string SystemID
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.SystemID == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.SystemID;
					}
				}
			}
			set
			{
				if (this._dataConnection.SystemID != value)
				{
					this.WillChangeValue(CCSystemIDConst);
					this._dataConnection.SystemID = value;
					this.DidChangeValue(CCSystemIDConst);
					OnPropertyChanged("SystemID");
				}
			}
			
		}

		/// <summary>
		/// Stored directly on the connection. The Account setter fills it from the chosen item's
		/// System member.
		/// </summary>
		const string CCSystemNameConst = @"systemName";
		[Export(CCSystemNameConst)]
		public string SystemName
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.SystemName == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.SystemName;
					}
				}
			}
			set
			{
				if (this._dataConnection.SystemName != value)
				{
					this.WillChangeValue(CCSystemNameConst);
					this._dataConnection.SystemName = value;
					this.DidChangeValue(CCSystemNameConst);
					OnPropertyChanged("SystemName");
				}
			}
			
		}

		/// <summary>
		/// Stored directly on the connection; an unset value reads as "".
		/// </summary>
		const string CCTemplateIDConst = @"templateID";
		[Export(CCTemplateIDConst)]
		public string TemplateID
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (this._dataConnection.TemplateID == null)
					{
						return string.Empty;
					}
					else
					{
						return this._dataConnection.TemplateID;
					}
				}
			}
			set
			{
				if (this._dataConnection.TemplateID != value)
				{
					this.WillChangeValue(CCTemplateIDConst);
					this._dataConnection.TemplateID = value;
					this.DidChangeValue(CCTemplateIDConst);
					OnPropertyChanged("TemplateID");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection, independent of UseBasicAuthentication.
		/// </summary>
		const string CCUrlEncodeBasicAuthenticationConst = @"urlEncodeBasicAuthentication";
		[Export(CCUrlEncodeBasicAuthenticationConst)]
		public bool UrlEncodeBasicAuthentication
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).UrlEncodeBasicAuthentication;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).UrlEncodeBasicAuthentication != value)
				{
					this.WillChangeValue(CCUrlEncodeBasicAuthenticationConst);
					((WebConnection)this._dataConnection).UrlEncodeBasicAuthentication = value;
					this.DidChangeValue(CCUrlEncodeBasicAuthenticationConst);
					OnPropertyChanged("UrlEncodeBasicAuthentication");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. Turning it off leaves
		/// UrlEncodeBasicAuthentication as it was.
		/// </summary>
		const string CCUseBasicAuthenticationConst = @"useBasicAuthentication";
		[Export(CCUseBasicAuthenticationConst)]
		public bool UseBasicAuthentication
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).UseBasicAuthentication;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).UseBasicAuthentication != value)
				{
					this.WillChangeValue(CCUseBasicAuthenticationConst);
					((WebConnection)this._dataConnection).UseBasicAuthentication = value;
					this.DidChangeValue(CCUseBasicAuthenticationConst);
					OnPropertyChanged("UseBasicAuthentication");
				}
			}
			
		}

		/// <summary>
		/// A boolean forwarded through WebConnection. RegularExpression keeps its text whatever
		/// this flag is set to.
		/// </summary>
		const string CCUseRegularExpressionConst = @"useRegularExpression";
		[Export(CCUseRegularExpressionConst)]
		public bool UseRegularExpression
		{
			get
			{
				if (this._dataConnection == null)
				{
					return false;
				}
				else
				{
					
					return ((WebConnection)this._dataConnection).UseRegularExpression;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).UseRegularExpression != value)
				{
					this.WillChangeValue(CCUseRegularExpressionConst);
					((WebConnection)this._dataConnection).UseRegularExpression = value;
					this.DidChangeValue(CCUseRegularExpressionConst);
					OnPropertyChanged("UseRegularExpression");
				}
			}
			
		}

		/// <summary>
		/// A string forwarded through WebConnection; it is independent of ProxyUsername and of
		/// AccountName.
		/// </summary>
		const string CCUserNameConst = @"userName";
		[Export(CCUserNameConst)]
		public string UserName
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).UserName == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).UserName;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).UserName != value)
				{
					this.WillChangeValue(CCUserNameConst);
					((WebConnection)this._dataConnection).UserName = value;
					this.DidChangeValue(CCUserNameConst);
					OnPropertyChanged("UserName");
				}
			}
			
		}

		/// <summary>
		/// A control-id string forwarded through WebConnection; MobileUserNameControlId is
		/// separate.
		/// </summary>
		const string CCUserNameControlIdConst = @"userNameControlId";
		[Export(CCUserNameControlIdConst)]
		public string UserNameControlId
		{
			get
			{
				if (this._dataConnection == null)
				{
					return null;
				}
				else
				{
					
					if (((WebConnection)this._dataConnection).UserNameControlId == null)
					{
						return string.Empty;
					}
					else
					{
						return ((WebConnection)this._dataConnection).UserNameControlId;
					}
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).UserNameControlId != value)
				{
					this.WillChangeValue(CCUserNameControlIdConst);
					((WebConnection)this._dataConnection).UserNameControlId = value;
					this.DidChangeValue(CCUserNameControlIdConst);
					OnPropertyChanged("UserNameControlId");
				}
			}
			
		}

		/// <summary>
		/// An integer forwarded through WebConnection with no range check. Writing 150 over 100
		/// notifies zoomFactor and then raises PropertyChanged("ZoomFactor"); writing 100 over 100
		/// does nothing.
		/// </summary>
		const string CCZoomFactorConst = @"zoomFactor";
		[Export(CCZoomFactorConst)]
		public int ZoomFactor
		{
			get
			{
				if (this._dataConnection == null)
				{
					return 0;
				}
				else
				{
					return ((WebConnection)this._dataConnection).ZoomFactor;
				}
			}
			set
			{
				if (((WebConnection)this._dataConnection).ZoomFactor != value)
				{
					this.WillChangeValue(CCZoomFactorConst);
					((WebConnection)this._dataConnection).ZoomFactor = value;
					this.DidChangeValue(CCZoomFactorConst);
					OnPropertyChanged("ZoomFactor");
				}
			}
		}
		
		/// <summary>
		/// Exported as the class-level KVO hook. Returning false for a key stops Cocoa from adding
		/// its own will/did calls around the setter, so the manual calls inside each setter are the
		/// only ones observers get.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Checked before the switch, so a key in this array is opted out even if the switch
			// would return true for it.
			if (_uiGridAutomaticNotifyProperties != null && _uiGridAutomaticNotifyProperties.Contains(key))
			{
				return false;
			}

			// Each case is a key whose setter sends its own notifications. Adding a property with
			// manual will/did calls needs a case here too, or Cocoa's automatic notification stays
			// on for it as well.
			switch (key)
			{
				case CCAccountIDConst:
				case CCAccountNameConst:
				case CCAlwaysLaunchOnProtocolRequestConst:
				case CCApplicationAPIKeyConst:
				case CCAPIKeyConst:
				case CCAutoFillDelayConst:
				case CCAutoFillLoginConst:
				case CCAutomaticRefreshConst:
				case CCAutomaticRefreshTimeConst:
				case CCAutoSubmitConst:
				case CCCheckInRequestOnCloseConst:
				case CCClearCacheConst:
				case CCCustomJavaScriptConst:
				case CCDefaultDownloadPathConst:
				case CCDelayedRefreshTimeConst:
				case CCDisableAutoFillOnNewTabConst:
				case CCDisableAutoSubmitConst:
				case CCDisableLoadingMessagesConst:
				case CCDisableSameOriginPolicyConst:
				case CCDomainConst:
				case CCDomainControlIdConst:
				case CCEnableAutoFillDelayConst:
				case CCEnableKeyboardShortcutsConst:
				case CCEnableWebBrowserExtensionConst:
				case CCEquivalentURLsConst:
				case CCForce32BitConst:
				case CCForceHttpsConst:
				case CCFormIdConst:
				case CCHostConst:
				case CCIgnoreCertificateAuthenticationConst:
				case CCIgnoreCertificateErrorsConst:
				case CCLanguageCodeConst:
				case CCMobileDomainControlIdConst:
				case CCMobileFormIdConst:
				case CCMobileOTPControlIdConst:
				case CCMobilePasswordControlIdConst:
				case CCMobileSubmitControlIdConst:
				case CCMobileUserNameControlIdConst:
				case CCNoMergeConst:
				case CCOnlySendPasswordInPasswordFieldConst:
				case CCOpenInNewWindowConst:
				case CCOTPAccountConst:
				case CCOTPApplicationConst:
				case CCOTPControlIdConst:
				case CCOTPCredentialIdConst:
				case CCOTPKeyConst:
				case CCOTPPrivateVaultSearchStringConst:
				case CCOTPTimeStepConst:
				case CCOverrideDefaultDownloadPathConst:
				case CCPasswordConst:
				case CCPasswordControlIdConst:
				case CCPrivateSessionConst:
				case CCPromptForCredentialsConst:
				case CCProxyCredentialConnectionGroupConst:
				case CCProxyCredentialConnectionIDConst:
				case CCProxyCredentialDynamicDescriptionConst:
				case CCProxyCredentialDynamicValueConst:
				case CCProxyDomainConst:
				case CCProxyEnabledConst:
				case CCProxyExcludedListConst:
				case CCProxyPasswordConst:
				case CCProxyPortConst:
				case CCProxyPromptForCredentialsConst:
				case CCProxyUrlConst:
				case CCProxyUsernameConst:
				case CCRegularExpressionConst:
				case CCResubmitTimeoutConst:
				case CCSafeApplicationAPIKeyConst:
				case CCSafeOTPKeyConst:
				case CCSafePasswordConst:
				case CCSafeProxyPasswordConst:
				case CCScriptErrorsSuppressedConst:
				case CCShowFaviconConst:
				case CCShowToolbarConst:
				case CCShowUrlConst:
				case CCSkipCredentialConfirmationBasicAuthConst:
				case CCSubmitControlIdConst:
				case CCSubmitWithoutUserNameConst:
				case CCSystemIDConst:
				case CCSystemNameConst:
				case CCTemplateIDConst:
				case CCUrlEncodeBasicAuthenticationConst:
				case CCUseBasicAuthenticationConst:
				case CCUseRegularExpressionConst:
				case CCUserNameConst:
				case CCUserNameControlIdConst:
				case CCZoomFactorConst:
					// Every listed key falls through to this single return. The keys account,
					// accounts, connectionMode, availableConnectionModes and availableSessionTypes
					// are not listed.
					return false;
			}
			// Keys not matched above, including any of the base class, keep Cocoa's automatic
			// notification.
			return true;
		}
    }
}
