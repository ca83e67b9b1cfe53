/*
 * Exposes the settings of a SQL Server connection data source to AppKit bindings, publishing each
 * one under an exported Objective-C key and also through the .NET PropertyChanged event. The only
 * state is the wrapped data source in one private field, and the wrapper keeps no copies of its
 * values. Getters read through to that object and fall back to null, false or zero when nothing is
 * attached. Every setter follows one order: compare with the stored value, announce the change to
 * key-value observers, assign, close the announcement, then raise PropertyChanged.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using AppKit;
using System.ComponentModel;

namespace Client.Scaffolds {
	public partial class SQLServerConnectionDataSourceModel : NSObject, IConnectionDataSourceModel {

		/// <summary>
		/// Raised after key-value observers have been notified, carrying the C# property name in
		/// PascalCase rather than the exported camelCase key.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Each setter calls this only when the value actually changed, so listeners never receive
		/// a notification for assigning an equal value.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate into a local means a subscriber removed on another thread
			// between the null test and the call cannot leave a null delegate to invoke.
			var handler = PropertyChanged;
			// With no subscribers the event field is null, so returning here skips building event
			// args that nobody would receive.
			if (handler == null)
				return;

			// The sender is this wrapper, not the wrapped data source, so handlers see the bound
			// model object.
			handler(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Every property below reads and writes this object. Getters tolerate it being null, but
		/// setters read it before comparing, so it has to be attached before any binding writes a
		/// value.
		/// </summary>
		private SQLServerConnectionDataSource _sqlServerConnectionDataSource;
		// Model

		[Export("advancedParameters")]
		public string AdvancedParameters
		{
			get
			{
				// When detached, string properties report null, unlike an attached data source
				// with an unset value, which reports an empty string.
				if (_sqlServerConnectionDataSource == null)
					return null;
				// Coalescing turns a null stored value into an empty string, so a bound text field
				// shows blank text instead of receiving nil.
				return _sqlServerConnectionDataSource.AdvancedParameters ?? string.Empty;
			}
			set
			{
				// The test compares against the raw stored value, not the coalesced one. If the
				// store holds null and a text field pushes back "", null != "" is true, so
				// notifications fire and "" is stored even though the getter already returned "".
				if (_sqlServerConnectionDataSource.AdvancedParameters != value)
				{
					// The announcement has to come before the assignment so key-value observers
					// can capture the old value. The key string must match the Export name exactly
					// or bound controls will not refresh.
					this.WillChangeValue("advancedParameters");
					_sqlServerConnectionDataSource.AdvancedParameters = value;
					// Will and Did calls stay balanced around each assignment, with the same key
					// in both.
					this.DidChangeValue("advancedParameters");
					// The .NET event fires last, once the stored value and key-value observers are
					// up to date, so handlers that read the property get the new value.
					this.OnPropertyChanged("AdvancedParameters");
				}
			}
		}


		[Export("allowBetaDatabaseUpgrade")]
		public bool AllowBetaDatabaseUpgrade
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowBetaDatabaseUpgrade;
			}
			set
			{
				// For booleans the same guard means a bound checkbox echoing the current state
				// back produces no notifications at all.
				if (_sqlServerConnectionDataSource.AllowBetaDatabaseUpgrade != value)
				{
					this.WillChangeValue("allowBetaDatabaseUpgrade");
					_sqlServerConnectionDataSource.AllowBetaDatabaseUpgrade = value;
					this.DidChangeValue("allowBetaDatabaseUpgrade");
					this.OnPropertyChanged("AllowBetaDatabaseUpgrade");
				}
			}
		}


		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue
		{
			// This property has no setter, and nothing in these accessors announces a change to
			// it. A bound control only sees the value that was current when it last read the key.
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowCustomImageDefaultValue;
			}
		}


		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowDataSourceSettingsHistory;
			}
		}


		[Export("allowNonUpgradedDataSource")]
		public bool AllowNonUpgradedDataSource
		{
			// Read-only like the property above; false doubles as the answer when no data source
			// is attached.
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowNonUpgradedDataSource;
			}
		}


		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get
			{
				// False is also returned when detached, so a caller cannot tell "disabled" from
				// "no data source" through this property alone.
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowOfflineCaching;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AllowOfflineCaching != value)
				{
					this.WillChangeValue("allowOfflineCaching");
					_sqlServerConnectionDataSource.AllowOfflineCaching = value;
					this.DidChangeValue("allowOfflineCaching");
					this.OnPropertyChanged("AllowOfflineCaching");
				}
			}
		}


		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowOfflineEdit;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AllowOfflineEdit != value)
				{
					this.WillChangeValue("allowOfflineEdit");
					_sqlServerConnectionDataSource.AllowOfflineEdit = value;
					this.DidChangeValue("allowOfflineEdit");
					this.OnPropertyChanged("AllowOfflineEdit");
				}
			}
		}


		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AllowOfflineMode;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AllowOfflineMode != value)
				{
					this.WillChangeValue("allowOfflineMode");
					_sqlServerConnectionDataSource.AllowOfflineMode = value;
					this.DidChangeValue("allowOfflineMode");
					this.OnPropertyChanged("AllowOfflineMode");
				}
			}
		}


		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AlwaysAskForPassword;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AlwaysAskForPassword != value)
				{
					this.WillChangeValue("alwaysAskForPassword");
					_sqlServerConnectionDataSource.AlwaysAskForPassword = value;
					this.DidChangeValue("alwaysAskForPassword");
					this.OnPropertyChanged("AlwaysAskForPassword");
				}
			}
		}


		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported
		{
			// Read-only, with the same false fallback when detached.
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AttachmentHistorySupported;
			}
		}


		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.AuthAnvilHost ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AuthAnvilHost != value)
				{
					this.WillChangeValue("authAnvilHost");
					_sqlServerConnectionDataSource.AuthAnvilHost = value;
					this.DidChangeValue("authAnvilHost");
					this.OnPropertyChanged("AuthAnvilHost");
				}
			}
		}


		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.AuthAnvilSiteId ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AuthAnvilSiteId != value)
				{
					this.WillChangeValue("authAnvilSiteId");
					_sqlServerConnectionDataSource.AuthAnvilSiteId = value;
					this.DidChangeValue("authAnvilSiteId");
					this.OnPropertyChanged("AuthAnvilSiteId");
				}
			}
		}


		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory
		{
			// Read-only; callers get false both when this mode is off and when no data source is
			// attached.
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AuthenticationWithActiveDirectory;
			}
		}


		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AuthenticationWithAzureAD;
			}
		}


		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AutoDetectServerReachability;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AutoDetectServerReachability != value)
				{
					this.WillChangeValue("autoDetectServerReachability");
					_sqlServerConnectionDataSource.AutoDetectServerReachability = value;
					this.DidChangeValue("autoDetectServerReachability");
					this.OnPropertyChanged("AutoDetectServerReachability");
				}
			}
		}


		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.AutoGoOffline;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AutoGoOffline != value)
				{
					this.WillChangeValue("autoGoOffline");
					_sqlServerConnectionDataSource.AutoGoOffline = value;
					this.DidChangeValue("autoGoOffline");
					this.OnPropertyChanged("AutoGoOffline");
				}
			}
		}


		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get
			{
				// Zero is returned when detached. For example, an attached store holding 30 reads
				// as 30, but a detached wrapper reads as 0, the same as a stored 0.
				if (_sqlServerConnectionDataSource == null)
					return 0;
				return _sqlServerConnectionDataSource.AutoRefreshInterval;
			}
			set
			{
				// If the store already holds 30, assigning 30 changes nothing and raises no
				// notifications.
				if (_sqlServerConnectionDataSource.AutoRefreshInterval != value)
				{
					this.WillChangeValue("autoRefreshInterval");
					_sqlServerConnectionDataSource.AutoRefreshInterval = value;
					this.DidChangeValue("autoRefreshInterval");
					this.OnPropertyChanged("AutoRefreshInterval");
				}
			}
		}


		[Export("azureApplicationID")]
		public string AzureApplicationID
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.AzureApplicationID ?? string.Empty;
			}
			set
			{
				// String inequality compares contents ordinally, so a value that differs only in
				// letter case counts as a change and is stored.
				if (_sqlServerConnectionDataSource.AzureApplicationID != value)
				{
					this.WillChangeValue("azureApplicationID");
					_sqlServerConnectionDataSource.AzureApplicationID = value;
					this.DidChangeValue("azureApplicationID");
					this.OnPropertyChanged("AzureApplicationID");
				}
			}
		}


		[Export("azureRedirectUri")]
		public string AzureRedirectUri
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.AzureRedirectUri ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.AzureRedirectUri != value)
				{
					this.WillChangeValue("azureRedirectUri");
					_sqlServerConnectionDataSource.AzureRedirectUri = value;
					this.DidChangeValue("azureRedirectUri");
					this.OnPropertyChanged("AzureRedirectUri");
				}
			}
		}


		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.BackupConfirmed;
			}
			set
			{
				if (_sqlServerConnectionDataSource.BackupConfirmed != value)
				{
					this.WillChangeValue("backupConfirmed");
					_sqlServerConnectionDataSource.BackupConfirmed = value;
					this.DidChangeValue("backupConfirmed");
					this.OnPropertyChanged("BackupConfirmed");
				}
			}
		}


		[Export("backupDirectory")]
		public string BackupDirectory
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.BackupDirectory ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.BackupDirectory != value)
				{
					this.WillChangeValue("backupDirectory");
					_sqlServerConnectionDataSource.BackupDirectory = value;
					this.DidChangeValue("backupDirectory");
					this.OnPropertyChanged("BackupDirectory");
				}
			}
		}


		[Export("backupEnabled")]
		public bool BackupEnabled
		{
			// Read-only; nothing here raises change notifications for this key.
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return false;
				return _sqlServerConnectionDataSource.BackupEnabled;
			}
		}


		[Export("backupFileName")]
		public string BackupFileName
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.BackupFileName ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.BackupFileName != value)
				{
					this.WillChangeValue("backupFileName");
					_sqlServerConnectionDataSource.BackupFileName = value;
					this.DidChangeValue("backupFileName");
					this.OnPropertyChanged("BackupFileName");
				}
			}
		}


		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.BackupMasterkey ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.BackupMasterkey != value)
				{
					this.WillChangeValue("backupMasterkey");
					_sqlServerConnectionDataSource.BackupMasterkey = value;
					this.DidChangeValue("backupMasterkey");
					this.OnPropertyChanged("BackupMasterkey");
				}
			}
		}


		[Export("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get
			{
				if (_sqlServerConnectionDataSource == null)
					return null;
				return _sqlServerConnectionDataSource.BeforeConnectVPNDomain ?? string.Empty;
			}
			set
			{
				if (_sqlServerConnectionDataSource.BeforeConnectVPNDomain != value)
				{
					this.WillChangeValue("beforeConnectVPNDomain");
					_sqlServerConnectionDataSource.BeforeConnectVPNDomain = value;
					this.DidChangeValue("beforeConnectVPNDomain");
					this.OnPropertyChanged("BeforeConnectVPNDomain");
				}
			}
		}



		/// <summary>
		/// Static, so one array is shared by every instance. Being readonly, it can only be
		/// assigned in a static initializer or static constructor.
		/// </summary>
		static readonly string[] _visibleFields;
		/// <summary>
		/// Per-instance and readonly, so it can only be assigned during construction.
		/// </summary>
		readonly NSArray _fieldsArray;
		/// <summary>
		/// Unlike the two fields above, these arrays are not readonly and can be replaced after
		/// construction.
		/// </summary>
		NSArray _databaseTypeArray, _securityTypeArray, _protocolTypeArray, _emailProviderTypeArray, _sshKeyAuthArray;
	}
}
