/*
 * Exposes settings values held by c638285fe64dc17bf089f4eceb826d2cb as Objective-C key-value
 * properties, so Cocoa bindings can read and write them by their exported keys. Every getter first
 * checks c638285fe64dc17bf089f4eceb826d2cb for null and then returns null, false or 0. Otherwise
 * the string getters turn a stored null into an empty string. Every setter compares before
 * writing. Only on a change does it wrap the assignment in WillChangeValue and DidChangeValue with
 * a key from UiDataSourceSettings, then call OnPropertyChanged with that same key. DefaultTags is
 * the one property that converts between shapes: a stored string array goes out as keyword text,
 * and text comes back in as an array.
 */
using Daldevel.RemoteDesktopManager.Business;
using AppKit;
using Client.Localization;
using Foundation;
using System.Timers;
using Daldevel.Crypto;
using System.Security;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel : NSObject
    {
        /// <summary>
        /// The Export string is the key the Objective-C runtime and Cocoa bindings use. Renaming
        /// the C# property leaves it unchanged, but editing this string breaks any binding still
        /// using the old key.
        /// </summary>
        [Export("defaultPasswordTemplate")]
        public string DefaultPasswordTemplate
        {
            // Reading never writes to c638285fe64dc17bf089f4eceb826d2cb, so a binding may call
            // this as often as it likes without side effects or notifications.
            get
            {
                // Null is returned only when there is no backing object. A bound field then gets
                // null, which differs from the empty string shown for a missing template.
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return null;
                // With a stored null template the result is "", so a bound text field never
                // receives null while a backing object exists.
                return c638285fe64dc17bf089f4eceb826d2cb.DefaultPasswordTemplate != null ? c638285fe64dc17bf089f4eceb826d2cb.DefaultPasswordTemplate : string.Empty;
            }
            // The setter has no null check of its own and dereferences
            // c638285fe64dc17bf089f4eceb826d2cb right away.
            set
            {
                // The comparison is against the stored value, not the getter's text. With a stored
                // null the getter shows "", but setting "" still differs from null. So "" is
                // stored and all three notifications fire although the shown text does not change.
                if (c638285fe64dc17bf089f4eceb826d2cb.DefaultPasswordTemplate != value)
                {
                    // WillChangeValue must come before the assignment so key-value observers can
                    // capture the old value, and DidChangeValue after it. Moving the assignment
                    // earlier would hand observers the new value as the old one.
                    WillChangeValue(UiDataSourceSettings.DefaultPasswordTemplate);
                    c638285fe64dc17bf089f4eceb826d2cb.DefaultPasswordTemplate = value;
                    DidChangeValue(UiDataSourceSettings.DefaultPasswordTemplate);
                    // OnPropertyChanged runs after the Cocoa pair has finished, so its listeners
                    // already see the updated value in c638285fe64dc17bf089f4eceb826d2cb.
                    OnPropertyChanged(UiDataSourceSettings.DefaultPasswordTemplate);
                }
            }
        }

        /// <summary>
        /// The value is exposed as one text field, while c638285fe64dc17bf089f4eceb826d2cb keeps it
        /// as a collection of separate tags.
        /// </summary>
        [Export("defaultTags")]
        public string DefaultTags
        {
            // Worked example: stored tags {"web", "data center"} read back as web "data center".
            // Only the space character triggers quoting, so a tag containing a tab is joined
            // without quotes.
            get
            {
                // Without a backing object the text is null. With a backing object but no tag
                // array it is "", and an empty array also joins to "".
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return null;
                // The stored tags are shown as one keywords text: separated by spaces, a tag holding
                // spaces between double quotes.
                return c638285fe64dc17bf089f4eceb826d2cb.DefaultTags != null ? string.Join(" ", c638285fe64dc17bf089f4eceb826d2cb.DefaultTags.Select(tag => tag.Contains(' ') ? "\"" + tag + "\"" : tag)) : string.Empty;
            }
            set
            {
                // Equality is the ordinary string comparison against the shown text, so a change in
                // letter case alone counts as a change and is notified. The text is stored split
                // into its tags.
                if (DefaultTags != value)
                {
                    // Reaching this point means the typed text differs from the re-joined text,
                    // not merely from some raw stored form.
                    WillChangeValue(UiDataSourceSettings.DefaultTags);
                    // The array is whatever KeywordsManager.GetKeywords yields for the text,
                    // keeping each keyword's Value. Reading back re-joins that array with single
                    // spaces and quotes, so the text a binding sees is rebuilt from the array
                    // rather than kept as typed.
                    c638285fe64dc17bf089f4eceb826d2cb.DefaultTags = KeywordsManager.GetKeywords(value).Select(k => k.Value).ToArray();
                    DidChangeValue(UiDataSourceSettings.DefaultTags);
                    // A later set with exactly the text the getter now returns is skipped. This is
                    // because the setter compares against the re-joined text.
                    OnPropertyChanged(UiDataSourceSettings.DefaultTags);
                }
            }
        }

        /// <summary>
        /// The path is stored as given. Nothing here checks that it exists or is well formed.
        /// </summary>
        [Export("defaultTemplatePath")]
        public string DefaultTemplatePath
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return null;
                // As with the password template, a stored null path is shown as "", while a
                // missing backing object gives null.
                return c638285fe64dc17bf089f4eceb826d2cb.DefaultTemplatePath != null ? c638285fe64dc17bf089f4eceb826d2cb.DefaultTemplatePath : string.Empty;
            }
            set
            {
                // Assigning null when "" is stored, or "" when null is stored, counts as a change
                // and notifies observers, though the getter shows "" both times.
                if (c638285fe64dc17bf089f4eceb826d2cb.DefaultTemplatePath != value)
                {
                    WillChangeValue(UiDataSourceSettings.DefaultTemplatePath);
                    c638285fe64dc17bf089f4eceb826d2cb.DefaultTemplatePath = value;
                    DidChangeValue(UiDataSourceSettings.DefaultTemplatePath);
                    OnPropertyChanged(UiDataSourceSettings.DefaultTemplatePath);
                }
            }
        }

        /// <summary>
        /// The three auto-update flags are separate values with separate keys. Setting one never
        /// touches the other two or notifies for them.
        /// </summary>
        [Export("disableAutoUpdate")]
        public bool DisableAutoUpdate
        {
            get
            {
                // A missing backing object and an explicit false read the same through this
                // property, so a binding cannot tell the two cases apart.
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdate;
            }
            set
            {
                // If a control sends back the value it already shows, the write and all
                // notifications are skipped, so observers react only to real toggles.
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdate != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableAutoUpdate);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdate = value;
                    DidChangeValue(UiDataSourceSettings.DisableAutoUpdate);
                    OnPropertyChanged(UiDataSourceSettings.DisableAutoUpdate);
                }
            }
        }

        /// <summary>
        /// This flag is independent of DisableAutoUpdate: it is read and written on its own member
        /// of c638285fe64dc17bf089f4eceb826d2cb.
        /// </summary>
        [Export("disableAutoUpdateLinux")]
        public bool DisableAutoUpdateLinux
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdateLinux;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdateLinux != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableAutoUpdateLinux);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdateLinux = value;
                    DidChangeValue(UiDataSourceSettings.DisableAutoUpdateLinux);
                    OnPropertyChanged(UiDataSourceSettings.DisableAutoUpdateLinux);
                }
            }
        }

        /// <summary>
        /// The same holds for this flag; no rule here makes it follow DisableAutoUpdate.
        /// </summary>
        [Export("disableAutoUpdateMac")]
        public bool DisableAutoUpdateMac
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdateMac;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdateMac != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableAutoUpdateMac);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableAutoUpdateMac = value;
                    DidChangeValue(UiDataSourceSettings.DisableAutoUpdateMac);
                    OnPropertyChanged(UiDataSourceSettings.DisableAutoUpdateMac);
                }
            }
        }

        /// <summary>
        /// This class keeps no link between the password-related flags below. Each one is stored
        /// and notified on its own, and setting one does not change another.
        /// </summary>
        [Export("disableDataSourcePassword")]
        public bool DisableDataSourcePassword
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableDataSourcePassword;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableDataSourcePassword != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableDataSourcePassword);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableDataSourcePassword = value;
                    DidChangeValue(UiDataSourceSettings.DisableDataSourcePassword);
                    OnPropertyChanged(UiDataSourceSettings.DisableDataSourcePassword);
                }
            }
        }

        /// <summary>
        /// The flag is only stored and notified here; nothing in this class enforces it.
        /// </summary>
        [Export("disableDefaultTemplatesEditing")]
        public bool DisableDefaultTemplatesEditing
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableDefaultTemplatesEditing;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableDefaultTemplatesEditing != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableDefaultTemplatesEditing);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableDefaultTemplatesEditing = value;
                    DidChangeValue(UiDataSourceSettings.DisableDefaultTemplatesEditing);
                    OnPropertyChanged(UiDataSourceSettings.DisableDefaultTemplatesEditing);
                }
            }
        }

        /// <summary>
        /// Like the other flags, this one defaults to false only when there is no backing object.
        /// Otherwise it reports the stored value directly.
        /// </summary>
        [Export("disableDragAndDrop")]
        public bool DisableDragAndDrop
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableDragAndDrop;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableDragAndDrop != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableDragAndDrop);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableDragAndDrop = value;
                    DidChangeValue(UiDataSourceSettings.DisableDragAndDrop);
                    OnPropertyChanged(UiDataSourceSettings.DisableDragAndDrop);
                }
            }
        }

        /// <summary>
        /// A change raises three notifications in fixed order: Will, Did, then OnPropertyChanged.
        /// Callers can rely on that order for every property in this class.
        /// </summary>
        [Export("disableExportVaultMenus")]
        public bool DisableExportVaultMenus
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableExportVaultMenus;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableExportVaultMenus != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableExportVaultMenus);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableExportVaultMenus = value;
                    DidChangeValue(UiDataSourceSettings.DisableExportVaultMenus);
                    OnPropertyChanged(UiDataSourceSettings.DisableExportVaultMenus);
                }
            }
        }

        /// <summary>
        /// This flag and DisableSharedFavorites are separate keys and values, and changing one
        /// leaves the other as it was.
        /// </summary>
        [Export("disableLocalFavorites")]
        public bool DisableLocalFavorites
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableLocalFavorites;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableLocalFavorites != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableLocalFavorites);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableLocalFavorites = value;
                    DidChangeValue(UiDataSourceSettings.DisableLocalFavorites);
                    OnPropertyChanged(UiDataSourceSettings.DisableLocalFavorites);
                }
            }
        }

        [Export("disableLocalPassword")]
        public bool DisableLocalPassword
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableLocalPassword;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableLocalPassword != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableLocalPassword);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableLocalPassword = value;
                    DidChangeValue(UiDataSourceSettings.DisableLocalPassword);
                    OnPropertyChanged(UiDataSourceSettings.DisableLocalPassword);
                }
            }
        }

        [Export("disablePasswordVariable")]
        public bool DisablePasswordVariable
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisablePasswordVariable;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisablePasswordVariable != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisablePasswordVariable);
                    c638285fe64dc17bf089f4eceb826d2cb.DisablePasswordVariable = value;
                    DidChangeValue(UiDataSourceSettings.DisablePasswordVariable);
                    OnPropertyChanged(UiDataSourceSettings.DisablePasswordVariable);
                }
            }
        }

        /// <summary>
        /// The same compare-then-notify pattern applies. Assigning true twice in a row notifies
        /// only once.
        /// </summary>
        [Export("disablePrivateVault")]
        public bool DisablePrivateVault
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisablePrivateVault;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisablePrivateVault != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisablePrivateVault);
                    c638285fe64dc17bf089f4eceb826d2cb.DisablePrivateVault = value;
                    DidChangeValue(UiDataSourceSettings.DisablePrivateVault);
                    OnPropertyChanged(UiDataSourceSettings.DisablePrivateVault);
                }
            }
        }

        [Export("disableQuickConnect")]
        public bool DisableQuickConnect
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableQuickConnect;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableQuickConnect != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableQuickConnect);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableQuickConnect = value;
                    DidChangeValue(UiDataSourceSettings.DisableQuickConnect);
                    OnPropertyChanged(UiDataSourceSettings.DisableQuickConnect);
                }
            }
        }

        /// <summary>
        /// The key given to both WillChangeValue and DidChangeValue must be the same one. Key-value
        /// observing pairs the two calls by key, and a mismatch leaves the change unpaired.
        /// </summary>
        [Export("disableRdmAgentAndJump")]
        public bool DisableRdmAgentAndJump
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableRdmAgentAndJump;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableRdmAgentAndJump != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableRdmAgentAndJump);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableRdmAgentAndJump = value;
                    DidChangeValue(UiDataSourceSettings.DisableRdmAgentAndJump);
                    OnPropertyChanged(UiDataSourceSettings.DisableRdmAgentAndJump);
                }
            }
        }

        [Export("disableSharedFavorites")]
        public bool DisableSharedFavorites
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableSharedFavorites;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableSharedFavorites != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableSharedFavorites);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableSharedFavorites = value;
                    DidChangeValue(UiDataSourceSettings.DisableSharedFavorites);
                    OnPropertyChanged(UiDataSourceSettings.DisableSharedFavorites);
                }
            }
        }

        [Export("disableSharedPassword")]
        public bool DisableSharedPassword
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableSharedPassword;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableSharedPassword != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableSharedPassword);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableSharedPassword = value;
                    DidChangeValue(UiDataSourceSettings.DisableSharedPassword);
                    OnPropertyChanged(UiDataSourceSettings.DisableSharedPassword);
                }
            }
        }

        /// <summary>
        /// The stored flag is returned as is, and the getter adds no logic beyond the null check on
        /// the backing object.
        /// </summary>
        [Export("disableStackTrace")]
        public bool DisableStackTrace
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableStackTrace;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableStackTrace != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableStackTrace);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableStackTrace = value;
                    DidChangeValue(UiDataSourceSettings.DisableStackTrace);
                    OnPropertyChanged(UiDataSourceSettings.DisableStackTrace);
                }
            }
        }

        [Export("disableToolPassword")]
        public bool DisableToolPassword
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableToolPassword;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableToolPassword != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableToolPassword);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableToolPassword = value;
                    DidChangeValue(UiDataSourceSettings.DisableToolPassword);
                    OnPropertyChanged(UiDataSourceSettings.DisableToolPassword);
                }
            }
        }

        [Export("disableUserSpecificSettingsPassword")]
        public bool DisableUserSpecificSettingsPassword
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableUserSpecificSettingsPassword;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableUserSpecificSettingsPassword != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableUserSpecificSettingsPassword);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableUserSpecificSettingsPassword = value;
                    DidChangeValue(UiDataSourceSettings.DisableUserSpecificSettingsPassword);
                    OnPropertyChanged(UiDataSourceSettings.DisableUserSpecificSettingsPassword);
                }
            }
        }

        /// <summary>
        /// The value is only stored and announced here; any timing it governs is handled elsewhere.
        /// </summary>
        [Export("disableWebsiteCredentialAutoFillAfterDelay")]
        public bool DisableWebsiteCredentialAutoFillAfterDelay
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.DisableWebsiteCredentialAutoFillAfterDelay;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.DisableWebsiteCredentialAutoFillAfterDelay != value)
                {
                    WillChangeValue(UiDataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay);
                    c638285fe64dc17bf089f4eceb826d2cb.DisableWebsiteCredentialAutoFillAfterDelay = value;
                    DidChangeValue(UiDataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay);
                    OnPropertyChanged(UiDataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay);
                }
            }
        }

        /// <summary>
        /// The null-object default of false is the same for Enable and Disable flags. No getter
        /// adjusts its default to the sense of its name.
        /// </summary>
        [Export("enableConnectionAfterExpiration")]
        public bool EnableConnectionAfterExpiration
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.EnableConnectionAfterExpiration;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.EnableConnectionAfterExpiration != value)
                {
                    WillChangeValue(UiDataSourceSettings.EnableConnectionAfterExpiration);
                    c638285fe64dc17bf089f4eceb826d2cb.EnableConnectionAfterExpiration = value;
                    DidChangeValue(UiDataSourceSettings.EnableConnectionAfterExpiration);
                    OnPropertyChanged(UiDataSourceSettings.EnableConnectionAfterExpiration);
                }
            }
        }

        [Export("enableConnectionStates")]
        public bool EnableConnectionStates
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.EnableConnectionStates;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.EnableConnectionStates != value)
                {
                    WillChangeValue(UiDataSourceSettings.EnableConnectionStates);
                    c638285fe64dc17bf089f4eceb826d2cb.EnableConnectionStates = value;
                    DidChangeValue(UiDataSourceSettings.EnableConnectionStates);
                    OnPropertyChanged(UiDataSourceSettings.EnableConnectionStates);
                }
            }
        }

        /// <summary>
        /// Like every other bool here, this flag passes straight through to
        /// c638285fe64dc17bf089f4eceb826d2cb without transformation.
        /// </summary>
        [Export("enableSynchronizationByNonAdministrators")]
        public bool EnableSynchronizationByNonAdministrators
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.EnableSynchronizationByNonAdministrators;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.EnableSynchronizationByNonAdministrators != value)
                {
                    WillChangeValue(UiDataSourceSettings.EnableSynchronizationByNonAdministrators);
                    c638285fe64dc17bf089f4eceb826d2cb.EnableSynchronizationByNonAdministrators = value;
                    DidChangeValue(UiDataSourceSettings.EnableSynchronizationByNonAdministrators);
                    OnPropertyChanged(UiDataSourceSettings.EnableSynchronizationByNonAdministrators);
                }
            }
        }

        /// <summary>
        /// FlagAsClosed, FlagAsClosedAutomatically and FlagAsClosedAutomaticallyDays are stored
        /// independently. Setting one neither changes nor notifies the others.
        /// </summary>
        [Export("flagAsClosed")]
        public bool FlagAsClosed
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosed;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosed != value)
                {
                    WillChangeValue(UiDataSourceSettings.FlagAsClosed);
                    c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosed = value;
                    DidChangeValue(UiDataSourceSettings.FlagAsClosed);
                    OnPropertyChanged(UiDataSourceSettings.FlagAsClosed);
                }
            }
        }

        [Export("flagAsClosedAutomatically")]
        public bool FlagAsClosedAutomatically
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosedAutomatically;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosedAutomatically != value)
                {
                    WillChangeValue(UiDataSourceSettings.FlagAsClosedAutomatically);
                    c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosedAutomatically = value;
                    DidChangeValue(UiDataSourceSettings.FlagAsClosedAutomatically);
                    OnPropertyChanged(UiDataSourceSettings.FlagAsClosedAutomatically);
                }
            }
        }

        /// <summary>
        /// Setting a day count does not turn on FlagAsClosedAutomatically, and turning that flag
        /// off leaves the stored count in place.
        /// </summary>
        [Export("flagAsClosedAutomaticallyDays")]
        public int FlagAsClosedAutomaticallyDays
        {
            get
            {
                // Zero means either no backing object or a stored zero; this property gives no way
                // to tell them apart.
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return 0;
                return c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosedAutomaticallyDays;
            }
            set
            {
                // Any int is accepted without a range check. For example, setting -5 when 30 is
                // stored writes -5 and raises all three notifications.
                if (c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosedAutomaticallyDays != value)
                {
                    WillChangeValue(UiDataSourceSettings.FlagAsClosedAutomaticallyDays);
                    c638285fe64dc17bf089f4eceb826d2cb.FlagAsClosedAutomaticallyDays = value;
                    DidChangeValue(UiDataSourceSettings.FlagAsClosedAutomaticallyDays);
                    OnPropertyChanged(UiDataSourceSettings.FlagAsClosedAutomaticallyDays);
                }
            }
        }

        /// <summary>
        /// Changing case sensitivity does not notify observers of
        /// ForbiddenPasswordsCompressedString, even though both belong to the same
        /// forbidden-password settings.
        /// </summary>
        [Export("forbiddenPasswordsCaseSensitive")]
        public bool ForbiddenPasswordsCaseSensitive
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return false;
                return c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCaseSensitive;
            }
            set
            {
                if (c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCaseSensitive != value)
                {
                    WillChangeValue(UiDataSourceSettings.ForbiddenPasswordsCaseSensitive);
                    c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCaseSensitive = value;
                    DidChangeValue(UiDataSourceSettings.ForbiddenPasswordsCaseSensitive);
                    OnPropertyChanged(UiDataSourceSettings.ForbiddenPasswordsCaseSensitive);
                }
            }
        }

        /// <summary>
        /// The string passes through unchanged in both directions. This property does not compress
        /// or expand anything itself.
        /// </summary>
        [Export("forbiddenPasswordsCompressedString")]
        public string ForbiddenPasswordsCompressedString
        {
            get
            {
                if (c638285fe64dc17bf089f4eceb826d2cb == null)
                    return null;
                // A stored null reads as "", so a binding sees empty text rather than null while a
                // backing object exists.
                return c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCompressedString != null ? c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCompressedString : string.Empty;
            }
            set
            {
                // Assigning null when "" is stored counts as a change: null is written and
                // observers are notified, yet the getter returns "" both before and after.
                if (c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCompressedString != value)
                {
                    WillChangeValue(UiDataSourceSettings.ForbiddenPasswordsCompressedString);
                    c638285fe64dc17bf089f4eceb826d2cb.ForbiddenPasswordsCompressedString = value;
                    DidChangeValue(UiDataSourceSettings.ForbiddenPasswordsCompressedString);
                    OnPropertyChanged(UiDataSourceSettings.ForbiddenPasswordsCompressedString);
                }
            }
        }
    }
}
