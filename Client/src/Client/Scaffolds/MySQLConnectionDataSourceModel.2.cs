/*
 * Exposes properties of the object held in c6d9326312e8a5e9e7858000a041ed4e0 to the Objective-C
 * runtime, so Cocoa key-value observing and bindings can read and edit them through this model.
 * Each getter reads straight through to that object and substitutes a default when the object is
 * null: null for strings and false for Booleans. A null string property on a present object is
 * shown as String.Empty. Each setter writes through only when the value differs, wraps the write
 * in WillChangeValue and DidChangeValue under the exported key, then raises OnPropertyChanged with
 * the C# property name. Nothing is cached here, so the wrapped object stays the only store for
 * every value.
 */
using System;
using System.Resources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Scaffolds
{
    public partial class MySQLConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
        /// <summary>
        /// The Export name is the key that Objective-C code and bindings use. The setter passes the
        /// same literal to WillChangeValue and DidChangeValue, and the two must match or observers
        /// of this key miss the change.
        /// </summary>
        [Export("duoApiHostname")]
        public String DuoApiHostname
        {
            // Two checks, outer first: with no wrapped object the result is null, otherwise a null
            // hostname on it becomes String.Empty, so a bound text field gets an empty string to
            // show.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DuoApiHostname == null ? String.Empty : c6d9326312e8a5e9e7858000a041ed4e0.DuoApiHostname; }
            set
            {
                // Unlike the getter, the setter reads the wrapped object with no null check, so it
                // assumes c6d9326312e8a5e9e7858000a041ed4e0 is assigned. String != compares
                // contents, so assigning an equal string sends no notifications.
                if (c6d9326312e8a5e9e7858000a041ed4e0.DuoApiHostname != value)
                {
                    // WillChangeValue must precede the assignment so KVO can capture the old
                    // value, and DidChangeValue must follow it so observers read the new one;
                    // swapping or dropping either breaks that pairing.
                    WillChangeValue("duoApiHostname");
                    c6d9326312e8a5e9e7858000a041ed4e0.DuoApiHostname = value;
                    DidChangeValue("duoApiHostname");
                    // nameof yields the PascalCase name "DuoApiHostname", while KVO was told
                    // "duoApiHostname", so listeners on the two channels subscribe by different
                    // strings.
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.DuoApiHostname));
                }
            }
        }

        /// <summary>
        /// Follows the same read-through, guarded-write pattern as DuoApiHostname, under its own
        /// key.
        /// </summary>
        [Export("duoIntegrationKey")]
        public String DuoIntegrationKey
        {
            // Example: with the wrapped object present and DuoIntegrationKey null, the result is
            // ""; with no wrapped object it is null. A null result therefore means no wrapped
            // object, not an unset key.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DuoIntegrationKey == null ? String.Empty : c6d9326312e8a5e9e7858000a041ed4e0.DuoIntegrationKey; }
            set
            {
                // Assigning null when the wrapped key is null but the getter showed "" sends
                // nothing, since null equals null; assigning "" there does count as a change,
                // fires both notifications, and the getter still returns "".
                if (c6d9326312e8a5e9e7858000a041ed4e0.DuoIntegrationKey != value)
                {
                    WillChangeValue("duoIntegrationKey");
                    c6d9326312e8a5e9e7858000a041ed4e0.DuoIntegrationKey = value;
                    DidChangeValue("duoIntegrationKey");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.DuoIntegrationKey));
                }
            }
        }

        /// <summary>
        /// The secret key takes the same path as the other Duo strings, and the getter hands back
        /// the stored value itself with no masking in this class.
        /// </summary>
        [Export("duoSecretKey")]
        public String DuoSecretKey
        {
            // Same defaults as the other strings: null with no wrapped object, String.Empty for a
            // null value on it.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DuoSecretKey == null ? String.Empty : c6d9326312e8a5e9e7858000a041ed4e0.DuoSecretKey; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.DuoSecretKey != value)
                {
                    WillChangeValue("duoSecretKey");
                    c6d9326312e8a5e9e7858000a041ed4e0.DuoSecretKey = value;
                    DidChangeValue("duoSecretKey");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.DuoSecretKey));
                }
            }
        }

        /// <summary>
        /// Completes the group of Duo strings, all of which are editable through this model.
        /// </summary>
        [Export("duoUsername")]
        public String DuoUsername
        {
            // A view bound here shows "" both before a username is entered and after one is
            // cleared to null.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DuoUsername == null ? String.Empty : c6d9326312e8a5e9e7858000a041ed4e0.DuoUsername; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.DuoUsername != value)
                {
                    WillChangeValue("duoUsername");
                    c6d9326312e8a5e9e7858000a041ed4e0.DuoUsername = value;
                    DidChangeValue("duoUsername");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.DuoUsername));
                }
            }
        }

        /// <summary>
        /// Read-only in this class, so it raises no change notification for this key.
        /// </summary>
        [Export("forceSecureFieldsWhenAvailable")]
        public Boolean ForceSecureFieldsWhenAvailable
        {
            // Returns false rather than throwing when there is no wrapped object, so a checkbox
            // bound here reads as off until one is assigned.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.ForceSecureFieldsWhenAvailable; }
        }

        [Export("googleAuthenticator")]
        public String GoogleAuthenticator
        {
            // Same null and String.Empty defaults as the Duo strings.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.GoogleAuthenticator == null ? String.Empty : c6d9326312e8a5e9e7858000a041ed4e0.GoogleAuthenticator; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.GoogleAuthenticator != value)
                {
                    WillChangeValue("googleAuthenticator");
                    c6d9326312e8a5e9e7858000a041ed4e0.GoogleAuthenticator = value;
                    DidChangeValue("googleAuthenticator");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.GoogleAuthenticator));
                }
            }
        }

        /// <summary>
        /// Boolean setters follow the string pattern. The guard compares bool values, so assigning
        /// true twice notifies only once.
        /// </summary>
        [Export("hasPromptedForMasterKey")]
        public Boolean HasPromptedForMasterKey
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.HasPromptedForMasterKey; }
            set
            {
                // This write path dereferences the wrapped object directly, so the false default
                // the getter uses does not apply here.
                if (c6d9326312e8a5e9e7858000a041ed4e0.HasPromptedForMasterKey != value)
                {
                    WillChangeValue("hasPromptedForMasterKey");
                    c6d9326312e8a5e9e7858000a041ed4e0.HasPromptedForMasterKey = value;
                    DidChangeValue("hasPromptedForMasterKey");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.HasPromptedForMasterKey));
                }
            }
        }

        /// <summary>
        /// Has no setter, and editing the Duo or GoogleAuthenticator strings above notifies only
        /// their own keys, so this class sends no notification for this flag when they change.
        /// </summary>
        [Export("hasTwoFactorConfigured")]
        public Boolean HasTwoFactorConfigured
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.HasTwoFactorConfigured; }
        }

        /// <summary>
        /// Settable flag that keeps the same guard and notification order as the others.
        /// </summary>
        [Export("hasVerifiedPromptForOfflineMode")]
        public Boolean HasVerifiedPromptForOfflineMode
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.HasVerifiedPromptForOfflineMode; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.HasVerifiedPromptForOfflineMode != value)
                {
                    WillChangeValue("hasVerifiedPromptForOfflineMode");
                    c6d9326312e8a5e9e7858000a041ed4e0.HasVerifiedPromptForOfflineMode = value;
                    DidChangeValue("hasVerifiedPromptForOfflineMode");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.HasVerifiedPromptForOfflineMode));
                }
            }
        }

        [Export("host")]
        public String Host
        {
            // Example: wrapped Host "db01" returns "db01", wrapped Host null returns "", and no
            // wrapped object returns null.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.Host == null ? String.Empty : c6d9326312e8a5e9e7858000a041ed4e0.Host; }
            set
            {
                // Assigning the same host text again is filtered out here, so bindings that write
                // on every edit do not flood observers.
                if (c6d9326312e8a5e9e7858000a041ed4e0.Host != value)
                {
                    WillChangeValue("host");
                    c6d9326312e8a5e9e7858000a041ed4e0.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.Host));
                }
            }
        }

        /// <summary>
        /// Editing this notifies only "integratedSecurity". No other key is announced from here,
        /// even if the wrapped object's other values depend on it.
        /// </summary>
        [Export("integratedSecurity")]
        public Boolean IntegratedSecurity
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IntegratedSecurity; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.IntegratedSecurity != value)
                {
                    WillChangeValue("integratedSecurity");
                    c6d9326312e8a5e9e7858000a041ed4e0.IntegratedSecurity = value;
                    DidChangeValue("integratedSecurity");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IntegratedSecurity));
                }
            }
        }

        /// <summary>
        /// The read-only Booleans from here on each return false when no wrapped object is set and
        /// have no setter, so observers get no notification for them from this class.
        /// </summary>
        [Export("isAccessRequestReady")]
        public Boolean IsAccessRequestReady
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAccessRequestReady; }
        }

        [Export("isAccessRequestSupported")]
        public Boolean IsAccessRequestSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAccessRequestSupported; }
        }

        /// <summary>
        /// False also when the wrapped object is absent, so false does not tell "not an
        /// administrator" apart from "nothing loaded".
        /// </summary>
        [Export("isAdministrator")]
        public Boolean IsAdministrator
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAdministrator; }
        }

        [Export("isAdvancedDataSource")]
        public Boolean IsAdvancedDataSource
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAdvancedDataSource; }
        }

        /// <summary>
        /// Re-read from the wrapped object on every access. A binding sees a new value only when
        /// something notifies "isAuthenticated", which nothing in this class does.
        /// </summary>
        [Export("isAuthenticated")]
        public Boolean IsAuthenticated
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAuthenticated; }
        }

        [Export("isAuthenticateSupported")]
        public Boolean IsAuthenticateSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAuthenticateSupported; }
        }

        [Export("isAutoRefreshSupported")]
        public Boolean IsAutoRefreshSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsAutoRefreshSupported; }
        }

        [Export("isConnectionDataSource")]
        public Boolean IsConnectionDataSource
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsConnectionDataSource; }
        }

        /// <summary>
        /// Read fresh on each access with no caching, so it reports whatever the wrapped object
        /// holds at that moment.
        /// </summary>
        [Export("isControlKeyPressed")]
        public Boolean IsControlKeyPressed
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsControlKeyPressed; }
        }

        [Export("isCustomOffline")]
        public Boolean IsCustomOffline
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsCustomOffline; }
        }

        [Export("isCustomOfflineModeAvailable")]
        public Boolean IsCustomOfflineModeAvailable
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsCustomOfflineModeAvailable; }
        }

        [Export("isDataSourceSettingsSupported")]
        public Boolean IsDataSourceSettingsSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDataSourceSettingsSupported; }
        }

        [Export("isDebug")]
        public Boolean IsDebug
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDebug; }
        }

        /// <summary>
        /// One of the few settable flags in this block, written through with the guarded
        /// notification sequence.
        /// </summary>
        [Export("isDefault")]
        public Boolean IsDefault
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDefault; }
            set
            {
                // Assigning the current value sends nothing, so re-selecting an already-default
                // entry stays silent.
                if (c6d9326312e8a5e9e7858000a041ed4e0.IsDefault != value)
                {
                    WillChangeValue("isDefault");
                    c6d9326312e8a5e9e7858000a041ed4e0.IsDefault = value;
                    DidChangeValue("isDefault");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IsDefault));
                }
            }
        }

        /// <summary>
        /// Read-only pass-through that defaults to false.
        /// </summary>
        [Export("isDeprecated")]
        public Boolean IsDeprecated
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDeprecated; }
        }

        [Export("isDevelopmentComputer")]
        public Boolean IsDevelopmentComputer
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDevelopmentComputer; }
        }

        [Export("isDisableSqlUserManagementSupported")]
        public Boolean IsDisableSqlUserManagementSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDisableSqlUserManagementSupported; }
        }

        /// <summary>
        /// Returns false both for a live wrapped object and when none is assigned, so it cannot be
        /// used to detect that the object is missing.
        /// </summary>
        [Export("isDisposed")]
        public Boolean IsDisposed
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDisposed; }
        }

        [Export("isDuplicateFolderRemovalSupported")]
        public Boolean IsDuplicateFolderRemovalSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsDuplicateFolderRemovalSupported; }
        }

        [Export("isEnterpriseDataSource")]
        public Boolean IsEnterpriseDataSource
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsEnterpriseDataSource; }
        }

        [Export("isExpired")]
        public Boolean IsExpired
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsExpired; }
        }

        /// <summary>
        /// Settable, and it notifies only "isGoingOnline". Related offline flags below are not
        /// announced when this changes.
        /// </summary>
        [Export("isGoingOnline")]
        public Boolean IsGoingOnline
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsGoingOnline; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.IsGoingOnline != value)
                {
                    WillChangeValue("isGoingOnline");
                    c6d9326312e8a5e9e7858000a041ed4e0.IsGoingOnline = value;
                    DidChangeValue("isGoingOnline");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IsGoingOnline));
                }
            }
        }

        /// <summary>
        /// Read-only pass-through that defaults to false with no wrapped object.
        /// </summary>
        [Export("isInBatch")]
        public Boolean IsInBatch
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsInBatch; }
        }

        [Export("isIndexRebuildSupported")]
        public Boolean IsIndexRebuildSupported
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsIndexRebuildSupported; }
        }

        [Export("isInternal")]
        public Boolean IsInternal
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsInternal; }
        }

        [Export("isLimitedMode")]
        public Boolean IsLimitedMode
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsLimitedMode; }
        }

        [Export("isLive")]
        public Boolean IsLive
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsLive; }
        }

        /// <summary>
        /// Settable flag with the same guard, so a repeated assignment of the same value produces
        /// no KVO or OnPropertyChanged calls.
        /// </summary>
        [Export("isLogged")]
        public Boolean IsLogged
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsLogged; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.IsLogged != value)
                {
                    WillChangeValue("isLogged");
                    c6d9326312e8a5e9e7858000a041ed4e0.IsLogged = value;
                    DidChangeValue("isLogged");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IsLogged));
                }
            }
        }

        /// <summary>
        /// IsOffline, IsOfflineCacheDirty and IsOfflineInitialized each have their own setter and
        /// key, so changing one notifies observers of that key alone.
        /// </summary>
        [Export("isOffline")]
        public Boolean IsOffline
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsOffline; }
            set
            {
                // Like every setter here, this requires the wrapped object to be set before it is
                // called.
                if (c6d9326312e8a5e9e7858000a041ed4e0.IsOffline != value)
                {
                    WillChangeValue("isOffline");
                    c6d9326312e8a5e9e7858000a041ed4e0.IsOffline = value;
                    DidChangeValue("isOffline");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IsOffline));
                }
            }
        }

        /// <summary>
        /// Writes go straight to the wrapped object with no check against IsOffline.
        /// </summary>
        [Export("isOfflineCacheDirty")]
        public Boolean IsOfflineCacheDirty
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsOfflineCacheDirty; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.IsOfflineCacheDirty != value)
                {
                    WillChangeValue("isOfflineCacheDirty");
                    c6d9326312e8a5e9e7858000a041ed4e0.IsOfflineCacheDirty = value;
                    DidChangeValue("isOfflineCacheDirty");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IsOfflineCacheDirty));
                }
            }
        }

        /// <summary>
        /// Guarded write under "isOfflineInitialized"; observers of the other offline keys are not
        /// notified.
        /// </summary>
        [Export("isOfflineInitialized")]
        public Boolean IsOfflineInitialized
        {
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsOfflineInitialized; }
            set
            {
                if (c6d9326312e8a5e9e7858000a041ed4e0.IsOfflineInitialized != value)
                {
                    WillChangeValue("isOfflineInitialized");
                    c6d9326312e8a5e9e7858000a041ed4e0.IsOfflineInitialized = value;
                    DidChangeValue("isOfflineInitialized");
                    OnPropertyChanged(nameof(Client.Scaffolds.MySQLConnectionDataSourceModel.IsOfflineInitialized));
                }
            }
        }

        /// <summary>
        /// Last of the read-only pass-throughs.
        /// </summary>
        [Export("isOriginalRepositoryIDSupported")]
        public Boolean IsOriginalRepositoryIDSupported
        {
            // Defaults to false with no wrapped object, like every Boolean getter in this class.
            get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.IsOriginalRepositoryIDSupported; }
        }
    }
}
