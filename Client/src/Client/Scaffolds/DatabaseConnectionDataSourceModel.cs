/*
 * Abstract model that exposes a DatabaseConnectionDataSource, held in the base class's
 * baseConnectionDataSource field, as key-value-observable properties for Cocoa bindings. Every
 * getter first checks that a data source is wrapped and returns null, false or zero when it is
 * not; string getters also turn a stored null into an empty string. Settable properties write
 * through only on a real change, between manual WillChangeValue and DidChangeValue calls, and then
 * call OnPropertyChanged. AutomaticallyNotifiesObserversForKey defers first to the base model and
 * then disables automatic notification for exactly those settable keys. The remaining properties
 * are read-only views of the data source.
 */
namespace Client.Scaffolds
{
	using System;
	using System.CodeDom.Compiler;
	using System.Runtime.CompilerServices;
	using Daldevel.RemoteDesktopManager.Localizations;
	using Foundation;
	using ObjCRuntime;
	using Daldevel.RemoteDesktopManager.Business.DataSources;

	public abstract class DatabaseConnectionDataSourceModel : BaseConnectionDataSourceModel
	{

		private static readonly string[] KeysIgnoringAutoNotification = null;

		/// <summary>
		/// Shares the base field, so assigning here replaces the data source the base model sees;
		/// if that field holds a data source of another type, the cast throws InvalidCastException.
		/// </summary>
		protected DatabaseConnectionDataSource databaseConnectionDataSource { get => (DatabaseConnectionDataSource)this.baseConnectionDataSource; set => this.baseConnectionDataSource = value; }

		[Export("advancedParameters")]
		public string? AdvancedParameters
		{
			get
			{
				// Null comes back only when no data source is wrapped; a wrapped one whose
				// parameters are null gives an empty string instead, so bindings can tell the two
				// cases apart.
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.AdvancedParameters == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.AdvancedParameters;
			}
			set
			{
				// Checks the stored value rather than the getter's mapped result: with null
				// stored, assigning an empty string still runs the notification sequence and
				// stores the empty string.
				if (this.databaseConnectionDataSource.AdvancedParameters != value)
				{
					// The key passed here must match the Export name exactly, including its case,
					// or observers of that key are not told of the change.
					this.WillChangeValue("advancedParameters");
					this.databaseConnectionDataSource.AdvancedParameters = value;
					this.DidChangeValue("advancedParameters");
				
					this.OnPropertyChanged(nameof(this.AdvancedParameters));
				}
			}		
		}

