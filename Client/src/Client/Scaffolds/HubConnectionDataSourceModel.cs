/*
 * Wraps one HubConnectionDataSource in an NSObject so that Cocoa bindings and key-value observing
 * can read and edit its settings by exported key, and .NET listeners can follow the same changes
 * through PropertyChanged. Every getter forwards to the wrapped object. When there is none,
 * getters fall back to false, 0 or null, and string getters turn a null value on a present data
 * source into an empty string. Each setter compares first and, only on a real change, raises the
 * Cocoa will/did pair around the write and then PropertyChanged with the same key.
 * AutomaticallyNotifiesObserversForKey turns off Cocoa's own notifications for exactly the keys
 * that have setters, so each change is announced once.
 */
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
	public class HubConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{

		/// <summary>
		/// The wrapped data source, held by reference and never copied, so writes through this
		/// model change the very object that DataSource returns and that every other holder sees.
		/// Only the constructors assign it. Getters guard against null. Setters dereference it
		/// directly, so a setter may only be called while a data source is wrapped.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.DataSources.HubConnectionDataSource hubConnectionDataSource;

		/// <summary>
		/// Constructor the Objective-C runtime uses when a native object already exists and needs
		/// its managed peer. With no data source handed in, it builds an empty one so every
		/// exported key has a backing object.
		/// </summary>
		public HubConnectionDataSourceModel(IntPtr handle) : base(handle)
		{
			// The parameterless HubConnectionDataSource constructor also creates its
			// WebAuthentication bound to this new instance. HubHost and UserName stay null, so
			// their getters here return empty strings until something sets them.
			hubConnectionDataSource = new Daldevel.RemoteDesktopManager.Business.DataSources.HubConnectionDataSource();
		}

		/// <summary>
		/// Wraps an existing data source as it is, sharing the reference. The implicit base
		/// NSObject constructor allocates a fresh native object for this model. A null argument is
		/// kept: getters then return false, 0 or null, and no setter may be called.
		/// </summary>
		public HubConnectionDataSourceModel(Daldevel.RemoteDesktopManager.Business.DataSources.HubConnectionDataSource hubConnectionDataSource)
		{
			this.hubConnectionDataSource = hubConnectionDataSource;
		}

		/// <summary>
		/// Returns the same wrapped instance upcast to its base type, so callers can hand it to
		/// code that takes any connection data source. It is null when the model was built around
		/// null.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource { get { return this.hubConnectionDataSource; } }

		/// <summary>
		/// Raised after the Cocoa will/did pair for each setter change. It carries the exported
		/// key, for example "hubHost" rather than the C# name "HubHost", so .NET listeners must
		/// match on the Cocoa keys.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// The null-conditional call skips raising when nobody is subscribed. The sender is
			// this model, not the wrapped data source.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		#region Attributes
		/// <summary>
		/// Like the other getters, ID returns null when there is no data source.
		/// ToUpper is culture-sensitive: "ab-12" becomes "AB-12", but under some cultures letters
		/// such as "i" map differently.
		/// </summary>
		[Export("id")]
		public string ID { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.ID.ToString().ToUpper(); } }

		/// <summary>
		/// Read-only keys like this one have no setter here. Observers can bind to them, but a
		/// change made directly on the data source is not announced by this model; they only see it
		/// the next time they read the key.
		/// </summary>
		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue { get { return this.hubConnectionDataSource?.AllowCustomImageDefaultValue ?? false; } }

		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory { get { return this.hubConnectionDataSource?.AllowDataSourceSettingsHistory ?? false; } }

		/// <summary>
		/// The first of the read-write keys. Every setter below follows the same compare, will,
		/// write, did and event steps described here.
		/// </summary>
		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			// Without a data source the null-conditional yields null and the coalescing turns it
			// into false, so a bound checkbox shows unchecked instead of the getter throwing.
			get { return this.hubConnectionDataSource?.AllowOfflineCaching ?? false; }
			set
			{
				// Equal values return before any notification. Writing true over true raises
				// neither the Cocoa pair nor PropertyChanged, so a binding that pushes back the
				// value it just read causes no extra round of notifications.
				if (this.hubConnectionDataSource.AllowOfflineCaching != value)
				{
					// WillChangeValue must run before the write so observers that ask for the old
					// value still get the previous one. The string must match the Export name
					// exactly, or observers of that key are never told.
					this.WillChangeValue(@"allowOfflineCaching");
					// The value goes straight into the wrapped data source; the model stores
					// nothing of its own, so reads after this return whatever the data source now
					// holds.
					this.hubConnectionDataSource.AllowOfflineCaching = value;
					// Closes the pair opened above. Cocoa expects each will to be matched by
					// exactly one did for the same key; a missing did leaves observers waiting on
					// a change that never completes.
					this.DidChangeValue(@"allowOfflineCaching");
					// The .NET event comes last, after Cocoa observers have already seen the new
					// value, so both kinds of listener observe the same final state.
					this.OnPropertyChanged(@"allowOfflineCaching");
				}
			}
		}

		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get { return this.hubConnectionDataSource?.AllowOfflineEdit ?? false; }
			set
			{
				if (this.hubConnectionDataSource.AllowOfflineEdit != value)
				{
					this.WillChangeValue(@"allowOfflineEdit");
					this.hubConnectionDataSource.AllowOfflineEdit = value;
					this.DidChangeValue(@"allowOfflineEdit");
					this.OnPropertyChanged(@"allowOfflineEdit");
				}
			}
		}

		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get { return this.hubConnectionDataSource?.AllowOfflineMode ?? false; }
			set
			{
				if (this.hubConnectionDataSource.AllowOfflineMode != value)
				{
					this.WillChangeValue(@"allowOfflineMode");
					this.hubConnectionDataSource.AllowOfflineMode = value;
					this.DidChangeValue(@"allowOfflineMode");
					this.OnPropertyChanged(@"allowOfflineMode");
				}
			}
		}

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get { return this.hubConnectionDataSource?.AlwaysAskForPassword ?? false; }
			set
			{
				if (this.hubConnectionDataSource.AlwaysAskForPassword != value)
				{
					this.WillChangeValue(@"alwaysAskForPassword");
					this.hubConnectionDataSource.AlwaysAskForPassword = value;
					this.DidChangeValue(@"alwaysAskForPassword");
					this.OnPropertyChanged(@"alwaysAskForPassword");
				}
			}
		}

		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported { get { return this.hubConnectionDataSource?.AttachmentHistorySupported ?? false; } }

		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			// String getters tell two cases apart. With no data source they return null. With a
			// data source whose value is null they return an empty string, so a bound text field
			// never receives null while a data source is wrapped.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.AuthAnvilHost ?? string.Empty; }
			set
			{
				// The != test on strings compares by value and treats null and empty as different.
				// Setting "" over a stored null therefore writes "" and raises notifications, even
				// though the getter showed "" both before and after.
				if (this.hubConnectionDataSource.AuthAnvilHost != value)
				{
					this.WillChangeValue(@"authAnvilHost");
					this.hubConnectionDataSource.AuthAnvilHost = value;
					this.DidChangeValue(@"authAnvilHost");
					this.OnPropertyChanged(@"authAnvilHost");
				}
			}
		}

		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.AuthAnvilSiteId ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.AuthAnvilSiteId != value)
				{
					this.WillChangeValue(@"authAnvilSiteId");
					this.hubConnectionDataSource.AuthAnvilSiteId = value;
					this.DidChangeValue(@"authAnvilSiteId");
					this.OnPropertyChanged(@"authAnvilSiteId");
				}
			}
		}

		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory { get { return this.hubConnectionDataSource?.AuthenticationWithActiveDirectory ?? false; } }

		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD { get { return this.hubConnectionDataSource?.AuthenticationWithAzureAD ?? false; } }

		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get { return this.hubConnectionDataSource?.AutoDetectServerReachability ?? false; }
			set
			{
				if (this.hubConnectionDataSource.AutoDetectServerReachability != value)
				{
					this.WillChangeValue(@"autoDetectServerReachability");
					this.hubConnectionDataSource.AutoDetectServerReachability = value;
					this.DidChangeValue(@"autoDetectServerReachability");
					this.OnPropertyChanged(@"autoDetectServerReachability");
				}
			}
		}

		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get { return this.hubConnectionDataSource?.AutoGoOffline ?? false; }
			set
			{
				if (this.hubConnectionDataSource.AutoGoOffline != value)
				{
					this.WillChangeValue(@"autoGoOffline");
					this.hubConnectionDataSource.AutoGoOffline = value;
					this.DidChangeValue(@"autoGoOffline");
					this.OnPropertyChanged(@"autoGoOffline");
				}
			}
		}

		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			// Integer keys fall back to 0 when nothing is wrapped. A wrapped data source may also
			// hold 0, so reading 0 alone does not show whether a data source is present.
			get { return this.hubConnectionDataSource?.AutoRefreshInterval ?? 0; }
			set
			{
				if (this.hubConnectionDataSource.AutoRefreshInterval != value)
				{
					this.WillChangeValue(@"autoRefreshInterval");
					this.hubConnectionDataSource.AutoRefreshInterval = value;
					this.DidChangeValue(@"autoRefreshInterval");
					this.OnPropertyChanged(@"autoRefreshInterval");
				}
			}
		}

		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			get { return this.hubConnectionDataSource?.BackupConfirmed ?? false; }
			set
			{
				if (this.hubConnectionDataSource.BackupConfirmed != value)
				{
					this.WillChangeValue(@"backupConfirmed");
					this.hubConnectionDataSource.BackupConfirmed = value;
					this.DidChangeValue(@"backupConfirmed");
					this.OnPropertyChanged(@"backupConfirmed");
				}
			}
		}

		[Export("backupDirectory")]
		public string BackupDirectory
		{
			// A data source that stores an empty string and one that stores null both read as ""
			// here. Code that needs to tell those apart must read the DataSource object directly.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BackupDirectory ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BackupDirectory != value)
				{
					this.WillChangeValue(@"backupDirectory");
					this.hubConnectionDataSource.BackupDirectory = value;
					this.DidChangeValue(@"backupDirectory");
					this.OnPropertyChanged(@"backupDirectory");
				}
			}
		}

		[Export("backupEnabled")]
		public bool BackupEnabled { get { return this.hubConnectionDataSource?.BackupEnabled ?? false; } }

		[Export("backupFileName")]
		public string BackupFileName
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BackupFileName ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BackupFileName != value)
				{
					this.WillChangeValue(@"backupFileName");
					this.hubConnectionDataSource.BackupFileName = value;
					this.DidChangeValue(@"backupFileName");
					this.OnPropertyChanged(@"backupFileName");
				}
			}
		}

		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			// The value passes through unchanged in both directions. This model neither masks nor
			// transforms it, so whatever the binding writes is what the data source stores.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BackupMasterkey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BackupMasterkey != value)
				{
					this.WillChangeValue(@"backupMasterkey");
					this.hubConnectionDataSource.BackupMasterkey = value;
					this.DidChangeValue(@"backupMasterkey");
					this.OnPropertyChanged(@"backupMasterkey");
				}
			}
		}

		[Export("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BeforeConnectVPNDomain ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BeforeConnectVPNDomain != value)
				{
					this.WillChangeValue(@"beforeConnectVPNDomain");
					this.hubConnectionDataSource.BeforeConnectVPNDomain = value;
					this.DidChangeValue(@"beforeConnectVPNDomain");
					this.OnPropertyChanged(@"beforeConnectVPNDomain");
				}
			}
		}

		[Export("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BeforeConnectVPNFileName ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BeforeConnectVPNFileName != value)
				{
					this.WillChangeValue(@"beforeConnectVPNFileName");
					this.hubConnectionDataSource.BeforeConnectVPNFileName = value;
					this.DidChangeValue(@"beforeConnectVPNFileName");
					this.OnPropertyChanged(@"beforeConnectVPNFileName");
				}
			}
		}

		[Export("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			get { return this.hubConnectionDataSource?.BeforeConnectVPNOverrideCredentials ?? false; }
			set
			{
				if (this.hubConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
				{
					this.WillChangeValue(@"beforeConnectVPNOverrideCredentials");
					this.hubConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
					this.DidChangeValue(@"beforeConnectVPNOverrideCredentials");
					this.OnPropertyChanged(@"beforeConnectVPNOverrideCredentials");
				}
			}
		}

		[Export("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BeforeConnectVPNPassword ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BeforeConnectVPNPassword != value)
				{
					this.WillChangeValue(@"beforeConnectVPNPassword");
					this.hubConnectionDataSource.BeforeConnectVPNPassword = value;
					this.DidChangeValue(@"beforeConnectVPNPassword");
					this.OnPropertyChanged(@"beforeConnectVPNPassword");
				}
			}
		}

		[Export("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.BeforeConnectVPNUsername ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.BeforeConnectVPNUsername != value)
				{
					this.WillChangeValue(@"beforeConnectVPNUsername");
					this.hubConnectionDataSource.BeforeConnectVPNUsername = value;
					this.DidChangeValue(@"beforeConnectVPNUsername");
					this.OnPropertyChanged(@"beforeConnectVPNUsername");
				}
			}
		}

		[Export("cachingEnabled")]
		public bool CachingEnabled { get { return this.hubConnectionDataSource?.CachingEnabled ?? false; } }

		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.ConnectionCacheID ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.ConnectionCacheID != value)
				{
					this.WillChangeValue(@"connectionCacheID");
					this.hubConnectionDataSource.ConnectionCacheID = value;
					this.DidChangeValue(@"connectionCacheID");
					this.OnPropertyChanged(@"connectionCacheID");
				}
			}
		}

		[Export("databaseVersion")]
		public int DatabaseVersion { get { return this.hubConnectionDataSource?.DatabaseVersion ?? 0; } }

		[Export("dBID")]
		public string DBID
		{
			// The exported key is "dBID", with a lower-case d and capital B. The setter's Cocoa
			// notifications and its PropertyChanged name use that same spelling, not the C# name
			// "DBID".
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DBID ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.DBID != value)
				{
					this.WillChangeValue(@"dBID");
					this.hubConnectionDataSource.DBID = value;
					this.DidChangeValue(@"dBID");
					this.OnPropertyChanged(@"dBID");
				}
			}
		}

		[Export("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DefaultPrivateVaultSecurityProvider ?? string.Empty; } }

		[Export("defaultSettingsRequired")]
		public bool DefaultSettingsRequired { get { return this.hubConnectionDataSource?.DefaultSettingsRequired ?? false; } }

		/// <summary>
		/// Exported as "description", the selector NSObject uses for an object's text form, so
		/// Objective-C code that prints this model gets the data source's Description. The C# name
		/// differs because NSObject already has a Description member. With no data source the
		/// selector yields null.
		/// </summary>
		[Export("description")]
		public string HubConnectionDataSourceDescription { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.Description ?? string.Empty; } }

		[Export("disableLock")]
		public bool DisableLock
		{
			get { return this.hubConnectionDataSource?.DisableLock ?? false; }
			set
			{
				if (this.hubConnectionDataSource.DisableLock != value)
				{
					this.WillChangeValue(@"disableLock");
					this.hubConnectionDataSource.DisableLock = value;
					this.DidChangeValue(@"disableLock");
					this.OnPropertyChanged(@"disableLock");
				}
			}
		}

		[Export("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			get { return this.hubConnectionDataSource?.DisableRevealPassword ?? false; }
			set
			{
				if (this.hubConnectionDataSource.DisableRevealPassword != value)
				{
					this.WillChangeValue(@"disableRevealPassword");
					this.hubConnectionDataSource.DisableRevealPassword = value;
					this.DidChangeValue(@"disableRevealPassword");
					this.OnPropertyChanged(@"disableRevealPassword");
				}
			}
		}

		[Export("displayName")]
		public string DisplayName { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DisplayName ?? string.Empty; } }

		[Export("displayText")]
		public string DisplayText { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DisplayText ?? string.Empty; } }

		[Export("duo")]
		public string Duo
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.Duo ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.Duo != value)
				{
					this.WillChangeValue(@"duo");
					this.hubConnectionDataSource.Duo = value;
					this.DidChangeValue(@"duo");
					this.OnPropertyChanged(@"duo");
				}
			}
		}

		[Export("duoApiHostname")]
		public string DuoApiHostname
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DuoApiHostname ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.DuoApiHostname != value)
				{
					this.WillChangeValue(@"duoApiHostname");
					this.hubConnectionDataSource.DuoApiHostname = value;
					this.DidChangeValue(@"duoApiHostname");
					this.OnPropertyChanged(@"duoApiHostname");
				}
			}
		}

		[Export("duoIntegrationKey")]
		public string DuoIntegrationKey
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DuoIntegrationKey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.DuoIntegrationKey != value)
				{
					this.WillChangeValue(@"duoIntegrationKey");
					this.hubConnectionDataSource.DuoIntegrationKey = value;
					this.DidChangeValue(@"duoIntegrationKey");
					this.OnPropertyChanged(@"duoIntegrationKey");
				}
			}
		}

		[Export("duoSecretKey")]
		public string DuoSecretKey
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DuoSecretKey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.DuoSecretKey != value)
				{
					this.WillChangeValue(@"duoSecretKey");
					this.hubConnectionDataSource.DuoSecretKey = value;
					this.DidChangeValue(@"duoSecretKey");
					this.OnPropertyChanged(@"duoSecretKey");
				}
			}
		}

		[Export("duoUsername")]
		public string DuoUsername
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.DuoUsername ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.DuoUsername != value)
				{
					this.WillChangeValue(@"duoUsername");
					this.hubConnectionDataSource.DuoUsername = value;
					this.DidChangeValue(@"duoUsername");
					this.OnPropertyChanged(@"duoUsername");
				}
			}
		}

		/// <summary>
		/// HubConnectionDataSource overrides this to true. With a data source the key therefore
		/// always reads true, and false appears only when nothing is wrapped.
		/// </summary>
		[Export("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable { get { return this.hubConnectionDataSource?.ForceSecureFieldsWhenAvailable ?? false; } }

		[Export("googleAuthenticator")]
		public string GoogleAuthenticator
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.GoogleAuthenticator ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.GoogleAuthenticator != value)
				{
					this.WillChangeValue(@"googleAuthenticator");
					this.hubConnectionDataSource.GoogleAuthenticator = value;
					this.DidChangeValue(@"googleAuthenticator");
					this.OnPropertyChanged(@"googleAuthenticator");
				}
			}
		}

		[Export("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey
		{
			get { return this.hubConnectionDataSource?.HasPromptedForMasterKey ?? false; }
			set
			{
				if (this.hubConnectionDataSource.HasPromptedForMasterKey != value)
				{
					this.WillChangeValue(@"hasPromptedForMasterKey");
					this.hubConnectionDataSource.HasPromptedForMasterKey = value;
					this.DidChangeValue(@"hasPromptedForMasterKey");
					this.OnPropertyChanged(@"hasPromptedForMasterKey");
				}
			}
		}

		[Export("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured { get { return this.hubConnectionDataSource?.HasTwoFactorConfigured ?? false; } }

		[Export("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode
		{
			get { return this.hubConnectionDataSource?.HasVerifiedPromptForOfflineMode ?? false; }
			set
			{
				if (this.hubConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
				{
					this.WillChangeValue(@"hasVerifiedPromptForOfflineMode");
					this.hubConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
					this.DidChangeValue(@"hasVerifiedPromptForOfflineMode");
					this.OnPropertyChanged(@"hasVerifiedPromptForOfflineMode");
				}
			}
		}

		/// <summary>
		/// HubConnectionDataSource.Assign copies this value, together with the host, HTTP timeout,
		/// encryption context, user name, master-key settings and user vault ID, when one data
		/// source is assigned to another. Writing it here changes only the wrapped instance.
		/// </summary>
		[Export("hubContextJson")]
		public string HubContextJson
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.HubContextJson ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.HubContextJson != value)
				{
					this.WillChangeValue(@"hubContextJson");
					this.hubConnectionDataSource.HubContextJson = value;
					this.DidChangeValue(@"hubContextJson");
					this.OnPropertyChanged(@"hubContextJson");
				}
			}
		}

		[Export("hubHost")]
		public string HubHost
		{
			// Login builds its HubClient from this host with HttpClientTimeoutSeconds as the
			// timeout, but returns early while signed in or offline. A changed host therefore
			// takes effect at the next sign-in that actually runs.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.HubHost ?? string.Empty; }
			set
			{
				// On a development computer the host also decides IsProd, which trims trailing
				// slashes and then tests for an ordinal, case-sensitive ".com" suffix. For
				// example, "host.com/" counts, while "host.COM" does not.
				if (this.hubConnectionDataSource.HubHost != value)
				{
					this.WillChangeValue(@"hubHost");
					this.hubConnectionDataSource.HubHost = value;
					this.DidChangeValue(@"hubHost");
					this.OnPropertyChanged(@"hubHost");
				}
			}
		}

		[Export("isAccessRequestReady")]
		public bool IsAccessRequestReady { get { return this.hubConnectionDataSource?.IsAccessRequestReady ?? false; } }

		[Export("isAccessRequestSupported")]
		public bool IsAccessRequestSupported { get { return this.hubConnectionDataSource?.IsAccessRequestSupported ?? false; } }

		/// <summary>
		/// HubConnectionDataSource overrides this to true, as it does IsCustomOffline,
		/// IsCustomOfflineModeAvailable and IsDataSourceSettingsSupported. All four keys read true
		/// whenever a data source is wrapped.
		/// </summary>
		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource { get { return this.hubConnectionDataSource?.IsAdvancedDataSource ?? false; } }

		[Export("isAuthenticated")]
		public bool IsAuthenticated { get { return this.hubConnectionDataSource?.IsAuthenticated ?? false; } }

		[Export("isAuthenticateSupported")]
		public bool IsAuthenticateSupported { get { return this.hubConnectionDataSource?.IsAuthenticateSupported ?? false; } }

		[Export("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported { get { return this.hubConnectionDataSource?.IsAutoRefreshSupported ?? false; } }

		[Export("isConnectionDataSource")]
		public bool IsConnectionDataSource { get { return this.hubConnectionDataSource?.IsConnectionDataSource ?? false; } }

		[Export("isCustomOffline")]
		public bool IsCustomOffline { get { return this.hubConnectionDataSource?.IsCustomOffline ?? false; } }

		[Export("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable { get { return this.hubConnectionDataSource?.IsCustomOfflineModeAvailable ?? false; } }

		[Export("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported { get { return this.hubConnectionDataSource?.IsDataSourceSettingsSupported ?? false; } }

		[Export("isDefault")]
		public bool IsDefault
		{
			get { return this.hubConnectionDataSource?.IsDefault ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsDefault != value)
				{
					this.WillChangeValue(@"isDefault");
					this.hubConnectionDataSource.IsDefault = value;
					this.DidChangeValue(@"isDefault");
					this.OnPropertyChanged(@"isDefault");
				}
			}
		}

		/// <summary>
		/// The Hub data source defines this as a constant true. It is paired with the writable
		/// useDefaultDaldevelOnlineCredentials key further down, which holds the user's actual
		/// choice.
		/// </summary>
		[Export("isDefaultDaldevelOnlineCredentialsSupported")]
		public bool IsDefaultDaldevelOnlineCredentialsSupported { get { return this.hubConnectionDataSource?.IsDefaultDaldevelOnlineCredentialsSupported ?? false; } }

		[Export("isDeprecated")]
		public bool IsDeprecated { get { return this.hubConnectionDataSource?.IsDeprecated ?? false; } }

		[Export("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported { get { return this.hubConnectionDataSource?.IsDisableSqlUserManagementSupported ?? false; } }

		[Export("isDisposed")]
		public bool IsDisposed { get { return this.hubConnectionDataSource?.IsDisposed ?? false; } }

		[Export("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported { get { return this.hubConnectionDataSource?.IsDuplicateFolderRemovalSupported ?? false; } }

		[Export("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource { get { return this.hubConnectionDataSource?.IsEnterpriseDataSource ?? false; } }

		[Export("isExpired")]
		public bool IsExpired { get { return this.hubConnectionDataSource?.IsExpired ?? false; } }

		[Export("isGoingOnline")]
		public bool IsGoingOnline
		{
			get { return this.hubConnectionDataSource?.IsGoingOnline ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsGoingOnline != value)
				{
					this.WillChangeValue(@"isGoingOnline");
					this.hubConnectionDataSource.IsGoingOnline = value;
					this.DidChangeValue(@"isGoingOnline");
					this.OnPropertyChanged(@"isGoingOnline");
				}
			}
		}

		[Export("isInBatch")]
		public bool IsInBatch { get { return this.hubConnectionDataSource?.IsInBatch ?? false; } }

		[Export("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported { get { return this.hubConnectionDataSource?.IsIndexRebuildSupported ?? false; } }

		[Export("isInternal")]
		public bool IsInternal { get { return this.hubConnectionDataSource?.IsInternal ?? false; } }

		[Export("isLimitedMode")]
		public bool IsLimitedMode { get { return this.hubConnectionDataSource?.IsLimitedMode ?? false; } }

		[Export("isLive")]
		public bool IsLive { get { return this.hubConnectionDataSource?.IsLive ?? false; } }

		[Export("isLogged")]
		public bool IsLogged { get { return this.hubConnectionDataSource?.IsLogged ?? false; } }

		[Export("isOffline")]
		public bool IsOffline
		{
			// When this reads true, HubConnectionDataSource.Login returns at once. Its batch save,
			// edit and delete calls also return the given entry IDs without reaching the manager,
			// so flipping this key changes how later data source calls behave.
			get { return this.hubConnectionDataSource?.IsOffline ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsOffline != value)
				{
					this.WillChangeValue(@"isOffline");
					this.hubConnectionDataSource.IsOffline = value;
					this.DidChangeValue(@"isOffline");
					this.OnPropertyChanged(@"isOffline");
				}
			}
		}

		[Export("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty
		{
			get { return this.hubConnectionDataSource?.IsOfflineCacheDirty ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsOfflineCacheDirty != value)
				{
					this.WillChangeValue(@"isOfflineCacheDirty");
					this.hubConnectionDataSource.IsOfflineCacheDirty = value;
					this.DidChangeValue(@"isOfflineCacheDirty");
					this.OnPropertyChanged(@"isOfflineCacheDirty");
				}
			}
		}

		[Export("isOfflineInitialized")]
		public bool IsOfflineInitialized
		{
			get { return this.hubConnectionDataSource?.IsOfflineInitialized ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsOfflineInitialized != value)
				{
					this.WillChangeValue(@"isOfflineInitialized");
					this.hubConnectionDataSource.IsOfflineInitialized = value;
					this.DidChangeValue(@"isOfflineInitialized");
					this.OnPropertyChanged(@"isOfflineInitialized");
				}
			}
		}

		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported { get { return this.hubConnectionDataSource?.IsPrivateVaultFavoritesSupported ?? false; } }

		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported { get { return this.hubConnectionDataSource?.IsPrivateVaultMigrationSupported ?? false; } }

		[Export("isReadOnly")]
		public bool IsReadOnly
		{
			get { return this.hubConnectionDataSource?.IsReadOnly ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsReadOnly != value)
				{
					this.WillChangeValue(@"isReadOnly");
					this.hubConnectionDataSource.IsReadOnly = value;
					this.DidChangeValue(@"isReadOnly");
					this.OnPropertyChanged(@"isReadOnly");
				}
			}
		}

		[Export("isReady")]
		public bool IsReady
		{
			get { return this.hubConnectionDataSource?.IsReady ?? false; }
			set
			{
				if (this.hubConnectionDataSource.IsReady != value)
				{
					this.WillChangeValue(@"isReady");
					this.hubConnectionDataSource.IsReady = value;
					this.DidChangeValue(@"isReady");
					this.OnPropertyChanged(@"isReady");
				}
			}
		}

		[Export("isSecuritySupported")]
		public bool IsSecuritySupported { get { return this.hubConnectionDataSource?.IsSecuritySupported ?? false; } }

		[Export("isServerBackupSupported")]
		public bool IsServerBackupSupported { get { return this.hubConnectionDataSource?.IsServerBackupSupported ?? false; } }

		[Export("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable { get { return this.hubConnectionDataSource?.IsTwoFactorAvailable ?? false; } }

		[Export("isTwoFactorLocked")]
		public bool IsTwoFactorLocked { get { return this.hubConnectionDataSource?.IsTwoFactorLocked ?? false; } }

		[Export("lastSystemMessage")]
		public string LastSystemMessage
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.LastSystemMessage ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.LastSystemMessage != value)
				{
					this.WillChangeValue(@"lastSystemMessage");
					this.hubConnectionDataSource.LastSystemMessage = value;
					this.DidChangeValue(@"lastSystemMessage");
					this.OnPropertyChanged(@"lastSystemMessage");
				}
			}
		}

		[Export("lockUICode")]
		public string LockUICode
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.LockUICode ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.LockUICode != value)
				{
					this.WillChangeValue(@"lockUICode");
					this.hubConnectionDataSource.LockUICode = value;
					this.DidChangeValue(@"lockUICode");
					this.OnPropertyChanged(@"lockUICode");
				}
			}
		}

		[Export("lucidEncryptionContextJson")]
		public string LucidEncryptionContextJson
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.LucidEncryptionContextJson ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.LucidEncryptionContextJson != value)
				{
					this.WillChangeValue(@"lucidEncryptionContextJson");
					this.hubConnectionDataSource.LucidEncryptionContextJson = value;
					this.DidChangeValue(@"lucidEncryptionContextJson");
					this.OnPropertyChanged(@"lucidEncryptionContextJson");
				}
			}
		}

		[Export("masterPasswordEnabled")]
		public bool MasterPasswordEnabled { get { return this.hubConnectionDataSource?.MasterPasswordEnabled ?? false; } }

		/// <summary>
		/// The Hub data source overrides both this and mustResolveSensitiveProperties to true, so
		/// with a data source both keys read true.
		/// </summary>
		[Export("mustFetchBadges")]
		public bool MustFetchBadges { get { return this.hubConnectionDataSource?.MustFetchBadges ?? false; } }

		[Export("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties { get { return this.hubConnectionDataSource?.MustResolveSensitiveProperties ?? false; } }

		[Export("name")]
		public string Name
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.Name ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.Name != value)
				{
					this.WillChangeValue(@"name");
					this.hubConnectionDataSource.Name = value;
					this.DidChangeValue(@"name");
					this.OnPropertyChanged(@"name");
				}
			}
		}

		[Export("nameID")]
		public string NameID { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.NameID ?? string.Empty; } }

		[Export("offlineVersion")]
		public int OfflineVersion
		{
			get { return this.hubConnectionDataSource?.OfflineVersion ?? 0; }
			set
			{
				if (this.hubConnectionDataSource.OfflineVersion != value)
				{
					this.WillChangeValue(@"offlineVersion");
					this.hubConnectionDataSource.OfflineVersion = value;
					this.DidChangeValue(@"offlineVersion");
					this.OnPropertyChanged(@"offlineVersion");
				}
			}
		}

		[Export("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.OnlineBackupDataSourceName ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.OnlineBackupDataSourceName != value)
				{
					this.WillChangeValue(@"onlineBackupDataSourceName");
					this.hubConnectionDataSource.OnlineBackupDataSourceName = value;
					this.DidChangeValue(@"onlineBackupDataSourceName");
					this.OnPropertyChanged(@"onlineBackupDataSourceName");
				}
			}
		}

		[Export("privateVaultFileName")]
		public string PrivateVaultFileName
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.PrivateVaultFileName ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.PrivateVaultFileName != value)
				{
					this.WillChangeValue(@"privateVaultFileName");
					this.hubConnectionDataSource.PrivateVaultFileName = value;
					this.DidChangeValue(@"privateVaultFileName");
					this.OnPropertyChanged(@"privateVaultFileName");
				}
			}
		}

		[Export("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.PrivateVaultMasterKeyPassword ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.PrivateVaultMasterKeyPassword != value)
				{
					this.WillChangeValue(@"privateVaultMasterKeyPassword");
					this.hubConnectionDataSource.PrivateVaultMasterKeyPassword = value;
					this.DidChangeValue(@"privateVaultMasterKeyPassword");
					this.OnPropertyChanged(@"privateVaultMasterKeyPassword");
				}
			}
		}

		[Export("privateVaultMode")]
		public bool PrivateVaultMode { get { return this.hubConnectionDataSource?.PrivateVaultMode ?? false; } }

		[Export("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword
		{
			get { return this.hubConnectionDataSource?.PrivateVaultPromptForMasterKeyPassword ?? false; }
			set
			{
				if (this.hubConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
				{
					this.WillChangeValue(@"privateVaultPromptForMasterKeyPassword");
					this.hubConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
					this.DidChangeValue(@"privateVaultPromptForMasterKeyPassword");
					this.OnPropertyChanged(@"privateVaultPromptForMasterKeyPassword");
				}
			}
		}

		[Export("promptForMasterKeyPassword")]
		public bool PromptForMasterKeyPassword
		{
			// HubConnectionDataSource initializes this to true, so a newly built data source reads
			// true here. The false fallback appears only when no data source is wrapped.
			get { return this.hubConnectionDataSource?.PromptForMasterKeyPassword ?? false; }
			set
			{
				if (this.hubConnectionDataSource.PromptForMasterKeyPassword != value)
				{
					this.WillChangeValue(@"promptForMasterKeyPassword");
					this.hubConnectionDataSource.PromptForMasterKeyPassword = value;
					this.DidChangeValue(@"promptForMasterKeyPassword");
					this.OnPropertyChanged(@"promptForMasterKeyPassword");
				}
			}
		}

		[Export("promptForOfflineMode")]
		public bool PromptForOfflineMode
		{
			get { return this.hubConnectionDataSource?.PromptForOfflineMode ?? false; }
			set
			{
				if (this.hubConnectionDataSource.PromptForOfflineMode != value)
				{
					this.WillChangeValue(@"promptForOfflineMode");
					this.hubConnectionDataSource.PromptForOfflineMode = value;
					this.DidChangeValue(@"promptForOfflineMode");
					this.OnPropertyChanged(@"promptForOfflineMode");
				}
			}
		}

		[Export("protectWithFingerprint")]
		public bool ProtectWithFingerprint
		{
			get { return this.hubConnectionDataSource?.ProtectWithFingerprint ?? false; }
			set
			{
				if (this.hubConnectionDataSource.ProtectWithFingerprint != value)
				{
					this.WillChangeValue(@"protectWithFingerprint");
					this.hubConnectionDataSource.ProtectWithFingerprint = value;
					this.DidChangeValue(@"protectWithFingerprint");
					this.OnPropertyChanged(@"protectWithFingerprint");
				}
			}
		}

		[Export("repositoryID")]
		public string RepositoryID
		{
			// The Hub data source converts RepositoryID to a Guid before each manager call that
			// reads or saves entries. GetConnections also looks up the vault's tick under this
			// string, so changing it points those calls at another vault.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.RepositoryID ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.RepositoryID != value)
				{
					this.WillChangeValue(@"repositoryID");
					this.hubConnectionDataSource.RepositoryID = value;
					this.DidChangeValue(@"repositoryID");
					this.OnPropertyChanged(@"repositoryID");
				}
			}
		}

		/// <summary>
		/// The Hub data source defines this as a constant false, so the key reads false whether or
		/// not a data source is wrapped.
		/// </summary>
		[Export("requiresCloudAuthentication")]
		public bool RequiresCloudAuthentication { get { return this.hubConnectionDataSource?.RequiresCloudAuthentication ?? false; } }

		[Export("safeBackupMasterkey")]
		public string SafeBackupMasterkey
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SafeBackupMasterkey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.SafeBackupMasterkey != value)
				{
					this.WillChangeValue(@"safeBackupMasterkey");
					this.hubConnectionDataSource.SafeBackupMasterkey = value;
					this.DidChangeValue(@"safeBackupMasterkey");
					this.OnPropertyChanged(@"safeBackupMasterkey");
				}
			}
		}

		[Export("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SafeBeforeConnectVPNPassword ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.SafeBeforeConnectVPNPassword != value)
				{
					this.WillChangeValue(@"safeBeforeConnectVPNPassword");
					this.hubConnectionDataSource.SafeBeforeConnectVPNPassword = value;
					this.DidChangeValue(@"safeBeforeConnectVPNPassword");
					this.OnPropertyChanged(@"safeBeforeConnectVPNPassword");
				}
			}
		}

		[Export("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SafeDuoIntegrationKey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.SafeDuoIntegrationKey != value)
				{
					this.WillChangeValue(@"safeDuoIntegrationKey");
					this.hubConnectionDataSource.SafeDuoIntegrationKey = value;
					this.DidChangeValue(@"safeDuoIntegrationKey");
					this.OnPropertyChanged(@"safeDuoIntegrationKey");
				}
			}
		}

		[Export("safeDuoSecretKey")]
		public string SafeDuoSecretKey
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SafeDuoSecretKey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.SafeDuoSecretKey != value)
				{
					this.WillChangeValue(@"safeDuoSecretKey");
					this.hubConnectionDataSource.SafeDuoSecretKey = value;
					this.DidChangeValue(@"safeDuoSecretKey");
					this.OnPropertyChanged(@"safeDuoSecretKey");
				}
			}
		}

		[Export("safeMasterKeyPassword")]
		public string SafeMasterKeyPassword
		{
			// An auto-property on the Hub data source that Assign copies along with
			// promptForMasterKeyPassword. Writing here stores the text exactly as given.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SafeMasterKeyPassword ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.SafeMasterKeyPassword != value)
				{
					this.WillChangeValue(@"safeMasterKeyPassword");
					this.hubConnectionDataSource.SafeMasterKeyPassword = value;
					this.DidChangeValue(@"safeMasterKeyPassword");
					this.OnPropertyChanged(@"safeMasterKeyPassword");
				}
			}
		}

		[Export("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SafePrivateVaultMasterKeyPassword ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
				{
					this.WillChangeValue(@"safePrivateVaultMasterKeyPassword");
					this.hubConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
					this.DidChangeValue(@"safePrivateVaultMasterKeyPassword");
					this.OnPropertyChanged(@"safePrivateVaultMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// Server on the Hub data source returns HubHost, so this key and hubHost read the same
		/// text. This one has no setter, though, and a change made through hubHost raises
		/// notifications only under "hubHost", never under "server".
		/// </summary>
		[Export("server")]
		public string Server { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.Server ?? string.Empty; } }

		[Export("serverVersion")]
		public string ServerVersion
		{
			// The Hub data source marks ServerVersion as excluded from XML serialization, so a
			// value written here is not kept when the data source is written out as XML.
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.ServerVersion ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.ServerVersion != value)
				{
					this.WillChangeValue(@"serverVersion");
					this.hubConnectionDataSource.ServerVersion = value;
					this.DidChangeValue(@"serverVersion");
					this.OnPropertyChanged(@"serverVersion");
				}
			}
		}

		[Export("subTypeValue")]
		public string SubTypeValue { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SubTypeValue ?? string.Empty; } }

		[Export("supportBackup")]
		public bool SupportBackup { get { return this.hubConnectionDataSource?.SupportBackup ?? false; } }

		[Export("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic { get { return this.hubConnectionDataSource?.SupportDatabaseDiagnostic ?? false; } }

		/// <summary>
		/// Among the capability flags below, the Hub data source sets supportIntelligentCaching,
		/// supportLogOff and supportOfflineMode to true and supportDataSourceInfoHtml and
		/// supportReports to false. The rest come from members not defined on the Hub class itself.
		/// </summary>
		[Export("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml { get { return this.hubConnectionDataSource?.SupportDataSourceInfoHtml ?? false; } }

		[Export("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing { get { return this.hubConnectionDataSource?.SupportDisablingDefaultTemplateEditing ?? false; } }

		[Export("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility { get { return this.hubConnectionDataSource?.SupportDocumentationTabVisibility ?? false; } }

		[Export("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation { get { return this.hubConnectionDataSource?.SupportDynamicRootCreation ?? false; } }

		[Export("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification { get { return this.hubConnectionDataSource?.SupportEntryExpiringNotification ?? false; } }

		[Export("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries { get { return this.hubConnectionDataSource?.SupportHandbookPageSummaries ?? false; } }

		[Export("supportIntelligentCaching")]
		public bool SupportIntelligentCaching { get { return this.hubConnectionDataSource?.SupportIntelligentCaching ?? false; } }

		[Export("supportLastUsageLogs")]
		public bool SupportLastUsageLogs { get { return this.hubConnectionDataSource?.SupportLastUsageLogs ?? false; } }

		/// <summary>
		/// Reads true on the Hub. Its Logoff clears the manager's state for the data source ID and
		/// user vault, and also signs the web authentication out when the auth context is to be
		/// cleared.
		/// </summary>
		[Export("supportLogOff")]
		public bool SupportLogOff { get { return this.hubConnectionDataSource?.SupportLogOff ?? false; } }

		[Export("supportMasterKey")]
		public bool SupportMasterKey { get { return this.hubConnectionDataSource?.SupportMasterKey ?? false; } }

		[Export("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch { get { return this.hubConnectionDataSource?.SupportMultiVaultSearch ?? false; } }

		[Export("supportOfflineMode")]
		public bool SupportOfflineMode { get { return this.hubConnectionDataSource?.SupportOfflineMode ?? false; } }

		[Export("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM { get { return this.hubConnectionDataSource?.SupportOverrideConnectionCredentialsWithPAM ?? false; } }

		[Export("supportPackDataSource")]
		public bool SupportPackDataSource { get { return this.hubConnectionDataSource?.SupportPackDataSource ?? false; } }

		[Export("supportPAM")]
		public bool SupportPAM { get { return this.hubConnectionDataSource?.SupportPAM ?? false; } }

		[Export("supportPAMApproval")]
		public bool SupportPAMApproval { get { return this.hubConnectionDataSource?.SupportPAMApproval ?? false; } }

		[Export("supportPingOnline")]
		public bool SupportPingOnline { get { return this.hubConnectionDataSource?.SupportPingOnline ?? false; } }

		[Export("supportRecordingServer")]
		public bool SupportRecordingServer { get { return this.hubConnectionDataSource?.SupportRecordingServer ?? false; } }

		[Export("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource { get { return this.hubConnectionDataSource?.SupportRemoteCommandsThroughDataSource ?? false; } }

		[Export("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording { get { return this.hubConnectionDataSource?.SupportRemoteTRPRecording ?? false; } }

		[Export("supportReports")]
		public bool SupportReports { get { return this.hubConnectionDataSource?.SupportReports ?? false; } }

		/// <summary>
		/// Collapses the enum to a bool: any value other than None gives true. With no data source
		/// the null-conditional yields null, the coalescing substitutes None, and the comparison
		/// gives false.
		/// </summary>
		[Export("supportRoamingSettings")]
		public bool SupportRoamingSettings { get { return (this.hubConnectionDataSource?.SupportRoamingSettings ?? Daldevel.RemoteDesktopManager.SupportRoamingSetting.None) != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None; } }

		[Export("supportsChildGroupRename")]
		public bool SupportsChildGroupRename { get { return this.hubConnectionDataSource?.SupportsChildGroupRename ?? false; } }

		[Export("supportServerCacheReset")]
		public bool SupportServerCacheReset { get { return this.hubConnectionDataSource?.SupportServerCacheReset ?? false; } }

		[Export("supportTemplatePermissions")]
		public bool SupportTemplatePermissions { get { return this.hubConnectionDataSource?.SupportTemplatePermissions ?? false; } }

		[Export("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess { get { return this.hubConnectionDataSource?.SupportTimeBasedAccess ?? false; } }

		[Export("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess { get { return this.hubConnectionDataSource?.SupportUserTimeBasedAccess ?? false; } }

		[Export("supportValidateToken")]
		public bool SupportValidateToken { get { return this.hubConnectionDataSource?.SupportValidateToken ?? false; } }

		[Export("supportVirtualFolders")]
		public bool SupportVirtualFolders { get { return this.hubConnectionDataSource?.SupportVirtualFolders ?? false; } }

		/// <summary>
		/// The Hub data source picks the personal or business image name from IsHubPersonal. Both
		/// choices pass through, with null only when nothing is wrapped.
		/// </summary>
		[Export("svgName")]
		public string SvgName { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.SvgName ?? string.Empty; } }

		/// <summary>
		/// Like svgName, this follows IsHubPersonal, choosing between the personal and business
		/// type texts. The choice is fixed when the data source is constructed, since this model
		/// does not expose IsHubPersonal.
		/// </summary>
		[Export("typeName")]
		public string TypeName { get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.TypeName ?? string.Empty; } }

		[Export("useDefaultDaldevelOnlineCredentials")]
		public bool UseDefaultDaldevelOnlineCredentials
		{
			// An auto-property on the Hub data source that Assign copies. Unlike
			// promptForMasterKeyPassword it starts false, so a new data source and a missing one
			// read the same here.
			get { return this.hubConnectionDataSource?.UseDefaultDaldevelOnlineCredentials ?? false; }
			set
			{
				if (this.hubConnectionDataSource.UseDefaultDaldevelOnlineCredentials != value)
				{
					this.WillChangeValue(@"useDefaultDaldevelOnlineCredentials");
					this.hubConnectionDataSource.UseDefaultDaldevelOnlineCredentials = value;
					this.DidChangeValue(@"useDefaultDaldevelOnlineCredentials");
					this.OnPropertyChanged(@"useDefaultDaldevelOnlineCredentials");
				}
			}
		}

		[Export("userCancelled")]
		public bool UserCancelled
		{
			get { return this.hubConnectionDataSource?.UserCancelled ?? false; }
			set
			{
				if (this.hubConnectionDataSource.UserCancelled != value)
				{
					this.WillChangeValue(@"userCancelled");
					this.hubConnectionDataSource.UserCancelled = value;
					this.DidChangeValue(@"userCancelled");
					this.OnPropertyChanged(@"userCancelled");
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			// Also an auto-property the Hub data source copies in Assign. A new data source holds
			// null, which this getter shows as "".
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.UserName ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.UserName != value)
				{
					this.WillChangeValue(@"userName");
					this.hubConnectionDataSource.UserName = value;
					this.DidChangeValue(@"userName");
					this.OnPropertyChanged(@"userName");
				}
			}
		}

		[Export("versionStamp")]
		public string VersionStamp
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.VersionStamp ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.VersionStamp != value)
				{
					this.WillChangeValue(@"versionStamp");
					this.hubConnectionDataSource.VersionStamp = value;
					this.DidChangeValue(@"versionStamp");
					this.OnPropertyChanged(@"versionStamp");
				}
			}
		}

		[Export("yubikey")]
		public string Yubikey
		{
			get { return this.hubConnectionDataSource == null ? null : this.hubConnectionDataSource.Yubikey ?? string.Empty; }
			set
			{
				if (this.hubConnectionDataSource.Yubikey != value)
				{
					this.WillChangeValue(@"yubikey");
					this.hubConnectionDataSource.Yubikey = value;
					this.DidChangeValue(@"yubikey");
					this.OnPropertyChanged(@"yubikey");
				}
			}
		}
		#endregion

		#region NSObject overrides

		/// <summary>
		/// Cocoa calls this class method for each key to ask whether it should raise key-value
		/// notifications itself when a setter runs through Objective-C. The static new hides the
		/// inherited NSObject member, and the Export binds it to that selector.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public new static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Any key placed in this array returns false before the switch. The array holds none,
			// so every key goes on to the switch.
			string[] exclusions = new string[] { };

			if (exclusions.Contains(key))
				return false;

			// Each listed key is one whose setter raises WillChangeValue and DidChangeValue
			// itself. Returning false keeps Cocoa from adding a second pair, so an observer of
			// "hubHost" is told once per change. A new settable key needs an entry here as well as
			// its own notifying setter.
			switch (key)
			{
				case "allowOfflineCaching":
				case "allowOfflineEdit":
				case "allowOfflineMode":
				case "alwaysAskForPassword":
				case "authAnvilHost":
				case "authAnvilSiteId":
				case "autoDetectServerReachability":
				case "autoGoOffline":
				case "autoRefreshInterval":
				case "backupConfirmed":
				case "backupDirectory":
				case "backupFileName":
				case "backupMasterkey":
				case "beforeConnectVPNDomain":
				case "beforeConnectVPNFileName":
				case "beforeConnectVPNOverrideCredentials":
				case "beforeConnectVPNPassword":
				case "beforeConnectVPNUsername":
				case "connectionCacheID":
				case "dBID":
				case "disableLock":
				case "disableRevealPassword":
				case "duo":
				case "duoApiHostname":
				case "duoIntegrationKey":
				case "duoSecretKey":
				case "duoUsername":
				case "googleAuthenticator":
				case "hasPromptedForMasterKey":
				case "hasVerifiedPromptForOfflineMode":
				case "hubContextJson":
				case "hubHost":
				case "isDefault":
				case "isGoingOnline":
				case "isOffline":
				case "isOfflineCacheDirty":
				case "isOfflineInitialized":
				case "isReadOnly":
				case "isReady":
				case "lastSystemMessage":
				case "lockUICode":
				case "lucidEncryptionContextJson":
				case "name":
				case "offlineVersion":
				case "onlineBackupDataSourceName":
				case "privateVaultFileName":
				case "privateVaultMasterKeyPassword":
				case "privateVaultPromptForMasterKeyPassword":
				case "promptForMasterKeyPassword":
				case "promptForOfflineMode":
				case "protectWithFingerprint":
				case "repositoryID":
				case "safeBackupMasterkey":
				case "safeBeforeConnectVPNPassword":
				case "safeDuoIntegrationKey":
				case "safeDuoSecretKey":
				case "safeMasterKeyPassword":
				case "safePrivateVaultMasterKeyPassword":
				case "serverVersion":
				case "useDefaultDaldevelOnlineCredentials":
				case "userCancelled":
				case "userName":
				case "versionStamp":
				case "yubikey":
					return false;
			}
			// Read-only keys and unknown keys keep Cocoa's automatic behaviour. The read-only keys
			// have no setter, so nothing triggers an automatic notification for them through this
			// model.
			return true;
		}
		#endregion
	}
}
