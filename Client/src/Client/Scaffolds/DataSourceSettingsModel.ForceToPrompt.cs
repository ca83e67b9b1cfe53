/*
 * Exposes a block of data source settings to Cocoa key-value coding and bindings as Objective-C
 * properties on an NSObject model, each one forwarding to the same backing object held in
 * c638285fe64dc17bf089f4eceb826d2cb. Every getter falls back to a default (false, 0 or null) when
 * that backing object is absent. Otherwise it reads straight from the backing object, and string
 * getters map a null stored value to an empty string. Every setter follows one sequence: return
 * early if the stored value already equals the new one, then call WillChangeValue, assign, call
 * DidChangeValue and finally OnPropertyChanged, all with the same key from Keys.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel : NSObject
    {
        /// <summary>
        /// The Export attribute registers the property with the Objective-C runtime under this
        /// exact key, so nib bindings and key-value observers address it by the lower-camel name
        /// rather than the C# name; renaming the string breaks any binding that uses it.
        /// </summary>
        [Export("forceApplicationGoogleAuthentification")]
        public bool ForceApplicationGoogleAuthentification
        {
            // With no backing object the getter answers false, which is the same answer as a
            // stored false, so a bound control cannot tell "no settings loaded" from "setting
            // off".
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.ForceApplicationGoogleAuthentification; }
            set
            {
                // The equality guard makes repeated writes of the same value silent: no key-value
                // notification and no OnPropertyChanged call, so bound views do not refresh or
                // loop when a binding echoes the value back.
                if (c638285fe64dc17bf089f4eceb826d2cb.ForceApplicationGoogleAuthentification == value) return;

                // WillChangeValue must come before the assignment and DidChangeValue after it,
                // because key-value observers that ask for the old value read it at the Will call;
                // swapping the order would hand them the new value twice.
                WillChangeValue(Keys.ForceApplicationGoogleAuthentification);
                c638285fe64dc17bf089f4eceb826d2cb.ForceApplicationGoogleAuthentification = value;
                DidChangeValue(Keys.ForceApplicationGoogleAuthentification);
                // OnPropertyChanged runs after DidChangeValue with the same key, so Cocoa
                // observers have already seen the new value by the time this second notification
                // goes out.
                OnPropertyChanged(Keys.ForceApplicationGoogleAuthentification);
            }
        }

        [Export("forceApplicationPasswordWindows")]
        public bool ForceApplicationPasswordWindows
        {
            // Same null-to-false fallback as the other flags; a read is harmless before the
            // backing object is assigned.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.ForceApplicationPasswordWindows; }
            set
            {
                // Toggling from false to true and back to false raises two full notification
                // rounds; only a write equal to the current stored value is suppressed.
                if (c638285fe64dc17bf089f4eceb826d2cb.ForceApplicationPasswordWindows == value) return;

                WillChangeValue(Keys.ForceApplicationPasswordWindows);
                c638285fe64dc17bf089f4eceb826d2cb.ForceApplicationPasswordWindows = value;
                DidChangeValue(Keys.ForceApplicationPasswordWindows);
                OnPropertyChanged(Keys.ForceApplicationPasswordWindows);
            }
        }

        [Export("forceDataSourceTwoFactor")]
        public bool ForceDataSourceTwoFactor
        {
            // Reads false both when the backing object is missing and when the flag is off.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.ForceDataSourceTwoFactor; }
            set
            {
                // The check compares against the backing object's stored flag, not against this
                // property's getter, so the backing object's own value decides whether anything is
                // raised.
                if (c638285fe64dc17bf089f4eceb826d2cb.ForceDataSourceTwoFactor == value) return;

                WillChangeValue(Keys.ForceDataSourceTwoFactor);
                c638285fe64dc17bf089f4eceb826d2cb.ForceDataSourceTwoFactor = value;
                DidChangeValue(Keys.ForceDataSourceTwoFactor);
                OnPropertyChanged(Keys.ForceDataSourceTwoFactor);
            }
        }

        [Export("forceDefaultHtmlWelcomePage")]
        public bool ForceDefaultHtmlWelcomePage
        {
            // Returns the stored flag unchanged; no conversion or inversion happens between the
            // backing object and the exported key.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.ForceDefaultHtmlWelcomePage; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.ForceDefaultHtmlWelcomePage == value) return;

                WillChangeValue(Keys.ForceDefaultHtmlWelcomePage);
                c638285fe64dc17bf089f4eceb826d2cb.ForceDefaultHtmlWelcomePage = value;
                DidChangeValue(Keys.ForceDefaultHtmlWelcomePage);
                OnPropertyChanged(Keys.ForceDefaultHtmlWelcomePage);
            }
        }

        [Export("forceDefaultPasswordTemplate")]
        public bool ForceDefaultPasswordTemplate
        {
            // A missing backing object reads as false here too.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.ForceDefaultPasswordTemplate; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.ForceDefaultPasswordTemplate == value) return;

                WillChangeValue(Keys.ForceDefaultPasswordTemplate);
                c638285fe64dc17bf089f4eceb826d2cb.ForceDefaultPasswordTemplate = value;
                DidChangeValue(Keys.ForceDefaultPasswordTemplate);
                OnPropertyChanged(Keys.ForceDefaultPasswordTemplate);
            }
        }

        [Export("hidePortInRDP")]
        public bool HidePortInRDP
        {
            // Same getter shape as the other booleans: false if there is no backing object, else
            // the stored flag.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.HidePortInRDP; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.HidePortInRDP == value) return;

                WillChangeValue(Keys.HidePortInRDP);
                c638285fe64dc17bf089f4eceb826d2cb.HidePortInRDP = value;
                DidChangeValue(Keys.HidePortInRDP);
                OnPropertyChanged(Keys.HidePortInRDP);
            }
        }

        [Export("hideRegistration")]
        public bool HideRegistration
        {
            // Reads through to the backing object on every access; nothing is cached in this
            // model, so a change made directly on the backing object shows up on the next read but
            // raises no notification from here.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.HideRegistration; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.HideRegistration == value) return;

                WillChangeValue(Keys.HideRegistration);
                c638285fe64dc17bf089f4eceb826d2cb.HideRegistration = value;
                DidChangeValue(Keys.HideRegistration);
                OnPropertyChanged(Keys.HideRegistration);
            }
        }

        [Export("includePrivateVaultLogs")]
        public bool IncludePrivateVaultLogs
        {
            // False when there is no backing object.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.IncludePrivateVaultLogs; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.IncludePrivateVaultLogs == value) return;

                WillChangeValue(Keys.IncludePrivateVaultLogs);
                c638285fe64dc17bf089f4eceb826d2cb.IncludePrivateVaultLogs = value;
                DidChangeValue(Keys.IncludePrivateVaultLogs);
                OnPropertyChanged(Keys.IncludePrivateVaultLogs);
            }
        }

        [Export("intelligentCacheID")]
        public string IntelligentCacheID
        {
            // Because ?? binds tighter than ?:, this parses as "backing null ? null : (stored ??
            // empty)": with no backing object the result is null, with a backing object holding
            // null it is an empty string.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.IntelligentCacheID ?? string.Empty; }
            set
            {
                // The guard compares the raw stored value, not the getter result. For example, if
                // the stored value is null and a binding writes "", the getter already reported ""
                // yet the guard sees null != "" and raises a full notification round. A second
                // write of "" is then silent.
                if (c638285fe64dc17bf089f4eceb826d2cb.IntelligentCacheID == value) return;

                WillChangeValue(Keys.IntelligentCacheID);
                c638285fe64dc17bf089f4eceb826d2cb.IntelligentCacheID = value;
                DidChangeValue(Keys.IntelligentCacheID);
                OnPropertyChanged(Keys.IntelligentCacheID);
            }
        }

        [Export("isAutoCheckIn")]
        public bool IsAutoCheckIn
        {
            // Boolean getter with the same false fallback.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.IsAutoCheckIn; }
            set
            {
                // Writes that do not change the stored flag are dropped before any notification.
                if (c638285fe64dc17bf089f4eceb826d2cb.IsAutoCheckIn == value) return;

                WillChangeValue(Keys.IsAutoCheckIn);
                c638285fe64dc17bf089f4eceb826d2cb.IsAutoCheckIn = value;
                DidChangeValue(Keys.IsAutoCheckIn);
                OnPropertyChanged(Keys.IsAutoCheckIn);
            }
        }

        [Export("isAutomaticCloseSessionAfter")]
        public bool IsAutomaticCloseSessionAfter
        {
            // False when the backing object is absent, otherwise the stored flag.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.IsAutomaticCloseSessionAfter; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.IsAutomaticCloseSessionAfter == value) return;

                WillChangeValue(Keys.IsAutomaticCloseSessionAfter);
                c638285fe64dc17bf089f4eceb826d2cb.IsAutomaticCloseSessionAfter = value;
                DidChangeValue(Keys.IsAutomaticCloseSessionAfter);
                OnPropertyChanged(Keys.IsAutomaticCloseSessionAfter);
            }
        }

        [Export("isLockedDownByDefault")]
        public bool IsLockedDownByDefault
        {
            // Same fallback-to-false getter as the flags above.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.IsLockedDownByDefault; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.IsLockedDownByDefault == value) return;

                WillChangeValue(Keys.IsLockedDownByDefault);
                c638285fe64dc17bf089f4eceb826d2cb.IsLockedDownByDefault = value;
                DidChangeValue(Keys.IsLockedDownByDefault);
                OnPropertyChanged(Keys.IsLockedDownByDefault);
            }
        }

        [Export("jumpSerial")]
        public string JumpSerial
        {
            // Same string rule as IntelligentCacheID: null only when there is no backing object,
            // an empty string when the stored serial is null, and the stored text otherwise.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.JumpSerial ?? string.Empty; }
            set
            {
                // String equality here is value equality, so writing an equal but separate string
                // instance counts as no change and raises nothing.
                if (c638285fe64dc17bf089f4eceb826d2cb.JumpSerial == value) return;

                WillChangeValue(Keys.JumpSerial);
                c638285fe64dc17bf089f4eceb826d2cb.JumpSerial = value;
                DidChangeValue(Keys.JumpSerial);
                OnPropertyChanged(Keys.JumpSerial);
            }
        }

        [Export("loadCredentialsInSessions")]
        public bool LoadCredentialsInSessions
        {
            // False fallback when no backing object is present.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.LoadCredentialsInSessions; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.LoadCredentialsInSessions == value) return;

                WillChangeValue(Keys.LoadCredentialsInSessions);
                c638285fe64dc17bf089f4eceb826d2cb.LoadCredentialsInSessions = value;
                DidChangeValue(Keys.LoadCredentialsInSessions);
                OnPropertyChanged(Keys.LoadCredentialsInSessions);
            }
        }

        [Export("loadSessionToolInSessions")]
        public bool LoadSessionToolInSessions
        {
            // Getter mirrors the other flags.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.LoadSessionToolInSessions; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.LoadSessionToolInSessions == value) return;

                WillChangeValue(Keys.LoadSessionToolInSessions);
                c638285fe64dc17bf089f4eceb826d2cb.LoadSessionToolInSessions = value;
                DidChangeValue(Keys.LoadSessionToolInSessions);
                OnPropertyChanged(Keys.LoadSessionToolInSessions);
            }
        }

        [Export("maxFileSizeByte")]
        public int MaxFileSizeByte
        {
            // The stored value goes through an explicit int cast. If the backing member has a
            // wider numeric type, a value outside int range would wrap in the default unchecked
            // context instead of throwing.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? 0 : (int)c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeByte; }
            set
            {
                // The int written by a binding is compared with the stored value and then assigned
                // to it, so values coming in from a bound control are always within int range.
                if (c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeByte == value) return;

                WillChangeValue(Keys.MaxFileSizeByte);
                // Only the MaxFileSizeByte key is announced here, even if the backing object
                // derives other size values from this one.
                c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeByte = value;
                DidChangeValue(Keys.MaxFileSizeByte);
                OnPropertyChanged(Keys.MaxFileSizeByte);
            }
        }

        /// <summary>
        /// The byte, kilobyte and megabyte limits are one stored limit (in MB) in three units. Setting
        /// one changes the others, but it raises notifications only under its own key. For
        /// example, writing 2048 here makes MaxFileSizeMByte 2, and the observers of
        /// MaxFileSizeByte and MaxFileSizeMByte are not told.
        /// </summary>
        [Export("maxFileSizeKByte")]
        public int MaxFileSizeKByte
        {
            // Unlike the byte getter, this one reads the stored kilobyte value without a cast.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? 0 : c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeKByte; }
            set
            {
                // Setting the same kilobyte figure twice raises nothing the second time.
                if (c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeKByte == value) return;

                WillChangeValue(Keys.MaxFileSizeKByte);
                c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeKByte = value;
                DidChangeValue(Keys.MaxFileSizeKByte);
                OnPropertyChanged(Keys.MaxFileSizeKByte);
            }
        }

        [Export("maxFileSizeMByte")]
        public int MaxFileSizeMByte
        {
            // Returns 0 when there is no backing object, which matches a stored limit of 0, so 0
            // alone does not show whether settings are loaded.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? 0 : c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeMByte; }
            set
            {
                // As with the other size keys, only this key's observers are told about a write
                // that changes the stored value.
                if (c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeMByte == value) return;

                WillChangeValue(Keys.MaxFileSizeMByte);
                c638285fe64dc17bf089f4eceb826d2cb.MaxFileSizeMByte = value;
                DidChangeValue(Keys.MaxFileSizeMByte);
                OnPropertyChanged(Keys.MaxFileSizeMByte);
            }
        }

        [Export("maximalLinuxVersionMessage")]
        public string MaximalLinuxVersionMessage
        {
            // Null with no backing object, an empty string for a stored null, else the stored
            // message.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.MaximalLinuxVersionMessage ?? string.Empty; }
            set
            {
                // Raw stored value versus new value: replacing a stored null with "" notifies,
                // replacing "" with "" does not.
                if (c638285fe64dc17bf089f4eceb826d2cb.MaximalLinuxVersionMessage == value) return;

                WillChangeValue(Keys.MaximalLinuxVersionMessage);
                c638285fe64dc17bf089f4eceb826d2cb.MaximalLinuxVersionMessage = value;
                DidChangeValue(Keys.MaximalLinuxVersionMessage);
                OnPropertyChanged(Keys.MaximalLinuxVersionMessage);
            }
        }

        [Export("maximalMacVersionMessage")]
        public string MaximalMacVersionMessage
        {
            // Same three-way string result as the other messages.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.MaximalMacVersionMessage ?? string.Empty; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.MaximalMacVersionMessage == value) return;

                WillChangeValue(Keys.MaximalMacVersionMessage);
                c638285fe64dc17bf089f4eceb826d2cb.MaximalMacVersionMessage = value;
                DidChangeValue(Keys.MaximalMacVersionMessage);
                OnPropertyChanged(Keys.MaximalMacVersionMessage);
            }
        }

        [Export("maximalVersionMessage")]
        public string MaximalVersionMessage
        {
            // Follows the shared string getter rule; the text is passed through untouched.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.MaximalVersionMessage ?? string.Empty; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.MaximalVersionMessage == value) return;

                WillChangeValue(Keys.MaximalVersionMessage);
                c638285fe64dc17bf089f4eceb826d2cb.MaximalVersionMessage = value;
                DidChangeValue(Keys.MaximalVersionMessage);
                OnPropertyChanged(Keys.MaximalVersionMessage);
            }
        }

        [Export("minimalLinuxVersionMessage")]
        public string MinimalLinuxVersionMessage
        {
            // Yields null only when the backing object is missing.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.MinimalLinuxVersionMessage ?? string.Empty; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.MinimalLinuxVersionMessage == value) return;

                WillChangeValue(Keys.MinimalLinuxVersionMessage);
                c638285fe64dc17bf089f4eceb826d2cb.MinimalLinuxVersionMessage = value;
                DidChangeValue(Keys.MinimalLinuxVersionMessage);
                OnPropertyChanged(Keys.MinimalLinuxVersionMessage);
            }
        }

        [Export("minimalMacVersionMessage")]
        public string MinimalMacVersionMessage
        {
            // Same string handling as the maximal version messages.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.MinimalMacVersionMessage ?? string.Empty; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.MinimalMacVersionMessage == value) return;

                WillChangeValue(Keys.MinimalMacVersionMessage);
                c638285fe64dc17bf089f4eceb826d2cb.MinimalMacVersionMessage = value;
                DidChangeValue(Keys.MinimalMacVersionMessage);
                OnPropertyChanged(Keys.MinimalMacVersionMessage);
            }
        }

        [Export("minimalVersionMessage")]
        public string MinimalVersionMessage
        {
            // An empty string here can mean either a stored empty message or a stored null.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.MinimalVersionMessage ?? string.Empty; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.MinimalVersionMessage == value) return;

                WillChangeValue(Keys.MinimalVersionMessage);
                c638285fe64dc17bf089f4eceb826d2cb.MinimalVersionMessage = value;
                DidChangeValue(Keys.MinimalVersionMessage);
                OnPropertyChanged(Keys.MinimalVersionMessage);
            }
        }

        [Export("offlineModeExpiration")]
        public int OfflineModeExpiration
        {
            // Answers 0 when no backing object exists; the stored number is returned as is, with
            // no unit conversion in this model.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? 0 : c638285fe64dc17bf089f4eceb826d2cb.OfflineModeExpiration; }
            set
            {
                // Only a write that differs from the stored number goes on to notify.
                if (c638285fe64dc17bf089f4eceb826d2cb.OfflineModeExpiration == value) return;

                WillChangeValue(Keys.OfflineModeExpiration);
                c638285fe64dc17bf089f4eceb826d2cb.OfflineModeExpiration = value;
                DidChangeValue(Keys.OfflineModeExpiration);
                OnPropertyChanged(Keys.OfflineModeExpiration);
            }
        }

        [Export("offlineModeExpirationNotification")]
        public int OfflineModeExpirationNotification
        {
            // Same 0 fallback and pass-through read as OfflineModeExpiration.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? 0 : c638285fe64dc17bf089f4eceb826d2cb.OfflineModeExpirationNotification; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.OfflineModeExpirationNotification == value) return;

                WillChangeValue(Keys.OfflineModeExpirationNotification);
                c638285fe64dc17bf089f4eceb826d2cb.OfflineModeExpirationNotification = value;
                DidChangeValue(Keys.OfflineModeExpirationNotification);
                OnPropertyChanged(Keys.OfflineModeExpirationNotification);
            }
        }

        [Export("passwordHistory")]
        public int PasswordHistory
        {
            // Returns the stored count, or 0 without a backing object.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? 0 : c638285fe64dc17bf089f4eceb826d2cb.PasswordHistory; }
            set
            {
                // Equal counts are ignored, so re-entering the current number in a bound field
                // raises no notifications.
                if (c638285fe64dc17bf089f4eceb826d2cb.PasswordHistory == value) return;

                WillChangeValue(Keys.PasswordHistory);
                c638285fe64dc17bf089f4eceb826d2cb.PasswordHistory = value;
                DidChangeValue(Keys.PasswordHistory);
                OnPropertyChanged(Keys.PasswordHistory);
            }
        }

        [Export("promptForTwoFactorBeforeGoingOffline")]
        public bool PromptForTwoFactorBeforeGoingOffline
        {
            // False when there is no backing object.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.PromptForTwoFactorBeforeGoingOffline; }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.PromptForTwoFactorBeforeGoingOffline == value) return;

                WillChangeValue(Keys.PromptForTwoFactorBeforeGoingOffline);
                c638285fe64dc17bf089f4eceb826d2cb.PromptForTwoFactorBeforeGoingOffline = value;
                DidChangeValue(Keys.PromptForTwoFactorBeforeGoingOffline);
                OnPropertyChanged(Keys.PromptForTwoFactorBeforeGoingOffline);
            }
        }

        [Export("promptRefreshAllVaultsOnStartup")]
        public bool PromptRefreshAllVaultsOnStartup
        {
            // Same shape as every other flag: false fallback on read, and on write an equality
            // guard followed by WillChangeValue, assignment, DidChangeValue and OnPropertyChanged
            // with one shared key.
            get { return c638285fe64dc17bf089f4eceb826d2cb == null ? false : c638285fe64dc17bf089f4eceb826d2cb.PromptRefreshAllVaultsOnStartup; }
            set
            {
                // Repeated writes of the current value stop here before any notification.
                if (c638285fe64dc17bf089f4eceb826d2cb.PromptRefreshAllVaultsOnStartup == value) return;

                WillChangeValue(Keys.PromptRefreshAllVaultsOnStartup);
                c638285fe64dc17bf089f4eceb826d2cb.PromptRefreshAllVaultsOnStartup = value;
                DidChangeValue(Keys.PromptRefreshAllVaultsOnStartup);
                OnPropertyChanged(Keys.PromptRefreshAllVaultsOnStartup);
            }
        }
    }
}