		[Export("allowBetaDatabaseUpgrade")]
		public bool AllowBetaDatabaseUpgrade
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.AllowBetaDatabaseUpgrade;
			}
			set
			{
				if (this.databaseConnectionDataSource.AllowBetaDatabaseUpgrade != value)
				{
					this.WillChangeValue("allowBetaDatabaseUpgrade");
					this.databaseConnectionDataSource.AllowBetaDatabaseUpgrade = value;
					this.DidChangeValue("allowBetaDatabaseUpgrade");
				
					this.OnPropertyChanged(nameof(this.AllowBetaDatabaseUpgrade));
				}
			}		
		}

		[Export("allowNonUpgradedDataSource")]
		public bool AllowNonUpgradedDataSource
		{
			get
			{
				// Read-only here: there is no setter, this class raises no notification for this
				// key, and the key is not on the opt-out list.
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.AllowNonUpgradedDataSource;
			}		
		}

		[Export("cacheFieldName")]
		public string? CacheFieldName
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.CacheFieldName == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.CacheFieldName;
			}		
		}

		[Export("commandTimeout")]
		public int CommandTimeout
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					// The int default is zero, so a missing data source reads as a timeout of 0.
					return default;
				}
				return this.databaseConnectionDataSource.CommandTimeout;
			}
			set
			{
				// Any int is stored as given; no range check is made here.
				if (this.databaseConnectionDataSource.CommandTimeout != value)
				{
					this.WillChangeValue("commandTimeout");
					this.databaseConnectionDataSource.CommandTimeout = value;
					this.DidChangeValue("commandTimeout");
				
					this.OnPropertyChanged(nameof(this.CommandTimeout));
				}
			}		
		}

		[Export("connectionDomain")]
		public string? ConnectionDomain
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.ConnectionDomain == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.ConnectionDomain;
			}
			set
			{
				if (this.databaseConnectionDataSource.ConnectionDomain != value)
				{
					this.WillChangeValue("connectionDomain");
					this.databaseConnectionDataSource.ConnectionDomain = value;
					this.DidChangeValue("connectionDomain");
				
					this.OnPropertyChanged(nameof(this.ConnectionDomain));
				}
			}		
		}

		[Export("connectionString")]
		public string? ConnectionString
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.ConnectionString == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.ConnectionString;
			}		
		}

		[Export("connectionUserName")]
		public string? ConnectionUserName
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.ConnectionUserName == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.ConnectionUserName;
			}
			set
			{
				if (this.databaseConnectionDataSource.ConnectionUserName != value)
				{
					this.WillChangeValue("connectionUserName");
					this.databaseConnectionDataSource.ConnectionUserName = value;
					this.DidChangeValue("connectionUserName");
				
					this.OnPropertyChanged(nameof(this.ConnectionUserName));
				}
			}		
		}

		[Export("currentLoggedUserName")]
		public string? CurrentLoggedUserName
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.CurrentLoggedUserName == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.CurrentLoggedUserName;
			}		
		}

		[Export("database")]
		public string? Database
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.Database == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.Database;
			}
			set
			{
				// A null assignment is stored as null, but the getter then reports it as an empty
				// string.
				if (this.databaseConnectionDataSource.Database != value)
				{
					this.WillChangeValue("database");
					this.databaseConnectionDataSource.Database = value;
					this.DidChangeValue("database");
				
					this.OnPropertyChanged(nameof(this.Database));
				}
			}		
		}

		[Export("dBLoginPassword")]
		public string? DBLoginPassword
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				// The password is handed back exactly as the data source holds it, with the same
				// null-to-empty mapping as the other strings.
				if (this.databaseConnectionDataSource.DBLoginPassword == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.DBLoginPassword;
			}
			set
			{
				if (this.databaseConnectionDataSource.DBLoginPassword != value)
				{
					// WillChangeValue lets observers capture the old password before it is
					// replaced, and DidChangeValue then tells them the new value is in place.
					this.WillChangeValue("dBLoginPassword");
					this.databaseConnectionDataSource.DBLoginPassword = value;
					this.DidChangeValue("dBLoginPassword");
				
					this.OnPropertyChanged(nameof(this.DBLoginPassword));
				}
			}		
		}

		[Export("dBLoginUserName")]
		public string? DBLoginUserName
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				// DBLoginUserName is kept apart from ConnectionUserName; setting one leaves the
				// other unchanged.
				if (this.databaseConnectionDataSource.DBLoginUserName == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.DBLoginUserName;
			}
			set
			{
				if (this.databaseConnectionDataSource.DBLoginUserName != value)
				{
					this.WillChangeValue("dBLoginUserName");
					this.databaseConnectionDataSource.DBLoginUserName = value;
					this.DidChangeValue("dBLoginUserName");
				
					this.OnPropertyChanged(nameof(this.DBLoginUserName));
				}
			}		
		}

		[Export("forceSecurityChangeSQL")]
		public string? ForceSecurityChangeSQL
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.ForceSecurityChangeSQL == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.ForceSecurityChangeSQL;
			}		
		}

		/// <summary>
		/// Like the other flags here without setters, this one cannot be changed through the model
		/// and is not on the opt-out list.
		/// </summary>
		[Export("isAdministrator")]
		public bool IsAdministrator
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsAdministrator;
			}		
		}

		[Export("isDebug")]
		public bool IsDebug
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsDebug;
			}		
		}

		[Export("isDevelopmentComputer")]
		public bool IsDevelopmentComputer
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsDevelopmentComputer;
			}		
		}

		[Export("isMoveVaultDetectionSupported")]
		public bool IsMoveVaultDetectionSupported
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsMoveVaultDetectionSupported;
			}		
		}

		[Export("isOriginalRepositoryIDSupported")]
		public bool IsOriginalRepositoryIDSupported
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsOriginalRepositoryIDSupported;
			}		
		}

		[Export("isSystemAdministrator")]
		public bool IsSystemAdministrator
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsSystemAdministrator;
			}		
		}

		[Export("safeLucidClientApp")]
		public string? SafeLucidClientApp
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.SafeLucidClientApp == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.SafeLucidClientApp;
			}
			set
			{
				if (this.databaseConnectionDataSource.SafeLucidClientApp != value)
				{
					this.WillChangeValue("safeLucidClientApp");
					this.databaseConnectionDataSource.SafeLucidClientApp = value;
					this.DidChangeValue("safeLucidClientApp");
				
					this.OnPropertyChanged(nameof(this.SafeLucidClientApp));
				}
			}		
		}

		/// <summary>
		/// Read-only count; with no data source it reads as 0, the int default.
		/// </summary>
		[Export("maxUpgradeRetry")]
		public int MaxUpgradeRetry
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return default;
				}
				return this.databaseConnectionDataSource.MaxUpgradeRetry;
			}		
		}

		/// <summary>
		/// Held separately from DBLoginPassword; this model copies nothing between the two.
		/// </summary>
		[Export("safeDBLoginPassword")]
		public string? SafeDBLoginPassword
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.SafeDBLoginPassword == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.SafeDBLoginPassword;
			}
			set
			{
				if (this.databaseConnectionDataSource.SafeDBLoginPassword != value)
				{
					this.WillChangeValue("safeDBLoginPassword");
					this.databaseConnectionDataSource.SafeDBLoginPassword = value;
					this.DidChangeValue("safeDBLoginPassword");
				
					this.OnPropertyChanged(nameof(this.SafeDBLoginPassword));
				}
			}		
		}

		[Export("silentUpdate")]
		public bool SilentUpdate
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.SilentUpdate;
			}
			set
			{
				if (this.databaseConnectionDataSource.SilentUpdate != value)
				{
					this.WillChangeValue("silentUpdate");
					this.databaseConnectionDataSource.SilentUpdate = value;
					this.DidChangeValue("silentUpdate");
				
					this.OnPropertyChanged(nameof(this.SilentUpdate));
				}
			}		
		}

		/// <summary>
		/// Exported as sQLTablePrefix, so key paths must use that spelling, not the C# name's
		/// leading capitals.
		/// </summary>
		[Export("sQLTablePrefix")]
		public string? SQLTablePrefix
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return null;
				}
				if (this.databaseConnectionDataSource.SQLTablePrefix == null)
				{
					return string.Empty;
				}
				return this.databaseConnectionDataSource.SQLTablePrefix;
			}		
		}

		[Export("stopAtStep")]
		public int StopAtStep
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return default;
				}
				return this.databaseConnectionDataSource.StopAtStep;
			}
			set
			{
				// As with the other settable ints, assigning the current value skips notification
				// entirely, so re-assigning the same step raises nothing.
				if (this.databaseConnectionDataSource.StopAtStep != value)
				{
					this.WillChangeValue("stopAtStep");
					this.databaseConnectionDataSource.StopAtStep = value;
					this.DidChangeValue("stopAtStep");
				
					this.OnPropertyChanged(nameof(this.StopAtStep));
				}
			}		
		}

		/// <summary>
		/// Capability flags like this one come straight from the data source and cannot be set
		/// through the model.
		/// </summary>
		[Export("supportResetConnectionHistorySQL")]
		public bool SupportResetConnectionHistorySQL
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.SupportResetConnectionHistorySQL;
			}		
		}

		[Export("supportStoredDataSourceSettings")]
		public bool SupportStoredDataSourceSettings
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.SupportStoredDataSourceSettings;
			}		
		}

		/// <summary>
		/// Only the flag is stored; this model neither clears nor requires the DB login fields when
		/// it changes.
		/// </summary>
		[Export("useDBLogin")]
		public bool UseDBLogin
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.UseDBLogin;
			}
			set
			{
				if (this.databaseConnectionDataSource.UseDBLogin != value)
				{
					this.WillChangeValue("useDBLogin");
					this.databaseConnectionDataSource.UseDBLogin = value;
					this.DidChangeValue("useDBLogin");
				
					this.OnPropertyChanged(nameof(this.UseDBLogin));
				}
			}		
		}

		/// <summary>
		/// The flag is only stored; the user-name setters in this class do not consult it.
		/// </summary>
		[Export("userNameEditable")]
		public bool UserNameEditable
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.UserNameEditable;
			}
			set
			{
				if (this.databaseConnectionDataSource.UserNameEditable != value)
				{
					this.WillChangeValue("userNameEditable");
					this.databaseConnectionDataSource.UserNameEditable = value;
					this.DidChangeValue("userNameEditable");
				
					this.OnPropertyChanged(nameof(this.UserNameEditable));
				}
			}		
		}

		[Export("isControlKeyPressed")]
		public bool IsControlKeyPressed
		{
			get
			{
				if (this.databaseConnectionDataSource == null)
				{
					return false;
				}
				return this.databaseConnectionDataSource.IsControlKeyPressed;
			}		
		}

		/// <summary>
		/// Passes the native handle to the base and assigns no data source itself, so the getters
		/// read whatever the base field holds.
		/// </summary>
		public DatabaseConnectionDataSourceModel(NativeHandle handle) : base(handle)
		{
		}
		
		protected DatabaseConnectionDataSourceModel()
		{
		}
		
		/// <summary>
		/// Declared new and exported under the same selector so this class answers for its own
		/// keys. Because it defers first to the base model's version, any key that version disables
		/// stays disabled here.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public new static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (!BaseConnectionDataSourceModel.AutomaticallyNotifiesObserversForKey(key))
			{
			return false;
			}
			if ((KeysIgnoringAutoNotification != null) && (KeysIgnoringAutoNotification.Contains(key)))
			{
				return false;
			}
			// This list matches the properties with setters in this class one for one; a new
			// setter needs its key added here so that its manual notifications are not joined by
			// automatic ones.
			switch (key)
			{
				case "advancedParameters":
				case "allowBetaDatabaseUpgrade":
				case "commandTimeout":
				case "connectionDomain":
				case "connectionUserName":
				case "database":
				case "dBLoginPassword":
				case "dBLoginUserName":
				case "safeLucidClientApp":
				case "safeDBLoginPassword":
				case "silentUpdate":
				case "stopAtStep":
				case "useDBLogin":
				case "userNameEditable":
					return false;
			}
			// Read-only keys and unlisted keys fall through to true once the base check has
			// passed; for example, "connectionString" returns true and "database" returns false.
			return true;
		}
	}
}
