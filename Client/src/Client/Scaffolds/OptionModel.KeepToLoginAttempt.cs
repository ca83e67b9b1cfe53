/*
 * Exposes settings held in the `_option` object to Cocoa key-value coding and observing. Each
 * setting is an exported property whose key is the camel-cased property name. Every getter reads
 * through to `_option`. While `_option` is null, flags give false, the integer gives 0 and strings
 * give null; once `_option` is set, a null stored string is reported as "". Every setter writes
 * through to `_option` only when the new value differs. It brackets that write with
 * `WillChangeValue` and `DidChangeValue`, then calls `OnPropertyChanged` with the same key, so
 * Cocoa observers and `OnPropertyChanged` listeners both learn of the change.
 */
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// The Export name is the key that bindings and observers use, and it must equal the string
        /// passed to `WillChangeValue`, `DidChangeValue` and `OnPropertyChanged` below. Key-value
        /// observing matches observers by that exact string, so a mismatch would leave observers of
        /// this key unaware of writes.
        /// </summary>
        [Export("keepSelectionOnClearFilter")]
        public bool KeepSelectionOnClearFilter
        {
            get
            {
                // Testing `_option` first means a binding that reads this key while `_option` is
                // null gets false instead of a `NullReferenceException`.
                return _option == null ? false : _option.KeepSelectionOnClearFilter;
            }
            set
            {
                // The setter dereferences `_option` without a null test, so writing any property
                // here requires `_option` to be assigned first. Writing the value already stored
                // compares equal and returns with no notifications.
                if (_option.KeepSelectionOnClearFilter != value)
                {
                    // `WillChangeValue` must come before the assignment and `DidChangeValue` after
                    // it. Observers that asked for old values capture them in the first call and
                    // read the new value in the second, so swapping or dropping either call breaks
                    // the old/new pair they receive.
                    WillChangeValue("keepSelectionOnClearFilter");
                    _option.KeepSelectionOnClearFilter = value;
                    DidChangeValue("keepSelectionOnClearFilter");
                    // `OnPropertyChanged` runs after the key-value notification is finished, so
                    // its handlers see `_option` already holding the new value. It receives the
                    // exported key, "keepSelectionOnClearFilter", not the C# name
                    // "KeepSelectionOnClearFilter".
                    OnPropertyChanged("keepSelectionOnClearFilter");
                }
            }
        }

        [Export("largeFont")]
        public bool LargeFont
        {
            get
            {
                // Same null default as the other flags: an unset `_option` reads as false, which a
                // reader cannot tell apart from a stored false.
                return _option == null ? false : _option.LargeFont;
            }
            set
            {
                // Worked case: with `LargeFont` stored as false, assigning true passes this test
                // and fires all three notifications. Assigning true again compares equal and does
                // nothing.
                if (_option.LargeFont != value)
                {
                    WillChangeValue("largeFont");
                    _option.LargeFont = value;
                    DidChangeValue("largeFont");
                    OnPropertyChanged("largeFont");
                }
            }
        }

        [Export("lastOpenedPlayList")]
        public string LastOpenedPlayList
        {
            get
            {
                // Strings have two fallbacks. With no `_option` the result is null. With an
                // `_option` whose `LastOpenedPlayList` is null the result is "", so the two
                // situations read differently.
                return _option == null ? null : _option.LastOpenedPlayList == null ? "" : _option.LastOpenedPlayList;
            }
            set
            {
                // The comparison is against the stored value, not the getter's result. If the
                // stored value is null and "" is written, `null != ""` holds, so "" is stored and
                // notifications fire even though the getter returned "" both before and after. C#
                // string `!=` compares contents, so an equal string held in a different instance
                // is not a change.
                if (_option.LastOpenedPlayList != value)
                {
                    WillChangeValue("lastOpenedPlayList");
                    _option.LastOpenedPlayList = value;
                    DidChangeValue("lastOpenedPlayList");
                    OnPropertyChanged("lastOpenedPlayList");
                }
            }
        }

        [Export("lastPassIsDesktopMode")]
        public bool LastPassIsDesktopMode
        {
            get
            {
                // Reads false until `_option` exists, like every flag in this file.
                return _option == null ? false : _option.LastPassIsDesktopMode;
            }
            set
            {
                if (_option.LastPassIsDesktopMode != value)
                {
                    WillChangeValue("lastPassIsDesktopMode");
                    _option.LastPassIsDesktopMode = value;
                    DidChangeValue("lastPassIsDesktopMode");
                    OnPropertyChanged("lastPassIsDesktopMode");
                }
            }
        }

        [Export("lastSizeOfAddOnInfos")]
        public int LastSizeOfAddOnInfos
        {
            get
            {
                // The integer falls back to 0 when `_option` is null, which is indistinguishable
                // from a stored 0 when read through this property.
                return _option == null ? 0 : _option.LastSizeOfAddOnInfos;
            }
            set
            {
                // Integers compare by value. A stored 120 with a new 120 triggers nothing, while a
                // new 121 is stored and announced under "lastSizeOfAddOnInfos".
                if (_option.LastSizeOfAddOnInfos != value)
                {
                    WillChangeValue("lastSizeOfAddOnInfos");
                    _option.LastSizeOfAddOnInfos = value;
                    DidChangeValue("lastSizeOfAddOnInfos");
                    OnPropertyChanged("lastSizeOfAddOnInfos");
                }
            }
        }

        [Export("loadCredentialsInSessions")]
        public bool LoadCredentialsInSessions
        {
            get
            {
                return _option == null ? false : _option.LoadCredentialsInSessions;
            }
            set
            {
                // Each setter notifies only its own key, so changing this flag does not announce
                // any other property, even ones that share a name prefix.
                if (_option.LoadCredentialsInSessions != value)
                {
                    WillChangeValue("loadCredentialsInSessions");
                    _option.LoadCredentialsInSessions = value;
                    DidChangeValue("loadCredentialsInSessions");
                    OnPropertyChanged("loadCredentialsInSessions");
                }
            }
        }

        [Export("loadSessionToolInSessions")]
        public bool LoadSessionToolInSessions
        {
            get
            {
                return _option == null ? false : _option.LoadSessionToolInSessions;
            }
            set
            {
                // The assignment only happens inside this test, so `_option` is left untouched
                // when the value is unchanged.
                if (_option.LoadSessionToolInSessions != value)
                {
                    WillChangeValue("loadSessionToolInSessions");
                    _option.LoadSessionToolInSessions = value;
                    DidChangeValue("loadSessionToolInSessions");
                    OnPropertyChanged("loadSessionToolInSessions");
                }
            }
        }

        [Export("loadSubConnectionInTreeView")]
        public bool LoadSubConnectionInTreeView
        {
            get
            {
                return _option == null ? false : _option.LoadSubConnectionInTreeView;
            }
            set
            {
                // Same write-once-per-change pattern: one `WillChangeValue`/`DidChangeValue` pair
                // and one `OnPropertyChanged` per real change.
                if (_option.LoadSubConnectionInTreeView != value)
                {
                    WillChangeValue("loadSubConnectionInTreeView");
                    _option.LoadSubConnectionInTreeView = value;
                    DidChangeValue("loadSubConnectionInTreeView");
                    OnPropertyChanged("loadSubConnectionInTreeView");
                }
            }
        }

        [Export("localLogDateUsed")]
        public bool LocalLogDateUsed
        {
            get
            {
                // Reads false until `_option` exists.
                return _option == null ? false : _option.LocalLogDateUsed;
            }
            set
            {
                if (_option.LocalLogDateUsed != value)
                {
                    WillChangeValue("localLogDateUsed");
                    _option.LocalLogDateUsed = value;
                    DidChangeValue("localLogDateUsed");
                    OnPropertyChanged("localLogDateUsed");
                }
            }
        }

        [Export("localLogErrorSilentUsed")]
        public bool LocalLogErrorSilentUsed
        {
            get
            {
                // `LocalLogErrorSilentUsed` and `LocalLogErrorUsed` are separate stored flags with
                // separate keys. Neither setter touches or announces the other.
                return _option == null ? false : _option.LocalLogErrorSilentUsed;
            }
            set
            {
                if (_option.LocalLogErrorSilentUsed != value)
                {
                    WillChangeValue("localLogErrorSilentUsed");
                    _option.LocalLogErrorSilentUsed = value;
                    DidChangeValue("localLogErrorSilentUsed");
                    OnPropertyChanged("localLogErrorSilentUsed");
                }
            }
        }

        [Export("localLogErrorUsed")]
        public bool LocalLogErrorUsed
        {
            get
            {
                return _option == null ? false : _option.LocalLogErrorUsed;
            }
            set
            {
                if (_option.LocalLogErrorUsed != value)
                {
                    WillChangeValue("localLogErrorUsed");
                    _option.LocalLogErrorUsed = value;
                    DidChangeValue("localLogErrorUsed");
                    OnPropertyChanged("localLogErrorUsed");
                }
            }
        }

        [Export("localLogFatalErrorUsed")]
        public bool LocalLogFatalErrorUsed
        {
            get
            {
                // Reads false until `_option` exists.
                return _option == null ? false : _option.LocalLogFatalErrorUsed;
            }
            set
            {
                if (_option.LocalLogFatalErrorUsed != value)
                {
                    WillChangeValue("localLogFatalErrorUsed");
                    _option.LocalLogFatalErrorUsed = value;
                    DidChangeValue("localLogFatalErrorUsed");
                    OnPropertyChanged("localLogFatalErrorUsed");
                }
            }
        }

        [Export("localLogInfoUsed")]
        public bool LocalLogInfoUsed
        {
            get
            {
                // Reads false until `_option` exists.
                return _option == null ? false : _option.LocalLogInfoUsed;
            }
            set
            {
                if (_option.LocalLogInfoUsed != value)
                {
                    WillChangeValue("localLogInfoUsed");
                    _option.LocalLogInfoUsed = value;
                    DidChangeValue("localLogInfoUsed");
                    OnPropertyChanged("localLogInfoUsed");
                }
            }
        }

        [Export("localLogMessage")]
        public string LocalLogMessage
        {
            get
            {
                // `LocalLogMessage` and `LocalLogMessageUsed` are independent properties. Setting
                // the flag leaves the string as it was and sends no notification for
                // "localLogMessage".
                return _option == null ? null : _option.LocalLogMessage == null ? "" : _option.LocalLogMessage;
            }
            set
            {
                // Writing null over a stored "" counts as a change: `"" != null` holds, so null is
                // stored and notifications fire, yet the getter still returns "" afterwards.
                if (_option.LocalLogMessage != value)
                {
                    WillChangeValue("localLogMessage");
                    _option.LocalLogMessage = value;
                    DidChangeValue("localLogMessage");
                    OnPropertyChanged("localLogMessage");
                }
            }
        }

        [Export("localLogMessageUsed")]
        public bool LocalLogMessageUsed
        {
            get
            {
                // Reads false until `_option` exists.
                return _option == null ? false : _option.LocalLogMessageUsed;
            }
            set
            {
                if (_option.LocalLogMessageUsed != value)
                {
                    WillChangeValue("localLogMessageUsed");
                    _option.LocalLogMessageUsed = value;
                    DidChangeValue("localLogMessageUsed");
                    OnPropertyChanged("localLogMessageUsed");
                }
            }
        }

        [Export("localLogVersion")]
        public string LocalLogVersion
        {
            get
            {
                // Returns "" rather than null when a version string was never stored, as long as
                // `_option` is present.
                return _option == null ? null : _option.LocalLogVersion == null ? "" : _option.LocalLogVersion;
            }
            set
            {
                // A write that differs only in letter case, such as "A" against "a", is a change,
                // because string inequality here is ordinal and case-sensitive.
                if (_option.LocalLogVersion != value)
                {
                    WillChangeValue("localLogVersion");
                    _option.LocalLogVersion = value;
                    DidChangeValue("localLogVersion");
                    OnPropertyChanged("localLogVersion");
                }
            }
        }

        [Export("localLogVersionUsed")]
        public bool LocalLogVersionUsed
        {
            get
            {
                // Independent of `LocalLogVersion`; changing this flag sends no notification for
                // the string key.
                return _option == null ? false : _option.LocalLogVersionUsed;
            }
            set
            {
                if (_option.LocalLogVersionUsed != value)
                {
                    WillChangeValue("localLogVersionUsed");
                    _option.LocalLogVersionUsed = value;
                    DidChangeValue("localLogVersionUsed");
                    OnPropertyChanged("localLogVersionUsed");
                }
            }
        }

        [Export("lockIntegratedSecurityForceCurrentlyLoggedOnUser")]
        public bool LockIntegratedSecurityForceCurrentlyLoggedOnUser
        {
            get
            {
                // The long key must be spelled identically in the Export attribute and in the
                // three notification calls below, including case, or observers bound to it miss
                // changes.
                return _option == null ? false : _option.LockIntegratedSecurityForceCurrentlyLoggedOnUser;
            }
            set
            {
                // Same precondition as every setter here: `_option` must be non-null before this
                // assignment is attempted.
                if (_option.LockIntegratedSecurityForceCurrentlyLoggedOnUser != value)
                {
                    WillChangeValue("lockIntegratedSecurityForceCurrentlyLoggedOnUser");
                    _option.LockIntegratedSecurityForceCurrentlyLoggedOnUser = value;
                    DidChangeValue("lockIntegratedSecurityForceCurrentlyLoggedOnUser");
                    OnPropertyChanged("lockIntegratedSecurityForceCurrentlyLoggedOnUser");
                }
            }
        }

        [Export("logGlobalDateUsed")]
        public bool LogGlobalDateUsed
        {
            get
            {
                // Reads false until `_option` exists.
                return _option == null ? false : _option.LogGlobalDateUsed;
            }
            set
            {
                if (_option.LogGlobalDateUsed != value)
                {
                    WillChangeValue("logGlobalDateUsed");
                    _option.LogGlobalDateUsed = value;
                    DidChangeValue("logGlobalDateUsed");
                    OnPropertyChanged("logGlobalDateUsed");
                }
            }
        }

        [Export("logGlobalGroupName")]
        public string LogGlobalGroupName
        {
            get
            {
                // The nested conditional evaluates left to right: the `_option` null test comes
                // first, so `LogGlobalGroupName` is only read once `_option` is known to exist.
                return _option == null ? null : _option.LogGlobalGroupName == null ? "" : _option.LogGlobalGroupName;
            }
            set
            {
                if (_option.LogGlobalGroupName != value)
                {
                    WillChangeValue("logGlobalGroupName");
                    _option.LogGlobalGroupName = value;
                    DidChangeValue("logGlobalGroupName");
                    OnPropertyChanged("logGlobalGroupName");
                }
            }
        }

        [Export("logGlobalMachineName")]
        public string LogGlobalMachineName
        {
            get
            {
                // Reads null with no `_option`, "" for a null stored value, otherwise the stored
                // string.
                return _option == null ? null : _option.LogGlobalMachineName == null ? "" : _option.LogGlobalMachineName;
            }
            set
            {
                if (_option.LogGlobalMachineName != value)
                {
                    WillChangeValue("logGlobalMachineName");
                    _option.LogGlobalMachineName = value;
                    DidChangeValue("logGlobalMachineName");
                    OnPropertyChanged("logGlobalMachineName");
                }
            }
        }

        [Export("logGlobalMessage")]
        public string LogGlobalMessage
        {
            get
            {
                return _option == null ? null : _option.LogGlobalMessage == null ? "" : _option.LogGlobalMessage;
            }
            set
            {
                // Only a differing string reaches the notification calls, so repeated identical
                // writes from a bound text field stay silent.
                if (_option.LogGlobalMessage != value)
                {
                    WillChangeValue("logGlobalMessage");
                    _option.LogGlobalMessage = value;
                    DidChangeValue("logGlobalMessage");
                    OnPropertyChanged("logGlobalMessage");
                }
            }
        }

        [Export("logGlobalOnCloseComments")]
        public string LogGlobalOnCloseComments
        {
            get
            {
                // `LogGlobalOnCloseComments` and `LogGlobalOnOpenComments` are stored and
                // announced separately under their own keys.
                return _option == null ? null : _option.LogGlobalOnCloseComments == null ? "" : _option.LogGlobalOnCloseComments;
            }
            set
            {
                if (_option.LogGlobalOnCloseComments != value)
                {
                    WillChangeValue("logGlobalOnCloseComments");
                    _option.LogGlobalOnCloseComments = value;
                    DidChangeValue("logGlobalOnCloseComments");
                    OnPropertyChanged("logGlobalOnCloseComments");
                }
            }
        }

        [Export("logGlobalOnOpenComments")]
        public string LogGlobalOnOpenComments
        {
            get
            {
                // Same two-level fallback as the other strings: null without `_option`, "" for a
                // null stored value.
                return _option == null ? null : _option.LogGlobalOnOpenComments == null ? "" : _option.LogGlobalOnOpenComments;
            }
            set
            {
                if (_option.LogGlobalOnOpenComments != value)
                {
                    WillChangeValue("logGlobalOnOpenComments");
                    _option.LogGlobalOnOpenComments = value;
                    DidChangeValue("logGlobalOnOpenComments");
                    OnPropertyChanged("logGlobalOnOpenComments");
                }
            }
        }

        [Export("logGlobalUserName")]
        public string LogGlobalUserName
        {
            get
            {
                return _option == null ? null : _option.LogGlobalUserName == null ? "" : _option.LogGlobalUserName;
            }
            set
            {
                // Writes go to `_option.LogGlobalUserName` only when it differs, and the setter
                // itself never turns a null value into "".
                if (_option.LogGlobalUserName != value)
                {
                    WillChangeValue("logGlobalUserName");
                    _option.LogGlobalUserName = value;
                    DidChangeValue("logGlobalUserName");
                    OnPropertyChanged("logGlobalUserName");
                }
            }
        }

        [Export("loginAttemptDateUsed")]
        public bool LoginAttemptDateUsed
        {
            get
            {
                // Reads false until `_option` exists.
                return _option == null ? false : _option.LoginAttemptDateUsed;
            }
            set
            {
                if (_option.LoginAttemptDateUsed != value)
                {
                    WillChangeValue("loginAttemptDateUsed");
                    _option.LoginAttemptDateUsed = value;
                    DidChangeValue("loginAttemptDateUsed");
                    OnPropertyChanged("loginAttemptDateUsed");
                }
            }
        }

        [Export("loginAttemptFailType")]
        public string LoginAttemptFailType
        {
            get
            {
                // Reads null with no `_option` and "" when the stored value is null.
                return _option == null ? null : _option.LoginAttemptFailType == null ? "" : _option.LoginAttemptFailType;
            }
            set
            {
                if (_option.LoginAttemptFailType != value)
                {
                    WillChangeValue("loginAttemptFailType");
                    _option.LoginAttemptFailType = value;
                    DidChangeValue("loginAttemptFailType");
                    OnPropertyChanged("loginAttemptFailType");
                }
            }
        }

        [Export("loginAttemptIP")]
        public string LoginAttemptIP
        {
            get
            {
                // Same fallback as the other strings. Whatever text was stored is returned
                // unchanged, with no parsing or validation in this property.
                return _option == null ? null : _option.LoginAttemptIP == null ? "" : _option.LoginAttemptIP;
            }
            set
            {
                if (_option.LoginAttemptIP != value)
                {
                    WillChangeValue("loginAttemptIP");
                    _option.LoginAttemptIP = value;
                    DidChangeValue("loginAttemptIP");
                    OnPropertyChanged("loginAttemptIP");
                }
            }
        }

        [Export("loginAttemptPlatform")]
        public string LoginAttemptPlatform
        {
            get
            {
                // Reads null with no `_option` and "" when the stored value is null.
                return _option == null ? null : _option.LoginAttemptPlatform == null ? "" : _option.LoginAttemptPlatform;
            }
            set
            {
                // The last setter follows the same order as all the others: compare,
                // `WillChangeValue`, assign, `DidChangeValue`, then `OnPropertyChanged`.
                if (_option.LoginAttemptPlatform != value)
                {
                    WillChangeValue("loginAttemptPlatform");
                    _option.LoginAttemptPlatform = value;
                    DidChangeValue("loginAttemptPlatform");
                    // `OnPropertyChanged` receives "loginAttemptPlatform", the exported key,
                    // matching the string used in the two calls above.
                    OnPropertyChanged("loginAttemptPlatform");
                }
            }
        }
    }
}
