/*
 * Exposes settings held in the shared option field as Objective-C key-value properties, so AppKit
 * bindings and .NET listeners can both read and edit them. Each getter returns a type default
 * (null, 0 or false) when option is unset, and string getters also turn a stored null into an
 * empty string. Each setter compares the new value with the stored one. Only when they differ does
 * it call WillChangeValue with the exported key, write the value, call DidChangeValue with the
 * same key, and then raise OnPropertyChanged with the C# property name. NoInternetConnection has a
 * getter only.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
        /// <summary>
        /// Registers the property with the Objective-C runtime under this camel-case key, which is
        /// the name bindings and the Will/DidChangeValue calls below must use.
        /// </summary>
        [Export("loginAttemptSource")]
        public string LoginAttemptSource 
        {
            get 
            {
                // A missing option yields null rather than an empty string, so a caller can tell
                // "no options loaded" apart from "option loaded but source unset".
                if (option == null)
                    return null;

                // Maps a stored null to String.Empty; for example, an option whose source was
                // never set shows as "" in a bound text field.
                return option.LoginAttemptSource == null ? String.Empty: option.LoginAttemptSource;
            }
            set 
            {
                // Compares against the raw stored value, not the getter's result. With a stored
                // null and an incoming "", the values differ, so "" is written and observers are
                // notified even though the getter returned "" before and after. Unlike the getter,
                // this line reads option without a null check, so writing requires option to be
                // assigned.
                if (option.LoginAttemptSource != value) 
                {
                    // WillChangeValue comes before the assignment so observers that ask for the
                    // prior value receive the one still stored.
                    WillChangeValue("loginAttemptSource");
                    option.LoginAttemptSource = value;
                    // Must use the same key as the WillChangeValue call above so the pair matches
                    // for key-value observers.
                    DidChangeValue("loginAttemptSource");
                    // OnPropertyChanged takes the PascalCase C# name, not the exported key, so
                    // .NET listeners and AppKit bindings are each notified under their own name.
                    OnPropertyChanged("LoginAttemptSource");
                }
            } 
        }
        /// <summary>
        /// Follows the same string rules as LoginAttemptSource: null when option is unset, and an
        /// empty string for a stored null.
        /// </summary>
        [Export("loginAttemptUserName")]
        public string LoginAttemptUserName 
        {
            get 
            {
                if (option == null)
                    return null;

                return option.LoginAttemptUserName == null ? String.Empty: option.LoginAttemptUserName;
            }
            set 
            {
                // A value equal to the stored one returns without raising either notification, so
                // rebinding the same text causes no observer callbacks.
                if (option.LoginAttemptUserName != value) 
                {
                    WillChangeValue("loginAttemptUserName");
                    option.LoginAttemptUserName = value;
                    DidChangeValue("loginAttemptUserName");
                    OnPropertyChanged("LoginAttemptUserName");
                }
            } 
        }
        /// <summary>
        /// Integer setting. With no option the getter reports 0, which a bound control cannot tell
        /// apart from a stored 0.
        /// </summary>
        [Export("logMeInProcessTime")]
        public int LogMeInProcessTime 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.LogMeInProcessTime;
            }
            set 
            {
                // Equal integers skip all three notifications; for example, writing 30 over a
                // stored 30 leaves observers silent.
                if (option.LogMeInProcessTime != value) 
                {
                    WillChangeValue("logMeInProcessTime");
                    option.LogMeInProcessTime = value;
                    DidChangeValue("logMeInProcessTime");
                    OnPropertyChanged("LogMeInProcessTime");
                }
            } 
        }
        /// <summary>
        /// Same integer pattern. The value passes through unchanged in both directions, so this
        /// property applies no range limit.
        /// </summary>
        [Export("logMessageFilterMaxItem")]
        public int LogMessageFilterMaxItem 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.LogMessageFilterMaxItem;
            }
            set 
            {
                // Any int is accepted here, including 0 or negatives; only a difference from the
                // stored value matters.
                if (option.LogMessageFilterMaxItem != value) 
                {
                    WillChangeValue("logMessageFilterMaxItem");
                    option.LogMessageFilterMaxItem = value;
                    DidChangeValue("logMessageFilterMaxItem");
                    OnPropertyChanged("LogMessageFilterMaxItem");
                }
            } 
        }
        /// <summary>
        /// Independent of LogOnOpenCommentsFilterMaxItem. Each of the two setters notifies only its
        /// own key.
        /// </summary>
        [Export("logOnCloseCommentsFilterMaxItem")]
        public int LogOnCloseCommentsFilterMaxItem 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.LogOnCloseCommentsFilterMaxItem;
            }
            set 
            {
                if (option.LogOnCloseCommentsFilterMaxItem != value) 
                {
                    WillChangeValue("logOnCloseCommentsFilterMaxItem");
                    option.LogOnCloseCommentsFilterMaxItem = value;
                    DidChangeValue("logOnCloseCommentsFilterMaxItem");
                    OnPropertyChanged("LogOnCloseCommentsFilterMaxItem");
                }
            } 
        }
        /// <summary>
        /// Reads 0 when option is unset, like the other integer settings in this class.
        /// </summary>
        [Export("logOnOpenCommentsFilterMaxItem")]
        public int LogOnOpenCommentsFilterMaxItem 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.LogOnOpenCommentsFilterMaxItem;
            }
            set 
            {
                if (option.LogOnOpenCommentsFilterMaxItem != value) 
                {
                    WillChangeValue("logOnOpenCommentsFilterMaxItem");
                    option.LogOnOpenCommentsFilterMaxItem = value;
                    DidChangeValue("logOnOpenCommentsFilterMaxItem");
                    OnPropertyChanged("LogOnOpenCommentsFilterMaxItem");
                }
            } 
        }
        /// <summary>
        /// Paired with MainFormMinimalWidth, but the two are stored and notified separately;
        /// setting both raises two independent rounds of notifications.
        /// </summary>
        [Export("mainFormMinimalHeight")]
        public int MainFormMinimalHeight 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.MainFormMinimalHeight;
            }
            set 
            {
                if (option.MainFormMinimalHeight != value) 
                {
                    WillChangeValue("mainFormMinimalHeight");
                    option.MainFormMinimalHeight = value;
                    DidChangeValue("mainFormMinimalHeight");
                    OnPropertyChanged("MainFormMinimalHeight");
                }
            } 
        }
        /// <summary>
        /// Width counterpart of MainFormMinimalHeight. It also reads 0 with no option.
        /// </summary>
        [Export("mainFormMinimalWidth")]
        public int MainFormMinimalWidth 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.MainFormMinimalWidth;
            }
            set 
            {
                if (option.MainFormMinimalWidth != value) 
                {
                    WillChangeValue("mainFormMinimalWidth");
                    option.MainFormMinimalWidth = value;
                    DidChangeValue("mainFormMinimalWidth");
                    OnPropertyChanged("MainFormMinimalWidth");
                }
            } 
        }
        /// <summary>
        /// Boolean setting. A missing option reads as false, so a bound checkbox shows unchecked
        /// until option is assigned.
        /// </summary>
        [Export("minimizeOnClose")]
        public bool MinimizeOnClose 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.MinimizeOnClose;
            }
            set 
            {
                // Only an actual flip, false to true or back, raises the notifications; writing
                // the current state does nothing.
                if (option.MinimizeOnClose != value) 
                {
                    WillChangeValue("minimizeOnClose");
                    option.MinimizeOnClose = value;
                    DidChangeValue("minimizeOnClose");
                    OnPropertyChanged("MinimizeOnClose");
                }
            } 
        }
        /// <summary>
        /// Separate from MinimizeOnClose. Changing one never notifies observers of the other.
        /// </summary>
        [Export("minimizeOnOpenExternal")]
        public bool MinimizeOnOpenExternal 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.MinimizeOnOpenExternal;
            }
            set 
            {
                if (option.MinimizeOnOpenExternal != value) 
                {
                    WillChangeValue("minimizeOnOpenExternal");
                    option.MinimizeOnOpenExternal = value;
                    DidChangeValue("minimizeOnOpenExternal");
                    OnPropertyChanged("MinimizeOnOpenExternal");
                }
            } 
        }
        /// <summary>
        /// The exported key lower-cases only the first letter, which gives "selroViaMaxItem". Bindings
        /// in the interface must use this exact spelling.
        /// </summary>
        [Export("selroViaMaxItem")]
        public int SELROVIAMaxItem 
        {
            // Returns 0 when option is unset, matching the other integer settings.
            get 
            {
                if (option == null)
                    return 0;

                return option.SELROVIAMaxItem;
            }
            set 
            {
                if (option.SELROVIAMaxItem != value) 
                {
                    // The key must stay "selroViaMaxItem" to match the Export attribute above.
                    WillChangeValue("selroViaMaxItem");
                    option.SELROVIAMaxItem = value;
                    DidChangeValue("selroViaMaxItem");
                    // The .NET notification uses the all-capitals property name, which differs
                    // from the exported key, so .NET listeners filtering by name must match
                    // "SELROVIAMaxItem".
                    OnPropertyChanged("SELROVIAMaxItem");
                }
            } 
        }
        /// <summary>
        /// The key follows the same first-letter rule as selroViaMaxItem, which gives
        /// "selroViaPasswordPatternMaxItem".
        /// </summary>
        [Export("selroViaPasswordPatternMaxItem")]
        public int SELROVIAPasswordPatternMaxItem 
        {
            // Same integer pattern and default of 0 as SELROVIAMaxItem.
            get 
            {
                if (option == null)
                    return 0;

                return option.SELROVIAPasswordPatternMaxItem;
            }
            set 
            {
                if (option.SELROVIAPasswordPatternMaxItem != value) 
                {
                    // The key must match the Export spelling "selroViaPasswordPatternMaxItem" exactly.
                    WillChangeValue("selroViaPasswordPatternMaxItem");
                    option.SELROVIAPasswordPatternMaxItem = value;
                    DidChangeValue("selroViaPasswordPatternMaxItem");
                    // As with SELROVIAMaxItem, this name differs from the exported key and is the
                    // one .NET listeners receive.
                    OnPropertyChanged("SELROVIAPasswordPatternMaxItem");
                }
            } 
        }
        /// <summary>
        /// The flag and MultiOpenConnectionWarningCount are separate keys. This setter stores and
        /// notifies only the flag and leaves the count untouched.
        /// </summary>
        [Export("multiOpenConnectionWarning")]
        public bool MultiOpenConnectionWarning 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.MultiOpenConnectionWarning;
            }
            set 
            {
                if (option.MultiOpenConnectionWarning != value) 
                {
                    WillChangeValue("multiOpenConnectionWarning");
                    option.MultiOpenConnectionWarning = value;
                    DidChangeValue("multiOpenConnectionWarning");
                    OnPropertyChanged("MultiOpenConnectionWarning");
                }
            } 
        }
        /// <summary>
        /// Stored independently of the MultiOpenConnectionWarning flag, so a count can be kept
        /// while the flag is false.
        /// </summary>
        [Export("multiOpenConnectionWarningCount")]
        public int MultiOpenConnectionWarningCount 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.MultiOpenConnectionWarningCount;
            }
            set 
            {
                if (option.MultiOpenConnectionWarningCount != value) 
                {
                    WillChangeValue("multiOpenConnectionWarningCount");
                    option.MultiOpenConnectionWarningCount = value;
                    DidChangeValue("multiOpenConnectionWarningCount");
                    OnPropertyChanged("MultiOpenConnectionWarningCount");
                }
            } 
        }
        /// <summary>
        /// Boolean setting following the same false-when-unset, notify-on-change pattern.
        /// </summary>
        [Export("networkScanEditImported")]
        public bool NetworkScanEditImported 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.NetworkScanEditImported;
            }
            set 
            {
                if (option.NetworkScanEditImported != value) 
                {
                    WillChangeValue("networkScanEditImported");
                    option.NetworkScanEditImported = value;
                    DidChangeValue("networkScanEditImported");
                    OnPropertyChanged("NetworkScanEditImported");
                }
            } 
        }
        /// <summary>
        /// Reads false with no option. The setter raises notifications only when the stored flag
        /// actually changes.
        /// </summary>
        [Export("newTwoFactorUpgrade")]
        public bool NewTwoFactorUpgrade 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.NewTwoFactorUpgrade;
            }
            set 
            {
                if (option.NewTwoFactorUpgrade != value) 
                {
                    WillChangeValue("newTwoFactorUpgrade");
                    option.NewTwoFactorUpgrade = value;
                    DidChangeValue("newTwoFactorUpgrade");
                    OnPropertyChanged("NewTwoFactorUpgrade");
                }
            } 
        }
        /// <summary>
        /// Read-only key. No setter exists, so nothing in this class raises change notifications
        /// for it, and a binding sees whatever value is present when it reads.
        /// </summary>
        [Export("noInternetConnection")]
        public bool NoInternetConnection 
        {
            get 
            {
                // Reports false when option is unset.
                if (option == null)
                    return false;

                return option.NoInternetConnection;
            }
        }
        /// <summary>
        /// Integer setting. The value is stored as given, with no unit conversion or clamping here.
        /// </summary>
        [Export("notificationDelay")]
        public int NotificationDelay 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationDelay;
            }
            set 
            {
                if (option.NotificationDelay != value) 
                {
                    WillChangeValue("notificationDelay");
                    option.NotificationDelay = value;
                    DidChangeValue("notificationDelay");
                    OnPropertyChanged("NotificationDelay");
                }
            } 
        }
        /// <summary>
        /// Flag paired with NotificationDontShowExpiredAfterCount. Each has its own key and
        /// notifications.
        /// </summary>
        [Export("notificationDontShowExpiredAfter")]
        public bool NotificationDontShowExpiredAfter 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.NotificationDontShowExpiredAfter;
            }
            set 
            {
                if (option.NotificationDontShowExpiredAfter != value) 
                {
                    WillChangeValue("notificationDontShowExpiredAfter");
                    option.NotificationDontShowExpiredAfter = value;
                    DidChangeValue("notificationDontShowExpiredAfter");
                    OnPropertyChanged("NotificationDontShowExpiredAfter");
                }
            } 
        }
        /// <summary>
        /// The count is stored even while the NotificationDontShowExpiredAfter flag is false; the
        /// two setters do not touch each other.
        /// </summary>
        [Export("notificationDontShowExpiredAfterCount")]
        public int NotificationDontShowExpiredAfterCount 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationDontShowExpiredAfterCount;
            }
            set 
            {
                if (option.NotificationDontShowExpiredAfterCount != value) 
                {
                    WillChangeValue("notificationDontShowExpiredAfterCount");
                    option.NotificationDontShowExpiredAfterCount = value;
                    DidChangeValue("notificationDontShowExpiredAfterCount");
                    OnPropertyChanged("NotificationDontShowExpiredAfterCount");
                }
            } 
        }
        /// <summary>
        /// First of several day-count settings below. Each reads 0 with no option and notifies only
        /// on an actual change.
        /// </summary>
        [Export("notificationExpiringDays")]
        public int NotificationExpiringDays 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationExpiringDays;
            }
            set 
            {
                if (option.NotificationExpiringDays != value) 
                {
                    WillChangeValue("notificationExpiringDays");
                    option.NotificationExpiringDays = value;
                    DidChangeValue("notificationExpiringDays");
                    OnPropertyChanged("NotificationExpiringDays");
                }
            } 
        }
        /// <summary>
        /// Same day-count pattern as NotificationExpiringDays, under its own key.
        /// </summary>
        [Export("notificationExpiringPassportDays")]
        public int NotificationExpiringPassportDays 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationExpiringPassportDays;
            }
            set 
            {
                if (option.NotificationExpiringPassportDays != value) 
                {
                    WillChangeValue("notificationExpiringPassportDays");
                    option.NotificationExpiringPassportDays = value;
                    DidChangeValue("notificationExpiringPassportDays");
                    OnPropertyChanged("NotificationExpiringPassportDays");
                }
            } 
        }
        /// <summary>
        /// Same day-count pattern. Writing the stored value again raises no notifications.
        /// </summary>
        [Export("notificationExpiringSoftwareRenewalDays")]
        public int NotificationExpiringSoftwareRenewalDays 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationExpiringSoftwareRenewalDays;
            }
            set 
            {
                if (option.NotificationExpiringSoftwareRenewalDays != value) 
                {
                    WillChangeValue("notificationExpiringSoftwareRenewalDays");
                    option.NotificationExpiringSoftwareRenewalDays = value;
                    DidChangeValue("notificationExpiringSoftwareRenewalDays");
                    OnPropertyChanged("NotificationExpiringSoftwareRenewalDays");
                }
            } 
        }
        /// <summary>
        /// Same day-count pattern, stored and notified independently of the other expiring-days
        /// settings.
        /// </summary>
        [Export("notificationExpiringWarrantyDays")]
        public int NotificationExpiringWarrantyDays 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationExpiringWarrantyDays;
            }
            set 
            {
                if (option.NotificationExpiringWarrantyDays != value) 
                {
                    WillChangeValue("notificationExpiringWarrantyDays");
                    option.NotificationExpiringWarrantyDays = value;
                    DidChangeValue("notificationExpiringWarrantyDays");
                    OnPropertyChanged("NotificationExpiringWarrantyDays");
                }
            } 
        }
        /// <summary>
        /// Day-count setting. A value of 0 from the getter can mean either no option or a stored 0.
        /// </summary>
        [Export("notificationTodoDueDays")]
        public int NotificationTodoDueDays 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.NotificationTodoDueDays;
            }
            set 
            {
                if (option.NotificationTodoDueDays != value) 
                {
                    WillChangeValue("notificationTodoDueDays");
                    option.NotificationTodoDueDays = value;
                    DidChangeValue("notificationTodoDueDays");
                    OnPropertyChanged("NotificationTodoDueDays");
                }
            } 
        }
        /// <summary>
        /// Boolean setting that reads false when option is unset.
        /// </summary>
        [Export("offlineNtfsEncryption")]
        public bool OfflineNtfsEncryption 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.OfflineNtfsEncryption;
            }
            set 
            {
                if (option.OfflineNtfsEncryption != value) 
                {
                    WillChangeValue("offlineNtfsEncryption");
                    option.OfflineNtfsEncryption = value;
                    DidChangeValue("offlineNtfsEncryption");
                    OnPropertyChanged("OfflineNtfsEncryption");
                }
            } 
        }
        /// <summary>
        /// Same string rules as LoginAttemptSource: null with no option, and an empty string for a
        /// stored null. The setter stores the given text as is.
        /// </summary>
        [Export("offlineSafePassword")]
        public string OfflineSafePassword 
        {
            get 
            {
                if (option == null)
                    return null;

                return option.OfflineSafePassword == null ? String.Empty: option.OfflineSafePassword;
            }
            set 
            {
                // Writing null over a stored null counts as no change, while writing "" over a
                // stored null counts as a change and notifies observers.
                if (option.OfflineSafePassword != value) 
                {
                    WillChangeValue("offlineSafePassword");
                    option.OfflineSafePassword = value;
                    DidChangeValue("offlineSafePassword");
                    OnPropertyChanged("OfflineSafePassword");
                }
            } 
        }
        /// <summary>
        /// Integer setting passed straight through. Neither accessor applies a minimum or checks
        /// for 0.
        /// </summary>
        [Export("openedConnectionAutoRefreshInterval")]
        public int OpenedConnectionAutoRefreshInterval 
        {
            get 
            {
                if (option == null)
                    return 0;

                return option.OpenedConnectionAutoRefreshInterval;
            }
            set 
            {
                if (option.OpenedConnectionAutoRefreshInterval != value) 
                {
                    WillChangeValue("openedConnectionAutoRefreshInterval");
                    option.OpenedConnectionAutoRefreshInterval = value;
                    DidChangeValue("openedConnectionAutoRefreshInterval");
                    OnPropertyChanged("OpenedConnectionAutoRefreshInterval");
                }
            } 
        }
        /// <summary>
        /// Boolean setting following the same pattern; the setter requires option to be assigned.
        /// </summary>
        [Export("openSessionShortcutSilent")]
        public bool OpenSessionShortcutSilent 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.OpenSessionShortcutSilent;
            }
            set 
            {
                if (option.OpenSessionShortcutSilent != value) 
                {
                    WillChangeValue("openSessionShortcutSilent");
                    option.OpenSessionShortcutSilent = value;
                    DidChangeValue("openSessionShortcutSilent");
                    OnPropertyChanged("OpenSessionShortcutSilent");
                }
            } 
        }
        /// <summary>
        /// Longest key in this class. The exported key, the Will/DidChangeValue strings and the
        /// OnPropertyChanged name must all be kept in step if the property is renamed.
        /// </summary>
        [Export("openUndockedSessionsInLastCreatedUndockedWindow")]
        public bool OpenUndockedSessionsInLastCreatedUndockedWindow 
        {
            get 
            {
                if (option == null)
                    return false;

                return option.OpenUndockedSessionsInLastCreatedUndockedWindow;
            }
            set 
            {
                // The notifications fire only when the stored flag differs from the incoming one,
                // so repeated writes of the same state stay silent.
                if (option.OpenUndockedSessionsInLastCreatedUndockedWindow != value) 
                {
                    WillChangeValue("openUndockedSessionsInLastCreatedUndockedWindow");
                    option.OpenUndockedSessionsInLastCreatedUndockedWindow = value;
                    DidChangeValue("openUndockedSessionsInLastCreatedUndockedWindow");
                    OnPropertyChanged("OpenUndockedSessionsInLastCreatedUndockedWindow");
                }
            } 
        }
	}
}
