/*
 * Exposes the settings and state of the wrapped object held in c06ed4042f4c1392e64e2e84dcedc2639
 * as Objective-C key-value coded properties, so Cocoa bindings can read and edit them by their
 * exported camelCase keys. Each getter first checks the wrapped object. When it is null, strings
 * come back as null and booleans as false; when it is present, a null string property is returned
 * as an empty string. Writable properties compare the incoming value with the stored one, and only
 * on a difference do they bracket the store with WillChangeValue and DidChangeValue for the key,
 * then call OnPropertyChanged with the C# property name. All state lives in the wrapped object;
 * these accessors keep none of their own.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Scaffolds
{
    public partial class SQLServerConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
		/// <summary>
		/// The exported key and the strings passed to WillChangeValue and DidChangeValue must match
		/// exactly, or observers bound to duoSecretKey are not told of changes.
		/// </summary>
		[Export("duoSecretKey")]
		public string DuoSecretKey
        {
            get
            {
				// A missing wrapped object yields null, unlike the empty string returned when only
				// the key is unset, so callers can tell the two cases apart.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				// Example: with the wrapped object present and DuoSecretKey null this returns "";
				// with "abc" stored it returns "abc" unchanged.
				return c06ed4042f4c1392e64e2e84dcedc2639.DuoSecretKey == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DuoSecretKey;
            }
            set
            {
                // The comparison uses the raw stored value, not the getter's normalised one, so
                // assigning "" over a stored null counts as a change: "" is stored and all three
                // notifications fire. The setter reads the wrapped object without a null check, so
                // it expects that object to be present.
                if (c06ed4042f4c1392e64e2e84dcedc2639.DuoSecretKey != value)
                {
					// WillChangeValue must come before the store so key-value observers can
					// capture the old value; DidChangeValue after the store announces the new one.
					WillChangeValue("duoSecretKey");
                    c06ed4042f4c1392e64e2e84dcedc2639.DuoSecretKey = value;
					DidChangeValue("duoSecretKey");
					// This passes the C# property name rather than the exported key, so listeners
					// on this side match on "DuoSecretKey".
					OnPropertyChanged("DuoSecretKey");
                }
            }
        }

		[Export("duoUsername")]
		public string DuoUsername
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				// Same mapping as DuoSecretKey: no wrapped object reads as null, and a null
				// username reads as "".
				return c06ed4042f4c1392e64e2e84dcedc2639.DuoUsername == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DuoUsername;
            }
            set
            {
                // Equal values, including two nulls, skip the notifications entirely, so
                // reassigning the same username causes no observer traffic.
                if (c06ed4042f4c1392e64e2e84dcedc2639.DuoUsername != value)
                {
					WillChangeValue("duoUsername");
                    c06ed4042f4c1392e64e2e84dcedc2639.DuoUsername = value;
					DidChangeValue("duoUsername");
					OnPropertyChanged("DuoUsername");
                }
            }
        }

		/// <summary>
		/// The text is stored as a plain string on the wrapped object; these accessors do not parse
		/// or validate it.
		/// </summary>
		[Export("forceConnectionString")]
		public string ForceConnectionString
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				// Readers get "" rather than null whenever the wrapped object exists.
				return c06ed4042f4c1392e64e2e84dcedc2639.ForceConnectionString == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.ForceConnectionString;
            }
            set
            {
                // C# string inequality is ordinal, so a change that differs only in letter case
                // still counts and notifies.
                if (c06ed4042f4c1392e64e2e84dcedc2639.ForceConnectionString != value)
                {
					WillChangeValue("forceConnectionString");
                    c06ed4042f4c1392e64e2e84dcedc2639.ForceConnectionString = value;
					DidChangeValue("forceConnectionString");
					OnPropertyChanged("ForceConnectionString");
                }
            }
        }

		/// <summary>
		/// Read-only: there is no setter, so nothing in these accessors announces changes to this
		/// key.
		/// </summary>
		[Export("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable
        {
			get 
			{ 
				// Falls back to false when no wrapped object is attached, as every boolean getter
				// in this group does.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.ForceSecureFieldsWhenAvailable;
			}
		}

		[Export("googleAuthenticator")]
		public string GoogleAuthenticator
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				// Follows the same null-to-null and null-to-empty mapping as the other string
				// properties.
				return c06ed4042f4c1392e64e2e84dcedc2639.GoogleAuthenticator == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.GoogleAuthenticator;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.GoogleAuthenticator != value)
                {
					WillChangeValue("googleAuthenticator");
                    // Writes go straight to the wrapped object's property; this model keeps no
                    // copy of the value.
                    c06ed4042f4c1392e64e2e84dcedc2639.GoogleAuthenticator = value;
					DidChangeValue("googleAuthenticator");
					OnPropertyChanged("GoogleAuthenticator");
                }
            }
        }

		[Export("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey
        {
            get
            {
				// A flag the model both reads and writes; it reads as false when no wrapped object
				// is attached.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.HasPromptedForMasterKey;
            }
            set
            {
                // For booleans the guard means only a flip notifies: setting true twice in a row
                // fires the notifications once.
                if (c06ed4042f4c1392e64e2e84dcedc2639.HasPromptedForMasterKey != value)
                {
					WillChangeValue("hasPromptedForMasterKey");
                    c06ed4042f4c1392e64e2e84dcedc2639.HasPromptedForMasterKey = value;
					DidChangeValue("hasPromptedForMasterKey");
					OnPropertyChanged("HasPromptedForMasterKey");
                }
            }
        }

		[Export("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured
        {
			get 
			{ 
				// Reported only; there is no setter.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.HasTwoFactorConfigured;
			}
		}

		[Export("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.HasVerifiedPromptForOfflineMode;
            }
            set
            {
                // Example: stored false, assign true →
                // WillChangeValue("hasVerifiedPromptForOfflineMode"), store true, DidChangeValue,
                // then OnPropertyChanged("HasVerifiedPromptForOfflineMode").
                if (c06ed4042f4c1392e64e2e84dcedc2639.HasVerifiedPromptForOfflineMode != value)
                {
					WillChangeValue("hasVerifiedPromptForOfflineMode");
                    c06ed4042f4c1392e64e2e84dcedc2639.HasVerifiedPromptForOfflineMode = value;
					DidChangeValue("hasVerifiedPromptForOfflineMode");
					OnPropertyChanged("HasVerifiedPromptForOfflineMode");
                }
            }
        }

		[Export("integratedSecurity")]
		public bool IntegratedSecurity
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IntegratedSecurity;
            }
            set
            {
                // Observers learn of a change only through this guarded path; writing the wrapped
                // object's property directly sends none of these notifications.
                if (c06ed4042f4c1392e64e2e84dcedc2639.IntegratedSecurity != value)
                {
					WillChangeValue("integratedSecurity");
                    c06ed4042f4c1392e64e2e84dcedc2639.IntegratedSecurity = value;
					DidChangeValue("integratedSecurity");
					OnPropertyChanged("IntegratedSecurity");
                }
            }
        }

		[Export("isAccessRequestReady")]
		public bool IsAccessRequestReady
        {
			get 
			{ 
				// The read-only flags from here on are pass-throughs that only add the null-object
				// fallback.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAccessRequestReady;
			}
		}

		[Export("isAccessRequestSupported")]
		public bool IsAccessRequestSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAccessRequestSupported;
			}
		}

		[Export("isAdministrator")]
		public bool IsAdministrator
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAdministrator;
			}
		}

		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAdvancedDataSource;
			}
		}

		[Export("isAuthenticated")]
		public bool IsAuthenticated
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAuthenticated;
			}
		}

		[Export("isAuthenticateSupported")]
		public bool IsAuthenticateSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAuthenticateSupported;
			}
		}

		[Export("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsAutoRefreshSupported;
			}
		}

		[Export("isConnectionDataSource")]
		public bool IsConnectionDataSource
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsConnectionDataSource;
			}
		}

		[Export("isControlKeyPressed")]
		public bool IsControlKeyPressed
        {
			get 
			{ 
				// Returns whatever the wrapped object reports at the moment of reading; nothing is
				// cached here.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsControlKeyPressed;
			}
		}

		[Export("isCustomOffline")]
		public bool IsCustomOffline
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsCustomOffline;
			}
		}

		[Export("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsCustomOfflineModeAvailable;
			}
		}

		[Export("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDataSourceSettingsSupported;
			}
		}

		[Export("isDebug")]
		public bool IsDebug
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDebug;
			}
		}

		[Export("isDefault")]
		public bool IsDefault
        {
            get
            {
				// One of the writable flags; its setter follows the same compare, announce, store,
				// announce order.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDefault;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsDefault != value)
                {
					WillChangeValue("isDefault");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsDefault = value;
					DidChangeValue("isDefault");
					OnPropertyChanged("IsDefault");
                }
            }
        }

		[Export("isDeprecated")]
		public bool IsDeprecated
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDeprecated;
			}
		}

		[Export("isDevelopmentComputer")]
		public bool IsDevelopmentComputer
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDevelopmentComputer;
			}
		}

		[Export("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDisableSqlUserManagementSupported;
			}
		}

		[Export("isDisposed")]
		public bool IsDisposed
        {
			get 
			{ 
				// Reads false both when the wrapped object reports false and when there is no
				// wrapped object, so false alone cannot tell the two apart.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDisposed;
			}
		}

		[Export("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsDuplicateFolderRemovalSupported;
			}
		}

		[Export("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsEnterpriseDataSource;
			}
		}

		[Export("isExpired")]
		public bool IsExpired
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsExpired;
			}
		}

		[Export("isGoingOnline")]
		public bool IsGoingOnline
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				// Writable, unlike most of the flags around it.
				return c06ed4042f4c1392e64e2e84dcedc2639.IsGoingOnline;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsGoingOnline != value)
                {
					WillChangeValue("isGoingOnline");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsGoingOnline = value;
					DidChangeValue("isGoingOnline");
					OnPropertyChanged("IsGoingOnline");
                }
            }
        }

		[Export("isInBatch")]
		public bool IsInBatch
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsInBatch;
			}
		}

		[Export("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsIndexRebuildSupported;
			}
		}

		[Export("isInternal")]
		public bool IsInternal
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsInternal;
			}
		}

		[Export("isLimitedMode")]
		public bool IsLimitedMode
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsLimitedMode;
			}
		}

		[Export("isLive")]
		public bool IsLive
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsLive;
			}
		}

		[Export("isLogged")]
		public bool IsLogged
        {
            get
            {
				// Its setter uses the key isLogged for the Cocoa notifications and the name
				// IsLogged for OnPropertyChanged.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsLogged;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsLogged != value)
                {
					WillChangeValue("isLogged");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsLogged = value;
					DidChangeValue("isLogged");
					OnPropertyChanged("IsLogged");
                }
            }
        }

		[Export("isOffline")]
		public bool IsOffline
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsOffline;
            }
            set
            {
                // Changing this flag notifies observers of isOffline only; IsOfflineCacheDirty and
                // IsOfflineInitialized are set separately and send their own notifications.
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsOffline != value)
                {
					WillChangeValue("isOffline");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsOffline = value;
					DidChangeValue("isOffline");
					OnPropertyChanged("IsOffline");
                }
            }
        }

		[Export("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsOfflineCacheDirty;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsOfflineCacheDirty != value)
                {
					WillChangeValue("isOfflineCacheDirty");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsOfflineCacheDirty = value;
					DidChangeValue("isOfflineCacheDirty");
					OnPropertyChanged("IsOfflineCacheDirty");
                }
            }
        }

		[Export("isOfflineInitialized")]
		public bool IsOfflineInitialized
        {
            get
            {
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsOfflineInitialized;
            }
            set
            {
                // The setter changes only this flag; no other property is updated alongside it.
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsOfflineInitialized != value)
                {
					WillChangeValue("isOfflineInitialized");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsOfflineInitialized = value;
					DidChangeValue("isOfflineInitialized");
					OnPropertyChanged("IsOfflineInitialized");
                }
            }
        }

		[Export("isOriginalRepositoryIDSupported")]
		public bool IsOriginalRepositoryIDSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				// Read-only pass-through with the false fallback.
				return c06ed4042f4c1392e64e2e84dcedc2639.IsOriginalRepositoryIDSupported;
			}
		}

		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsPrivateVaultFavoritesSupported;
			}
		}

		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported
        {
			get 
			{ 
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsPrivateVaultMigrationSupported;
			}
		}

		[Export("isRDMSMode")]
		public bool IsRDMSMode
        {
            get
            {
				// The last writable flag in this part of the class.
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.IsRDMSMode;
            }
            set
            {
                // Same sequence: compare, WillChangeValue("isRDMSMode"), store, DidChangeValue,
                // then OnPropertyChanged("IsRDMSMode").
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsRDMSMode != value)
                {
					WillChangeValue("isRDMSMode");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsRDMSMode = value;
					DidChangeValue("isRDMSMode");
					// Raised last, so listeners on the C# side read the value that is already
					// stored.
					OnPropertyChanged("IsRDMSMode");
                }
            }
        }
    }
}
