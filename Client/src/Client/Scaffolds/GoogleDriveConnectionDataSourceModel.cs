/*
 * Adapts one connection data source object to Cocoa key-value coding, so AppKit controls can bind
 * to its settings by string key. Each exported property reads straight through to the wrapped
 * source. Settable keys compare the incoming value, bracket the write with WillChangeValue and
 * DidChangeValue, and then raise the .NET PropertyChanged event, all under the same key string.
 * The static AutomaticallyNotifiesObserversForKey switch turns off the runtime's automatic notices
 * for exactly the keys whose setters send their own, so each change is reported once. The wrapped
 * source is fixed at construction and is handed back through DataSource for code that needs the
 * business object itself.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
    /// <summary>
    /// Key-value coding wrapper that exposes one GoogleDriveConnectionDataSource to AppKit
    /// bindings. Every exported key reads through to the wrapped source when asked, and nothing is
    /// cached here, so a binding always gets the source's current value. The model never observes
    /// the source itself. A change made directly on the source, rather than through a setter below,
    /// raises no notice, and bound controls keep showing the old value until they read again.
    /// </summary>
    public class GoogleDriveConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
        /// <summary>
        /// Called with the native object's handle when the Objective-C side creates this object,
        /// for example when it is loaded from a nib or storyboard. It builds a new source with the
        /// parameterless constructor, so the setters and ID, which do not check for a missing
        /// source, have one to work on.
        /// </summary>
        public GoogleDriveConnectionDataSourceModel(nint handle) : base(handle)
        {
            // The new source starts with whatever defaults its own constructor sets, and the model
            // adds none. A control bound right after nib loading shows those defaults, with any
            // null strings shown as empty text.
            this.googleDriveConnectionDataSource = new GoogleDriveConnectionDataSource();
        }

        /// <summary>
        /// Keeps the reference it is given, so edits made through this model land on the caller's
        /// instance. The argument is not checked for null. With null, every getter except ID
        /// returns false, 0 or null, while any setter and ID throw NullReferenceException on first
        /// use.
        /// </summary>
        public GoogleDriveConnectionDataSourceModel(GoogleDriveConnectionDataSource googleDriveConnectionDataSource)
        {
            // The declaration has no base call, so by the C# rules the parameterless NSObject
            // constructor runs first and creates the native counterpart before this field is set.
            // No notices are sent for the initial values; observers added later read them directly
            // through the getters.
            this.googleDriveConnectionDataSource = googleDriveConnectionDataSource;
        }

        /// <summary>
        /// .NET-side change event, raised in addition to the key-value observing notices. Its
        /// PropertyName is the exported key, for example "allowOfflineCaching", not the C# property
        /// name, so handlers must match on the key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for one key and does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Reading the delegate into a local first means a handler removed on another thread
            // between the null test and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            // With no subscribers the event args object is never allocated, because it is created
            // only inside this branch, so setters on an unobserved model cost one delegate read
            // here.
            if (handler != null)
            {
                // Handlers run synchronously on the setter's thread, after the new value is
                // already stored in the source.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Read-only keys like this one have no setter, so bindings to them must be one-way,
        /// because key-value coding finds no setter to call. Because the model does not watch the
        /// source, these keys never send a change notice; a control bound to one only updates when
        /// it reads again.
        /// </summary>
        [Export("allowCustomImageDefaultValue")]
        public bool AllowCustomImageDefaultValue
        {
            // With no source every Boolean key reads false, so a control bound here cannot tell
            // "no source" apart from "source says false".
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AllowCustomImageDefaultValue; }
        }

        /// <summary>
        /// This key has no setter. If key-value coding is asked to set it, for example by a two-way
        /// binding, it finds no set method and falls back to setValue:forUndefinedKey:, whose
        /// NSObject default raises an exception on the first edit. Read-only keys must therefore be
        /// bound one-way.
        /// </summary>
        [Export("allowDataSourceSettingsHistory")]
        public bool AllowDataSourceSettingsHistory
        {
            // With no source this reads false, the same as a source that reports false.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AllowDataSourceSettingsHistory; }
        }

        [Export("allowOfflineCaching")]
        public bool AllowOfflineCaching
        {
            // Observers that read this key after DidChangeValue go through this getter again. The
            // value they see is whatever the source holds after its own property setter ran, not a
            // copy kept by the model.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AllowOfflineCaching; }
            // Every setter takes the same steps as this one: compare, WillChangeValue, assign,
            // DidChangeValue, then PropertyChanged. The key string appears four times in each
            // setter and must match the Export name exactly. If it does not, the notice goes out
            // under a different key and the bound control never refreshes. Notices are sent
            // synchronously on the calling thread, so a setter that drives bound AppKit controls
            // should be called on the main thread.
            set
            {
                // Skipping equal values keeps a two-way binding from echoing a notice back when a
                // control writes the value it just read. The source is dereferenced here without a
                // null check, so the setter requires a source.
                if (this.googleDriveConnectionDataSource.AllowOfflineCaching != value)
                {
                    // Must come before the assignment. Key-value observing records the old value
                    // at this call, and observers that asked for it would otherwise get the new
                    // value in its place.
                    this.WillChangeValue("allowOfflineCaching");
                    // The wrapped source is the only storage for the value; this model holds no
                    // copy.
                    this.googleDriveConnectionDataSource.AllowOfflineCaching = value;
                    // Must follow the assignment and pair with the WillChangeValue above for the
                    // same key. Every WillChangeValue needs exactly one matching DidChangeValue.
                    this.DidChangeValue("allowOfflineCaching");
                    // Raised last so .NET handlers, like the key-value observers before them, read
                    // the new value.
                    this.OnPropertyChanged("allowOfflineCaching");
                }
            }
        }

        /// <summary>
        /// Worked case: the source holds false and a checkbox writes true. The comparison differs,
        /// so the source becomes true, and key-value observers and PropertyChanged handlers each
        /// hear of it once. A second write of true stops at the comparison and sends nothing.
        /// </summary>
        [Export("allowOfflineEdit")]
        public bool AllowOfflineEdit
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AllowOfflineEdit; }
            set
            {
                if (this.googleDriveConnectionDataSource.AllowOfflineEdit != value)
                {
                    this.WillChangeValue("allowOfflineEdit");
                    this.googleDriveConnectionDataSource.AllowOfflineEdit = value;
                    this.DidChangeValue("allowOfflineEdit");
                    this.OnPropertyChanged("allowOfflineEdit");
                }
            }
        }

        /// <summary>
        /// Only this flag is written. The neighbouring keys allowOfflineCaching and
        /// allowOfflineEdit keep their values and send no notice, so a view that depends on all
        /// three must observe each key.
        /// </summary>
        [Export("allowOfflineMode")]
        public bool AllowOfflineMode
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AllowOfflineMode; }
            set
            {
                if (this.googleDriveConnectionDataSource.AllowOfflineMode != value)
                {
                    this.WillChangeValue("allowOfflineMode");
                    this.googleDriveConnectionDataSource.AllowOfflineMode = value;
                    this.DidChangeValue("allowOfflineMode");
                    this.OnPropertyChanged("allowOfflineMode");
                }
            }
        }

        /// <summary>
        /// Only the flag changes here. Stored password keys such as masterKeyPassword keep their
        /// text and are not notified.
        /// </summary>
        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AlwaysAskForPassword; }
            set
            {
                if (this.googleDriveConnectionDataSource.AlwaysAskForPassword != value)
                {
                    this.WillChangeValue("alwaysAskForPassword");
                    this.googleDriveConnectionDataSource.AlwaysAskForPassword = value;
                    this.DidChangeValue("alwaysAskForPassword");
                    this.OnPropertyChanged("alwaysAskForPassword");
                }
            }
        }

        /// <summary>
        /// Being read-only, this key reaches the default branch of
        /// AutomaticallyNotifiesObserversForKey and gets true there. Automatic notices are sent
        /// only around a setter call, though, and this key has none, so in practice no notice is
        /// ever sent for it.
        /// </summary>
        [Export("attachmentHistorySupported")]
        public bool AttachmentHistorySupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AttachmentHistorySupported; }
        }

        [Export("authAnvilHost")]
        public string AuthAnvilHost
        {
            // The ?? binds tighter than ?:, so this reads as "no source gives null, otherwise a
            // null value becomes an empty string". Bindings therefore see nil only when there is
            // no source, and an unset value on a present source shows as "". Every string getter
            // below works the same way.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.AuthAnvilHost ?? string.Empty; }
            // String != compares content with case sensitivity, so writing "Host" over "host"
            // counts as a change: it is stored and announced.
            set
            {
                // The comparison uses the raw stored value, not the coalesced one the getter
                // returns. If the source holds null and a control writes "", the two differ. The
                // empty string is then stored and notices are sent, even though the getter
                // returned "" both before and after.
                if (this.googleDriveConnectionDataSource.AuthAnvilHost != value)
                {
                    this.WillChangeValue("authAnvilHost");
                    // Null is stored as given; this layer does not turn it into an empty string on
                    // the way in.
                    this.googleDriveConnectionDataSource.AuthAnvilHost = value;
                    this.DidChangeValue("authAnvilHost");
                    this.OnPropertyChanged("authAnvilHost");
                }
            }
        }

        [Export("authAnvilSiteId")]
        public string AuthAnvilSiteId
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.AuthAnvilSiteId ?? string.Empty; }
            set
            {
                // The reverse of the null-to-empty case also passes the comparison. Writing null
                // over "" stores null and sends notices, yet the getter returns "" both before and
                // after, so a bound field gets a notice with no visible change.
                if (this.googleDriveConnectionDataSource.AuthAnvilSiteId != value)
                {
                    this.WillChangeValue("authAnvilSiteId");
                    this.googleDriveConnectionDataSource.AuthAnvilSiteId = value;
                    this.DidChangeValue("authAnvilSiteId");
                    this.OnPropertyChanged("authAnvilSiteId");
                }
            }
        }

        /// <summary>
        /// The two authentication flags are separate read-only keys. The model sets no rule between
        /// them and passes on whatever pair the source reports.
        /// </summary>
        [Export("authenticationWithActiveDirectory")]
        public bool AuthenticationWithActiveDirectory
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AuthenticationWithActiveDirectory; }
        }

        [Export("authenticationWithAzureAD")]
        public bool AuthenticationWithAzureAD
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AuthenticationWithAzureAD; }
        }

        [Export("autoDetectServerReachability")]
        public bool AutoDetectServerReachability
        {
            // With no source this reads false, but the setter below needs a source, so a two-way
            // checkbox on a model built with null shows unchecked and throws when clicked.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AutoDetectServerReachability; }
            set
            {
                if (this.googleDriveConnectionDataSource.AutoDetectServerReachability != value)
                {
                    this.WillChangeValue("autoDetectServerReachability");
                    this.googleDriveConnectionDataSource.AutoDetectServerReachability = value;
                    this.DidChangeValue("autoDetectServerReachability");
                    this.OnPropertyChanged("autoDetectServerReachability");
                }
            }
        }

        /// <summary>
        /// Only this flag changes. isOffline and isGoingOnline are neither written nor notified by
        /// this setter.
        /// </summary>
        [Export("autoGoOffline")]
        public bool AutoGoOffline
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.AutoGoOffline; }
            set
            {
                if (this.googleDriveConnectionDataSource.AutoGoOffline != value)
                {
                    this.WillChangeValue("autoGoOffline");
                    this.googleDriveConnectionDataSource.AutoGoOffline = value;
                    this.DidChangeValue("autoGoOffline");
                    this.OnPropertyChanged("autoGoOffline");
                }
            }
        }

        /// <summary>
        /// Integer keys read 0 when there is no source, the same as an interval of zero on a
        /// present source.
        /// </summary>
        [Export("autoRefreshInterval")]
        public int AutoRefreshInterval
        {
            // With no source this reads 0, so a bound number field shows 0 rather than an empty
            // value.
            get { return this.googleDriveConnectionDataSource == null ? 0 : this.googleDriveConnectionDataSource.AutoRefreshInterval; }
            // A control that clears its number field sends nil. Key-value coding routes nil for
            // this int key to setNilValueForKey:, whose NSObject default raises, so the setter is
            // not reached with a substitute 0.
            set
            {
                // No range check is made here, so zero and negative values reach the source
                // unchanged.
                if (this.googleDriveConnectionDataSource.AutoRefreshInterval != value)
                {
                    // Worked case: the interval goes from 5 to 10. The 5 != 10 test passes,
                    // observers that asked for old and new values get 5 and 10, and handlers see
                    // the key "autoRefreshInterval". Writing 10 again sends nothing.
                    this.WillChangeValue("autoRefreshInterval");
                    this.googleDriveConnectionDataSource.AutoRefreshInterval = value;
                    this.DidChangeValue("autoRefreshInterval");
                    this.OnPropertyChanged("autoRefreshInterval");
                }
            }
        }

        /// <summary>
        /// This setter never turns the flag back off on its own. Writing backupDirectory or
        /// backupFileName leaves it as it is, so a confirmed state stays until some code writes
        /// false here.
        /// </summary>
        [Export("backupConfirmed")]
        public bool BackupConfirmed
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.BackupConfirmed; }
            set
            {
                if (this.googleDriveConnectionDataSource.BackupConfirmed != value)
                {
                    this.WillChangeValue("backupConfirmed");
                    this.googleDriveConnectionDataSource.BackupConfirmed = value;
                    this.DidChangeValue("backupConfirmed");
                    this.OnPropertyChanged("backupConfirmed");
                }
            }
        }

        /// <summary>
        /// The path is passed through unchecked. No trimming, existence test or separator handling
        /// happens here, so "/tmp/" and "/tmp" are different values, and switching between them
        /// stores and notifies.
        /// </summary>
        [Export("backupDirectory")]
        public string BackupDirectory
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BackupDirectory ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BackupDirectory != value)
                {
                    this.WillChangeValue("backupDirectory");
                    this.googleDriveConnectionDataSource.BackupDirectory = value;
                    this.DidChangeValue("backupDirectory");
                    this.OnPropertyChanged("backupDirectory");
                }
            }
        }

        /// <summary>
        /// Read-only, although backupDirectory and backupFileName are settable. Writing those keys
        /// does not notify this one, so a control bound here keeps its old state until it reads
        /// again.
        /// </summary>
        [Export("backupEnabled")]
        public bool BackupEnabled
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.BackupEnabled; }
        }

        /// <summary>
        /// Worked case: the source holds "a.bak" and a text field writes "a.bak" again when it
        /// loses focus. The strings match by content, so nothing is stored or sent.
        /// </summary>
        [Export("backupFileName")]
        public string BackupFileName
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BackupFileName ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BackupFileName != value)
                {
                    this.WillChangeValue("backupFileName");
                    this.googleDriveConnectionDataSource.BackupFileName = value;
                    this.DidChangeValue("backupFileName");
                    this.OnPropertyChanged("backupFileName");
                }
            }
        }

        /// <summary>
        /// This key and safeBackupMasterkey are written separately. Each setter stores and
        /// announces only its own property, and the model copies neither value into the other.
        /// </summary>
        [Export("backupMasterkey")]
        public string BackupMasterkey
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BackupMasterkey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BackupMasterkey != value)
                {
                    this.WillChangeValue("backupMasterkey");
                    this.googleDriveConnectionDataSource.BackupMasterkey = value;
                    this.DidChangeValue("backupMasterkey");
                    this.OnPropertyChanged("backupMasterkey");
                }
            }
        }

        /// <summary>
        /// The five keys starting with beforeConnectVPN are written one at a time, each with its
        /// own notice pair. A form that edits domain, user name and password sends three separate
        /// change reports, with nothing grouping them.
        /// </summary>
        [Export("beforeConnectVPNDomain")]
        public string BeforeConnectVPNDomain
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BeforeConnectVPNDomain ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BeforeConnectVPNDomain != value)
                {
                    this.WillChangeValue("beforeConnectVPNDomain");
                    this.googleDriveConnectionDataSource.BeforeConnectVPNDomain = value;
                    this.DidChangeValue("beforeConnectVPNDomain");
                    this.OnPropertyChanged("beforeConnectVPNDomain");
                }
            }
        }

        /// <summary>
        /// Stored as the exact text given. No path check or normalizing happens here, so relative
        /// and absolute forms count as different values.
        /// </summary>
        [Export("beforeConnectVPNFileName")]
        public string BeforeConnectVPNFileName
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BeforeConnectVPNFileName ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BeforeConnectVPNFileName != value)
                {
                    this.WillChangeValue("beforeConnectVPNFileName");
                    this.googleDriveConnectionDataSource.BeforeConnectVPNFileName = value;
                    this.DidChangeValue("beforeConnectVPNFileName");
                    this.OnPropertyChanged("beforeConnectVPNFileName");
                }
            }
        }

        /// <summary>
        /// Turning this flag off leaves the domain, user name and password values above and below
        /// in the source; they are neither cleared nor notified.
        /// </summary>
        [Export("beforeConnectVPNOverrideCredentials")]
        public bool BeforeConnectVPNOverrideCredentials
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.BeforeConnectVPNOverrideCredentials; }
            set
            {
                if (this.googleDriveConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
                {
                    this.WillChangeValue("beforeConnectVPNOverrideCredentials");
                    this.googleDriveConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
                    this.DidChangeValue("beforeConnectVPNOverrideCredentials");
                    this.OnPropertyChanged("beforeConnectVPNOverrideCredentials");
                }
            }
        }

        /// <summary>
        /// The safe-prefixed key of the same suffix is written and announced on its own; this
        /// setter does not notify it, nor does that setter notify this key.
        /// </summary>
        [Export("beforeConnectVPNPassword")]
        public string BeforeConnectVPNPassword
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BeforeConnectVPNPassword ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BeforeConnectVPNPassword != value)
                {
                    this.WillChangeValue("beforeConnectVPNPassword");
                    this.googleDriveConnectionDataSource.BeforeConnectVPNPassword = value;
                    this.DidChangeValue("beforeConnectVPNPassword");
                    this.OnPropertyChanged("beforeConnectVPNPassword");
                }
            }
        }

        /// <summary>
        /// Separate from the top-level username key. Writing one leaves the other unchanged and
        /// unnotified.
        /// </summary>
        [Export("beforeConnectVPNUsername")]
        public string BeforeConnectVPNUsername
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.BeforeConnectVPNUsername ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.BeforeConnectVPNUsername != value)
                {
                    this.WillChangeValue("beforeConnectVPNUsername");
                    this.googleDriveConnectionDataSource.BeforeConnectVPNUsername = value;
                    this.DidChangeValue("beforeConnectVPNUsername");
                    this.OnPropertyChanged("beforeConnectVPNUsername");
                }
            }
        }

        /// <summary>
        /// Read-only and separate from allowOfflineCaching. That key's setter does not notify this
        /// one, so controls bound to the two can show different states until this one reads again.
        /// </summary>
        [Export("cachingEnabled")]
        public bool CachingEnabled
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.CachingEnabled; }
        }

        [Export("compressContent")]
        public bool CompressContent
        {
            // A two-way checkbox here sends notices only on real flips; toggling twice returns the
            // source to its starting value and sends two notice pairs.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.CompressContent; }
            set
            {
                if (this.googleDriveConnectionDataSource.CompressContent != value)
                {
                    this.WillChangeValue("compressContent");
                    this.googleDriveConnectionDataSource.CompressContent = value;
                    this.DidChangeValue("compressContent");
                    this.OnPropertyChanged("compressContent");
                }
            }
        }

        /// <summary>
        /// Stored exactly as given. This layer does not parse or normalize it, unlike the id key,
        /// whose getter upper-cases its value.
        /// </summary>
        [Export("connectionCacheID")]
        public string ConnectionCacheID
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.ConnectionCacheID ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.ConnectionCacheID != value)
                {
                    this.WillChangeValue("connectionCacheID");
                    this.googleDriveConnectionDataSource.ConnectionCacheID = value;
                    this.DidChangeValue("connectionCacheID");
                    this.OnPropertyChanged("connectionCacheID");
                }
            }
        }

        /// <summary>
        /// With no source this reads 0, the same as a version 0 from a present source. Code that
        /// must tell the two apart can test DataSource for null.
        /// </summary>
        [Export("databaseVersion")]
        public int DatabaseVersion
        {
            get { return this.googleDriveConnectionDataSource == null ? 0 : this.googleDriveConnectionDataSource.DatabaseVersion; }
        }

        /// <summary>
        /// The key is "dBID", the C# name with only its first letter lowered. Bindings, this
        /// setter's notices and the key list in AutomaticallyNotifiesObserversForKey all use this
        /// exact spelling.
        /// </summary>
        [Export("dBID")]
        public string DBID
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DBID ?? string.Empty; }
            set
            {
                // The comparison is case-sensitive, so "abc" and "ABC" are different values here,
                // while the id key's getter upper-cases what it returns.
                if (this.googleDriveConnectionDataSource.DBID != value)
                {
                    this.WillChangeValue("dBID");
                    this.googleDriveConnectionDataSource.DBID = value;
                    this.DidChangeValue("dBID");
                    this.OnPropertyChanged("dBID");
                }
            }
        }

        /// <summary>
        /// Read-only text: nil only when there is no source, otherwise the source's value or "" in
        /// place of null.
        /// </summary>
        [Export("defaultPrivateVaultSecurityProvider")]
        public string DefaultPrivateVaultSecurityProvider
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DefaultPrivateVaultSecurityProvider ?? string.Empty; }
        }

        [Export("defaultSettingsRequired")]
        public bool DefaultSettingsRequired
        {
            // Not notified by any setter in this class. If the source changes it as a side effect
            // of another write, bound controls see that only on their next read.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.DefaultSettingsRequired; }
        }

        /// <summary>
        /// The C# name avoids NSObject's own Description member. Exporting "description" replaces
        /// this object's Objective-C description, so anything that prints the object shows the
        /// source's Description text instead of the default class-and-address form. It is read-only
        /// and not in the manual-notice list.
        /// </summary>
        [Export("description")]
        public string GoogleDriveConnectionDataSourceDescription
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.Description ?? string.Empty; }
        }

        /// <summary>
        /// A plain stored flag here. The setters do not consult it, so writes to other keys go
        /// through whether it reads true or false.
        /// </summary>
        [Export("disableLock")]
        public bool DisableLock
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.DisableLock; }
            set
            {
                if (this.googleDriveConnectionDataSource.DisableLock != value)
                {
                    this.WillChangeValue("disableLock");
                    this.googleDriveConnectionDataSource.DisableLock = value;
                    this.DidChangeValue("disableLock");
                    this.OnPropertyChanged("disableLock");
                }
            }
        }

        /// <summary>
        /// Setting this flag changes no password key. masterKeyPassword and the other password
        /// getters keep returning their text, so any hiding has to be done by the bound view.
        /// </summary>
        [Export("disableRevealPassword")]
        public bool DisableRevealPassword
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.DisableRevealPassword; }
            set
            {
                if (this.googleDriveConnectionDataSource.DisableRevealPassword != value)
                {
                    this.WillChangeValue("disableRevealPassword");
                    this.googleDriveConnectionDataSource.DisableRevealPassword = value;
                    this.DidChangeValue("disableRevealPassword");
                    this.OnPropertyChanged("disableRevealPassword");
                }
            }
        }

        /// <summary>
        /// Neither this key nor displayText is notified when name changes through its setter, so a
        /// label bound here can lag behind an edited name until it reads again.
        /// </summary>
        [Export("displayName")]
        public string DisplayName
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DisplayName ?? string.Empty; }
        }

        /// <summary>
        /// Read-only text with the same null handling as every string getter: nil for no source, ""
        /// for a null value.
        /// </summary>
        [Export("displayText")]
        public string DisplayText
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DisplayText ?? string.Empty; }
        }

        [Export("duo")]
        public string Duo
        {
            // This key and the four after it are separate settings with separate notices. The
            // model does not check that they are filled in together or in any order.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.Duo ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.Duo != value)
                {
                    this.WillChangeValue("duo");
                    this.googleDriveConnectionDataSource.Duo = value;
                    this.DidChangeValue("duo");
                    this.OnPropertyChanged("duo");
                }
            }
        }

        [Export("duoApiHostname")]
        public string DuoApiHostname
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DuoApiHostname ?? string.Empty; }
            set
            {
                // Stored as given, with no trimming, so a value with a trailing space differs from
                // one without and is announced as a change.
                if (this.googleDriveConnectionDataSource.DuoApiHostname != value)
                {
                    this.WillChangeValue("duoApiHostname");
                    this.googleDriveConnectionDataSource.DuoApiHostname = value;
                    this.DidChangeValue("duoApiHostname");
                    this.OnPropertyChanged("duoApiHostname");
                }
            }
        }

        /// <summary>
        /// The safe-prefixed key with the same suffix has its own setter; writing here neither
        /// copies the value there nor notifies that key.
        /// </summary>
        [Export("duoIntegrationKey")]
        public string DuoIntegrationKey
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DuoIntegrationKey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.DuoIntegrationKey != value)
                {
                    this.WillChangeValue("duoIntegrationKey");
                    this.googleDriveConnectionDataSource.DuoIntegrationKey = value;
                    this.DidChangeValue("duoIntegrationKey");
                    this.OnPropertyChanged("duoIntegrationKey");
                }
            }
        }

        /// <summary>
        /// Same pairing rule as the key above: this setter stores and announces only its own
        /// property, never the safe-prefixed one.
        /// </summary>
        [Export("duoSecretKey")]
        public string DuoSecretKey
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DuoSecretKey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.DuoSecretKey != value)
                {
                    this.WillChangeValue("duoSecretKey");
                    this.googleDriveConnectionDataSource.DuoSecretKey = value;
                    this.DidChangeValue("duoSecretKey");
                    this.OnPropertyChanged("duoSecretKey");
                }
            }
        }

        /// <summary>
        /// Separate from both the top-level username and beforeConnectVPNUsername; each of the
        /// three keys has its own storage and notices.
        /// </summary>
        [Export("duoUsername")]
        public string DuoUsername
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.DuoUsername ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.DuoUsername != value)
                {
                    this.WillChangeValue("duoUsername");
                    this.googleDriveConnectionDataSource.DuoUsername = value;
                    this.DidChangeValue("duoUsername");
                    this.OnPropertyChanged("duoUsername");
                }
            }
        }

        /// <summary>
        /// Separate from backupFileName and privateVaultFileName. Each of the three has its own key
        /// and notices, and writing one does not touch the others.
        /// </summary>
        [Export("filename")]
        public string Filename
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.Filename ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.Filename != value)
                {
                    this.WillChangeValue("filename");
                    this.googleDriveConnectionDataSource.Filename = value;
                    this.DidChangeValue("filename");
                    this.OnPropertyChanged("filename");
                }
            }
        }

        [Export("forceSecureFieldsWhenAvailable")]
        public bool ForceSecureFieldsWhenAvailable
        {
            // It does not change how the password getters here return their values. They pass on
            // the source's text whatever this flag reports.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.ForceSecureFieldsWhenAvailable; }
        }

        [Export("googleAuthenticator")]
        public string GoogleAuthenticator
        {
            // Stored as given, like the other text keys. Leading or trailing spaces are kept, so "
            // x" and "x" count as different values.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.GoogleAuthenticator ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.GoogleAuthenticator != value)
                {
                    this.WillChangeValue("googleAuthenticator");
                    this.googleDriveConnectionDataSource.GoogleAuthenticator = value;
                    this.DidChangeValue("googleAuthenticator");
                    this.OnPropertyChanged("googleAuthenticator");
                }
            }
        }

        /// <summary>
        /// Writing true only records the state. No prompt is shown or suppressed by this model, and
        /// promptForMasterKeyPassword is left as it is.
        /// </summary>
        [Export("hasPromptedForMasterKey")]
        public bool HasPromptedForMasterKey
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.HasPromptedForMasterKey; }
            set
            {
                if (this.googleDriveConnectionDataSource.HasPromptedForMasterKey != value)
                {
                    this.WillChangeValue("hasPromptedForMasterKey");
                    this.googleDriveConnectionDataSource.HasPromptedForMasterKey = value;
                    this.DidChangeValue("hasPromptedForMasterKey");
                    this.OnPropertyChanged("hasPromptedForMasterKey");
                }
            }
        }

        [Export("hasTwoFactorConfigured")]
        public bool HasTwoFactorConfigured
        {
            // Not recomputed or notified when the settable two-factor text keys in this class are
            // written, so a badge bound here refreshes only on its next read.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.HasTwoFactorConfigured; }
        }

        [Export("hasVerifiedPromptForOfflineMode")]
        public bool HasVerifiedPromptForOfflineMode
        {
            // Independent of promptForOfflineMode; setting one neither sets nor notifies the
            // other.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.HasVerifiedPromptForOfflineMode; }
            set
            {
                if (this.googleDriveConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
                {
                    this.WillChangeValue("hasVerifiedPromptForOfflineMode");
                    this.googleDriveConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
                    this.DidChangeValue("hasVerifiedPromptForOfflineMode");
                    this.OnPropertyChanged("hasVerifiedPromptForOfflineMode");
                }
            }
        }

        /// <summary>
        /// Read-only key that always returns upper-case text; for example, "abc-12" becomes
        /// "ABC-12". Comparisons against it need upper-case input or a case-insensitive match.
        /// </summary>
        [Export("id")]
        public string ID
        {
            // Like the other getters, this one returns null when the model wraps no source.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.ID.ToString().ToUpper(); }
        }

        /// <summary>
        /// Passed on as the source reports it. The model does not force this to false when
        /// isAccessRequestSupported reads false; each key is read on its own.
        /// </summary>
        [Export("isAccessRequestReady")]
        public bool IsAccessRequestReady
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsAccessRequestReady; }
        }

        [Export("isAccessRequestSupported")]
        public bool IsAccessRequestSupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsAccessRequestSupported; }
        }

        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsAdvancedDataSource; }
        }

        /// <summary>
        /// Read-only, unlike isLogged, which has a setter. Writing isLogged does not notify this
        /// key, so controls bound to the two can disagree until this one reads again.
        /// </summary>
        [Export("isAuthenticated")]
        public bool IsAuthenticated
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsAuthenticated; }
        }

        [Export("isAuthenticateSupported")]
        public bool IsAuthenticateSupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsAuthenticateSupported; }
        }

        [Export("isAutoRefreshSupported")]
        public bool IsAutoRefreshSupported
        {
            // autoRefreshInterval can still be written while this reads false, because that setter
            // does not consult this key.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsAutoRefreshSupported; }
        }

        [Export("isConnectionDataSource")]
        public bool IsConnectionDataSource
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsConnectionDataSource; }
        }

        [Export("isCustomOffline")]
        public bool IsCustomOffline
        {
            // Read-only. The isCustomOffline and isCustomOfflineModeAvailable values pass through
            // unchanged, and setting isOffline notifies neither of them.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsCustomOffline; }
        }

        [Export("isCustomOfflineModeAvailable")]
        public bool IsCustomOfflineModeAvailable
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsCustomOfflineModeAvailable; }
        }

        [Export("isDataSourceSettingsSupported")]
        public bool IsDataSourceSettingsSupported
        {
            // Read-only, so a control that shows or hides settings from it updates only when it
            // rereads the key.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsDataSourceSettingsSupported; }
        }

        [Export("isDefault")]
        public bool IsDefault
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsDefault; }
            // Only this model's source changes. Other models whose sources also report IsDefault
            // are neither cleared nor notified here.
            set
            {
                // Worked case: two models whose sources both hold false; setting true on the first
                // sends notices only for that model, and the second still reads false until
                // written itself.
                if (this.googleDriveConnectionDataSource.IsDefault != value)
                {
                    this.WillChangeValue("isDefault");
                    this.googleDriveConnectionDataSource.IsDefault = value;
                    this.DidChangeValue("isDefault");
                    this.OnPropertyChanged("isDefault");
                }
            }
        }

        [Export("isDeprecated")]
        public bool IsDeprecated
        {
            // Read-only and never notified here. A control bound to it shows what the source
            // reported at its last read.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsDeprecated; }
        }

        [Export("isDisableSqlUserManagementSupported")]
        public bool IsDisableSqlUserManagementSupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsDisableSqlUserManagementSupported; }
        }
        [Export("isDisposed")]
        public bool IsDisposed
        {
            // Read through like the rest. The model keeps its reference whatever this reports, and
            // its getters go on calling into the source.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsDisposed; }
        }

        [Export("isDuplicateFolderRemovalSupported")]
        public bool IsDuplicateFolderRemovalSupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsDuplicateFolderRemovalSupported; }
        }

        [Export("isEnterpriseDataSource")]
        public bool IsEnterpriseDataSource
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsEnterpriseDataSource; }
        }

        [Export("isExpired")]
        public bool IsExpired
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsExpired; }
        }

        [Export("isGoingOnline")]
        public bool IsGoingOnline
        {
            // Writing true here does not clear isOffline, so both flags can read true at once
            // unless the writer changes each key.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsGoingOnline; }
            set
            {
                if (this.googleDriveConnectionDataSource.IsGoingOnline != value)
                {
                    this.WillChangeValue("isGoingOnline");
                    this.googleDriveConnectionDataSource.IsGoingOnline = value;
                    this.DidChangeValue("isGoingOnline");
                    this.OnPropertyChanged("isGoingOnline");
                }
            }
        }

        [Export("isInBatch")]
        public bool IsInBatch
        {
            // The setters do not consult it. Each write sends its notices at once, whether or not
            // this reads true.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsInBatch; }
        }

        [Export("isIndexRebuildSupported")]
        public bool IsIndexRebuildSupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsIndexRebuildSupported; }
        }

        [Export("isInternal")]
        public bool IsInternal
        {
            // Read-only; no setter in this class writes or notifies it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsInternal; }
        }

        [Export("isLimitedMode")]
        public bool IsLimitedMode
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsLimitedMode; }
        }

        [Export("isLive")]
        public bool IsLive
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsLive; }
        }

        /// <summary>
        /// Worked case: the source holds false and true is written. The source becomes true and
        /// "isLogged" is announced; isAuthenticated is not rechecked or announced.
        /// </summary>
        [Export("isLogged")]
        public bool IsLogged
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsLogged; }
            set
            {
                if (this.googleDriveConnectionDataSource.IsLogged != value)
                {
                    this.WillChangeValue("isLogged");
                    this.googleDriveConnectionDataSource.IsLogged = value;
                    this.DidChangeValue("isLogged");
                    this.OnPropertyChanged("isLogged");
                }
            }
        }

        [Export("isOffline")]
        public bool IsOffline
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsOffline; }
            // Setting this flag changes and notifies only "isOffline". Related keys such as
            // "isGoingOnline" or "autoGoOffline" are not updated or notified by this setter.
            set
            {
                if (this.googleDriveConnectionDataSource.IsOffline != value)
                {
                    this.WillChangeValue("isOffline");
                    this.googleDriveConnectionDataSource.IsOffline = value;
                    this.DidChangeValue("isOffline");
                    this.OnPropertyChanged("isOffline");
                }
            }
        }

        /// <summary>
        /// A plain flag as far as this model goes. Writing other keys does not set it, and writing
        /// false here does not touch any cache itself.
        /// </summary>
        [Export("isOfflineCacheDirty")]
        public bool IsOfflineCacheDirty
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsOfflineCacheDirty; }
            set
            {
                if (this.googleDriveConnectionDataSource.IsOfflineCacheDirty != value)
                {
                    this.WillChangeValue("isOfflineCacheDirty");
                    this.googleDriveConnectionDataSource.IsOfflineCacheDirty = value;
                    this.DidChangeValue("isOfflineCacheDirty");
                    this.OnPropertyChanged("isOfflineCacheDirty");
                }
            }
        }

        [Export("isOfflineInitialized")]
        public bool IsOfflineInitialized
        {
            // Settable like isOfflineCacheDirty and isOffline, but each of the three has its own
            // notices, and writing one leaves the others as they are.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsOfflineInitialized; }
            set
            {
                if (this.googleDriveConnectionDataSource.IsOfflineInitialized != value)
                {
                    this.WillChangeValue("isOfflineInitialized");
                    this.googleDriveConnectionDataSource.IsOfflineInitialized = value;
                    this.DidChangeValue("isOfflineInitialized");
                    this.OnPropertyChanged("isOfflineInitialized");
                }
            }
        }

        [Export("isPrivateVaultFavoritesSupported")]
        public bool IsPrivateVaultFavoritesSupported
        {
            // Read-only support flag, not among the keys whose automatic notices are turned off.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsPrivateVaultFavoritesSupported; }
        }

        [Export("isPrivateVaultMigrationSupported")]
        public bool IsPrivateVaultMigrationSupported
        {
            // Read-only. Writing privateVaultFileName or the private vault password keys does not
            // notify it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsPrivateVaultMigrationSupported; }
        }

        [Export("isReadOnly")]
        public bool IsReadOnly
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsReadOnly; }
            // Writing this key only stores the flag. None of the setters in this class check it,
            // so they keep writing to the source while it is true.
            set
            {
                if (this.googleDriveConnectionDataSource.IsReadOnly != value)
                {
                    this.WillChangeValue("isReadOnly");
                    this.googleDriveConnectionDataSource.IsReadOnly = value;
                    this.DidChangeValue("isReadOnly");
                    this.OnPropertyChanged("isReadOnly");
                }
            }
        }

        /// <summary>
        /// Controls enabled from this key update right after its setter runs, because the setter
        /// sends its own notices; the read-only support keys send none.
        /// </summary>
        [Export("isReady")]
        public bool IsReady
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsReady; }
            set
            {
                if (this.googleDriveConnectionDataSource.IsReady != value)
                {
                    this.WillChangeValue("isReady");
                    this.googleDriveConnectionDataSource.IsReady = value;
                    this.DidChangeValue("isReady");
                    this.OnPropertyChanged("isReady");
                }
            }
        }

        [Export("isSecuritySupported")]
        public bool IsSecuritySupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsSecuritySupported; }
        }

        [Export("isServerBackupSupported")]
        public bool IsServerBackupSupported
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsServerBackupSupported; }
        }

        /// <summary>
        /// Available and locked are separate read-only keys. The model passes each on as it is and
        /// does not derive one from the other.
        /// </summary>
        [Export("isTwoFactorAvailable")]
        public bool IsTwoFactorAvailable
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsTwoFactorAvailable; }
        }

        [Export("isTwoFactorLocked")]
        public bool IsTwoFactorLocked
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.IsTwoFactorLocked; }
        }

        /// <summary>
        /// Writing the same message text twice sends one notice only, because the second write
        /// stops at the comparison, so a view that reacts to changes does not see the repeat.
        /// </summary>
        [Export("lastSystemMessage")]
        public string LastSystemMessage
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.LastSystemMessage ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.LastSystemMessage != value)
                {
                    this.WillChangeValue("lastSystemMessage");
                    this.googleDriveConnectionDataSource.LastSystemMessage = value;
                    this.DidChangeValue("lastSystemMessage");
                    this.OnPropertyChanged("lastSystemMessage");
                }
            }
        }

        /// <summary>
        /// Stored and compared as exact text. "0123" and "123" differ, since no number parsing
        /// takes place here.
        /// </summary>
        [Export("lockUICode")]
        public string LockUICode
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.LockUICode ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.LockUICode != value)
                {
                    this.WillChangeValue("lockUICode");
                    this.googleDriveConnectionDataSource.LockUICode = value;
                    this.DidChangeValue("lockUICode");
                    this.OnPropertyChanged("lockUICode");
                }
            }
        }

        /// <summary>
        /// masterPasswordEnabled is read-only here, and writing a password through this key does
        /// not notify it, so a control bound to that flag keeps its state until it reads again.
        /// </summary>
        [Export("masterKeyPassword")]
        public string MasterKeyPassword
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.MasterKeyPassword ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.MasterKeyPassword != value)
                {
                    this.WillChangeValue("masterKeyPassword");
                    this.googleDriveConnectionDataSource.MasterKeyPassword = value;
                    this.DidChangeValue("masterKeyPassword");
                    this.OnPropertyChanged("masterKeyPassword");
                }
            }
        }

        [Export("masterPasswordEnabled")]
        public bool MasterPasswordEnabled
        {
            // Read-only. This model offers no way to change it, and no setter here notifies it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.MasterPasswordEnabled; }
        }

        [Export("mustFetchBadges")]
        public bool MustFetchBadges
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.MustFetchBadges; }
        }

        [Export("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties
        {
            // Read-only and passed on unchanged; the password getters here return their text
            // whatever this reports.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.MustResolveSensitiveProperties; }
        }

        [Export("name")]
        public string Name
        {
            // Empty text is accepted. Writing "" over a name stores "" and notifies, with no
            // fallback to an earlier value.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.Name ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.Name != value)
                {
                    this.WillChangeValue("name");
                    this.googleDriveConnectionDataSource.Name = value;
                    this.DidChangeValue("name");
                    this.OnPropertyChanged("name");
                }
            }
        }

        [Export("nameID")]
        public string NameID
        {
            // Read-only and not notified when name is written, so a label bound here can show an
            // old value after a rename.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.NameID ?? string.Empty; }
        }

        [Export("offlineVersion")]
        public int OfflineVersion
        {
            // With no source this reads 0; writing needs a source, like every setter here.
            get { return this.googleDriveConnectionDataSource == null ? 0 : this.googleDriveConnectionDataSource.OfflineVersion; }
            // The direction of the change is not checked. Writing 3 over 7 lowers the value and
            // notifies like any other change.
            set
            {
                if (this.googleDriveConnectionDataSource.OfflineVersion != value)
                {
                    this.WillChangeValue("offlineVersion");
                    this.googleDriveConnectionDataSource.OfflineVersion = value;
                    this.DidChangeValue("offlineVersion");
                    this.OnPropertyChanged("offlineVersion");
                }
            }
        }

        [Export("onlineBackupDataSourceName")]
        public string OnlineBackupDataSourceName
        {
            // Stored as given. The model does not check that the text names an existing data
            // source.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.OnlineBackupDataSourceName ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.OnlineBackupDataSourceName != value)
                {
                    this.WillChangeValue("onlineBackupDataSourceName");
                    this.googleDriveConnectionDataSource.OnlineBackupDataSourceName = value;
                    this.DidChangeValue("onlineBackupDataSourceName");
                    this.OnPropertyChanged("onlineBackupDataSourceName");
                }
            }
        }

        [Export("privateVaultFileName")]
        public string PrivateVaultFileName
        {
            // Distinct from filename and backupFileName; writing one of the three leaves the
            // others unchanged and unannounced.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.PrivateVaultFileName ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.PrivateVaultFileName != value)
                {
                    this.WillChangeValue("privateVaultFileName");
                    this.googleDriveConnectionDataSource.PrivateVaultFileName = value;
                    this.DidChangeValue("privateVaultFileName");
                    this.OnPropertyChanged("privateVaultFileName");
                }
            }
        }

        [Export("privateVaultMasterKeyPassword")]
        public string PrivateVaultMasterKeyPassword
        {
            // Written and announced independently of safePrivateVaultMasterKeyPassword and
            // masterKeyPassword; none of these setters copies into another.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.PrivateVaultMasterKeyPassword ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.PrivateVaultMasterKeyPassword != value)
                {
                    this.WillChangeValue("privateVaultMasterKeyPassword");
                    this.googleDriveConnectionDataSource.PrivateVaultMasterKeyPassword = value;
                    this.DidChangeValue("privateVaultMasterKeyPassword");
                    this.OnPropertyChanged("privateVaultMasterKeyPassword");
                }
            }
        }

        [Export("privateVaultMode")]
        public bool PrivateVaultMode
        {
            // Read-only, so writing the private vault keys above and below does not announce a
            // change here.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.PrivateVaultMode; }
        }

        [Export("privateVaultPromptForMasterKeyPassword")]
        public bool PrivateVaultPromptForMasterKeyPassword
        {
            // Independent of promptForMasterKeyPassword. Each of the two keys has its own storage
            // and notices.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.PrivateVaultPromptForMasterKeyPassword; }
            set
            {
                if (this.googleDriveConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
                {
                    this.WillChangeValue("privateVaultPromptForMasterKeyPassword");
                    this.googleDriveConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
                    this.DidChangeValue("privateVaultPromptForMasterKeyPassword");
                    this.OnPropertyChanged("privateVaultPromptForMasterKeyPassword");
                }
            }
        }

        [Export("promptForMasterKeyPassword")]
        public bool PromptForMasterKeyPassword
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.PromptForMasterKeyPassword; }
            set
            {
                if (this.googleDriveConnectionDataSource.PromptForMasterKeyPassword != value)
                {
                    this.WillChangeValue("promptForMasterKeyPassword");
                    this.googleDriveConnectionDataSource.PromptForMasterKeyPassword = value;
                    this.DidChangeValue("promptForMasterKeyPassword");
                    this.OnPropertyChanged("promptForMasterKeyPassword");
                }
            }
        }

        [Export("promptForOfflineMode")]
        public bool PromptForOfflineMode
        {
            // Separate from hasVerifiedPromptForOfflineMode and allowOfflineMode; this setter
            // writes and announces only this key.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.PromptForOfflineMode; }
            set
            {
                if (this.googleDriveConnectionDataSource.PromptForOfflineMode != value)
                {
                    this.WillChangeValue("promptForOfflineMode");
                    this.googleDriveConnectionDataSource.PromptForOfflineMode = value;
                    this.DidChangeValue("promptForOfflineMode");
                    this.OnPropertyChanged("promptForOfflineMode");
                }
            }
        }

        [Export("protectWithFingerprint")]
        public bool ProtectWithFingerprint
        {
            // Writing true only stores the flag; no fingerprint check happens in this setter.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.ProtectWithFingerprint; }
            set
            {
                if (this.googleDriveConnectionDataSource.ProtectWithFingerprint != value)
                {
                    this.WillChangeValue("protectWithFingerprint");
                    this.googleDriveConnectionDataSource.ProtectWithFingerprint = value;
                    this.DidChangeValue("protectWithFingerprint");
                    this.OnPropertyChanged("protectWithFingerprint");
                }
            }
        }

        [Export("repositoryID")]
        public string RepositoryID
        {
            // Stored as exact text with case-sensitive comparison, so changing only letter case
            // still stores and notifies.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.RepositoryID ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.RepositoryID != value)
                {
                    this.WillChangeValue("repositoryID");
                    this.googleDriveConnectionDataSource.RepositoryID = value;
                    this.DidChangeValue("repositoryID");
                    this.OnPropertyChanged("repositoryID");
                }
            }
        }

        [Export("safeBackupMasterkey")]
        public string SafeBackupMasterkey
        {
            // Its setter follows the same pairing rule as safeMasterKeyPassword: writing here does
            // not notify backupMasterkey, and that key's setter does not notify this one.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SafeBackupMasterkey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.SafeBackupMasterkey != value)
                {
                    this.WillChangeValue("safeBackupMasterkey");
                    this.googleDriveConnectionDataSource.SafeBackupMasterkey = value;
                    this.DidChangeValue("safeBackupMasterkey");
                    this.OnPropertyChanged("safeBackupMasterkey");
                }
            }
        }

        [Export("safeBeforeConnectVPNPassword")]
        public string SafeBeforeConnectVPNPassword
        {
            // Written separately from beforeConnectVPNPassword; neither setter copies into or
            // notifies the other.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SafeBeforeConnectVPNPassword ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.SafeBeforeConnectVPNPassword != value)
                {
                    this.WillChangeValue("safeBeforeConnectVPNPassword");
                    this.googleDriveConnectionDataSource.SafeBeforeConnectVPNPassword = value;
                    this.DidChangeValue("safeBeforeConnectVPNPassword");
                    this.OnPropertyChanged("safeBeforeConnectVPNPassword");
                }
            }
        }

        [Export("safeDuoIntegrationKey")]
        public string SafeDuoIntegrationKey
        {
            // Like the other safe-prefixed keys, it has its own notices, apart from the key with
            // the same suffix.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SafeDuoIntegrationKey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.SafeDuoIntegrationKey != value)
                {
                    this.WillChangeValue("safeDuoIntegrationKey");
                    this.googleDriveConnectionDataSource.SafeDuoIntegrationKey = value;
                    this.DidChangeValue("safeDuoIntegrationKey");
                    this.OnPropertyChanged("safeDuoIntegrationKey");
                }
            }
        }

        [Export("safeDuoSecretKey")]
        public string SafeDuoSecretKey
        {
            // Stored as given and announced only under its own key.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SafeDuoSecretKey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.SafeDuoSecretKey != value)
                {
                    this.WillChangeValue("safeDuoSecretKey");
                    this.googleDriveConnectionDataSource.SafeDuoSecretKey = value;
                    this.DidChangeValue("safeDuoSecretKey");
                    this.OnPropertyChanged("safeDuoSecretKey");
                }
            }
        }

        /// <summary>
        /// Notices go only to "safeMasterKeyPassword". A control bound to "masterKeyPassword" is
        /// not told about this write, and the reverse holds for that key's setter.
        /// </summary>
        [Export("safeMasterKeyPassword")]
        public string SafeMasterKeyPassword
        {
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SafeMasterKeyPassword ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.SafeMasterKeyPassword != value)
                {
                    this.WillChangeValue("safeMasterKeyPassword");
                    this.googleDriveConnectionDataSource.SafeMasterKeyPassword = value;
                    this.DidChangeValue("safeMasterKeyPassword");
                    this.OnPropertyChanged("safeMasterKeyPassword");
                }
            }
        }

        [Export("safePrivateVaultMasterKeyPassword")]
        public string SafePrivateVaultMasterKeyPassword
        {
            // Pairs with privateVaultMasterKeyPassword in the same way: separate storage, separate
            // notices.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
                {
                    this.WillChangeValue("safePrivateVaultMasterKeyPassword");
                    this.googleDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
                    this.DidChangeValue("safePrivateVaultMasterKeyPassword");
                    this.OnPropertyChanged("safePrivateVaultMasterKeyPassword");
                }
            }
        }

        [Export("subTypeValue")]
        public string SubTypeValue
        {
            // Read-only text: nil for no source, "" in place of null, otherwise the source's text.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SubTypeValue ?? string.Empty; }
        }

        [Export("supportBackup")]
        public bool SupportBackup
        {
            // Read-only and separate from backupEnabled and backupConfirmed; the model passes each
            // on as the source reports it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportBackup; }
        }

        [Export("supportDatabaseDiagnostic")]
        public bool SupportDatabaseDiagnostic
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportDatabaseDiagnostic; }
        }

        [Export("supportDataSourceInfoHtml")]
        public bool SupportDataSourceInfoHtml
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportDataSourceInfoHtml; }
        }

        [Export("supportDisablingDefaultTemplateEditing")]
        public bool SupportDisablingDefaultTemplateEditing
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportDisablingDefaultTemplateEditing; }
        }

        [Export("supportDocumentationTabVisibility")]
        public bool SupportDocumentationTabVisibility
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportDocumentationTabVisibility; }
        }

        [Export("supportDynamicRootCreation")]
        public bool SupportDynamicRootCreation
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportDynamicRootCreation; }
        }

        [Export("supportEntryExpiringNotification")]
        public bool SupportEntryExpiringNotification
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportEntryExpiringNotification; }
        }

        [Export("supportHandbookPageSummaries")]
        public bool SupportHandbookPageSummaries
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportHandbookPageSummaries; }
        }

        [Export("supportIntelligentCaching")]
        public bool SupportIntelligentCaching
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportIntelligentCaching; }
        }

        [Export("supportLastUsageLogs")]
        public bool SupportLastUsageLogs
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportLastUsageLogs; }
        }

        [Export("supportLogOff")]
        public bool SupportLogOff
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportLogOff; }
        }

        [Export("supportMasterKey")]
        public bool SupportMasterKey
        {
            // Read-only. Writing masterKeyPassword works whether this reads true or false, because
            // that setter does not consult it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportMasterKey; }
        }

        [Export("supportMultiVaultSearch")]
        public bool SupportMultiVaultSearch
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportMultiVaultSearch; }
        }

        [Export("supportOfflineMode")]
        public bool SupportOfflineMode
        {
            // allowOfflineMode can still be written true while this reads false; that setter does
            // not check it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportOfflineMode; }
        }

        [Export("supportOverrideConnectionCredentialsWithPAM")]
        public bool SupportOverrideConnectionCredentialsWithPAM
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM; }
        }

        [Export("supportPackDataSource")]
        public bool SupportPackDataSource
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportPackDataSource; }
        }

        [Export("supportPAM")]
        public bool SupportPAM
        {
            // Read-only and separate from supportPAMApproval; the model does not derive either one
            // from the other.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportPAM; }
        }

        [Export("supportPAMApproval")]
        public bool SupportPAMApproval
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportPAMApproval; }
        }

        [Export("supportPingOnline")]
        public bool SupportPingOnline
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportPingOnline; }
        }

        [Export("supportRecordingServer")]
        public bool SupportRecordingServer
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportRecordingServer; }
        }

        [Export("supportRemoteCommandsThroughDataSource")]
        public bool SupportRemoteCommandsThroughDataSource
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportRemoteCommandsThroughDataSource; }
        }

        [Export("supportRemoteTRPRecording")]
        public bool SupportRemoteTRPRecording
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportRemoteTRPRecording; }
        }

        [Export("supportReports")]
        public bool SupportReports
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportReports; }
        }

        [Export("supportRoamingSettings")]
        public bool SupportRoamingSettings
        {
            // The source's value is an enum, and the model reduces it to a flag: None gives false
            // and any other member gives true. Bindings therefore cannot tell non-None members
            // apart, and with no source the result is false, the same as None.
            get { return this.googleDriveConnectionDataSource == null ? false : (this.googleDriveConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None); }
        }

        [Export("supportsChildGroupRename")]
        public bool SupportsChildGroupRename
        {
            // The key is "supportsChildGroupRename", with an "s" after "support" unlike its
            // neighbours, so bindings must use that exact spelling or they hit the undefined-key
            // path.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportsChildGroupRename; }
        }

        [Export("supportServerCacheReset")]
        public bool SupportServerCacheReset
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportServerCacheReset; }
        }

        [Export("supportTemplatePermissions")]
        public bool SupportTemplatePermissions
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportTemplatePermissions; }
        }

        [Export("supportTimeBasedAccess")]
        public bool SupportTimeBasedAccess
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportTimeBasedAccess; }
        }

        [Export("supportUserTimeBasedAccess")]
        public bool SupportUserTimeBasedAccess
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportUserTimeBasedAccess; }
        }

        [Export("supportValidateToken")]
        public bool SupportValidateToken
        {
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportValidateToken; }
        }

        [Export("supportVirtualFolders")]
        public bool SupportVirtualFolders
        {
            // Read-only like every support key here, so it is reread rather than observed.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.SupportVirtualFolders; }
        }

        [Export("svgName")]
        public string SvgName
        {
            // Read-only text: nil for no source, "" in place of null.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.SvgName ?? string.Empty; }
        }

        [Export("typeName")]
        public string TypeName
        {
            // Read-only. Writing name does not notify it.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.TypeName ?? string.Empty; }
        }

        [Export("userCancelled")]
        public bool UserCancelled
        {
            // The flag stays as last written. The model does not clear it after a later successful
            // write, so code that sets it must also reset it.
            get { return this.googleDriveConnectionDataSource == null ? false : this.googleDriveConnectionDataSource.UserCancelled; }
            set
            {
                if (this.googleDriveConnectionDataSource.UserCancelled != value)
                {
                    this.WillChangeValue("userCancelled");
                    this.googleDriveConnectionDataSource.UserCancelled = value;
                    this.DidChangeValue("userCancelled");
                    this.OnPropertyChanged("userCancelled");
                }
            }
        }

        [Export("username")]
        public string Username
        {
            // Separate from beforeConnectVPNUsername and from the other user name keys; each has
            // its own storage and notices.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.Username ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.Username != value)
                {
                    this.WillChangeValue("username");
                    this.googleDriveConnectionDataSource.Username = value;
                    this.DidChangeValue("username");
                    this.OnPropertyChanged("username");
                }
            }
        }

        [Export("versionStamp")]
        public string VersionStamp
        {
            // Stored as given with a plain text comparison. A newer stamp is not checked against
            // the old one, so any different text is stored and announced.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.VersionStamp ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.VersionStamp != value)
                {
                    this.WillChangeValue("versionStamp");
                    this.googleDriveConnectionDataSource.VersionStamp = value;
                    this.DidChangeValue("versionStamp");
                    this.OnPropertyChanged("versionStamp");
                }
            }
        }

        [Export("yubikey")]
        public string Yubikey
        {
            // Stored as given; the same content written twice sends a single notice pair.
            get { return this.googleDriveConnectionDataSource == null ? null : this.googleDriveConnectionDataSource.Yubikey ?? string.Empty; }
            set
            {
                if (this.googleDriveConnectionDataSource.Yubikey != value)
                {
                    this.WillChangeValue("yubikey");
                    this.googleDriveConnectionDataSource.Yubikey = value;
                    this.DidChangeValue("yubikey");
                    this.OnPropertyChanged("yubikey");
                }
            }
        }

        /// <summary>
        /// Class method that key-value observing calls once per key to decide whether to wrap that
        /// key's setter with automatic change notices. It returns false for every key whose setter
        /// sends its own WillChangeValue and DidChangeValue; returning true for those would report
        /// each change twice.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        new public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Keys in the ignore list get false before the switch runs, so that list can only turn
            // automatic notices off, never on.
            if (automaticallyNotifiesObserversForKeysToIgnore != null)
            {
                // Contains here is the System.Linq extension on the array, comparing with the
                // default string equality, which is ordinal and case-sensitive. "Name" would not
                // match "name", and removing the Linq using breaks this call.
                if (automaticallyNotifiesObserversForKeysToIgnore.Contains(key))
                {
                    // Returning false here also turns automatic notices off for a read-only key,
                    // whose value changes would then go unreported unless some code sends the
                    // notices by hand.
                    return false;
                }
            }

            // The case list must match the settable keys exactly. If a setter is added without
            // listing its key, observers get two notices per change. If a key is listed but its
            // setter does not call WillChangeValue and DidChangeValue itself, that key is never
            // reported.
            switch (key)
            {
                // Each of these 63 keys has a setter above that sends its own notices under the
                // same spelling.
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
                case "compressContent":
                case "connectionCacheID":
                // Spelled "dBID" to match the Export. A case written as "dbID" or "DBID" would not
                // match, and that key would get automatic notices on top of its manual ones.
                case "dBID":
                case "disableLock":
                case "disableRevealPassword":
                case "duo":
                case "duoApiHostname":
                case "duoIntegrationKey":
                case "duoSecretKey":
                case "duoUsername":
                case "filename":
                case "googleAuthenticator":
                case "hasPromptedForMasterKey":
                case "hasVerifiedPromptForOfflineMode":
                case "isDefault":
                case "isGoingOnline":
                case "isLogged":
                case "isOffline":
                case "isOfflineCacheDirty":
                case "isOfflineInitialized":
                case "isReadOnly":
                case "isReady":
                case "lastSystemMessage":
                case "lockUICode":
                case "masterKeyPassword":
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
                case "userCancelled":
                case "username":
                case "versionStamp":
                case "yubikey":
                    // Sixty-three case labels share this one return; adding a key means one more
                    // label above this line.
                    return false;
                // Read-only keys and any unlisted key, including keys inherited from NSObject,
                // keep automatic notices.
                default:
                    // This matches NSObject's usual default. For the read-only keys it has no
                    // effect in practice, since there is no setter for the runtime to wrap.
                    return true;
            }
        }

        /// <summary>
        /// Exposes the wrapped source through its base type. It is the same instance the setters
        /// write to, so reading it gives the edited values. There is no Export on it, so
        /// Objective-C bindings cannot reach it, and no notice is ever raised for it.
        /// </summary>
        public BaseConnectionDataSource DataSource
        {
            // Returns null when the model was built with null, and the same object the setters
            // write to otherwise, so edits made through bindings are already present in it.
            get { return this.googleDriveConnectionDataSource; }
        }

        /// <summary>
        /// Assigned only in the two constructors, so one model stays tied to one source for its
        /// whole lifetime. Showing another source takes a new model.
        /// </summary>
        private GoogleDriveConnectionDataSource googleDriveConnectionDataSource;
        /// <summary>
        /// Static and shared by every instance. As declared it holds no keys, so every key reaches
        /// the switch in AutomaticallyNotifiesObserversForKey.
        /// </summary>
        private static readonly string[] automaticallyNotifiesObserversForKeysToIgnore = new string[] { };
    }
}
